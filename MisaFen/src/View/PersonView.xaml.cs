/*
 * Code-behind for the person view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class PersonView : UserControl
    {
        public PersonView()
        {
            InitializeComponent();
        }
    }
}
