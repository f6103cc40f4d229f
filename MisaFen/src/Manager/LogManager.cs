/*
 * Writes and reads the activity log for each order in LiteDB. DejLog returns an order's entries
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAcess;
using MisaFen.Model;

namespace MisaFen.Manager
{
	public class LogManager
	{
		/// <summary>
		/// When false, ZapisLog drops entries without storing them.
		/// </summary>
		public static bool IsEnable { get; set; } = true;

		public static IEnumerable<Log> DejLog(Order zakazka)
		{
			return DbContext.Session.Find<Log>(log => log.Order.OrderId.Equals(zakazka.OrderId)).OrderByDescending(log => log.DateTime);
		}

		public static void ZapisLog(Order zakázka, string aktivita)
		{
			ZapisLog(new Log()
			{
				Order = zakázka,
				PopisAktivity = aktivita
			});
		}

		public static void ZapisLog(Log log)
		{
			if(IsEnable)
			DbContext.Session.Add(log);
		}

	    /// <summary>
	    /// The index on Order.OrderId serves DejLog's filter.
	    /// </summary>
	    public static void CreateIndex()
	    {
	        //index
	        DbContext.Session.CreateIndex<Log>(log => log.Order.OrderId);
	    }
	}
}
