/*
 * Holds one client order as a bindable model whose setters mostly raise property-change
 * notifications, and LiteDB keeps its documents as references. CloneForEdit makes a separate
 * working copy of twelve editable values. Fill writes the same twelve values back onto an existing
 * order, so an edit can be made on the copy and applied afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using MisaFen.Annotations;
using LiteDB;
using CloneExtensions;

namespace MisaFen.Model
{
	public class Order : BaseModel
	{
		private double _cenaZakazky;
		private ObservableCollection<Document> _dokumentyCollection;
		private string _nazevZakazky;
		private OrderStatus _orderStatus;
		private DateTime _pozadovaneDatumDokonceni;
		private Zadavatel _zadavatel;
		private Produkt _produkt;
		private Vyrobce _vyrobce;
		private string _jmenoPracovnikaProStykTelleza;
		private string _osobaOdpovednaZaPodpisSmlouvy;

		/// <summary>
		/// A new order starts with empty document and permission collections and blank client,
		/// product and maker objects. It gets a fresh GUID as OrderId, and both its receipt date
		/// and requested completion date are set to the current local time.
		/// </summary>
		public Order()
		{
			DokumentyCollection = new ObservableCollection<Document>();
			Permissions = new Dictionary<string, Opravneni>();
			DatumPrijeti = DateTime.Now;
			Zadavatel = new Zadavatel();
			Produkt = new Produkt();
			Vyrobce = new Vyrobce();
			OrderId = Guid.NewGuid().ToString();
			PozadovaneDatumDokonceni = DateTime.Now;
		}

		public string OrderId { get; set; }

		/// <summary>
		/// LiteDB stores only references to the Document records here. The setter skips
		/// notification when the same collection instance is assigned again, because object.Equals
		/// compares these collections by reference.
		/// </summary>
		[BsonRef]
		public ObservableCollection<Document> DokumentyCollection
		{
			get { return _dokumentyCollection; }
			set
			{
				if (Equals(value, _dokumentyCollection)) return;
				_dokumentyCollection = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Neither Fill nor CloneForEdit copies this dictionary, so a clone starts with an empty
		/// one.
		/// </summary>
		public Dictionary<string, Opravneni> Permissions { get; set; }

		public DateTime DatumPrijeti { get; set; }

		public DateTime PozadovaneDatumDokonceni
		{
			get
			{
				return _pozadovaneDatumDokonceni;
			}
			set
			{
				_pozadovaneDatumDokonceni = value;
				OnPropertyChanged();
			}
		}

		public string Poznamky { get; set; }

		public string JmenoPracovnikaProStykTelleza
		{
			get
			{
				return _jmenoPracovnikaProStykTelleza;
			}
			set
			{
				_jmenoPracovnikaProStykTelleza = value;
				OnPropertyChanged();
			}
		}

		public string OsobaOdpovednaZaPodpisSmlouvy
		{
			get { return _osobaOdpovednaZaPodpisSmlouvy; }
			set
			{
				_osobaOdpovednaZaPodpisSmlouvy = value;
				OnPropertyChanged();
			}
		}

		public OrderStatus OrderStatus
		{
			get { return _orderStatus; }
			set
			{
				_orderStatus = value;
				OnPropertyChanged();
			}
		}

		public double CenaZakazky
		{
			get { return _cenaZakazky; }
			set
			{
				_cenaZakazky = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Folder name made from the client name and OrderId: NazevZadatele "Klient" and OrderId
		/// "ab12" give "Klient_ab12". Zadavatel must not be null when this is read.
		/// </summary>
		public string DokumentRootSlozka => $"{Zadavatel.NazevZadatele}_{OrderId}";

		[Required]
		public Person VedouciZakazky { get; set; }

		public Zadavatel Zadavatel
		{
			get
			{
				return _zadavatel;
			}
			set
			{
				_zadavatel = value;
				OnPropertyChanged();
			}
		}

		public Produkt Produkt
		{
			get
			{
				return _produkt;
			}
			set
			{
				_produkt = value;
				OnPropertyChanged();
			}
		}

		public Vyrobce Vyrobce
		{
			get
			{
				return _vyrobce;
			}
			set
			{
				_vyrobce = value;
				OnPropertyChanged();
			}
		}

		[Required]
		public string NazevZakazky
		{
			get
			{
				return _nazevZakazky;
			}
			set
			{
				_nazevZakazky = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Assigns the twelve values by reference, so this order then shares the Zadavatel, Produkt
		/// and Vyrobce objects of o. Documents, permissions and VedouciZakazky stay as they were.
		/// </summary>
		public void Fill(Order o)
		{
			DatumPrijeti = o.DatumPrijeti;
			Zadavatel = o.Zadavatel;
			Produkt = o.Produkt;
			Vyrobce = o.Vyrobce;
			OrderId = o.OrderId;
			PozadovaneDatumDokonceni = o.PozadovaneDatumDokonceni;
			OrderStatus = o.OrderStatus;
			NazevZakazky = o.NazevZakazky;
			CenaZakazky = o.CenaZakazky;
			JmenoPracovnikaProStykTelleza = o.JmenoPracovnikaProStykTelleza;
			OsobaOdpovednaZaPodpisSmlouvy = o.OsobaOdpovednaZaPodpisSmlouvy;
			Poznamky = o.Poznamky;
		}
		/// <summary>
		/// Copies the twelve values through CloneExtensions GetClone, so editing the copy's client,
		/// product or maker leaves this order alone. The copy keeps OrderId but has the
		/// constructor's empty documents and permissions and no VedouciZakazky.
		/// </summary>
		public Order CloneForEdit()
		{
			return new Order()
			{
				DatumPrijeti = DatumPrijeti.GetClone(),
				Zadavatel = Zadavatel.GetClone(),
				Produkt = Produkt.GetClone(),
				Vyrobce = Vyrobce.GetClone(),
				OrderId = OrderId.GetClone(),
				PozadovaneDatumDokonceni = PozadovaneDatumDokonceni.GetClone(),
				OrderStatus = OrderStatus.GetClone(),
				NazevZakazky = NazevZakazky.GetClone(),
				CenaZakazky = CenaZakazky.GetClone(),
				JmenoPracovnikaProStykTelleza = JmenoPracovnikaProStykTelleza.GetClone(),
				OsobaOdpovednaZaPodpisSmlouvy = OsobaOdpovednaZaPodpisSmlouvy.GetClone(),
				Poznamky = Poznamky.GetClone()
			};
		}
	}
}
