/*
 * Runs the multi-step wizard that creates a new order. TransitionerIndex selects the step, and
 * Dalsi advances it only when the current step validates. UlozZakazku creates documents from the
 * chosen files, grants rights to the selected colleagues and the order leader, stores a new client
 * and hands everything to OrderProgresViewModel. When that view succeeds it calls
 * OdesliOznameniZAinteresovanymLidem, which resets the form and sends messages, e-mails and log
 * entries. Init builds all form state and runs again so the same instance can take the next order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows.Input;
using MisaFen.Factory;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using Microsoft.Win32;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Unlike the other view models here, this class demands the Administrator role rather than
    /// just an authenticated user.
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Role = "Administrator")]
    public class AddOrderViewModel : BaseViewModel
    {
        private bool _enableButton;
        private int _transitionerIndex;
        private Order _zakazka;

        public AddOrderViewModel()
        {
            Init();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Init runs first and its new empty order is
        /// then replaced by the given one.
        /// </summary>
        public AddOrderViewModel(Order zakazka) : this()
        {
            Zakazka = zakazka;
        }


        public bool EnableButton
        {
            get => _enableButton;
            set
            {
                if (value == _enableButton) return;
                _enableButton = value;
                OnPropertyChanged(nameof(EnableButton));
            }
        }

        public Order Zakazka
        {
            get => _zakazka;
            set
            {
                _zakazka = value;
                OnPropertyChanged(nameof(Zakazka));
            }
        }

        public ObservableCollection<string> TepmFileCollection { get; set; }

        public ObservableCollection<Zadavatel> ZadavatelCollection { get; set; }

        /// <summary>
        /// Persons holds selectable wrappers for the permission step, and PersonList holds the same
        /// people as plain Person objects; SeznamUzivatelu fills both.
        /// </summary>
        public List<PersonItemsControl> Persons { get; set; }

        public List<Person> PersonList { get; set; }

        public ICommand UlozZakazkuCommand { get; set; }

        public ICommand VybratSouboryCommand { get; set; }

        public int TransitionerIndex
        {
            get => _transitionerIndex;
            set
            {
                _transitionerIndex = value;
                OnPropertyChanged(nameof(TransitionerIndex));
            }
        }

        public ICommand NavigujCommand { get; set; }

        /// <summary>
        /// Rebuilds every piece of form state and reloads people and clients from storage each time
        /// it runs.
        /// </summary>
        private void Init()
        {
            EnableButton = true;
            Zakazka = new Order();
            TepmFileCollection = new ObservableCollection<string>();
            // The save command can run only while EnableButton is true; UlozZakazku clears it
            // during a save to block a second submission.
            UlozZakazkuCommand = new DelegateCommand((o) => { UlozZakazku(); }, o => EnableButton);
            VybratSouboryCommand = new DelegateCommand(VybratSoubory);
            NavigujCommand = new DelegateCommand(Dalsi);
            Persons = SeznamUzivatelu();
            ZadavatelCollection = SeznamZadavatelu();
            // The lists are replaced, so the view is told to take the new ones.
            OnPropertyChanged(nameof(TepmFileCollection));
            OnPropertyChanged(nameof(Persons));
            OnPropertyChanged(nameof(PersonList));
            OnPropertyChanged(nameof(ZadavatelCollection));
        }

        private void Dalsi(object obj)
        {
            bool validMe = true;
            // Step 0 checks the client and step 1 the manufacturer and product; any other index
            // has no check and advances. For example, at step 1 with an invalid product, validMe
            // is false and the index stays at 1.
            switch (TransitionerIndex)
            {
                case 0:
                    Zakazka.Zadavatel.Validate();
                    validMe = Zakazka.Zadavatel.IsValid;
                    break;
                case 1:
                    Zakazka.Vyrobce.Validate();
                    Zakazka.Produkt.Validate();
                    validMe = Zakazka.Vyrobce.IsValid && Zakazka.Produkt.IsValid;
                    break;
            }
            if (validMe)
                TransitionerIndex++;
        }

        private void OdesliOznameniZAinteresovanymLidem(Order order)
        {
            // Everything below runs on a thread-pool thread when OrderProgresViewModel invokes
            // this callback.
            Task.Run(() =>
            {
                // NAdstaveni defaultnich hodnot, aby byl formular pouzitelny pro dalsi zakazky.
                Init();
                // Init does not touch TransitionerIndex, so the wizard is sent back to the first
                // step here.
                TransitionerIndex = 0;
                LogManager.ZapisLog(order, $"Uživatel {AuthUser.Uzivatel.CeleJmeno} přidal novou zakázku.");
                // Zprava a email vedouci zakazky
                ZpravaManager.UlozNovouZpravu(AuthUser.System, order.VedouciZakazky,
                    $"Stali jste se vedoucím zakázky pro {order.Zadavatel.NazevZadatele}. Pro tuto zakázku vám byla přidělena následdující oprávnění: {Opravneni.ČTENÍ_ZÁPIS}",
                    "Nová zakázka");
                // E-mail failures are caught and shown, so they do not stop the log entry or the
                // colleague notifications that follow.
                try
                {
                    EmailSender.SendEmail(order.VedouciZakazky, "Nová zakázka",
                        $"Stali jste se vedoucím zakázky <b>{order.NazevZakazky}</b> pro {order.Zadavatel.NazevZadatele}. <br>Pro tuto zakázku vám byla přidělena následdující oprávnění: {Opravneni.ČTENÍ_ZÁPIS}");
                }
                catch (Exception e)
                {
                    Dialogs.ShowErrorDialog($"Nepodařilo se odeslat email vedoucímu zakázky.\n{e.Message}");
                }

                LogManager.ZapisLog(order, $"Uživatelem {AuthUser.Uzivatel.CeleJmeno} byl zvolen jako vedoucí zakázky {order.VedouciZakazky.CeleJmeno}.");

                // Oznamení spolupracovníkům.
                var personManager = new PersonManager();
                foreach (var permission in order.Permissions)
                {
                    // The leader was notified above, so the entry under the leader's identifier is
                    // skipped. Every other holder gets a message, an e-mail and a log entry naming
                    // the granted rights.
                    if (permission.Key != order.VedouciZakazky.IdentifikatorOsoby)
                    {
                        var person = personManager.DejOsobuIdentifikator(permission.Key);
                        ZpravaManager.UlozNovouZpravu(AuthUser.System, person,
                            $"Stali jste se spolupracovníkem na zakázce {order.NazevZakazky} pro {order.Zadavatel.NazevZadatele}. Pro tuto zakázku vám uživatelem {AuthUser.Uzivatel} byla přidělena oprávnění {permission.Value}", "Nová zakázka");
                        try
                        {
                            EmailSender.SendEmail(person, "Nová zakázka",
                                $"Stali jste se spolupracovníkem na zakázce <b>{order.NazevZakazky}</b> pro <b>{order.Zadavatel.NazevZadatele}</b>. <br>Pro tuto zakázku vám uživatelem {AuthUser.Uzivatel} byla přidělena oprávnění {permission.Value}");
                        }
                        catch (Exception e)
                        {
                            Dialogs.ShowErrorDialog($"Nepodařilo se odeslat email spolupracovníkovi {person.CeleJmeno}.\n{e.Message}");
                        }
                        LogManager.ZapisLog(order, $"Uživatelem {AuthUser.Uzivatel.CeleJmeno} bylo přidělo oprávnění {permission.Value} pro spolupracovníka {person.CeleJmeno}.");
                    }
                }
                // Subscribers to PridanaNovaZakazka hear of the order only after all notifications
                // are done.
                MessengerInstance.NotifyColleagues(MessengerEventName.PridanaNovaZakazka, order);
            });
        }

        private void VybratSoubory(object o1)
        {
            var dialog = new OpenFileDialog {Multiselect = true};
            var result = dialog.ShowDialog();

            if (result != true) return;
            // Unlike the document-upload dialog, choosing files again appends to the list instead
            // of replacing it.
            foreach (var filename in dialog.FileNames)
                TepmFileCollection.Add(filename);
        }

        private async void UlozZakazku()
        {
            try
            {
                // An invalid order stops here, before anything is created, and the button stays
                // enabled.
                Zakazka.Validate();
                if (!Zakazka.IsValid)
                    return;
                EnableButton = false;

                var files = new List<Document>();
                Zakazka.OrderStatus = OrderStatus.Rozpracovaná;

                // Zkopírování dokumentů
                var docFactory = new DocumentFactory(Zakazka.DokumentRootSlozka);
                // The collection starts empty; the created documents are kept in files and passed
                // to the progress view instead.
                Zakazka.DokumentyCollection = new ObservableCollection<Document>();

                var zakazkaManager = new ZakazkaManager(Zakazka);

                foreach (var soubor in TepmFileCollection)
                {
                    var document = await docFactory.CreateDocument(soubor);
                    files.Add(document);
                }

                // Each selected person gets their chosen rights on the order and on every new
                // document. The same pass adds the leader's read-write right on each document,
                // once for each selected person.
                foreach (var person in Persons)
                {
                    if (!person.IsSelected) continue;
                    zakazkaManager.PridejAktualizujOpravneni(person.Person, person.Opravneni, true);
                    foreach (var docFile in files)
                    {
                        var docManager = new DocumentManager(docFile);
                        docManager.PridejAktualizujOpravneni(person.Person, person.Opravneni);
                        docManager.PridejAktualizujOpravneni(Zakazka.VedouciZakazky, Opravneni.ČTENÍ_ZÁPIS);
                    }
                }

                // With nobody selected the loop above grants the leader no document rights, so
                // this pass adds them. Either way every new document ends up granting the leader
                // ČTENÍ_ZÁPIS.
                if (!Persons.Exists(control => control.IsSelected))
                    foreach (var file in files)
                    {
                        var docManager = new DocumentManager(file);
                        docManager.PridejAktualizujOpravneni(Zakazka.VedouciZakazky, Opravneni.ČTENÍ_ZÁPIS);
                    }

                zakazkaManager.PridejAktualizujOpravneni(Zakazka.VedouciZakazky, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA, true);

                // Vložení zadavatele
                try
                {
                    // A client is stored only when no client with the same name exists. A failure
                    // here is reported but does not stop the order.
                    if (!ZadavatelManager.Exist(Zakazka.Zadavatel.NazevZadatele))
                        ZadavatelManager.UlozAktualizuj(Zakazka.Zadavatel);
                }
                catch (Exception e)
                {
                    Dialogs.ShowErrorDialog("Chyba při ukládání zadavatele!\n" + e.Message);
                }

                // The first callback sends the notifications, and the other only re-enables the
                // save button.
                Navigator.NavigateSecondary(new OrderProgresViewModel(files, Zakazka, OdesliOznameniZAinteresovanymLidem,
                        order => { EnableButton = true; }),
                    true);
            }
            catch (Exception e)
            {
                // Any failure re-enables the button so the user can try again.
                EnableButton = true;
                Dialogs.ShowErrorDialog("Při zpracování zakázky nastala chyba!\n" + e.Message);
            }
        }

        private List<PersonItemsControl> SeznamUzivatelu()
        {
            try
            {
                // PersonList is rebuilt as a side effect. If loading fails, an empty list is
                // returned, but PersonList keeps the people read before the failure.
                PersonList = new List<Person>();
                var personManager = new PersonManager();
                var personItems = new List<PersonItemsControl>();

                foreach (var p in personManager.DejVsechnyOsoby())
                {
                    PersonList.Add(p);
                    personItems.Add(new PersonItemsControl(p));
                }

                return personItems;
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se získat seznam osob. \n" + e.Message);
                return new List<PersonItemsControl>();
            }
        }

        private ObservableCollection<Zadavatel> SeznamZadavatelu()
        {
            try
            {
                return new ObservableCollection<Zadavatel>(ZadavatelManager.DejVsechny());
            }
            catch (Exception e)
            {
                // A failed load shows an error and falls back to an empty collection, so the
                // wizard still opens.
                Dialogs.ShowErrorDialog("Nepodařilo se získat seznam zadavatelů. \n" + e.Message);
            }

            return new ObservableCollection<Zadavatel>();
        }

        private bool Validuj(int index)
        {
            // Only index 1 has a check here, and it checks the client; every other index yields
            // false.
            if (index == 1)
            {
                Zakazka.Zadavatel.Validate();
                return Zakazka.Zadavatel.IsValid;
            }

            return false;
        }
    }
}
