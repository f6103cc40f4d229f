/*
 * Builds a new document under an order's root folder from a local file, with that file as its
 * first revision, authored by the signed-in user.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MisaFen.Model;

namespace MisaFen.Factory
{
    public class DocumentFactory
    {
        private readonly string _korenovaSlozka;

        public DocumentFactory(string korenovaSlozka)
        {
            _korenovaSlozka = korenovaSlozka;
        }

        public async Task<Document> CreateDocument(string cestaKsouboru)
        {
            var revize = await new RevizeFactory().CreateRevision(cestaKsouboru, _korenovaSlozka, AuthUser.Uzivatel);
            var document = new Document
            {
                Name = revize.NazevSouboruRevize,
                TypeDocument = revize.TypeDocument,
                DateTimeInsert = revize.DatumVlozeni,
                RootFolder = _korenovaSlozka,
                IdDokument = Guid.NewGuid().ToString()
            };
            document.ListRevisions.Add(revize);
            return document;
        }
    }
}
