/*
 * Stored entity pairing a CisloNormy value with a Popis text.
 */
using MisaFen.Annotations;
using LiteDB;

namespace MisaFen.Model
{
    public class Norma : BaseModel
    { 
        public string CisloNormy { get; set; }

        public string Popis { get; set; }
    }
}
