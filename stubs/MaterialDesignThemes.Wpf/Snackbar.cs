/*
 * Stand-in for the MaterialDesignThemes snackbar and its message queue, which the NuGet registry
 * here does not serve. Enqueue may be called from any thread; a Snackbar bound to the queue shows
 * each message in turn for three seconds on its own UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    public interface ISnackbarMessageQueue
    {
        void Enqueue(object content);
    }

    public class SnackbarMessageQueue : ISnackbarMessageQueue
    {
        private readonly ConcurrentQueue<object> _messages = new ConcurrentQueue<object>();

        public event EventHandler MessageQueued;

        public void Enqueue(object content)
        {
            _messages.Enqueue(content);
            MessageQueued?.Invoke(this, EventArgs.Empty);
        }

        public bool TryDequeue(out object content)
        {
            return _messages.TryDequeue(out content);
        }
    }

    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty =
            DependencyProperty.Register(nameof(MessageQueue), typeof(ISnackbarMessageQueue), typeof(Snackbar),
                new PropertyMetadata(null, (d, e) => ((Snackbar)d).Pripoj(e.NewValue as SnackbarMessageQueue)));

        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        private SnackbarMessageQueue _queue;

        public Snackbar()
        {
            Visibility = Visibility.Collapsed;
            _timer.Tick += (s, e) => ZobrazDalsi();
        }

        public ISnackbarMessageQueue MessageQueue
        {
            get => (ISnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private void Pripoj(SnackbarMessageQueue queue)
        {
            _queue = queue;
            if (queue != null)
                queue.MessageQueued += (s, e) => Dispatcher.BeginInvoke(new Action(() => { if (!_timer.IsEnabled) ZobrazDalsi(); }));
        }

        private void ZobrazDalsi()
        {
            if (_queue != null && _queue.TryDequeue(out var content))
            {
                // The message becomes Content as it is and shows at once, with no animation or
                // action button. The library's Snackbar instead wraps it in a SnackbarMessage and
                // slides it in.
                Content = content;
                Visibility = Visibility.Visible;
                _timer.Start();
            }
            else
            {
                _timer.Stop();
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
