/*
 * Stand-in for WPF's PresentationFramework, used only by the tests under Mono, which has no WPF.
 * It holds the types that the tested classes keep in fields or call, with no rendering: an
 * Application that is only there once created, a PasswordBox that keeps its text, plain
 * controls that keep their name, a Window that cannot be shown and a save dialog that the user
 * always cancels.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
    }

    public class FrameworkElement : DependencyObject
    {
        public string Name { get; set; }
    }

    public class Window : Controls.ContentControl
    {
        public bool? ShowDialog() => throw new NotSupportedException("The tests show no windows.");
    }
}

namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
    }

    public class TabItem : ContentControl
    {
    }

    public class WebBrowser : FrameworkElement
    {
    }

    public class PasswordBox : FrameworkElement
    {
        public string Password { get; set; }

        public Security.SecureString SecurePassword => new Net.NetworkCredential("", Password ?? "").SecurePassword;
    }
}

namespace System.Windows.Data
{
    public class CollectionViewSource : DependencyObject
    {
        public object Source { get; set; }

        public SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();
    }
}

namespace Microsoft.Win32
{
    public class CommonDialog
    {
        public bool? ShowDialog() => false;
    }

    public class FileDialog : CommonDialog
    {
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public string DefaultExt { get; set; }
        public string Filter { get; set; }
    }

    public class SaveFileDialog : FileDialog
    {
    }
}
