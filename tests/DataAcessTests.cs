/*
 * Checks the DbContext session against a LiteDB file whose path is new for every test, because
 * xUnit builds a fresh class instance per test; the constructor initialises DbContext on that file
 * and Dispose deletes it. The single test calls the session in sequence (insert, index, queries,
 * reference loading, update, delete, count), and each step relies on the rows the earlier steps
 * left. It ends by checking that plain LiteDB, opened without a password, cannot read the file.
 */
using System;
using System.IO;
using System.Linq;
using DataAcess;
using LiteDB;
using Xunit;

namespace MisaFen.Tests
{
    public class Kniha
    {
        [BsonId] public int Id { get; set; }
        public string Nazev { get; set; }
        public int Rok { get; set; }
        /// <summary>
        /// This is stored as a reference into the Autor collection. The author is therefore added
        /// first so that it has an Id, and its Jmeno comes back only through an include (All with a
        /// selector) or LazyLoad.
        /// </summary>
        [BsonRef("Autor")] public Autor Autor { get; set; }
        public override bool Equals(object obj) => obj is Kniha k && k.Id == Id;
        public override int GetHashCode() => Id;
    }

    public class Autor
    {
        [BsonId] public int Id { get; set; }
        public string Jmeno { get; set; }
    }

    public class DataAcessTests : IDisposable
    {
        private readonly string _soubor = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public DataAcessTests() => DbContext.Init(_soubor);

        public void Dispose() => File.Delete(_soubor);

        [Fact]
        public void SessionWorksOnPasswordProtectedFile()
        {
            var db = DbContext.Session;
            var autor = new Autor { Jmeno = "Čapek" };
            db.Add(autor);
            db.Add(new[] { new Kniha { Nazev = "RUR", Rok = 1920, Autor = autor }, new Kniha { Nazev = "Krakatit", Rok = 1924, Autor = autor } });
            Assert.True(db.CreateIndex<Kniha>(k => k.Rok));

            var rur = db.FindOne<Kniha>(k => k.Nazev == "RUR");
            Assert.Equal(1920, rur.Rok);
            // Only Krakatit (1924) is later than 1921; RUR is 1920.
            Assert.Equal(new[] { "Krakatit" }, db.Find<Kniha>(k => k.Rok > 1921).Select(k => k.Nazev));
            Assert.Equal(2, db.All<Kniha>().Count());
            Assert.Equal("Čapek", db.All<Kniha, Autor>(k => k.Autor).First().Autor.Jmeno);
            Assert.Equal("Čapek", db.LazyLoad<Kniha, Autor>(k => k.Autor, rur).Autor.Jmeno);
            Assert.True(db.Exist<Kniha>(k => k.Rok == 1924));
            Assert.Equal(1, db.Count<Kniha>(k => k.Rok < 1921));

            // After this update RUR is 1921, so one book matches Rok == 1921. AddOrUpdate with Id
            // 0 inserts a third book.
            rur.Rok = 1921;
            db.Update(rur);
            db.AddOrUpdate(new Kniha { Nazev = "Válka s mloky", Rok = 1936 });
            Assert.Equal(1, db.Count<Kniha>(k => k.Rok == 1921));
            Assert.Equal(3, db.All<Kniha>().Count());

            db.Delete(rur);
            Assert.Null(db.FindOne<Kniha>(k => k.Nazev == "RUR"));
            // Assert.Throws needs exactly System.Exception here, so a second delete of the same
            // entity must fail with that base type.
            Assert.Throws<Exception>(() => db.Delete(rur));
            // This removes only Válka s mloky (1936), which leaves Krakatit.
            db.Delete<Kniha>(k => k.Rok > 1930);
            Assert.Equal(new[] { "Krakatit" }, db.All<Kniha>().Select(k => k.Nazev));
            db.DeleteAll<Kniha>();
            Assert.Empty(db.All<Kniha>());

            Assert.ThrowsAny<Exception>(() => new LiteDatabase($"Filename={_soubor}").GetCollection<Autor>().Count());
        }
    }
}
