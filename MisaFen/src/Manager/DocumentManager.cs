/*
 * Handles documents across the LiteDB session and the remote file server: it uploads and deletes
 * revision files, edits per-person permissions and saves documents. Saves use
 * InterniCasPosledniModifikace as a concurrency token. The token must still match the stored value
 * before an update, and each save replaces it with a new GUID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataAcess;
using MisaFen.Annotations;
using MisaFen.Helper;
using MisaFen.Model;

namespace MisaFen.Manager
{
	public class DocumentManager
	{
		/// <summary>
		/// The parameterless constructor leaves this null, so members that read it then throw.
		/// Members that take documents as arguments still work.
		/// </summary>
		private readonly Document _zpracovavanyDokument;

		public DocumentManager(Document zpracovavanyDokument)
		{
			_zpracovavanyDokument = zpracovavanyDokument;
		}

		public DocumentManager()
		{
		}

		/// <summary>
		/// Uploads from OriginalCesta to CestaKsouboru first, so a failed upload leaves the list
		/// unchanged. The new revision is not saved to the database here.
		/// </summary>
		public async Task PridejRevizi(Revize novaRevize)
		{
			await FilesWorking.CopyFileToFtp(novaRevize.OriginalCesta, novaRevize.CestaKsouboru);
			_zpracovavanyDokument.ListRevisions.Add(novaRevize);
		}

		/// <summary>
		/// Deletes the server file, then removes the revision from the list and saves. That save
		/// throws if the stored document changed after it was loaded.
		/// </summary>
		public async Task OdstranitRevizi(Revize novaRevize)
		{
			await FilesWorking.DeleteFileAsync(novaRevize.CestaKsouboru);
			_zpracovavanyDokument.ListRevisions.Remove(novaRevize);
			UpdateDocument(_zpracovavanyDokument);
		}

		public async Task VymazDokument()
		{
			// Smazání fyzických souborů revizí.
			foreach (var revize in _zpracovavanyDokument.ListRevisions)
			{
				await FilesWorking.DeleteFileAsync(revize.CestaKsouboru);
			}
			DbContext.Session.Delete(_zpracovavanyDokument);
		}

		/// <summary>
		/// With vymazatZeServeru false only the database records are deleted. The path map is built
		/// first, so a repeated source path stops the call before any file goes.
		/// </summary>
		public async void VymazDokumenty(List<Document>listDokumentu, bool vymazatZeServeru = true)
		{
			// Smazání fyzických souborů revizí.
			if(vymazatZeServeru)
				await FilesWorking.DeleteFileAsync(GenerujCestyKsouborum(listDokumentu));

			foreach(Document d in listDokumentu)
				DbContext.Session.Delete(d);
		}

		public void PridejAktualizujOpravneni(Person person, Opravneni opravneni)
		{
			PridejAktualizujOpravneni(person.IdentifikatorOsoby, opravneni);
		}

		/// <summary>
		/// An existing entry is overwritten, or removed when the new right is BEZ_OPRÁVNĚNÍ. A missing
		/// entry is added with any value, BEZ_OPRÁVNĚNÍ included. Nothing is saved until UpdateDocument
		/// runs.
		/// </summary>
		public void PridejAktualizujOpravneni(string osobniIdentifikator, Opravneni opravneni)
		{
			if (_zpracovavanyDokument.Permissions.ContainsKey(osobniIdentifikator))
			{
				if (opravneni == Opravneni.BEZ_OPRÁVNĚNÍ)
				{
					_zpracovavanyDokument.Permissions.Remove(osobniIdentifikator);
					return;
				}
				_zpracovavanyDokument.Permissions[osobniIdentifikator] = opravneni;
			}
			else
			{
				_zpracovavanyDokument.Permissions.Add(osobniIdentifikator, opravneni);
			}
		}

		public List<KeyValuePair<Person, Opravneni>> NactiOpravneneOsobyOpravneni()
		{
			var seznamKeyValue = new List<KeyValuePair<Person, Opravneni>>();
			foreach (var oPermission in _zpracovavanyDokument.Permissions)
			{
				seznamKeyValue.Add(
					new KeyValuePair<Person, Opravneni>(DbContext.Session.FindOne<Person>(person => person.IdentifikatorOsoby == oPermission.Key), oPermission.Value));
			}

			return seznamKeyValue;
		}

		/// <summary>
		/// A document loaded before someone else saved it still holds the older token and gets
		/// false. A document not yet in the database passes.
		/// </summary>
		public bool OverAktualnostDokumentu(Document overovany)
		{
			var documentOriginal = DbContext.Session.FindOne<Document>(document => document.Id == overovany.Id);
			if (documentOriginal == null) // Pokud nebyl prvek nalezen, je to nový prvek - není co aktualizovat
				return true;
			return documentOriginal.InterniCasPosledniModifikace == overovany.InterniCasPosledniModifikace;
		}

        public static void CreateIndex()
        {
            //index
            DbContext.Session.CreateIndex<Document>(document => document.Id);
        }

		public void UpdateDocument([NotNull]Document doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));
            // The check must come before the token is replaced. The new GUID is also set on the
            // caller's object, which keeps that object current for its next save.
            if (!OverAktualnostDokumentu(doc))
                throw new Exception(@"Dokument, který se pokoušíte modifikovat byl v databázi změněn jiným uživatelem.");

            doc.InterniCasPosledniModifikace = Guid.NewGuid().ToString();
			DbContext.Session.Update(doc);
		}

		public void UpdateDocument()
		{
			if (_zpracovavanyDokument == null )
				throw new InvalidOperationException(@"Není nastaven žádný dokument.");
			UpdateDocument(_zpracovavanyDokument);
		}



		/// <summary>
		/// Runs no freshness check but still sets the first token.
		/// </summary>
		public void AddDocument([NotNull] Document doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));
			doc.InterniCasPosledniModifikace = Guid.NewGuid().ToString();
			DbContext.Session.Add(doc);
		}

		public void AddOrUpdateDocument([NotNull] Document doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));
		    if (!OverAktualnostDokumentu(doc))
		        throw new Exception(@"Dokument, který se pokoušíte modifikovat byl v databázi změněn jiným uživatelem.");

            doc.InterniCasPosledniModifikace = Guid.NewGuid().ToString();
            DbContext.Session.AddOrUpdate(doc);
		}

		/// <summary>
		/// Unlike the single-document overload, this one runs no freshness check. Each document
		/// just gets a new token before one batch AddOrUpdate.
		/// </summary>
		public void AddOrUpdateDocument([NotNull] List<Document> doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));

			doc.ForEach(document =>
			{
				document.InterniCasPosledniModifikace = Guid.NewGuid().ToString();
            });
			

			DbContext.Session.AddOrUpdate<Document>(doc);
		}

		public async Task DownloadDocument(string cilovaAdresa)
		{
			if (_zpracovavanyDokument == null)
				throw new InvalidOperationException(@"Není nastaven žádný dokument.");

			AuthUser.OverOpravneni(_zpracovavanyDokument, Opravneni.ČTENÍ);

			await FilesWorking.DownloadFile(_zpracovavanyDokument.AktualniRevize.CestaKsouboru, cilovaAdresa);
		}

		/// <summary>
		/// Sets Aktualni on each revision by Revize.Equals, so with unique IdRevize exactly one
		/// becomes current. Passing a revision that is not in the list leaves none current.
		/// </summary>
		public void OznacJakoAktualniRevizi(Revize revize)
		{
			if (_zpracovavanyDokument == null)
				throw new InvalidOperationException(@"Není nastaven žádný dokument.");
			foreach (var rev in _zpracovavanyDokument.ListRevisions)
			{
				rev.Aktualni = rev.Equals(revize);
			}
		}

		public async Task NahrajSouboryNaServer(List<Document> seznamDokumentu, Action<double> procenta, Action<string>nazev)
		{
			await FilesWorking.CopyFilesToFtp(GenerujCestyKsouborum(seznamDokumentu), procenta, nazev);
		}

		public async Task SmazDokumentyZeServeru(List<Document> seznamNovychDokumentu)
		{
			await FilesWorking.DeleteFileAsync(GenerujCestyKsouborum(seznamNovychDokumentu));
		}
		public async Task SmazDokumentyZeServeruTry(List<Document> seznamNovychDokumentu)
		{
			await FilesWorking.DeleteFileAsyncTry(GenerujCestyKsouborum(seznamNovychDokumentu));
		}

		/// <summary>
		/// Maps each revision's local OriginalCesta to its server CestaKsouboru across all given
		/// documents. For example, documents with two and three revisions give five entries.
		/// Dictionary.Add throws on a repeated or null source path.
		/// </summary>
		public static Dictionary<string, string> GenerujCestyKsouborum(List<Document> soubory)
		{
			var cesty = new Dictionary<string, string>();
			foreach (var dokument in soubory)
			{
				foreach (var revize in dokument.ListRevisions)
				{
					cesty.Add(revize.OriginalCesta, revize.CestaKsouboru);
				}
			}
			return cesty;
		}
	}
}
