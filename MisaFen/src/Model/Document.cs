/*
 * Document record holding its revisions and a permissions map, with computed members for binding:
 * the current revision, a text summary and a view of the revisions sorted newest first. The
 * current revision is looked up on every read, and that lookup can flag the newest revision as
 * current.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using MisaFen.Annotations;
using MisaFen.View.Convertors;
using LiteDB;
using System.Collections.Generic;
using System.Windows.Threading;

namespace MisaFen.Model
{
    public class Document : BaseModel
    {
        private string _interniCasPosledniModifikace;
        private CollectionViewSource _revizeCollectionView;


        /// <summary>
        /// Both collections start empty, so a new document can be bound and enumerated before any
        /// revision exists.
        /// </summary>
        public Document()
        {
            ListRevisions = new ObservableCollection<Revize>();
            Permissions = new Dictionary<string, Opravneni>();
        }

        public string InterniCasPosledniModifikace
        {
            get => _interniCasPosledniModifikace;
            // There is no equality check, so every assignment raises notifications for this
            // property and for Info.
            set
            {
                _interniCasPosledniModifikace = value;
                OnPropertyChanged("InterniCasPosledniModifikace");
                OnPropertyChanged("Info");
            }
        }

        public string Name { get; set; }
        public DateTime DateTimeInsert { get; set; }
        public string TypeDocument { get; set; }
        public string RootFolder { get; set; }

        public string IdDokument { get; set; }

        [BsonIgnore]
        public Revize AktualniRevize
        {
            get => NajdiAktualniRevize();
        }

        [BsonIgnore]
        public string Info
        {
            get
            {
                // With no revisions, the null-conditional chain leaves the insert date and the
                // author blank, and the size is formatted from 0.
                return string.Format("{0}\nPrvní vložení: {1}\nVložení aktuální revize: {2}\n" +
                                     "Typ: {3}\nVelikost: {4}\nAutor poslední verze: {5}",
                                      Name, DateTimeInsert, AktualniRevize?.DatumVlozeni,
                                      TypeDocument, BytesToMbGbTb.SizeSuffix(AktualniRevize?.Velikost ?? 0), AktualniRevize?.AutorRevize?.CeleJmeno);
            }
        }

        [BsonIgnore]
        public CollectionViewSource RevizeCollectionView
        {
            get
            {
                // Each read builds a new source sorted descending by DatumVlozeni, replacing
                // whatever the setter stored.
                _revizeCollectionView = new CollectionViewSource { Source = ListRevisions };
                _revizeCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("DatumVlozeni", System.ComponentModel.ListSortDirection.Descending));
                return _revizeCollectionView;
            }
            set { _revizeCollectionView = value; }
        }

        public ObservableCollection<Revize> ListRevisions { get; set; }

        public Dictionary<string, Opravneni> Permissions { get; set; }

        private Revize NajdiAktualniRevize()
        {
            // SingleOrDefault throws InvalidOperationException when more than one revision is
            // flagged current.
            var aktRevize = ListRevisions.SingleOrDefault(revize => revize.Aktualni);
            // When none is flagged, the newest by DatumVlozeni is taken and flagged, so reading
            // this changes the data; an empty list returns null.
            if (aktRevize == null && ListRevisions.Count > 0)
            {
                aktRevize = ListRevisions.OrderByDescending(revize => revize.DatumVlozeni).First();
                aktRevize.Aktualni = true;
            }
            return aktRevize;
        }
    }
}
