/*
 * Preview window: shows the downloaded file from NahledViewModel.CestaKSouboru in a browser control.
 */
using System;
using System.Windows;
using MisaFen.ViewModel;

namespace MisaFen.View
{
    public partial class NahledWindow : Window
    {
        public NahledWindow(string cestaKSouboru)
        {
            InitializeComponent();
            var viewModel = new NahledViewModel(cestaKSouboru);
            DataContext = viewModel;
            Prohlizec.Navigate(new Uri(viewModel.CestaKSouboru));
        }
    }
}
