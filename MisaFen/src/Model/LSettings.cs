/*
 * Per-user preferences, such as the remembered user name, which LocalSettings persists in a local
 * LiteDB file.
 */
using LiteDB;
using System.Runtime.CompilerServices;
using MisaFen.Annotations;

namespace MisaFen.Model
{
    public class LSettings : BaseModel
    {
        public string UserName { get; set; }

        public bool PamatovatJmeno { get; set; }

        public string CestaMaindb { get; set; }

    }
}
