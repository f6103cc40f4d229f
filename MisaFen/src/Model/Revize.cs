/*
 * Describes one stored file revision: its server path, source path, dates, author, size, hash and
 * whether it is the current one. Equality and hashing rest on IdRevize.
 */
using System;
using MisaFen.Annotations;
using LiteDB;

namespace MisaFen.Model
{
	public class Revize: BaseModel
	{
		private bool _aktualni;

		public string NazevSouboruRevize { get; set; }

		public string CestaKsouboru { get; set; }

		public DateTime DatumVlozeni { get; set; }

		public DateTime DatumPosledniModifikaceSouboru { get; set; }

		public DateTime DatumVytvoreniSouboru { get; set; }

		public string Komentar { get; set; }

		public Person AutorRevize { get; set; }

		public double Velikost { get; set; }

		public string IdRevize { get; set; }
		
		public string HashSHA1 { get; set; }

		public string OriginalCesta { get; set; }

		public string TypeDocument { get; set; }
        
		public bool Aktualni
		{
			get { return _aktualni; }
			// Raises a change notification so a bound view shows which revision is current.
			set { _aktualni = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Two revisions are equal only when BaseModel's Equals also holds and IdRevize matches by
		/// ordinal comparison. Two null IdRevize values count as a match.
		/// </summary>
		protected bool Equals(Revize other)
		{
			return base.Equals(other) && string.Equals(IdRevize, other.IdRevize);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj.GetType() == GetType() && Equals((Revize) obj);
		}

		public override int GetHashCode()
		{
			return (base.GetHashCode()*397) ^ (IdRevize != null ? IdRevize.GetHashCode() : 0);
		}
	}
}
