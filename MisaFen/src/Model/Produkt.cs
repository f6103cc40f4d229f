/*
 * Stored product record of plain string fields; none of them raise PropertyChanged, so bound views
 * do not see edits made in code.
 */
namespace MisaFen.Model
{
    public class Produkt : BaseModel
    {
        public string NazevProduktu { get; set; }

        public string StandardniKlasifikaceProdukceProduktu { get; set; }

        public string DruhVyroby { get; set; }

        public string TechnickyPozadavekShody { get; set; }

        public string PopisRozsahuCertifikace { get; set; }

        public string UdajeOCertifikaciProduktu { get; set; }

    }
}
