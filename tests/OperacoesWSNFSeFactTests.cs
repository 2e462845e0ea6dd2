/*
 * Checks which web-service proxy each NFS-e operation of OperacoesWSNFSeFact produces for an
 * environment, state, city and Varitus flag, and that combinations without a service throw. Every
 * case goes through Servico, which writes the static ConfiguracaoEmpresa fields and then calls the
 * operation by name through reflection, so the cases must run one at a time. The last test also
 * calls a returned proxy. It checks that the request reaches a local HttpListener and that the
 * SOAP reply is read back as the result.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using Xunit;
using H = APP.Framework.WSHomologacaoNFSe;
using P = APP.Framework.WSProducaoNFSe;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class OperacoesWSNFSeFactTests
    {
        /// <summary>
        /// The operation is found by name with GetMethod, so operacao must match a public method
        /// taking two arguments. The service is read from argumentos[0], where Invoke leaves the
        /// value of a ref or out parameter.
        /// </summary>
        private static object Servico(string operacao, string ambiente, string estado, string cidade, string varitus = "")
        {
            ConfiguracaoEmpresa.Ambiente = ambiente;
            ConfiguracaoEmpresa.Estado = estado;
            ConfiguracaoEmpresa.Cidade = cidade;
            ConfiguracaoEmpresa.Varitus = varitus;
            object[] argumentos = { null, null };
            try
            {
                typeof(OperacoesWSNFSeFact).GetMethod(operacao).Invoke(new OperacoesWSNFSeFact(), argumentos);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return argumentos[0];
        }

        /// <summary>
        /// Cities can share a proxy from another city's namespace: Ribeirao Preto expects the
        /// SaoJoseRioPreto class and Patos de Minas the Ituiutaba eSiat. Belo Horizonte gets a
        /// customized class, and Campinas with Varitus "SIM" yields the Varitus proxy.
        /// </summary>
        [Theory]
        [InlineData("Homologação", "CE", "Fortaleza", "", typeof(H.CE_H_Fortaleza.ServiceGinfesImplServiceService))]
        [InlineData("Produção", "SP", "Ribeirao Preto", "", typeof(P.SP_P_SaoJoseRioPreto.ServiceGinfesImplService))]
        [InlineData("Produção", "MG", "Patos de Minas", "", typeof(P.MG_P_Ituiutaba.eSiat))]
        [InlineData("Homologação", "MG", "Belo Horizonte", "", typeof(NfseWSServiceCustomizadaBH))]
        [InlineData("Produção", "SP", "Campinas", "SIM", typeof(P.XX_P_Varitus.varitus))]
        public void RecepcaoLote_DaOServicoDaCidade(string ambiente, string estado, string cidade, string varitus, Type esperado)
        {
            Assert.IsType(esperado, Servico("RecepcaoLote", ambiente, estado, cidade, varitus));
        }

        [Theory]
        [InlineData("Homologação", "MT", "Primavera do Leste", typeof(H.MT_H_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps))]
        [InlineData("Produção", "SP", "Matao", typeof(P.SP_P_MataoSaida.WSSaidaService))]
        [InlineData("Produção", "ES", "Vitoria", typeof(H.ES_H_Vitoria.NotaFiscalService))]
        [InlineData("Homologação", "SP", "Bauru", typeof(NfseWSServiceCustomizadaBAURU))]
        public void SituacaoLote_DaOServicoDaCidade(string ambiente, string estado, string cidade, Type esperado)
        {
            Assert.IsType(esperado, Servico("SituacaoLote", ambiente, estado, cidade));
        }

        /// <summary>
        /// Uberlandia in MG expects the class from the SP_P_Campinas namespace, while Campinas with
        /// Varitus "SIM" in Homologação expects the Varitus RPS-query proxy.
        /// </summary>
        [Theory]
        [InlineData("Produção", "MT", "Primavera do Leste", "", typeof(P.MT_P_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps))]
        [InlineData("Homologação", "SP", "Itanhaem", "", typeof(H.SP_H_ItanhaemCons.hConsultarNfsePorRps))]
        [InlineData("Produção", "MG", "Uberlandia", "", typeof(P.SP_P_Campinas.LoteRpsService))]
        [InlineData("Homologação", "SP", "Campinas", "SIM", typeof(H.XX_H_VaritusConsRPS.varitus))]
        public void ConsultaNFSe_RPS_DaOServicoDaCidade(string ambiente, string estado, string cidade, string varitus, Type esperado)
        {
            Assert.IsType(esperado, Servico("ConsultaNFSe_RPS", ambiente, estado, cidade, varitus));
        }

        /// <summary>
        /// Belo Horizonte in Produção yields the same customized class as its Homologação reception
        /// case.
        /// </summary>
        [Theory]
        [InlineData("Homologação", "MT", "Primavera do Leste", typeof(H.MT_H_PrimaveraDoLesteConsNfse.ConsultarNfse))]
        [InlineData("Produção", "SP", "Sao Pedro", typeof(P.SP_P_SaoPedroCons.webservice))]
        [InlineData("Homologação", "PR", "Londrina", typeof(P.PR_P_Londrina103.ModuloEmissorNFSe))]
        [InlineData("Produção", "MG", "Belo Horizonte", typeof(NfseWSServiceCustomizadaBH))]
        public void ConsultaNFSe_DaOServicoDaCidade(string ambiente, string estado, string cidade, Type esperado)
        {
            Assert.IsType(esperado, Servico("ConsultaNFSe", ambiente, estado, cidade));
        }

        [Theory]
        [InlineData("Produção", "MT", "Primavera do Leste", typeof(P.MT_P_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps))]
        [InlineData("Homologação", "SP", "Osasco", typeof(P.SP_P_Osasco.NotaFiscalEletronicaServico))]
        [InlineData("Produção", "SP", "Aguas de Sao Pedro", typeof(H.SP_H_AguasSaoPedro.IssWebWS))]
        public void ConsultaLote_DaOServicoDaCidade(string ambiente, string estado, string cidade, Type esperado)
        {
            Assert.IsType(esperado, Servico("ConsultaLote", ambiente, estado, cidade));
        }

        /// <summary>
        /// The Varitus flag is empty in every case here, yet state XX with city Varitus still
        /// expects the Varitus cancellation proxy, so that proxy is also reached through the city
        /// setting.
        /// </summary>
        [Theory]
        [InlineData("Homologação", "MT", "Primavera do Leste", "", typeof(H.MT_H_PrimaveraDoLesteCanc.CancelarNfse))]
        [InlineData("Produção", "SP", "Sao Pedro", "", typeof(P.SP_P_SaoPedroCanc.webservice))]
        [InlineData("Produção", "SP", "Birigui", "", typeof(P.SP_P_BiriguiEntrada.WSEntradaService))]
        [InlineData("Produção", "XX", "Varitus", "", typeof(P.XX_P_VaritusCanc.varitus))]
        public void CancelaNFSe_DaOServicoDaCidade(string ambiente, string estado, string cidade, string varitus, Type esperado)
        {
            Assert.IsType(esperado, Servico("CancelaNFSe", ambiente, estado, cidade, varitus));
        }

        /// <summary>
        /// These are three ways of getting no service: a city with no entry, Sao Pedro (which has
        /// query and cancel services but none for ConsultaLote), and an ambiente "2" that matches
        /// neither label used above. All three must fail with the same message.
        /// </summary>
        [Theory]
        [InlineData("RecepcaoLote", "Produção", "SP", "Cidade Sem NFSe")]
        [InlineData("ConsultaLote", "Produção", "SP", "Sao Pedro")]
        [InlineData("CancelaNFSe", "2", "SP", "Campinas")]
        public void CidadeOuAmbienteNaoAtendido_Lanca(string operacao, string ambiente, string estado, string cidade)
        {
            var e = Assert.Throws<Exception>(() => Servico(operacao, ambiente, estado, cidade));
            Assert.Equal("Webservice não informado.", e.Message);
        }

        [Theory]
        [InlineData("SAO SIMAO", "GO", "/wsgoverna/esiat.asmx",
            "<RecepcionarLoteRpsResponse xmlns=\"http://tempuri.org/\"><RecepcionarLoteRpsResult>ok</RecepcionarLoteRpsResult></RecepcionarLoteRpsResponse>")]
        [InlineData("BELO HORIZONTE", "MG", "/bhiss-ws/nfse",
            "<b:RecepcionarLoteRpsResponse xmlns:b=\"http://ws.bhiss.pbh.gov.br\"><outputXML>ok</outputXML></b:RecepcionarLoteRpsResponse>")]
        public async Task EnderecoWebServices_LevaAChamadaA127001(string cidade, string estado, string caminho, string resposta)
        {
            object servico = Servico("RecepcaoLote", "Homologação", estado, cidade);
            // The GO proxy's RecepcionarLoteRps takes only the lot, while the Belo Horizonte one
            // takes a header and the lot.
            object[] argumentos = estado == "GO" ? new object[] { "<lote/>" } : new object[] { "<cabecalho/>", "<lote/>" };
            // Timeout is set through reflection because the proxy type is known only at run time.
            // The 20000 ms value matches the wait below, so a stuck call cannot outlast it.
            servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { 20000 });

            var escuta = new HttpListener();
            escuta.Prefixes.Add("http://127.0.0.1:18765/");
            // The listener is started before the call is launched, so the request has somewhere to
            // arrive.
            escuta.Start();
            try
            {
                Task<HttpListenerContext> pedido = escuta.GetContextAsync();
                // The call runs on its own task because it blocks until the listener answers
                // further down.
                Task<object> chamada = Task.Run(() => servico.GetType().InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, argumentos));

                // WhenAny returns when the request arrives, when the call ends early (for example
                // on a connection error), or after 20 s. The assert that follows includes the
                // call's exception, if any, to show why nothing arrived.
                await Task.WhenAny(pedido, chamada, Task.Delay(20000));
                Assert.True(pedido.IsCompleted, "nenhuma chamada chegou a 127.0.0.1:18765 " + chamada.Exception);
                HttpListenerContext contexto = await pedido;
                Assert.Equal(caminho, contexto.Request.Url.AbsolutePath);
                // The lot may travel as escaped text inside the SOAP body, so &lt;lote/&gt; is
                // turned back into <lote/>, and either form passes.
                Assert.Contains("<lote/>", new StreamReader(contexto.Request.InputStream).ReadToEnd().Replace("&lt;lote/&gt;", "<lote/>"));
                // The given response element is wrapped in a SOAP 1.1 envelope, and the proxy must
                // read "ok" from its result element.
                byte[] corpo = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + resposta + "</s:Body></s:Envelope>");
                contexto.Response.ContentType = "text/xml; charset=utf-8";
                contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                // Closing the response sends it, which lets the pending call finish so the final
                // assert can await it.
                contexto.Response.Close();

                Assert.Equal("ok", await chamada);
            }
            finally
            {
                // Closing the listener in finally frees the port even when an assert fails, so the
                // next case can listen on it again.
                escuta.Close();
            }
        }
    }
}
