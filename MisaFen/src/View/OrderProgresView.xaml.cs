/*
 * Code-behind for the order progress view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class OrderProgresView : UserControl
    {
        public OrderProgresView()
        {
            InitializeComponent();
        }
    }
}
