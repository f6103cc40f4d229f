/*
 * Code-behind for the add-document view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class AddDocumentView : UserControl
    {
        public AddDocumentView()
        {
            InitializeComponent();
        }
    }
}
