/*
 * Start of the program: sets the principal that AuthUser.Login fills, on this thread and on every
 * new one, and opens the main window on its view model.
 */
using System;
using System.Threading;
using System.Windows;
using MisaFen.Model;
using MisaFen.ViewModel;

namespace MisaFen
{
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var principal = new Principal();
            AppDomain.CurrentDomain.SetThreadPrincipal(principal);
            Thread.CurrentPrincipal = principal;
            new MainWindow {DataContext = new MainWindowViewModel()}.Show();
        }
    }
}
