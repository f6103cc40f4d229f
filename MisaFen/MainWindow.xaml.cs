/*
 * Code-behind of the main window; App.OnStartup supplies its view model and shows it.
 */
using System.Windows;

namespace MisaFen
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
