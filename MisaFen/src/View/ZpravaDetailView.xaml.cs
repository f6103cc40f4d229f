/*
 * Code-behind for the message detail view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class ZpravaDetailView : UserControl
    {
        public ZpravaDetailView()
        {
            InitializeComponent();
        }
    }
}
