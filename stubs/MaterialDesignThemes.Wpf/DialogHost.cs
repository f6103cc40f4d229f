/*
 * Stand-in for the MaterialDesignThemes DialogHost, which the NuGet registry here does not serve.
 * A host shows its Content and, while a dialog is open, the dialog content over it. Show finds the
 * loaded host by Identifier and returns a task that ends with the parameter the dialog was closed
 * with; CloseDialogCommand closes the dialog opened last, unless its closing handler cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, EventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogHost : ContentControl
    {
        private static readonly List<DialogHost> LoadedHosts = new List<DialogHost>();
        private static readonly List<DialogHost> OpenHosts = new List<DialogHost>();

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register(nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost));

        private TaskCompletionSource<object> _result;
        private DialogClosingEventHandler _closing;

        public DialogHost()
        {
            Loaded += (s, e) => LoadedHosts.Add(this);
            Unloaded += (s, e) => LoadedHosts.Remove(this);
            Template = VytvorSablonu();
        }

        /// <summary>
        /// Unlike the library's CloseDialogCommand, a routed command handled by the DialogHost
        /// enclosing the element that raises it, this one closes the host opened last wherever it
        /// runs, and it never raises CanExecuteChanged.
        /// </summary>
        public static CloseCommand CloseDialogCommand { get; } = new CloseCommand();

        public object Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        /// <summary>
        /// Setting IsOpen to false directly only hides the overlay in this stub: the task from Show
        /// stays pending and the host stays in OpenHosts. The library instead ends the dialog and
        /// completes that task.
        /// </summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            return Show(content, dialogIdentifier, null, null);
        }

        public static Task<object> Show(object content, object dialogIdentifier,
            DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            var host = LoadedHosts.FirstOrDefault(h => Equals(h.Identifier, dialogIdentifier));
            if (host == null)
                throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");
            if (host.IsOpen)
                throw new InvalidOperationException("The DialogHost is already open.");
            host._result = new TaskCompletionSource<object>();
            host._closing = closingEventHandler;
            host.DialogContent = content;
            host.IsOpen = true;
            OpenHosts.Add(host);
            openedEventHandler?.Invoke(host, EventArgs.Empty);
            return host._result.Task;
        }

        private void Close(object parameter)
        {
            var args = new DialogClosingEventArgs(parameter);
            _closing?.Invoke(this, args);
            if (args.IsCancelled) return;
            OpenHosts.Remove(this);
            IsOpen = false;
            DialogContent = null;
            _result.TrySetResult(parameter);
        }

        private static ControlTemplate VytvorSablonu()
        {
            var mrizka = new FrameworkElementFactory(typeof(Grid));
            mrizka.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var prekryti = new FrameworkElementFactory(typeof(Border));
            prekryti.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)));
            prekryti.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen))
                { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });

            var okno = new FrameworkElementFactory(typeof(Border));
            okno.SetValue(Border.BackgroundProperty, Brushes.White);
            okno.SetValue(Border.PaddingProperty, new Thickness(16));
            okno.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            okno.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var obsah = new FrameworkElementFactory(typeof(ContentPresenter));
            obsah.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogContent))
                { RelativeSource = RelativeSource.TemplatedParent });
            okno.AppendChild(obsah);
            prekryti.AppendChild(okno);
            mrizka.AppendChild(prekryti);
            return new ControlTemplate(typeof(DialogHost)) { VisualTree = mrizka };
        }

        public class CloseCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => OpenHosts.Count > 0;

            public void Execute(object parameter) => Execute(parameter, null);

            public void Execute(object parameter, IInputElement target)
            {
                if (OpenHosts.Count > 0)
                    OpenHosts[OpenHosts.Count - 1].Close(parameter);
            }
        }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }

        public bool IsCancelled { get; private set; }

        public void Cancel()
        {
            IsCancelled = true;
        }
    }
}
