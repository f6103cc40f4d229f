/*
 * Code-behind for the main view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
