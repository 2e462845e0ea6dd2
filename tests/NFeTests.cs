/*
 * Runs the monitor's pipeline synchronously. Monitora writes a file into Envio and then calls, in
 * order, the OperacoesNFe methods for each step, each on a new instance pointed at the file in
 * that step's folder. NFeTests covers emission, status, situation queries, cancellation,
 * inutilização, DPEC, SVC contingency, a missing substitute, denial and rejection against the
 * Sefaz substitute. Each test asserts the archived response text and the folder where the request
 * file ends up. The tests change static ConfiguracaoEmpresa values and share folders, so they run
 * in the shared serial collection, with a certificate created and disposed around each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Os arquivos como o monitor os trata: largados em Envio, cada um passa pelas threads como Servicos.Processa os
    /// entrega (XMLNFeDados com o caminho na pasta da thread, depois o método da operação).
    /// </summary>
    static class Monitora
    {
        /// <summary>
        /// Passed to every Sefaz substitute the tests create.
        /// </summary>
        public const string Endereco = "http://127.0.0.1:18765/";
        /// <summary>
        /// Begins with a space so it can be appended right after an element name.
        /// </summary>
        public const string Ns = " xmlns=\"http://www.portalfiscal.inf.br/nfe\"";

        /// <summary>
        /// Creates a new OperacoesNFe per call, with XMLNFeDados holding the full path, so each
        /// step only sees the file it is given.
        /// </summary>
        public static void Processa(string pasta, string nome, Action<OperacoesNFe> metodo)
        {
            metodo(new OperacoesNFe { XMLNFeDados = Path.Combine(pasta, nome) });
        }

        /// <summary>Larga o arquivo em Envio: a thread AssinaXml o assina ou o passa a Envio\Assinados.</summary>
        public static void Larga(string nome, string conteudo)
        {
            // Written first because AssinaXml reads the file from Envio.
            File.WriteAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnvio, nome), conteudo);
            Processa(ConfiguracaoEmpresa.PastaEnvio, nome, n => n.AssinaXml());
        }

        /// <summary>Larga o arquivo e a thread EnvioNFe o envia de Envio\Assinados.</summary>
        public static void Envia(string nome, string conteudo)
        {
            Larga(nome, conteudo);
            // EnvioNFe works on the copy in Envio\Assinados, so it must follow Larga.
            Processa(ConfiguracaoEmpresa.PastaAssinados, nome, n => n.EnvioNFe());
        }

        /// <summary>Envia a NF-e e a thread LeRetornoEnvio consulta o recibo do lote em Enviados\Processamento.</summary>
        public static void Emite(string nome, string nfe)
        {
            Envia(nome, nfe);
            // Reads the lot receipt from Enviados\Processamento, where the send step left the
            // file.
            Processa(ConfiguracaoEmpresa.PastaEnviadoProcessamento, nome, n => n.LeRetornoEnvio());
        }

        public static string Retorno(string nome)
        {
            // Archived responses sit in a subfolder of Retorno named after today's date in
            // yyyy-MM-dd form.
            return File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"), nome));
        }

        /// <summary>Lote com um evento, no leiaute 1.00, da nota da chave dada, pela empresa de exemplo.</summary>
        public static string Evento(string tpEvento, string chave, string cOrgao, string detalhe)
        {
            // The Id is "ID" followed by the event type, the key and a two-digit sequence, so
            // nSeqEvento 1 makes the Id end in "01". dhEvento is today at a fixed time.
            return "<envEvento" + Ns + " versao=\"1.00\"><idLote>1</idLote><evento versao=\"1.00\"><infEvento Id=\"ID" + tpEvento + chave + "01\">" +
                   "<cOrgao>" + cOrgao + "</cOrgao><tpAmb>2</tpAmb><CNPJ>11222333000181</CNPJ><chNFe>" + chave + "</chNFe>" +
                   "<dhEvento>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:00-03:00</dhEvento><tpEvento>" + tpEvento + "</tpEvento>" +
                   "<nSeqEvento>1</nSeqEvento><verEvento>1.00</verEvento><detEvento versao=\"1.00\">" + detalhe + "</detEvento></infEvento></evento></envEvento>";
        }

        /// <summary>O texto do primeiro elemento com o nome dado no retorno arquivado.</summary>
        public static string Campo(string retorno, string elemento)
        {
            XmlDocument documento = new XmlDocument();
            documento.LoadXml(Retorno(retorno));
            // Matches by qualified tag name and reads the first element. An absent element gives
            // null, so reading InnerText throws and the test fails.
            return documento.GetElementsByTagName(elemento)[0].InnerText;
        }
    }

    /// <summary>Os trabalhos da NF-e que o monitor faz com o substituto da SEFAZ, do arquivo largado em Envio ao retorno arquivado.</summary>
    [Collection("Estado global")]
    public class NFeTests : IDisposable
    {
        private readonly CertificadoNaLoja certificado;

        public NFeTests()
        {
            EmpresaExemplo.Carrega();
            certificado = new CertificadoNaLoja();
        }

        public void Dispose()
        {
            certificado.Dispose();
        }

        /// <summary>
        /// With GeraXMLDistribuicaoModelo2 set to NÃO, the distribution file is named after the
        /// note number, as 1-procNFe.xml. With SIM it is named after the source file, as
        /// 1_EMISSAO-ProcDocto.xml.
        /// </summary>
        [Theory]
        [InlineData("NÃO", "1-procNFe.xml")]
        [InlineData("SIM", "1_EMISSAO-ProcDocto.xml")]
        public void Emissao_LoteAutorizadoEDistribuicaoEmAutorizados(string modelo2, string distribuicao)
        {
            ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 = modelo2;
            // Read before sending. The request must carry this value padded to 15 digits, for
            // example "7" as "000000000000007", and afterwards the configuration must hold it plus
            // one.
            string lote = ConfiguracaoEmpresa.IdLote;
            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("1_EMISSAO.XML", EmpresaExemplo.NFe(1));
                Assert.Contains("<idLote>" + lote.PadLeft(15, '0') + "</idLote>", sefaz.Recebidos[0]);
                Assert.Equal((long.Parse(lote) + 1).ToString(), ConfiguracaoEmpresa.IdLote);
                // After the send step, the receipt response waits in Enviados\Processamento with
                // cStat 103.
                Assert.Contains("<cStat>103</cStat>", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "1_RETEMISSAO.XML")));

                // Called directly instead of through Emite so the intermediate state above can be
                // checked while the substitute is still running.
                Monitora.Processa(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "1_EMISSAO.XML", n => n.LeRetornoEnvio());
            }
            Assert.Contains("<cStat>100</cStat>", Monitora.Retorno("1_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "1_EMISSAO.XML")));
            string dist = File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, distribuicao));
            Assert.Contains("<nfeProc", dist);
            Assert.Contains("<protNFe", dist);
        }

        [Fact]
        public void StatusDoServico_RetornoEmRetorno()
        {
            // A status request goes through signing and sending, and its response is archived as
            // 2_RETSTATUS.XML.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Envia("2_STATUS.XML", "<consStatServ" + Monitora.Ns + " versao=\"3.10\"><tpAmb>2</tpAmb><cUF>35</cUF><xServ>STATUS</xServ></consStatServ>");

            Assert.Contains("<cStat>107</cStat>", Monitora.Retorno("2_RETSTATUS.XML"));
            Assert.Empty(Directory.GetFiles(ConfiguracaoEmpresa.PastaAssinados));
        }

        [Fact]
        public void ConsultaSituacao_ProtocoloEDistribuicaoDaNotaAutorizada()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("3_EMISSAO.XML", EmpresaExemplo.NFe(3));
                // The situation query reuses the note's content under a -CONS-NFE name. No
                // LeRetornoEnvio step runs, yet the archived emission response holds a protocol
                // and the distribution file is written.
                Monitora.Envia("3-CONS-NFE.XML", EmpresaExemplo.NFe(3));
            }

            Assert.Contains("<nProt>", Monitora.Retorno("3_RETEMISSAO.XML"));
            Assert.Contains("<protNFe", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "3-procNFe.xml")));
            Assert.Empty(Directory.GetFiles(ConfiguracaoEmpresa.PastaAssinados));
        }

        [Fact]
        public void ConsultaSituacao_GeraRetornoNoFormulario_ArquivaAMesmaResposta()
        {
            // The test certificate's subject is written into the stored company register, and the
            // note is copied to AppDir so its path can go into the form's file field.
            string cadastro = Path.Combine(ConfiguracaoEmpresa.AppDir, "APPNF-e_emp.xml");
            File.WriteAllText(cadastro, File.ReadAllText(cadastro).Replace("<Certificado></Certificado>", "<Certificado>" + certificado.Assunto + "</Certificado>"));
            string arquivo = Path.Combine(ConfiguracaoEmpresa.AppDir, "4_EMISSAO.XML");
            File.WriteAllText(arquivo, EmpresaExemplo.NFe(4));
            using (new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("4_EMISSAO.XML", EmpresaExemplo.NFe(4));
                Directory.Delete(ConfiguracaoEmpresa.PastaEnviadoProcessamento, true);
                var mensagens = FormularioTeste.Roda(() =>
                {
                    using (var principal = new mdipPrincipal())
                    {
                        var consulta = FormularioTeste.AbrePeloMenu<frmConsultaSituacao>(principal, "Consulta Situação");
                        FormularioTeste.Campo<TextBox>(consulta, "txbArqXml").Text = arquivo;
                        FormularioTeste.Campo<ToolStripButton>(consulta, "tsbGeraRet").PerformClick();
                        // Generating before consulting leaves Enviados\Processamento empty. The
                        // response is generated again only after the consultation button.
                        Assert.Empty(Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoProcessamento));
                        FormularioTeste.Campo<ToolStripButton>(consulta, "tsbConsulta").PerformClick();
                        FormularioTeste.Campo<ToolStripButton>(consulta, "tsbGeraRet").PerformClick();
                        Application.DoEvents();
                    }
                });
                // Roda returns the messages shown while the delegate ran, and one of them must
                // report that the response was generated.
                Assert.Contains(mensagens, m => m.Contains("Retorno gerado com sucesso"));
            }
            Assert.Contains("<nProt>", Monitora.Retorno("4_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "4-procNFe.xml")));
        }

        private static string Cancelamento(string chave)
        {
            return "<cancNFe" + Monitora.Ns + " versao=\"2.00\"><infCanc Id=\"ID" + chave + "\"><tpAmb>2</tpAmb><xServ>CANCELAR</xServ><chNFe>" + chave +
                   "</chNFe><nProt>135000000000001</nProt><xJust>Erro na digitacao da nota fiscal</xJust></infCanc></cancNFe>";
        }

        [Fact]
        public void Cancelamento_DaNotaAutorizadaHomologado_DeOutraRecusadoComOMotivo()
        {
            using (new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("5_EMISSAO.XML", EmpresaExemplo.NFe(5));
                // Note 5 is emitted before its cancellation; note 6 never is, so its cancellation
                // is rejected. The motivo is archived and the request moves to the send-error
                // folder.
                Monitora.Envia("5-PED-CAN.XML", Cancelamento(EmpresaExemplo.Chave(5)));
                Monitora.Envia("6-PED-CAN.XML", Cancelamento(EmpresaExemplo.Chave(6)));
            }

            Assert.Contains("<cStat>101</cStat>", Monitora.Retorno("5-RETCAN.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "5-procCancNFe.xml")));
            Assert.Contains("<cStat>217</cStat>", Monitora.Retorno("6-RETCAN.XML"));
            Assert.Contains("<xMotivo>Rejeicao: NF-e nao consta na base de dados da SEFAZ</xMotivo>", Monitora.Retorno("6-RETCAN.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "6-PED-CAN.XML")));
        }

        [Fact]
        public void Inutilizacao_Homologada()
        {
            // The response name replaces PED-INU with RETINU, and the processed result lands in
            // the authorized folder as 7-procInutNFe.xml.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Envia("7-PED-INU.XML", "<inutNFe" + Monitora.Ns + " versao=\"3.10\"><infInut Id=\"ID3526112223330001815500100000005000000051\"><tpAmb>2</tpAmb>" +
                    "<xServ>INUTILIZAR</xServ><cUF>35</cUF><ano>26</ano><CNPJ>11222333000181</CNPJ><mod>55</mod><serie>1</serie><nNFIni>50</nNFIni><nNFFin>51</nNFFin>" +
                    "<xJust>Numeracao pulada por falha no sistema</xJust></infInut></inutNFe>");

            Assert.Contains("<cStat>102</cStat>", Monitora.Retorno("7-RETINU.XML"));
            Assert.Contains("<procInutNFe", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "7-procInutNFe.xml")));
        }

        [Fact]
        public void DPEC_RegistradoELidoDeVolta()
        {
            // Switches the emission type to DPEC contingency before the DPEC request is sent.
            ConfiguracaoEmpresa.TipoEmissao = "Contingência (DPEC)";
            using (new Sefaz(Monitora.Endereco))
            {
                Monitora.Envia("8_DPEC.XML", "<envDPEC" + Monitora.Ns + " versao=\"1.01\"><infDPEC Id=\"DPEC11222333000181\"><ideDec><cUF>35</cUF><tpAmb>2</tpAmb>" +
                    "<verProc>1.0</verProc><CNPJ>11222333000181</CNPJ><IE>111111111111</IE></ideDec><resNFe><chNFe>" + EmpresaExemplo.Chave(8) + "</chNFe>" +
                    "<CNPJ>99888777000166</CNPJ><UF>SP</UF><vNF>10.00</vNF><vICMS>0.00</vICMS><vST>0.00</vST></resNFe></infDPEC></envDPEC>");
                // As with emission, the first response waits in Enviados\Processamento, and
                // LeRetornoDPEC then reads the registration back.
                Assert.Contains("<cStat>124</cStat>", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "8_RETDPEC.XML")));

                Monitora.Processa(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "8_DPEC.XML", n => n.LeRetornoDPEC());
            }
            Assert.Contains("<cStat>125</cStat>", Monitora.Retorno("8_RETDPEC.XML"));
            // Exactly one match: the archived response holds the sent envDPEC once, directly
            // inside retDPEC/infDPECReg.
            Assert.Single(Regex.Matches(Monitora.Retorno("8_RETDPEC.XML"), "<retDPEC><infDPECReg><envDPEC>"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "8_DPEC.XML")));
        }

        [Theory]
        [InlineData("9-SVC-AN.XML")]
        [InlineData("9-SVC-RS.XML")]
        public void ContingenciaSVC_AutorizadaPeloServicoDaContingencia(string nome)
        {
            // Emite runs signing, sending and receipt reading. Both file names use note 9, so the
            // archived response is 9_RETEMISSAO.XML either way, while the request keeps its own
            // name in the processed folder.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Emite(nome, EmpresaExemplo.NFe(9));

            Assert.Contains("<cStat>100</cStat>", Monitora.Retorno("9_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, nome)));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "9-procNFe.xml")));
        }

        [Fact]
        public void SemOSubstituto_OArquivoEsperaEVaiQuandoEleSobe()
        {
            ConfiguracaoEmpresa.Intervalo = "1";
            // The file is only written and signed here. Sending runs on its own thread because
            // EnvioNFe does not return while no substitute is running. IsBackground lets the test
            // process exit even if that thread never finishes.
            Monitora.Larga("10_EMISSAO.XML", EmpresaExemplo.NFe(10));
            Thread envio = new Thread(() => Monitora.Processa(ConfiguracaoEmpresa.PastaAssinados, "10_EMISSAO.XML", n => n.EnvioNFe())) { IsBackground = true };
            envio.Start();
            string pendencia = Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"), "10_RETEMISSAO.XML");
            Stopwatch relogio = Stopwatch.StartNew();
            // Polls every 20 ms, for up to 20 seconds, for the pending response; the file must
            // still be in Envio\Assinados at that point.
            while (!File.Exists(pendencia) && relogio.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(20);
            Assert.Contains("<cStat>885</cStat>", File.ReadAllText(pendencia));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaAssinados, "10_EMISSAO.XML")));

            // Once the substitute exists, the waiting send must finish within 30 seconds. It must
            // leave the file and its cStat 103 receipt in Enviados\Processamento.
            using (new Sefaz(Monitora.Endereco))
                Assert.True(envio.Join(TimeSpan.FromSeconds(30)));

            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "10_EMISSAO.XML")));
            Assert.Contains("<cStat>103</cStat>", File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "10_RETEMISSAO.XML")));
        }

        [Fact]
        public void SemConexao_RetornoDePendenciaEArquivoEmErro()
        {
            ConfiguracaoEmpresa.Intervalo = "1";

            // No substitute is created at all, and here Envia returns on its own. It archives a
            // no-connection response and moves the file to the send-error folder.
            Monitora.Envia("11_EMISSAO.XML", EmpresaExemplo.NFe(11));

            Assert.Contains("<cStat>889</cStat><xMotivo>SEM CONEXÃO COM INTERNET</xMotivo>", Monitora.Retorno("11_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "11_EMISSAO.XML")));
        }

        [Fact]
        public void DestinatarioIrregular_UsoDenegadoEmDenegados()
        {
            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                // Registered before emission so the substitute treats this CNPJ as irregular. The
                // note then ends in the denied folder with cStat 302.
                sefaz.Irregulares.Add("99888777000166");
                Monitora.Emite("12_EMISSAO.XML", EmpresaExemplo.NFe(12));
            }

            Assert.Contains("<cStat>302</cStat>", Monitora.Retorno("12_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoDenegado, "12_EMISSAO.XML")));
        }

        [Fact]
        public void UFDoEmitenteDiferente_RejeitadaEmErroComOMotivo()
        {
            // Replacing the emitter's UF code makes the substitute reject the note. The motivo is
            // archived and the file goes to the send-error folder.
            using (new Sefaz(Monitora.Endereco))
                Monitora.Emite("13_EMISSAO.XML", EmpresaExemplo.NFe(13).Replace("<cUF>35</cUF>", "<cUF>41</cUF>"));

            Assert.Contains("<cStat>226</cStat><xMotivo>Rejeicao: Codigo da UF do Emitente diverge da UF autorizadora</xMotivo>", Monitora.Retorno("13_RETEMISSAO.XML"));
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "13_EMISSAO.XML")));
        }
    }
}
