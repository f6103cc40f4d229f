/*
 * Stored client entity with contact details and an Adresa created empty in the constructor; only
 * NazevZadatele raises change notification.
 */
using MisaFen.Annotations;
using LiteDB;

using System.Linq;

namespace MisaFen.Model
{
    public class Zadavatel : BaseModel
    {
        private string _nazevZadatele;

        public Zadavatel()
        {
            AdresaZadatele = new Adresa();        
        }

        [BsonIgnore]
        public string Iniciala
        {
            // A null name gives an empty string, while an empty name makes First throw
            // InvalidOperationException; no notification is raised for Iniciala when the name
            // changes.
            get { return $"{NazevZadatele?.First()}"; }
        }

        public string NazevZadatele
        {
            get => _nazevZadatele;
            set
            {
                _nazevZadatele = value;
                OnPropertyChanged("NazevZadatele");
            }
        }

        public Adresa AdresaZadatele { get; set; }
        
        public string TelefonZadatele { get; set; }        

        public string FaxZadatele { get; set; }

        public string EmailZadavatele { get; set; }

        public int Ico { get; set; }

        public string Dic { get; set; }

        public override string ToString()
        {
            return NazevZadatele;
        }
    }
}
