/*
 * Company address with street, house number, city and postal code, rendered as one line by
 * ToString.
 */
namespace MisaFen.Model
{
    /// <summary>
    /// Adresa firmy pro obalku a hlavicku faktury
    /// </summary>
    public class Adresa : BaseModel
    {
        /// <summary>
        /// Ulice
        /// </summary>
        public string Ulice { get; set; }
        /// <summary>
        /// Město
        /// </summary>
        public string Mesto { get; set; }
        /// <summary>
        /// PSČ
        /// </summary>
        public int Psc { get; set; }
        /// <summary>
        /// Číslo popisné
        /// </summary>
        public string Cp { get; set; }

        public override string ToString()
        {
            // Street Main, Cp 5, city Town and Psc 12345 give "Main 5, Town, 12345"; Psc is an
            // int, so it prints as a bare number.
            return $"{Ulice} {Cp}, {Mesto}, {Psc}";
        }
    }
}
