/*
 * Tests the NF-e status query against a SefazSubstituto server on a fixed local address. A note is
 * first authorized through the recepcao method that the program chooses for the company. It is
 * then queried either through the Consulta Situação form opened from the menu or directly through
 * the web method invoker. Other cases run the invoker with a key that was never authorized, with
 * no server running, and with no certificate.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class ConsultaSituacaoTests
    {
        /// <summary>
        /// Every Sefaz in these tests listens on this one address, so they depend on the collection
        /// running them one at a time.
        /// </summary>
        private const string Endereco = "http://127.0.0.1:18765/";
        /// <summary>
        /// The first two of the 44 digits, 35, become cUF in NFe(); unlike EmpresaExemplo.Chave,
        /// this key does not depend on today's date.
        /// </summary>
        private const string Chave = "35141211222333000181550010000001231123456789";

        private static string NFe(string chave)
        {
            // This builds a minimal note with the Id "NFe" plus the key, the cUF taken from the
            // key, and a fixed emitter and total.
            return "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe versao=\"3.10\" Id=\"NFe" + chave + "\">" +
                   "<ide><cUF>" + chave.Substring(0, 2) + "</cUF><nNF>123</nNF></ide><emit><CNPJ>11222333000181</CNPJ></emit>" +
                   "<total><ICMSTot><vNF>10.00</vNF></ICMSTot></total></infNFe></NFe>";
        }

        private static string GravaNFe(string pasta, string chave)
        {
            string arquivo = Path.Combine(pasta, chave + "-nfe.xml");
            File.WriteAllText(arquivo, NFe(chave));
            return arquivo;
        }

        /// <summary>Envia um lote síncrono com a NF-e ao serviço de autorização que o programa escolhe para a empresa.</summary>
        private static void Autoriza(string chave)
        {
            // NfeRecepcao returns both the service and its header as plain objects, so their
            // properties and method are reached through reflection.
            object servico = null, cabecalho = null;
            WSOperacoesFact.CriaWsOperacoes().NfeRecepcao(ref servico, ref cabecalho);
            // cUF gets the numeric code of the configured state, and versaoDados gets the
            // configured layout version.
            cabecalho.GetType().GetProperty("cUF").SetValue(cabecalho, ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado));
            cabecalho.GetType().GetProperty("versaoDados").SetValue(cabecalho, ConfiguracaoEmpresa.Versao);
            servico.GetType().GetProperty("nfeCabecMsgValue").SetValue(servico, cabecalho);
            XmlDocument lote = new XmlDocument();
            // indSinc 1 asks for a synchronous lot, so the note is already processed when the call
            // returns and a later query can find it.
            lote.LoadXml("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\"><idLote>1</idLote><indSinc>1</indSinc>" + NFe(chave) + "</enviNFe>");
            // The method name comes from MetodoRecepcao, so it follows the state and version that
            // were loaded.
            servico.GetType().GetMethod(ConfiguracaoEmpresa.MetodoRecepcao).Invoke(servico, new object[] { lote.DocumentElement });
        }

        private static string ConsultaPeloInvocador(string pasta, string chave)
        {
            string pedido = Path.Combine(pasta, chave + "-cons.xml");
            // The note is written to disk first, and the query request file pedido is built from
            // it.
            new Auxiliar().MontaConsultaNF(GravaNFe(pasta, chave), pedido, false);
            object servico = null, cabecalho = null;
            WSOperacoesFact.CriaWsOperacoes().NfeConsultaNF(ref servico, ref cabecalho);
            // This returns the response text; with no server, it returns a connection failure
            // message instead.
            return WSOperacoesFact.CriaInvocaWebMetodo().Invocar(new object(), ConfiguracaoEmpresa.VersaoConsulta, servico, cabecalho, ConfiguracaoEmpresa.MetodoConsultaNF, pedido);
        }

        [Fact]
        public void ConsultaSituacao_PeloMenu_MostraOProtocoloDaNotaAutorizada()
        {
            string pasta = EmpresaExemplo.Carrega();
            string arquivo = GravaNFe(pasta, Chave);
            string cadastro = Path.Combine(pasta, "APPNF-e_emp.xml");
            // CertificadoNaLoja replaces the certificate that Carrega set with one that has a
            // private key; the using blocks dispose the server first and the certificate last.
            using (CertificadoNaLoja certificado = new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // The subject goes into the company file after the certificate is in the store and
                // before the main window loads the company.
                File.WriteAllText(cadastro, File.ReadAllText(cadastro).Replace("<Certificado></Certificado>", "<Certificado>" + certificado.Assunto + "</Certificado>"));
                Autoriza(Chave);
                string mensagem = null;
                // Windows Forms needs an STA thread, and Roda closes any message box that appears
                // during the query.
                FormularioTeste.Roda(() =>
                {
                    using (var principal = new mdipPrincipal())
                    {
                        var consulta = FormularioTeste.AbrePeloMenu<frmConsultaSituacao>(principal, "Consulta Situação");
                        FormularioTeste.Campo<TextBox>(consulta, "txbArqXml").Text = arquivo;
                        FormularioTeste.Campo<ToolStripButton>(consulta, "tsbConsulta").PerformClick();
                        mensagem = FormularioTeste.Campo<RichTextBox>(consulta, "rtbMsg").Text;
                    }
                });
                // cStat 100, the key and a protocol number together show that the note authorized
                // above was found.
                Assert.Contains("<cStat>100</cStat>", mensagem);
                Assert.Contains("<chNFe>" + Chave + "</chNFe>", mensagem);
                Assert.Contains("<nProt>", mensagem);
            }
        }

        [Fact]
        public void Invocar_ChaveNaoAutorizada_RecebeNaoEncontradaComAChave()
        {
            string pasta = EmpresaExemplo.Carrega();
            // This key differs from Chave in the number and the last digits, so it was never
            // authorized.
            string outra = "35141211222333000181550010000009991123456780";
            using (new Sefaz(Endereco))
            {
                Autoriza(Chave);
                string retorno = ConsultaPeloInvocador(pasta, outra);

                XmlDocument resposta = new XmlDocument();
                resposta.LoadXml(retorno);
                Assert.Equal("retConsSitNFe", resposta.DocumentElement.LocalName);
                // The server answers 217 for a key it has not authorized and echoes that key back.
                Assert.Equal("217", resposta.GetElementsByTagName("cStat")[0].InnerText);
                Assert.Equal(outra, resposta.GetElementsByTagName("chNFe")[0].InnerText);
            }
        }

        [Fact]
        public void Invocar_SemOServidor_FalhaNaVerificacaoDaConexao()
        {
            string pasta = EmpresaExemplo.Carrega();

            // No Sefaz is started, so nothing is listening at the address.
            string retorno = ConsultaPeloInvocador(pasta, Chave);

            Assert.StartsWith("FALHA DA CONEXÃO COM A INTERNET", retorno);
        }

        [Fact]
        public void Invocar_SemCertificado_NaoChamaOServidor()
        {
            string pasta = EmpresaExemplo.Carrega();
            Empresa.X509Certificado = null;

            using (Sefaz sefaz = new Sefaz(Endereco))
            {
                var erro = Assert.ThrowsAny<System.Exception>(() => ConsultaPeloInvocador(pasta, Chave));
                Assert.Contains("Certificado digital", erro.Message);
                // The call fails before any request reaches the server.
                Assert.Empty(sefaz.Recebidos);
            }
        }
    }
}
