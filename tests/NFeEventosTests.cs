/*
 * Drives NF-e events and recipient-side jobs through the monitor's file pipeline. Each test writes
 * a request with the Monitora helpers while a Sefaz substitute exists inside a using block, then
 * reads the archived response and checks which folder the request file was moved to.
 * Monitora.Evento builds events from the key given by EmpresaExemplo.Chave, so an event matches
 * the note emitted under the same number. A certificate is created before each test and disposed
 * after it. The shared collection keeps these tests from running in parallel with others that
 * change ConfiguracaoEmpresa.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using APP.Database.XMLDatabase;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Os eventos da NF-e e os trabalhos do destinatário que o monitor faz com o substituto da SEFAZ.</summary>
    [Collection("Estado global")]
    public class NFeEventosTests : IDisposable
    {
        /// <summary>
        /// The company's own CNPJ, which Monitora.Evento also uses as the event author. Notes
        /// addressed to it are what the recipient jobs find.
        /// </summary>
        private const string CnpjEmpresa = "11222333000181";
        private readonly CertificadoNaLoja certificado;

        public NFeEventosTests()
        {
            EmpresaExemplo.Carrega();
            certificado = new CertificadoNaLoja();
        }

        public void Dispose()
        {
            certificado.Dispose();
        }

        /// <summary>
        /// Uses the key of note nNF, so the event refers to the note sent under the same number.
        /// </summary>
        private static string Evento(string tpEvento, int nNF, string cOrgao, string detalhe)
        {
            return Monitora.Evento(tpEvento, EmpresaExemplo.Chave(nNF), cOrgao, detalhe);
        }

        private static string CartaCorrecao(int nNF)
        {
            return Evento("110110", nNF, "35", "<descEvento>Carta de Correcao</descEvento><xCorrecao>Endereco do destinatario corrigido</xCorrecao>" +
                "<xCondUso>A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970</xCondUso>");
        }

        /// <summary>Autoriza, pelo envio do monitor, a NF-e de número nNF destinada à própria empresa.</summary>
        private static void AutorizaDestinadaAEmpresa(int nNF)
        {
            // Passes the company CNPJ to EmpresaExemplo.NFe so that the authorized note is
            // addressed to the company itself.
            Monitora.Envia(nNF + "_EMISSAO.XML", EmpresaExemplo.NFe(nNF, CnpjEmpresa));
        }

        private static string PedidoDestinadas()
        {
            // Starts from NSU 0; the test expects ultNSU 1 back after one destined note.
            return "<consNFeDest" + Monitora.Ns + " versao=\"1.01\"><tpAmb>2</tpAmb><xServ>CONSULTAR NFE DEST</xServ><CNPJ>" + CnpjEmpresa +
                   "</CNPJ><indNFe>0</indNFe><indEmi>0</indEmi><ultNSU>0</ultNSU></consNFeDest>";
        }

        [Fact]
        public void CartaCorrecao_RegistradaComAProcEventoEmAutorizados()
        {
            // The substitute is disposed when the block ends, so all traffic happens inside it and
            // the archived response is read afterwards. The response name replaces ENV with RET,
            // so "1-ENV-EVENT.XML" gives "1-RET-EVENT.XML".
            using (new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("1_EMISSAO.XML", EmpresaExemplo.NFe(1));
                Monitora.Envia("1-ENV-EVENT.XML", CartaCorrecao(1));
            }

            Assert.Equal("135", Monitora.Campo("1-RET-EVENT.XML", "cStat"));
            Assert.Contains("<procEventoNFe", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "1-procEventoNFe.xml")));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "1-ENV-EVENT.XML")));
        }

        [Fact]
        public void EventoDeNotaNaoAutorizada_RecusadoComOMotivoEmErro()
        {
            // No note 2 was ever emitted, so the event is rejected with the motivo archived, and
            // the request file goes to the send-error folder.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Envia("2-ENV-EVENT.XML", CartaCorrecao(2));

            Assert.Equal("217", Monitora.Campo("2-RET-EVENT.XML", "cStat"));
            Assert.Equal("Rejeicao: NF-e nao consta na base de dados da SEFAZ", Monitora.Campo("2-RET-EVENT.XML", "xMotivo"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "2-ENV-EVENT.XML")));
        }

        [Fact]
        public void EPEC_RegistradoSemVinculoANota()
        {
            // No note 3 is emitted first, yet this event is registered, unlike the rejected event
            // above. dhEmi uses today's date.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Envia("3-ENV-EPEC.XML", Evento("110140", 3, "91", "<descEvento>EPEC</descEvento><cOrgaoAutor>35</cOrgaoAutor><tpAutor>1</tpAutor>" +
                    "<verAplic>1.0</verAplic><dhEmi>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:00-03:00</dhEmi><tpNF>1</tpNF><IE>111111111111</IE>" +
                    "<dest><UF>SP</UF><CNPJ>99888777000166</CNPJ></dest><vNF>10.00</vNF><vICMS>0.00</vICMS><vST>0.00</vST>"));

            Assert.Equal("136", Monitora.Campo("3-RET-EPEC.XML", "cStat"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "3-ENV-EPEC.XML")));
        }

        [Fact]
        public void Manifestacao_ConfirmacaoDaOperacaoRegistrada()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                AutorizaDestinadaAEmpresa(4);
                Monitora.Envia("4-ENV-EVENT-MAN.XML", Evento("210200", 4, "91", "<descEvento>Confirmacao da Operacao</descEvento>"));
            }

            Assert.Equal("135", Monitora.Campo("4-RET-EVENT-MAN.XML", "cStat"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "4-ENV-EVENT-MAN.XML")));
        }

        [Fact]
        public void NFeDestinadas_ListaANotaEGuardaOUltimoNSU()
        {
            // Set before sending; the test expects the NSU from the response to be stored back
            // into the configuration.
            ConfiguracaoEmpresa.Manifesto_Utiliza = "SIM";
            using (new Sefaz(Monitora.Endereco))
            {
                AutorizaDestinadaAEmpresa(5);
                Monitora.Envia("5-ENV-CONSDEST.XML", PedidoDestinadas());
            }

            string retorno = Monitora.Retorno("5-RET-CONSDEST.XML");
            Assert.Contains("<chNFe>" + EmpresaExemplo.Chave(5) + "</chNFe>", retorno);
            Assert.Contains("<ultNSU>1</ultNSU>", retorno);
            Assert.Equal("1", ConfiguracaoEmpresa.Manifesto_NSU);
            // The request does not stay in Envio\Assinados after processing.
            Assert.Empty(Directory.GetFiles(ConfiguracaoEmpresa.PastaAssinados));
        }

        [Fact]
        public void Download_RetornaOXmlDaNotaAutorizada()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                AutorizaDestinadaAEmpresa(6);
                Monitora.Envia("6-ENV-DOW.XML", "<downloadNFe" + Monitora.Ns + " versao=\"1.00\"><tpAmb>2</tpAmb><xServ>DOWNLOAD NFE</xServ><CNPJ>" + CnpjEmpresa +
                    "</CNPJ><chNFe>" + EmpresaExemplo.Chave(6) + "</chNFe></downloadNFe>");
            }

            string retorno = Monitora.Retorno("6-RET-DOW.XML");
            Assert.Contains("<cStat>140</cStat>", retorno);
            Assert.Contains("<infNFe versao=\"3.10\" Id=\"NFe" + EmpresaExemplo.Chave(6) + "\">", retorno);
            Assert.Contains("<nProt>", retorno);
        }

        [Fact]
        public void SincroniaDiariaDoManifesto_AJanelaPrincipalConsultaAsDestinadasUmaVezPorDia()
        {
            // Edits the stored configuration files so the main window starts with the test
            // certificate's subject and the manifest enabled.
            string pasta = ConfiguracaoEmpresa.AppDir;
            foreach (string arquivo in new[] { "APPNF-e_emp.xml", "APPNF-e_conf.xml" })
                File.WriteAllText(Path.Combine(pasta, arquivo), File.ReadAllText(Path.Combine(pasta, arquivo))
                    .Replace("<Certificado></Certificado>", "<Certificado>" + certificado.Assunto + "</Certificado>")
                    .Replace("<Manifesto_Utiliza>NÃO</Manifesto_Utiliza>", "<Manifesto_Utiliza>SIM</Manifesto_Utiliza>"));
            // The last sync is set to yesterday so a daily query is due. The date is written with
            // the current culture, and Convert.ToDateTime at the end parses with that same
            // culture.
            File.WriteAllText(Path.Combine(pasta, "APPNF-e_DataSincManif.xml"),
                "<confemp_conf><Manifesto_DataSinc>" + DateTime.Today.AddDays(-1) + "</Manifesto_DataSinc></confemp_conf>");
            string retorno = null;
            using (new Sefaz(Monitora.Endereco))
            {
                AutorizaDestinadaAEmpresa(7);
                Directory.Delete(ConfiguracaoEmpresa.PastaEnviadoProcessamento, true);
                FormularioTeste.Roda(() =>
                {
                    using (var principal = new mdipPrincipal())
                    {
                        FormularioTeste.Mostra(principal);
                        string dia = Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"));
                        Stopwatch relogio = Stopwatch.StartNew();
                        // Pumps the window's messages and polls every 100 ms, for at most 20
                        // seconds, for a destinadas response in today's response folder. If none
                        // appears, retorno stays null, File.ReadAllText throws, and the test
                        // fails.
                        while (retorno == null && relogio.Elapsed < TimeSpan.FromSeconds(20))
                        {
                            Application.DoEvents();
                            Thread.Sleep(100);
                            retorno = Directory.Exists(dia) ? Array.Find(Directory.GetFiles(dia), f => f.EndsWith("-RET-CONSDEST.XML")) : null;
                        }
                    }
                });
            }

            Assert.Contains("<chNFe>" + EmpresaExemplo.Chave(7) + "</chNFe>", File.ReadAllText(retorno));
            // The window records today as the last sync date and stores the NSU from the response.
            Assert.Equal(DateTime.Today, Convert.ToDateTime(ConfiguracaoEmpresa.Manifesto_DataSinc));
            Assert.Equal("1", ConfiguracaoEmpresa.Manifesto_NSU);
        }
    }
}
