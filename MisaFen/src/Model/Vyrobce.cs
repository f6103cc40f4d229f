/*
 * Stored entity with a name and an Adresa, which the constructor creates empty so the address is
 * non-null on a new instance.
 */
using MisaFen.Annotations;
using LiteDB;

namespace MisaFen.Model
{
    public class Vyrobce : BaseModel
    {
        public Vyrobce()
        {
            AdresaVyrobce = new Adresa();               
        }

        public Adresa AdresaVyrobce { get; set; }

        public string NazevVyrobce { get; set; }
    }
}
