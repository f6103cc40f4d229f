/*
 * Reads the program's string resources from Resources.resx: the identifiers of the dialog hosts in
 * MainWindow.
 */
using System.Resources;

namespace MisaFen.Properties
{
    internal static class Resources
    {
        private static readonly ResourceManager Manager =
            new ResourceManager("MisaFen.Properties.Resources", typeof(Resources).Assembly);

        internal static string RootDialog => Manager.GetString("RootDialog");

        internal static string RootErrorDialog => Manager.GetString("RootErrorDialog");
    }
}
