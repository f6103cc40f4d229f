/*
 * Stores, lists, removes and finds people in LiteDB, looking them up by user name or by personal
 * identifier.
 */
using System;
using System.Collections.Generic;
using DataAcess;
using MisaFen.Annotations;
using MisaFen.Model;

namespace MisaFen.Manager
{
	public class PersonManager
	{
		/// <summary>
		/// AddOrUpdate inserts a new person or replaces the stored one. A null argument throws
		/// before any database call.
		/// </summary>
		public void UlozAktualizujOsobu([NotNull] Person p)
		{
			if (p == null)
				throw new ArgumentNullException(nameof(p));
			DbContext.Session.AddOrUpdate(p);
		}

		public IEnumerable<Person> DejVsechnyOsoby()
		{
			return DbContext.Session.All<Person>();
		}

		public void OdeberOsobu([NotNull] Person p)
		{
			if (p == null)
				throw new ArgumentNullException(nameof(p));

			DbContext.Session.Delete(p);
		}

		public Person DejOsobu(string uzivatelskeJmeno)
		{
			return DbContext.Session.FindOne<Person>(person => person.UzivatelskeJmeno.Equals(uzivatelskeJmeno));
		}

		public Person DejOsobuIdentifikator(string osobniIdentifikator)
		{
			return DbContext.Session.FindOne<Person>(person => person.IdentifikatorOsoby.Equals(osobniIdentifikator));
		}

		public static string GenerujGUID()
		{
			return Guid.NewGuid().ToString();
		}

        /// <summary>
        /// The two indexes match the fields that DejOsobu and DejOsobuIdentifikator filter on.
        /// DocumentManager also looks up people by IdentifikatorOsoby when it resolves permissions.
        /// </summary>
        public static void CreateIndex()
        {
            //index
            DbContext.Session.CreateIndex<Person>(person => person.IdentifikatorOsoby);
            DbContext.Session.CreateIndex<Person>(person => person.UzivatelskeJmeno);
        }
    }
}
