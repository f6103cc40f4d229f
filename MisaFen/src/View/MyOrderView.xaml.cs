/*
 * Code-behind for the user's orders view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class MyOrderView : UserControl
    {
        public MyOrderView()
        {
            InitializeComponent();
        }
    }
}
