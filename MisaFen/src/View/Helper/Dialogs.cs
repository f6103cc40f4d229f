/*
 * Shows an error message in a pop-up dialog on the UI thread; the call returns once the dialog
 * opens, without waiting for it to close.
 */
using MisaFen.ViewModel;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;

namespace MisaFen.View.Helper {
    public static class Dialogs {

        internal static void ShowErrorDialog(string zprava) {
            Application.Current.Dispatcher.Invoke(async () => {
                await DialogHost.Show(new ErrorDialogViewModel(zprava), Properties.Resources.RootErrorDialog);
            });
        }
    }
}
