/*
 * Feeds the dashboard. It loads the current user's messages, reloads them every minute and opens a
 * detail dialog on double-click. It also counts the unfinished, due-this-month and overdue orders
 * the user may read.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Timers;
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.Properties;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
	[PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
	internal class DashboardViewModel : BaseViewModel
	{
		private ObservableCollection<Zprava> _zpravaKolekce;

		public DashboardViewModel()
		{
			NactiZpravy();
			MouseDoubleClickCommand = new DelegateCommand(DetailZpravy);

			// System.Timers.Timer raises Elapsed on a thread-pool thread, so each reload and its
			// change notification run off the UI thread.
			Timer t = new Timer();
			t.Elapsed += ReloadZprav;
			t.Interval = 60000; // 1 minute
			t.Enabled = true;

		}

		/// <summary>
		/// These counts are computed on each read, so every access queries the orders again.
		/// </summary>
		public int PocetNedokoncenych => PocetNedokoncenychZakazek();
		public int PocetKdokonceeniTentoMesic => PocetKDokonceniTentoMesic();
		public int PocetPoTerminu => PocetZakazekPoTerminu();

		public ObservableCollection<Zprava> ZpravaKolekce{ get => _zpravaKolekce; set{ _zpravaKolekce = value; OnPropertyChanged(nameof(ZpravaKolekce)); }}
		public ICommand MouseDoubleClickCommand { get; set; }
		public Zprava SelectedZprava { get; set; }

		private void ReloadZprav(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			NactiZpravy();
		}

		private async void DetailZpravy(object o)
		{
			await DialogHost.Show(new ZpravaDetailViewModel(SelectedZprava), Resources.RootDialog);
		}

		private void NactiZpravy()
		{
			try
			{
				ZpravaKolekce = ZpravaManager.DejVsechnyZpravyProUzivatele(AuthUser.Uzivatel);
			}
			catch (Exception e)
			{
				// On failure the previously loaded collection stays bound.
				Dialogs.ShowErrorDialog("Nepodařilo se získat seznam zpráv.\n" + e.Message);
			}
		}

		private int PocetNedokoncenychZakazek()
		{
			try
			{
				return ZakazkaManager.PocetZakazek(
					order =>
						order.OrderStatus != OrderStatus.Dokončená &&
						AuthUser.OverOpravneniBool(order, Opravneni.ČTENÍ));
			}
			catch (Exception e)
			{
				Dialogs.ShowErrorDialog("Nepodařilo se načíst počet nedokončených zakázek. \n" + e.Message);
				// Returns 0 on failure so the dashboard still shows a number.
				return 0;
			}
		}

		private int PocetKDokonceniTentoMesic()
		{
			try
			{
				// Counts unfinished orders due from today up to, but not including, the day before
				// the same date next month. For example, on 10 March it counts due dates from 10
				// March up to, but not including, 9 April.
				return ZakazkaManager.PocetZakazek(
					order => order.OrderStatus != OrderStatus.Dokončená &&
					order.PozadovaneDatumDokonceni >= DateTime.Today  &&
					order.PozadovaneDatumDokonceni < DateTime.Today.AddMonths(1).AddDays(-1) &&
					AuthUser.OverOpravneniBool(order, Opravneni.ČTENÍ));
			}
			catch (Exception e)
			{
				Dialogs.ShowErrorDialog("Nepodařilo se načíst počet nedokončených zakázek. \n" + e.Message);
				return 0;
			}
		}

		private int PocetZakazekPoTerminu()
		{
			try
			{
				// Due dates on or before today count as overdue, so an order due today also
				// appears in the this-month count.
				return ZakazkaManager.PocetZakazek(
					order => order.OrderStatus != OrderStatus.Dokončená &&
					order.PozadovaneDatumDokonceni <= DateTime.Today &&
					AuthUser.OverOpravneniBool(order, Opravneni.ČTENÍ));
			}
			catch (Exception e)
			{
				Dialogs.ShowErrorDialog("Nepodařilo se načíst počet nedokončených zakázek. \n" + e.Message);
				return 0;
			}
		}

	}
}
