using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DataAcess
{
    /// <summary>
    /// This is the data-access contract. Each T maps to its own collection, and T must be a class
    /// with a parameterless constructor so documents can be materialized. Disposing is part of the
    /// contract so callers can use a using block.
    /// </summary>
    public interface IRepository : IDisposable
    {
        /// <summary>
        /// Smaže elementy v kolekci podle podmínky
        /// </summary>
        /// <param name="expression">Podle čeho mazat</param>
        void Delete<T>(Expression<Func<T, bool>> expression) where T : class, new();

        /// <summary>
        /// Odstraní objekty podle objektu, pokud '<see cref="T"/>' nebyl nalezen v kolekci, je vyhozena výjimka
        /// </summary>
        /// <param name="item">Objekt</param>
        void Delete<T>(T item) where T : class, new();

        /// <summary>
        /// Smaže celou kolekci
        /// </summary>
        void DeleteAll<T>() where T : class, new();

        /// <summary>
        /// Hledá '<see cref="T"/>' podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        T FindOne<T>(Expression<Func<T, bool>> expression) where T : class, new();

        /// <summary>
        /// Hledá '<see cref="T"/>' podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        /// <param name="skip">Přeskoč co, pokud je nalezeno více</param>
        /// <param name="limit">Počet změn co vrácených</param>
        IEnumerable<T> Find<T>(Expression<Func<T, bool>> expression, int skip = 0, int limit = int.MaxValue) where T : class, new();

        /// <summary>
        /// Vrací seznam '<see cref="T"/>' v kolekci
        /// </summary>
        IEnumerable<T> All<T>() where T : class, new();

        /// <summary>
        /// Vrací seznam '<see cref="T"/>' v kolekci a doplní informace o objektu pomocí includu
        /// </summary>
        /// <param name="includeExpression">Vnitřní dokument includu do kterého se informace doplní</param>
        IEnumerable<T> All<T, TK>(Expression<Func<T, TK>> includeExpression) where T : class, new();

        /// <summary>
        /// Uloží '<see cref="T"/>' do kolekce, pokud objekt <see cref="T"/> má ID tak se neuloží
        /// </summary>
        /// <param name="item">Informace to kolekce</param>
        void Add<T>(T item) where T : class, new();

        /// <summary>
        /// Aktualizuje '<see cref="T"/>' v kolekci, musí mít '<see cref="T"/>' ID
        /// </summary>
        /// <param name="item">Informace do kolekce jaké</param>
        void Update<T>(T item) where T : class, new();

        /// <summary>
        /// Pokud spojení '<see cref="T"/>' jedinečné(ID nebo index) neexistuje uloží jinak aktualizuje
        /// </summary>
        void AddOrUpdate<T>(T item) where T : class, new();

        /// <summary>
        /// Pokud spojení '<see cref="T"/>' jedinečné(ID nebo index) neexistuje uloží jinak aktualizuje
        /// </summary>
        void AddOrUpdate<T>(IEnumerable<T> item) where T : class, new();

        /// <summary>
        /// Uloží iteraci '<see cref="T"/>' do kolekce
        /// </summary>
        void Add<T>(IEnumerable<T> items) where T : class, new();

        /// <summary>
        /// Hledá zda '<see cref="T"/>' existuje podle lambda výrazu
        /// </summary>
        /// <param name="expression">Lambda výraz</param>
        bool Exist<T>(Expression<Func<T, bool>> expression) where T : class, new();

        /// <summary>
        /// Načte požadované '<see cref="T"/>' podle ID včetně referencí
        /// </summary>
        /// <param name="path">Cesta k '<see cref="T"/>' </param>
        /// <param name="id">ID</param>
        /// <example>
        /// kniha.Repository.<see cref="LazyLoad"/>>("autor", kniha.Id);
        /// </example>
        T LazyLoad<T>(string path, int id) where T : class, new();

        /// <summary>
        /// Načte požadované '<see cref="T"/>' včetně referencí
        /// </summary>
        /// <param name="path">Cesta k '<see cref="T"/>'</param>
        /// <param name="co">Što budem hledat</param>
        /// <example>
        /// kniha.Repository.<see cref="LazyLoad"/>>("autor", kniha);
        /// </example>
        T LazyLoad<T>(string path, T co) where T : class, new();

        /// <summary>
        /// Načte požadované '<see cref="T"/>' včetně referencí
        /// </summary>
        /// <param name="co">Parametr '<see cref="T"/>' co zobrazit</param>
        /// <param name="kdo">Podle čeho filtrovat v '<see cref="T"/>'</param>
        /// <example>
        /// kniha.Repository.<see cref="LazyLoad"/>>(x => x.Autor, kniha);
        /// </example>
        T LazyLoad<T, K>(Expression<Func<T, K>> co, T kdo) where T : class, new();

        /// <summary>
        /// Vytvoří index spojení informací. <see cref="CreateIndex{T}"/>()
        /// </summary>
        bool CreateIndex<T>(Expression<Func<T, object>> co) where T : class, new();

        /// <summary>
        /// Vrací počet '<see cref="T"/>' v kolekci
        /// </summary>
        /// <param name="co">'<see cref="T"/>' kolekce</param>
        int Count<T>(Expression<Func<T, bool>> co) where T : class, new();
    }
}
