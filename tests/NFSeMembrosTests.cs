/*
 * Calls city-specific OperacoesNFSe members with a small service object of its own and a local
 * HTTP listener that answers SOAP requests. Prepara sets the global company configuration for a
 * state, city and environment before each member runs. The tests check the path and fields the
 * member sent, the text it left in XMLNFeRetorno, and what the matching reader then turns that
 * text into. Other cases cover a failing answer, a file written to the backup folder, and members
 * that refuse a call with NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Membros de OperacoesNFSe escritos nas cidades Matão, Ourinhos, Guanhães, Paracatu e São Pedro (e os que lançam NotSupportedException).</summary>
    [Collection("Estado global")]
    public class NFSeMembrosTests
    {
        /// <summary>O objeto que as cidades chamam por reflexão (no programa, OperacoesNFe).</summary>
        public class ServicoNFSeTeste
        {
            /// <summary>
            /// The members read XMLNFeDados and write each raw response to XMLNFeRetorno. The
            /// readers later replace that response with their own formatted result.
            /// </summary>
            public string XMLNFeDados { get; set; }
            public string XMLNFeRetorno { get; set; }
            /// <summary>
            /// Each XmlPendencia method records its kind plus the send suffix it got, so a failed
            /// query shows up as 'Retorno -NFSE-CONS.XML'.
            /// </summary>
            public readonly List<string> Pendencias = new List<string>();
            public void XmlPendenciaEnvioNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Envio " + finalArqEnvio); }
            public void XmlPendenciaInternetNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Internet " + finalArqEnvio); }
            public void XmlPendenciaRetornoNFSe(string finalArqEnvio, string finalArqRetorno) { Pendencias.Add("Retorno " + finalArqEnvio); }
        }

        /// <summary>Prefeitura em 127.0.0.1:18765: responde a cada pedido SOAP com o corpo que a função calcula do pedido (null: falha SOAP).</summary>
        private sealed class Prefeitura : IDisposable
        {
            /// <summary>
            /// Bound to one fixed local port. Two listeners cannot exist at once, which the shared
            /// collection ensures.
            /// </summary>
            private readonly HttpListener escuta = new HttpListener();
            private readonly Func<XmlDocument, string> responde;
            public readonly List<string> Caminhos = new List<string>();
            public readonly List<XmlDocument> Pedidos = new List<XmlDocument>();

            public Prefeitura(Func<XmlDocument, string> responde)
            {
                this.responde = responde;
                escuta.Prefixes.Add("http://127.0.0.1:18765/");
                escuta.Start();
                // A background thread, so a loop blocked in GetContext never keeps the test
                // process alive.
                new Thread(Atende) { IsBackground = true }.Start();
            }

            private void Atende()
            {
                while (true)
                {
                    HttpListenerContext contexto;
                    // GetContext throws once Dispose closes the listener, and that ends the loop.
                    try { contexto = escuta.GetContext(); }
                    catch (Exception) { return; }
                    XmlDocument pedido = new XmlDocument();
                    pedido.LoadXml(new StreamReader(contexto.Request.InputStream).ReadToEnd());
                    // Both lists grow under one lock, so Caminhos[i] always belongs to Pedidos[i].
                    lock (Pedidos) { Caminhos.Add(contexto.Request.Url.AbsolutePath); Pedidos.Add(pedido); }
                    string corpo = responde(pedido);
                    // A null answer becomes HTTP 500 with a SOAP fault. The failure test looks for
                    // its faultstring in the thrown message.
                    if (corpo == null)
                    {
                        contexto.Response.StatusCode = 500;
                        corpo = "<s:Fault><faultcode>s:Server</faultcode><faultstring>Prestador não autorizado</faultstring></s:Fault>";
                    }
                    // Every body, including the fault, is wrapped in a SOAP 1.1 envelope and sent
                    // as UTF-8.
                    byte[] bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + corpo + "</s:Body></s:Envelope>");
                    contexto.Response.ContentType = "text/xml; charset=utf-8";
                    contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    contexto.Response.Close();
                }
            }

            public void Dispose() { escuta.Close(); }
        }

        private static ServicoNFSeTeste Prepara(string estado, string cidade, string ambiente)
        {
            string pasta = EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Estado = estado;
            ConfiguracaoEmpresa.Cidade = cidade;
            ConfiguracaoEmpresa.Ambiente = ambiente;
            ConfiguracaoEmpresa.Tentativas = "1";
            // The Ourinhos and Guanhaes tests find this code in cpfUsuario and
            // identificacaoPrestador of the request.
            ConfiguracaoEmpresa.CodPrefeitura = "12345678909";
            ConfiguracaoEmpresa.SenhaPrefeitura = "senha";
            return new ServicoNFSeTeste { XMLNFeDados = Path.Combine(pasta, "123-NFSE-CAN.XML") };
        }

        private static MDoctoNFSe Docto()
        {
            // The member builds the RPS identification from year and number. Here that gives
            // 20150000123, which the Guanhaes answer echoes back.
            MDoctoNFSe docto = new MDoctoNFSe { Numero = 123, Serie = "1", DataEmissao = new DateTime(2015, 3, 10), MotivoCancelamento = "Erro na digitação" };
            docto.Prestador.Cnpj = "11222333000181";
            docto.Prestador.InscricaoMunicipal = "4567";
            return docto;
        }

        private static string Texto(XmlDocument pedido, string elemento)
        {
            // Takes the first element with that local name at any depth and throws if none exists.
            return pedido.SelectSingleNode("//*[local-name()='" + elemento + "']").InnerText;
        }

        /// <summary>Provedor nfd: o nfdEntradaCancelar responde "... com sucesso" com o número da nota pedida.</summary>
        private static string CancelamentoNfd(XmlDocument pedido)
        {
            // The nfd element carries the note XML as text, and the number is taken from its
            // numeronf.
            string numero = Regex.Match(Texto(pedido, "nfd"), "<numeronf>(\\d+)</numeronf>").Groups[1].Value;
            return "<nfdEntradaCancelarResponse xmlns=\"http://tempuri.org/\"><nfdEntradaCancelarResult>Nota " + numero +
                   " cancelada com sucesso</nfdEntradaCancelarResult></nfdEntradaCancelarResponse>";
        }

        [Fact]
        public void Matao_CancelaNFSe_EnviaONfdAssinadoAoWSEntradaELeRetornoCancelamentoLeOSucesso()
        {
            ServicoNFSeTeste servico = Prepara("SP", "MATAO", "Produção");
            using (new CertificadoNaLoja())
            using (Prefeitura prefeitura = new Prefeitura(CancelamentoNfd))
            {
                OperacoesNFSe op = new OperacoesNFSeMatao();

                // Returns true after the answer arrives and stores the answer text unchanged in
                // XMLNFeRetorno.
                Assert.True(op.CancelaNFSe(servico, Docto(), "-NFSE-CAN", "-RETNFSE-CAN"));
                Assert.Equal("/tbw/services/WSEntrada", prefeitura.Caminhos.Single());
                Assert.Contains("<Signature", Texto(prefeitura.Pedidos[0], "nfd"));
                Assert.Equal("Nota 123 cancelada com sucesso", servico.XMLNFeRetorno);

                // The reader turns the success text into 100 and rewrites the return into a
                // DataCanc form.
                Assert.Equal("100", op.LeRetornoCancelamento(servico, servico.XMLNFeRetorno));
                Assert.StartsWith("<DataCanc>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Ourinhos_CancelaNFSe_EnviaAoWSEntradaDeHomologacaoELeRetornoCancelamentoLeOSucesso()
        {
            ServicoNFSeTeste servico = Prepara("SP", "OURINHOS", "Homologação");
            using (new CertificadoNaLoja())
            using (Prefeitura prefeitura = new Prefeitura(CancelamentoNfd))
            {
                OperacoesNFSe op = new OperacoesNFSeOurinhos();

                Assert.True(op.CancelaNFSe(servico, Docto(), "-NFSE-CAN", "-RETNFSE-CAN"));
                // Homologação sends to the tbwhomologacao path, while Produção in the Matão test
                // uses tbw.
                Assert.Equal("/tbwhomologacao/services/WSEntrada", prefeitura.Caminhos.Single());
                Assert.Equal("12345678909", Texto(prefeitura.Pedidos[0], "cpfUsuario"));
                Assert.Equal("Nota 123 cancelada com sucesso", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeRetornoCancelamento(servico, servico.XMLNFeRetorno));
                Assert.StartsWith("<DataCanc>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Guanhaes_ConsultaNFSe_RPS_DevolveONumeroDaNotaDoRpsQueLeReciboConsultaLoteLe()
        {
            ServicoNFSeTeste servico = Prepara("MG", "GUANHAES", "Homologação");
            using (Prefeitura prefeitura = new Prefeitura(pedido =>
                "<ns2:ConsultarNfseRpsEnvioResponse xmlns:ns2=\"http://nfse.el.com.br/\"><return><nfeRpsNotaFiscal><numero>77</numero><idRps>" +
                Texto(pedido, "identificacaoRps") + "</idRps></nfeRpsNotaFiscal></return></ns2:ConsultarNfseRpsEnvioResponse>"))
            {
                OperacoesNFSe op = new OperacoesNFSeGuanhaes();

                Assert.True(op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Equal("/el-nfse/RpsServiceService", prefeitura.Caminhos.Single());
                Assert.Equal("12345678909", Texto(prefeitura.Pedidos[0], "identificacaoPrestador"));
                // Note number and echoed RPS id joined by a bar. LeReciboConsultaLote splits them
                // into the nfse and autorizacao tags.
                Assert.Equal("77|20150000123", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeReciboConsultaLote(servico, servico.XMLNFeRetorno));
                Assert.Equal("<nfse>77</nfse><autorizacao>20150000123</autorizacao>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Guanhaes_ConsultaNFSe_RPS_FalhaDaPrefeitura_DeixaPendenciaDeRetornoELancaAMensagem()
        {
            ServicoNFSeTeste servico = Prepara("MG", "GUANHAES", "Produção");
            // A null answer makes every request fail with the 500 fault.
            using (new Prefeitura(pedido => null))
            {
                OperacoesNFSe op = new OperacoesNFSeGuanhaes();

                Exception erro = Assert.Throws<Exception>(() => op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Contains("Prestador não autorizado", erro.Message);
                // Exactly one pending entry, of the Retorno kind, is recorded before the exception
                // carries the fault text.
                Assert.Equal(new[] { "Retorno -NFSE-CONS.XML" }, servico.Pendencias);
            }
        }

        [Fact]
        public void Paracatu_ConsultaNFSe_RPS_PedeConsultarNfsePorRpsEDevolveANotaQueLeReciboConsultaLoteLe()
        {
            ServicoNFSeTeste servico = Prepara("MG", "PARACATU", "Homologação");
            using (Prefeitura prefeitura = new Prefeitura(pedido =>
            {
                XmlDocument dados = new XmlDocument();
                // The ABRASF message travels as text inside nfseDadosMsg and is parsed on its own
                // to read the RPS number.
                dados.LoadXml(Texto(pedido, "nfseDadosMsg"));
                string rps = Texto(dados, "Numero");
                string resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><CompNfse><Nfse><InfNfse>" +
                                  "<Numero>501</Numero><CodigoVerificacao>CV" + rps + "</CodigoVerificacao></InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>";
                // The reply is escaped into outputXML, so the member must unescape it. CV plus RPS
                // number 123 gives the expected CV123.
                return "<ns2:ConsultarNfsePorRpsResponse xmlns:ns2=\"http://nfse.abrasf.org.br\"><outputXML>" + SecurityElement.Escape(resposta) + "</outputXML></ns2:ConsultarNfsePorRpsResponse>";
            }))
            {
                OperacoesNFSe op = new OperacoesNFSeParacatu();

                Assert.True(op.ConsultaNFSe_RPS(servico, Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
                Assert.Equal("/ws/pctu", prefeitura.Caminhos.Single());
                Assert.StartsWith("<ConsultarNfseRpsResposta", servico.XMLNFeRetorno);

                Assert.Equal("100", op.LeReciboConsultaLote(servico, servico.XMLNFeRetorno));
                Assert.Equal("<nfse>501</nfse><autorizacao>CV123</autorizacao>", servico.XMLNFeRetorno);
            }
        }

        [Fact]
        public void Paracatu_VerificaRPSJaInformado_SoParaOErroE10()
        {
            Prepara("MG", "PARACATU", "Homologação");
            OperacoesNFSe op = new OperacoesNFSeParacatu();

            // Only code E10 counts, and other codes in the same Erro form give false.
            Assert.True(op.VerificaRPSJaInformado("<Erro>E10</Erro><DescErro>RPS já informado.</DescErro>"));
            Assert.False(op.VerificaRPSJaInformado("<Erro>E160</Erro><DescErro>Campo alíquota inválido.</DescErro>"));
            Assert.False(op.VerificaRPSJaInformado("<Erro>E105</Erro><DescErro>Campo série do RPS inválido.</DescErro>"));
        }

        [Fact]
        public void SaoPedro_GeraXmlPrefeitura_GuardaOXmlNoBackupENaoODeixaEmProcessamento()
        {
            Prepara("SP", "SAO PEDRO", "Homologação");
            // Configured folders use backslashes, which are turned into slashes so that Directory
            // calls work where the path separator is a forward slash.
            string processamento = ConfiguracaoEmpresa.PastaEnviadoProcessamento.Replace('\\', '/');

            // The second argument supplies the name, and the saved copy gets -TRANSF after
            // 123-NFCE-ENV.
            new OperacoesNFSeSaoPedro().GeraXmlPrefeitura("<EnvNfe>123</EnvNfe>", "/tmp/123-NFCE-ENV.XML");

            // Searched through all subfolders. Single requires exactly one saved copy, and Trim
            // ignores the whitespace around its text.
            string[] guardados = Directory.GetFiles(ConfiguracaoEmpresa.PastaBackupEnvio.Replace('\\', '/'), "123-NFCE-ENV-TRANSF*", SearchOption.AllDirectories);
            Assert.Equal("<EnvNfe>123</EnvNfe>", File.ReadAllText(guardados.Single()).Trim());
            Assert.Empty(Directory.GetFiles(processamento, "123-NFCE-ENV-TRANSF*"));
        }

        [Theory]
        [InlineData(typeof(OperacoesNFSeBirigui))]
        [InlineData(typeof(OperacoesNFSeMatao))]
        [InlineData(typeof(OperacoesNFSeOurinhos))]
        public void ProvedorNfd_ConsultaNFSe_RPS_NaoESuportada(Type cidade)
        {
            // The configuration is Matão's for all three classes, so the refusal depends only on
            // the class.
            Prepara("SP", "MATAO", "Produção");
            OperacoesNFSe op = (OperacoesNFSe)Activator.CreateInstance(cidade);

            // No listener is started, so the member must throw NotSupportedException without
            // sending anything.
            Assert.Throws<NotSupportedException>(() => op.ConsultaNFSe_RPS(new ServicoNFSeTeste(), Docto(), "-NFSE-CONS", "-RETCONS-NFSE"));
        }
    }
}
