/*
 * Code-behind for the add-person view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class AddPersonView : UserControl
    {
        public AddPersonView()
        {
            InitializeComponent();
        }
    }
}
