/*
 * Code-behind for NastavOpravneniZakazkaView; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class NastavOpravneniZakazkaView : UserControl
    {
        public NastavOpravneniZakazkaView()
        {
            InitializeComponent();
        }
    }
}
