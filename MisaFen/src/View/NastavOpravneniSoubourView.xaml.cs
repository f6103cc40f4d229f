/*
 * Code-behind for NastavOpravneniSoubourView; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class NastavOpravneniSoubourView : UserControl
    {
        public NastavOpravneniSoubourView()
        {
            InitializeComponent();
        }
    }
}
