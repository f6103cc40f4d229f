/*
 * Shows or collapses the control through the bindable IsWorking flag, with the change callback
 * doing the switch whenever the value changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace MisaFen.View.Helper {
    /// <summary>
    /// Logika pro LoadUserControl.xaml
    /// </summary>
    public partial class LoadUserControl : UserControl {

        public LoadUserControl() {
            InitializeComponent();
        }

        public bool IsWorking {
            get { return (bool)GetValue(IsWorkingProperty); }
            set { SetValue(IsWorkingProperty, value); }
        }


        /// <summary>
        /// The registered name "IsWorking" must match the wrapper property for XAML bindings to
        /// work. The callback runs only on a change, so the control keeps its initial visibility
        /// until IsWorking first becomes true.
        /// </summary>
        public static readonly DependencyProperty IsWorkingProperty =
    DependencyProperty.Register("IsWorking", typeof(bool), typeof(LoadUserControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(IsWorkingPropertyChanged)));


        private static void IsWorkingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LoadUserControl control = (LoadUserControl)d;
            bool newValue = (bool)e.NewValue;
            // Collapsed, unlike Hidden, also frees the layout space the control used.
            control.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
