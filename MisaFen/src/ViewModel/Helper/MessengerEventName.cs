/*
 * Holds fixed string keys that identify Messenger events, one for a newly added order and one for
 * logging out.
 */
namespace MisaFen.ViewModel.Helper
{
    /// <summary>
    /// Event identification
    /// </summary>
    public class MessengerEventName
    {
        /// <summary>
        /// Name for event in Messenger utility to Add new Order. 
        /// </summary>
        public static string PridanaNovaZakazka { get { return "PridanaNovaZakazka"; } }
        public static string LogOutEvent { get { return "LogOutEvent"; } }
    }
}
