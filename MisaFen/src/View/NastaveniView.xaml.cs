/*
 * Code-behind for the settings view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class NastaveniView : UserControl
    {
        public NastaveniView()
        {
            InitializeComponent();
        }
    }
}
