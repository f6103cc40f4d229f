/*
 * Static holder for the shared GSetting: Setting stays null until NactiNastaveni runs, and that
 * call throws InvalidOperationException when no GSetting is stored.
 */
using System.Linq;
using DataAcess;
using LiteDB;

namespace MisaFen.Model
{
    public static class GlobalSettings
    {

        public static GSetting Setting { get; private set; }

        public static void NactiNastaveni()
        {
            Setting = DbContext.Session.All<GSetting>().First();
        }

        public static void UlozNastaveni()
        {
            DbContext.Session.AddOrUpdate(Setting);
        }
    }
}
