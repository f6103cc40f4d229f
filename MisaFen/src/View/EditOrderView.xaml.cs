/*
 * Code-behind for the order-editing view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class EditOrderView : UserControl
    {
        public EditOrderView()
        {
            InitializeComponent();
        }
    }
}
