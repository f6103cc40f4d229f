/*
 * Code-behind for the revision management view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MisaFen.View
{
    public partial class SpravujRevizeView : UserControl
    {
        public SpravujRevizeView()
        {
            InitializeComponent();
        }
    }
}
