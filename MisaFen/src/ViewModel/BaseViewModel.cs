/*
 * Common base for the view models. It raises PropertyChanged for bindings and, through static
 * properties, gives every view model one shared snackbar message queue and one shared messenger.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MisaFen.Annotations;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public static ISnackbarMessageQueue MessageQueue { get; } = new SnackbarMessageQueue();
        public static Messenger MessengerInstance { get; } = new Messenger();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
