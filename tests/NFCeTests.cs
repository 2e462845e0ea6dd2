/*
 * Runs the monitor's NFC-e jobs against a local SEFAZ substitute opened at Monitora.Endereco. Each
 * test loads the sample company and owns a test certificate for its lifetime. It drops a file with
 * Monitora.Larga and drives one thread step at a time with Monitora.Processa, which waits for the
 * file in a folder and runs the given step on it. The substitute is disposed before the asserts,
 * which only read files the monitor wrote and fields pulled with Monitora.Campo. Each case is
 * judged by the returned cStat and the folder the input file lands in.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using APP.Database.XMLDatabase;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Os trabalhos da NFC-e que o monitor faz com o substituto da SEFAZ, pelos serviços da NFC-e.</summary>
    [Collection("Estado global")]
    public class NFCeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test creates its own store
        /// certificate here and releases it in Dispose.
        /// </summary>
        private readonly CertificadoNaLoja certificado;

        public NFCeTests()
        {
            EmpresaExemplo.Carrega();
            certificado = new CertificadoNaLoja();
        }

        public void Dispose()
        {
            certificado.Dispose();
        }

        /// <summary>NFC-e (modelo 65) de número nNF, com o ICMS no total, que o QR code leva.</summary>
        private static string NFCe(int nNF)
        {
            // Inserting vICMS 1.80 right after the ICMSTot opening tag gives the total a nonzero
            // ICMS, which the QR code test expects to see as vICMS=1.80.
            return EmpresaExemplo.NFe(nNF, modelo: "65").Replace("<ICMSTot><vNF>", "<ICMSTot><vICMS>1.80</vICMS><vNF>");
        }

        /// <summary>Larga o arquivo e a thread EnvioNFCe o envia de Envio\Assinados.</summary>
        private static void Envia(string nome, string conteudo)
        {
            Monitora.Larga(nome, conteudo);
            // Runs only the send step. The file is left in the processing folder until Emite reads
            // the return, so tests that call Envia alone never run LeRetornoEnvio.
            Monitora.Processa(ConfiguracaoEmpresa.PastaAssinados, nome, n => n.EnvioNFCe());
        }

        private static void Emite(string nome, string nfce)
        {
            Envia(nome, nfce);
            // LeRetornoEnvio takes the file from the processing folder where EnvioNFCe put it, so
            // it has to follow Envia.
            Monitora.Processa(ConfiguracaoEmpresa.PastaEnviadoProcessamento, nome, n => n.LeRetornoEnvio());
        }

        private static string Cancelamento(int nNF)
        {
            // Builds an event of type 110111 on the model 65 key of nNF, with state code 35 and a
            // fixed protocol. The same text is used whether or not note nNF was ever authorized.
            return Monitora.Evento("110111", EmpresaExemplo.Chave(nNF, "65"), "35",
                "<descEvento>Cancelamento</descEvento><nProt>135000000000001</nProt><xJust>Venda desfeita pelo consumidor</xJust>");
        }

        /// <summary>
        /// Runs once with no infAdic and once with a complement whose text contains braces, so
        /// emission is also checked with that content inside infNFe.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("<infAdic><infCpl>Troca em {7} dias</infCpl></infAdic>")]
        public void Emissao_AutorizadaComProtocoloEQRCode(string infAdic)
        {
            using (new Sefaz(Monitora.Endereco))
                Emite("1-NFCE-ENV.XML", NFCe(1).Replace("</infNFe>", infAdic + "</infNFe>"));

            Assert.Equal("100", Monitora.Campo("1-NFCE-RETENV.XML", "cStat"));
            Assert.StartsWith("https://www.homologacao.nfce.fazenda.sp.gov.br/", Monitora.Campo("1-NFCE-RETENV.XML", "urlConsulta"));
            // The distribution file is named from the note number plus -procNFe.xml. It must carry
            // a protocol and the same cHashQRCode the return reported.
            string distribuicao = File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "1-procNFe.xml"));
            Assert.Contains("<nProt>", distribuicao);
            Assert.Contains("<cHashQRCode>" + Monitora.Campo("1-NFCE-RETENV.XML", "cHashQRCode") + "</cHashQRCode>", distribuicao);
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "1-NFCE-ENV.XML")));
        }

        [Fact]
        public void EmissaoRepetida_DuplicidadeViraConsultaDaNota()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                Emite("6-NFCE-ENV.XML", NFCe(6));
                // The second emission of number 6 meets the note the first one authorized. The
                // test expects cStat 204 and a consultation file queued back in Envio.
                Emite("6-NFCE-ENV.XML", NFCe(6));
            }

            Assert.Equal("204", Monitora.Campo("6-NFCE-RETENV.XML", "cStat"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnvio, "6-NFCE-CONS.XML")));
        }

        [Fact]
        public void QRCode_UrlEHashCalculadosDaNotaEDoCSC()
        {
            string qrCode;
            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                Envia("2-NFCE-ENV.XML", NFCe(2));
                // Recebidos[0] is the first request the substitute got, the send of note 2. Its
                // qrCode text is compared with the value rebuilt below from the note the monitor
                // kept.
                qrCode = XDocument.Parse(sefaz.Recebidos[0]).Descendants().Single(e => e.Name.LocalName == "qrCode").Value;
            }

            XmlDocument nota = new XmlDocument();
            nota.Load(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "2-NFCE-ENV.XML"));
            // Writes each character code as lowercase hex without padding, so every ASCII
            // character above 15 becomes two digits. For example, '2' (50) becomes 32 and '-' (45)
            // becomes 2d, so the dhEmi and DigestValue texts double in length.
            Func<string, string> hexa = texto => string.Concat(texto.Select(c => ((int)c).ToString("x")));
            // Parameter order matters because the hash is taken over this exact string. cDest, vNF
            // and cIdToken are constants of the sample data, and dhEmi and digVal come from the
            // stored note.
            string parametros = "chNFe=" + EmpresaExemplo.Chave(2, "65") + "&nVersao=100&tpAmb=2&cDest=99888777000166" +
                "&dhEmi=" + hexa(nota.GetElementsByTagName("dhEmi")[0].InnerText) + "&vNF=10.00&vICMS=1.80" +
                "&digVal=" + hexa(nota.GetElementsByTagName("DigestValue")[0].InnerText) + "&cIdToken=000001";
            string hash;
            // SHA-1 over the parameters followed by the fixed CSC text. BitConverter gives
            // uppercase hex pairs separated by dashes, and removing the dashes leaves 40
            // characters.
            using (SHA1 sha1 = SHA1.Create())
                hash = BitConverter.ToString(sha1.ComputeHash(Encoding.ASCII.GetBytes(parametros + "0A1B2C3D4E5F60718293A4B5C6D7E8F90A1B"))).Replace("-", "");
            Assert.Equal("https://www.homologacao.nfce.fazenda.sp.gov.br/NFCeConsultaPublica/Paginas/ConsultaQRCode.aspx?" + parametros + "&cHashQRCode=" + hash, qrCode);
        }

        [Fact]
        public void UFDoEmitenteDiferente_RejeitadaEmErroComOMotivo()
        {
            // Changing cUF from 35 to 41 makes the emitter's state differ from the authorizing
            // one. The return carries 226 with that reason, and the input moves to the send-error
            // folder.
            using (new Sefaz(Monitora.Endereco))
                Emite("3-NFCE-ENV.XML", NFCe(3).Replace("<cUF>35</cUF>", "<cUF>41</cUF>"));

            Assert.Equal("226", Monitora.Campo("3-NFCE-RETENV.XML", "cStat"));
            Assert.Equal("Rejeicao: Codigo da UF do Emitente diverge da UF autorizadora", Monitora.Campo("3-NFCE-RETENV.XML", "xMotivo"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "3-NFCE-ENV.XML")));
        }

        [Fact]
        public void ConsultaSituacao_ProtocoloDaNotaAutorizada()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                Envia("4-NFCE-ENV.XML", NFCe(4));
                // The consultation reuses the note's own text under a CONS name. The final check
                // shows that neither file was left in Assinados after both sends.
                Envia("4-NFCE-CONS.XML", NFCe(4));
            }

            Assert.Equal("100", Monitora.Campo("4-NFCE-RETCONS.XML", "cStat"));
            Assert.NotEmpty(Monitora.Campo("4-NFCE-RETCONS.XML", "nProt"));
            Assert.Empty(Directory.GetFiles(ConfiguracaoEmpresa.PastaAssinados));
        }

        [Fact]
        public void Cancelamento_EventoRegistrado()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                // Note 5 is only sent, without reading its return, before the cancellation event
                // for it is sent.
                Envia("5-NFCE-ENV.XML", NFCe(5));
                Envia("5-NFCE-EVENT.XML", Cancelamento(5));
            }

            Assert.Equal("135", Monitora.Campo("5-NFCE-RETEVENT.XML", "cStat"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "5-NFCE-EVENT.XML")));
        }

        [Fact]
        public void CancelamentoDeNotaNaoAutorizada_RecusadoEmErro()
        {
            using (new Sefaz(Monitora.Endereco))
                Envia("6-NFCE-EVENT.XML", Cancelamento(6));

            Assert.Equal("217", Monitora.Campo("6-NFCE-RETEVENT.XML", "cStat"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "6-NFCE-EVENT.XML")));
        }

        [Fact]
        public void Inutilizacao_Homologada()
        {
            using (new Sefaz(Monitora.Endereco))
                Envia("7-NFCE-INU.XML", "<inutNFe" + Monitora.Ns + " versao=\"3.10\"><infInut Id=\"ID3526112223330001816500100000006000000061\"><tpAmb>2</tpAmb>" +
                    "<xServ>INUTILIZAR</xServ><cUF>35</cUF><ano>26</ano><CNPJ>11222333000181</CNPJ><mod>65</mod><serie>1</serie><nNFIni>60</nNFIni><nNFFin>61</nNFFin>" +
                    "<xJust>Numeracao pulada por falha no caixa</xJust></infInut></inutNFe>");

            Assert.Equal("102", Monitora.Campo("7-NFCE-RETINU.XML", "cStat"));
            // A homologated voiding is kept in the authorized folder itself, not in its
            // Processados subfolder where emission files go.
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "7-NFCE-INU.XML")));
        }
    }
}
