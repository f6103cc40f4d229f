/*
 * Lists the signed-in user's orders and lets them filter the list, open an order's detail page or
 * edit an order in a dialog. The list starts with all of the current principal's orders and is
 * replaced as a whole by each search. Orders announced through the PridanaNovaZakazka message are
 * appended. A search with no dates either reloads everything or uses the manager's text search.
 * With either date set, it builds predicates for a due-date window and an optional requester-name
 * match and passes them to ZakazkaManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Constructing this class demands an authenticated principal and throws SecurityException
    /// otherwise.
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class MyOrderViewModel : BaseViewModel
    {
        private DateTime? _dateTimeDo;
        private ObservableCollection<Order> _ordersCollection = new ObservableCollection<Order>();
        private Order _selectedOrder;

        //Konstruktor
        public MyOrderViewModel()
        {
            //načtení seznamu zakázek
            NactiZakazky();

            DetailZakazkyCommand = new DelegateCommand(o => {
                // SelectedOrder is passed as it is, and the view can use IsOrderSelected to tell
                // whether an order is chosen.
                Navigator.Navigate(new OrderDetailViewModel(SelectedOrder));
            });
            //registrace na přípsání nové zakázky
            MessengerInstance.Register<Order>(MessengerEventName.PridanaNovaZakazka, PridanaNovaZakazka);

            //inicializace příkazu vyhledat
            VyhledejCommand = new DelegateCommand(Vyhledej);

            // Clears both dates and the text, then reloads the full list.
            OdstranVsechnyFiltryCommand = new DelegateCommand(ZrusitFiltry);

            //inicializace příkazu editace zakázky
            EditaceZakazkyCommand = new DelegateCommand(EditaceZakazky);
        }

        public ICommand DetailZakazkyCommand { get; set; }

        //Příkazy pro tlačítka
        public ICommand VyhledejCommand { get; set; }
        public ICommand OdstranVsechnyFiltryCommand { get; set; }

        public ICommand EditaceZakazkyCommand { get; set; }

        //Datum trvání filtru od - do
        public DateTime? DateTimeOd { get; set; }

        public DateTime? DateTimeDo
        {
            get => _dateTimeDo;
            set
            {
                _dateTimeDo = value;
                OnPropertyChanged("DateTimeDo");
            }
        }

        //Kolekce zakázek přihlášeného uživatele 
        public ObservableCollection<Order> OrdersCollection
        {
            get => _ordersCollection;
            set
            {
                _ordersCollection = value;
                OnPropertyChanged("OrdersCollection");
            }
        }

        //Vybraná zakázka
        public Order SelectedOrder
        {
            get => _selectedOrder;
            set
            {
                if (Equals(value, _selectedOrder)) return;
                _selectedOrder = value;
                OnPropertyChanged("SelectedOrder");
                // IsOrderSelected is computed from SelectedOrder, so it needs its own
                // notification.
                OnPropertyChanged("IsOrderSelected");
            }
        }

        //Hledaný text, řídícíc vlastnosti pro view
        public string SearchText { get; set; }
        public bool IsOrderSelected => SelectedOrder != null;


        /// <summary>
        /// The edit dialog opens in the RootDialog host and is awaited until it closes. Its result
        /// is not used.
        /// </summary>
        private async void EditaceZakazky(object o1)
        {
            //JEN pro aktuální wm
            await DialogHost.Show(new EditOrderViewModel(SelectedOrder),Properties.Resources.RootDialog);
        }


        private void ZrusitFiltry(object o1)
        {
            DateTimeDo = null;
            DateTimeOd = null;
            SearchText = string.Empty;
            OnPropertyChanged("SearchText");
            OnPropertyChanged("DateTimeDo");
            // DateTimeOd is an auto-property with no notification, so the view learns of the
            // change only through this explicit call.
            OnPropertyChanged("DateTimeOd");
            NactiZakazky();
        }

        /// <summary>
        /// Funkce pro inicializaci vyhledavani 
        /// </summary>
        /// <param name="o1"></param>
        private void Vyhledej(object o1)
        {
            // The command parameter is the search text. The text-only branch passes it to the
            // manager's text search, while the date branch turns it into a requester-name
            // predicate.
            List<Predicate<Order>> filtry = new List<Predicate<Order>>();
            //pokud nejsou zadána data, hledá se dle textu
            string text = o1 as string;
            // Both dates empty: a blank text reloads all orders, and any other text goes to the
            // manager's text search.
            if (DateTimeDo == null && DateTimeOd == null)
            {
                //pokud je textové pole prázdé a data nevyplněna zobrazí všechny zakázky
                if (string.IsNullOrWhiteSpace(text))
                {
                    NactiZakazky();
                }
                else
                {
                    //pokud bylo zadano neco do textoveho pole, hleda se dle reg. výrazu
                    OrdersCollection = new ObservableCollection<Order>(ZakazkaManager.HledejZakazky(text));
                }
            }
            else
            {
                // Inside the date branch, text only narrows by requester name, and this Contains
                // match is ordinal and case-sensitive.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    //filtr dle textu
                    filtry.Add(order => order.Zadavatel.NazevZadatele.Contains(text));
                }
                //pokud je to null nastavuje se záložní datum

                if (DateTimeDo == null) DateTimeDo = DateTime.Today;
                // A missing bound defaults to today, so with both dates empty this branch searches
                // today's due orders. Assigning these values also updates the bound date pickers.
                if (DateTimeOd == null) DateTimeOd = DateTime.Today;
                //pokud je konec hledacího intervalu aby to koncilo do konce dne
                DateTimeDo = DateTimeDo.Value.Date.AddMinutes(1439);
                // AddMinutes(1439) followed by AddSeconds(59) moves the end bound to 23:59:59 of
                // its day. A picked end date at midnight therefore covers the whole day, so
                // choosing the same day for both bounds matches every order due that day.
                DateTimeDo = DateTimeDo.Value.AddSeconds(59);
                //datum
                filtry.Add(order => order.PozadovaneDatumDokonceni <= DateTimeDo);
                // Both date predicates are always added, so the result lies between DateTimeOd and
                // the end of DateTimeDo's day.
                filtry.Add(order => order.PozadovaneDatumDokonceni >= DateTimeOd);

                //Předání filtrů a zakázek k vyhledání
                OrdersCollection = new ObservableCollection<Order>(ZakazkaManager.HledejZakazky(filtry));
            }
        }

        private void PridanaNovaZakazka(Order order)
        {
            // The new order is appended without being checked against the current filters.
            OrdersCollection.Add(order);
        }

        /// <summary>
        /// Naplní kolekci orderů
        /// </summary>
        private void NactiZakazky()
        {
            // Loads the orders belonging to the current principal's identity, which must be a
            // Person. On failure the list keeps its previous value, which starts empty, and an
            // error dialog shows the exception.
            try
            {
                OrdersCollection =
                    new ObservableCollection<Order>(
                        ZakazkaManager.DejVsechnyZakazkyProUzivatele((Person)Thread.CurrentPrincipal.Identity));
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog(ex.Message + "\n" + ex);
            }
        }
    }
}
