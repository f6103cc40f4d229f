/*
 * Code-behind for the add-revision view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class AddRevizeView : UserControl
    {
        public AddRevizeView()
        {
            InitializeComponent();
        }
    }
}
