/*
 * Loads and saves LSettings in a LiteDB file under the user's ApplicationData folder, opening and
 * disposing the database on each call.
 */
using LiteDB;
using System;

namespace MisaFen.Model
{
    public class LocalSettings
    {
        private const string DbName = "MISAFENLocalSet.db";

        public static LSettings Setting { get; private set; }

        public static void NactiNastaveni()
        {
            using (var db = new LiteDatabase(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DbName)))
            {
                // With no stored record, a fresh instance with Id 0 is used, and the lookup by Id
                // 1 finds nothing until UlozNastaveni has stored one.
                Setting = db.GetCollection<LSettings>().FindById(1) ?? new LSettings();
            }
        }

        public static void UlozNastaveni()
        {
            using (var db = new LiteDatabase(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DbName)))
            {
                db.GetCollection<LSettings>().Upsert(Setting);
            }
        }
    }
}
