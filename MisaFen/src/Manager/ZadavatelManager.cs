/*
 * Saves, lists and checks client records in LiteDB by name.
 */
using System;
using System.Collections.Generic;
using DataAcess;
using MisaFen.Annotations;
using MisaFen.Model;

namespace MisaFen.Manager
{
	public class ZadavatelManager
	{
		public static void UlozAktualizuj([NotNull] Zadavatel p)
		{
			if (p == null)
				throw new ArgumentNullException(nameof(p));
			DbContext.Session.AddOrUpdate(p);
		}

		public static IEnumerable<Zadavatel> DejVsechny()
		{
			return DbContext.Session.All<Zadavatel>();
		}

		/// <summary>
		/// NazevZadatele also starts an order's DokumentRootSlozka folder name.
		/// </summary>
		public static bool Exist(string nazevZadavatele)
		{
			
			return DbContext.Session.Exist<Zadavatel>(zadavatel => zadavatel.NazevZadatele.Equals(nazevZadavatele));
		}
	    /// <summary>
	    /// The index on NazevZadatele serves Exist.
	    /// </summary>
	    public static void CreateIndex()
	    {
	        //index
	        DbContext.Session.CreateIndex<Zadavatel>(zad => zad.NazevZadatele);
	    }
	}
}
