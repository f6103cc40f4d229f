using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataAcess;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.ViewModel;
using Xunit;

namespace MisaFen.Tests
{
    public class FtpTests : Prostredi
    {
        public FtpTests() => SpustFtp();

        [Fact]
        public async Task J9_DownloadDocumentToChosenFolder()
        {
            var zakazka = NovaZakazka("Most", Uzivatel, Opravneni.ČTENÍ);
            var dokument = await NovyDokument(zakazka, "vykres.pdf", Uzivatel, Opravneni.ČTENÍ);
            AuthUser.Login("novak", Heslo);
            var cil = Path.Combine(Slozka, "stazeno.pdf");

            await new DocumentManager(dokument).DownloadDocument(cil);

            Assert.Equal("obsah vykres.pdf", File.ReadAllText(cil));
        }

        [Fact]
        public async Task J11_DeleteDocumentFromOrderDetail()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var zustava = await NovyDokument(zakazka, "zustava.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
            var dokument = await NovyDokument(zakazka, "smazat.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
            var detail = new OrderDetailViewModel(zakazka);
            detail.SelecteDocument = detail.Order.DokumentyCollection.Single(d => d.Name == "smazat.txt");

            detail.OdstranitDokumentCommand.Execute(null);

            Cekej(() => !File.Exists(NaServeru(dokument.AktualniRevize.CestaKsouboru)) && DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id) == null);
            Assert.True(File.Exists(NaServeru(zustava.AktualniRevize.CestaKsouboru)));
            Assert.Equal(new[] { zustava.Id }, new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Admin).DokumentyCollection.Select(d => d.Id));
        }
    }
}
