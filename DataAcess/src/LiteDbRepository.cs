using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Security;

namespace DataAcess
{
    /// <summary>
    /// Every operation opens the database file, runs one call and closes it again. No connection
    /// outlives a method, so concurrent callers each open their own.
    /// </summary>
    public class LiteDbRepository : IRepository
    {
        /// <summary>
        /// It is null when the parameterless constructor is used.
        /// </summary>
        private readonly SecureString _connectionString;

        public LiteDbRepository()
        {

        }

        public LiteDbRepository(SecureString connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Smaže elementy v kolekci podle podmínky
        /// </summary>
        /// <param name="expression">Podle čeho mazat</param>
        public void Delete<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            // The SecureString is turned back into a plain string on each call because
            // LiteDatabase takes the connection string as text.
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // Deletes every document matching the predicate. Zero matches is not an error
                // here, unlike Delete(item).
                db.GetCollection<T>().DeleteMany(expression);
            }
        }

        /// <summary>
        /// Načte požadovaný objekt podle ID včetně referencí
        /// </summary>
        /// <param name="path">Cesta k co</param>
        /// <param name="id">ID</param>
        public T LazyLoad<T>(string path, int id) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The string names the reference field to fill in, e.g. "autor". The id is matched
                // against the document's int _id.
                return db.GetCollection<T>().Include(path).FindById(id);
            }
        }

        /// <summary>
        /// Načte požadovaný objekt včetně referencí
        /// </summary>
        /// <param name="path">Cesta k co</param>
        /// <param name="co">Što budem hledat</param>
        public T LazyLoad<T>(string path, T co) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The lookup is by the object's id, the key that the models' Equals compares.
                return db.GetCollection<T>().Include(path).FindById(db.Mapper.ToDocument(co)["_id"]);
            }
        }

        /// <summary>
        /// Načte požadovaný objekt včetně referencí
        /// </summary>
        /// <param name="co">Parametr co zobrazit</param>
        /// <param name="kdo">Podle čeho filtrovat v co</param>
        public T LazyLoad<T, K>(Expression<Func<T, K>> co, T kdo) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The include is given as a member expression instead of a field-name string.
                return db.GetCollection<T>().Include(co).FindById(db.Mapper.ToDocument(kdo)["_id"]);
            }
        }

        /// <summary>
        /// Odstraní objekty podle objektu, pokud objekt nebyl nalezen v kolekci, je vyhozena výjimka
        /// </summary>
        /// <param name="item">Objekt</param>
        public void Delete<T>(T item) where T : class, new()
        {
            // This rejects null before any database file is opened.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            else
            {
                using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
                {
                    // The document is deleted by the object's id. If nothing matched, the call
                    // throws instead of returning quietly.
                    if (!db.GetCollection<T>().Delete(db.Mapper.ToDocument(item)["_id"]))
                    {
                        throw new Exception("Odstranění item se nezdařilo");
                    }
                }
            }
        }

        /// <summary>
        /// Smaže celou kolekci
        /// </summary>
        public void DeleteAll<T>() where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // This drops the collection named after the type's simple name, which is the name
                // GetCollection<T>() uses by default. Two types with the same name in different
                // namespaces share one collection.
                db.DropCollection(typeof(T).Name);
            }
        }

        /// <summary>
        /// Hledá co podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        /// <param name="skip">Přeskoč co, pokud je nalezeno více</param>
        /// <param name="limit">Počet změn co vrácených</param>
        IEnumerable<T> IRepository.Find<T>(Expression<Func<T, bool>> expression, int skip, int limit)
        {
            // This is an explicit interface implementation, so it is callable only through
            // IRepository. The default skip 0 and limit int.MaxValue come from the interface.
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                return db.GetCollection<T>().Find(expression, skip, limit).ToList();
            }
        }

        /// <summary>
        /// Hledá co podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        public T FindOne<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // This returns null when no document matches.
                return db.GetCollection<T>().FindOne(expression);
            }
        }

        /// <summary>
        /// Seznam co v kolekci
        /// </summary>
        public IEnumerable<T> All<T>() where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                return db.GetCollection<T>().FindAll().ToList();
            }
        }

        /// <summary>
        /// Seznam co v kolekci a doplní informace o objektu od vnitřního co pomocí includu
        /// </summary>
        public IEnumerable<T> All<T, TK>(Expression<Func<T, TK>> includeExpression) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // Referenced documents named by the expression are loaded into each returned item.
                return db.GetCollection<T>().Include(includeExpression).FindAll().ToList();
            }
        }

        /// <summary>
        /// Uloží item do kolekce, pokud 'item',má ID tak se neuloží
        /// </summary>
        /// <param name="item">Informace do kolekce jaké</param>
        public void Add<T>(T item) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // LiteDB assigns the id on insert when the object's id is empty.
                db.GetCollection<T>().Insert(item);
            }
        }

        /// <summary>
        /// Aktualizuje 'item' v kolekci, musí objekt mít ID
        /// </summary>
        /// <param name="item">Informace do kolekce jaké</param>
        public void Update<T>(T item) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The document is located by its id.
                db.GetCollection<T>().Update(item);
            }
        }

        /// <summary>
        /// Pokud spojení 'item' jedinečné(ID nebo index) neexistuje uloží jinak aktualizuje
        /// </summary>
        /// <param name="item">Informace do kolekce jaké</param>
        public void AddOrUpdate<T>(T item) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The document is inserted if no document has its id, and replaced otherwise.
                db.GetCollection<T>().Upsert(item);
            }
        }

        /// <summary>
        /// Pokud spojení 'item' jedinečné(ID nebo index) neexistuje uloží jinak aktualizuje
        /// </summary>
        /// <param name="item">Informace do kolekce jaké</param>
        public void AddOrUpdate<T>(IEnumerable<T> item) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The whole sequence is upserted within a single open database.
                db.GetCollection<T>().Upsert(item);
            }
        }

        /// <summary>
        /// Uloží iteraci do kolekce
        /// </summary>
        /// <param name="items">Informace do kolekce jaké</param>
        public void Add<T>(IEnumerable<T> items) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                db.GetCollection<T>().Insert(items);
            }
        }

        /// <summary>
        /// Hledá zda objekt existuje podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        public bool Exist<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                return db.GetCollection<T>().Exists(expression);
            }
        }

        /// <summary>
        /// Vytvoří index spojení informací
        /// </summary>
        public bool CreateIndex<T>(Expression<Func<T, object>> co) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // The false argument makes the index non-unique, so duplicate values are allowed.
                // The result is true only if the index was newly created.
                return db.GetCollection<T>().EnsureIndex(co, false);
            }
        }



        /// <summary>
        /// Vrací počet počet v kolekci
        /// </summary>
        /// <param name="co">kolekce jaká</param>
        public int Count<T>(Expression<Func<T, bool>> co) where T : class, new()
        {
            using (var db = new LiteDatabase(new NetworkCredential("", _connectionString).Password))
            {
                // Counts only the documents matching the predicate. An empty collection gives 0.
                return db.GetCollection<T>().Count(co);
            }
        }

        /// <summary>
        /// There is nothing to release because every method disposes its own LiteDatabase.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
