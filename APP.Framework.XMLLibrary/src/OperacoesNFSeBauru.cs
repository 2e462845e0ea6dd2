/*
 * Sends and cancels service invoices (NFS-e) through one municipal web service, and reads that
 * service's replies back into the caller's document object. RecepcaoLote and CancelaNFSe share one
 * flow: build a request with MontaXMLSigIss002, get the service client from OperacoesWSNFSeFact,
 * set TLS, proxy and timeout, then retry the call by reflection up to the configured number of
 * attempts. On success the reply XML goes into the caller's XMLNFeRetorno property; after the last
 * failed attempt a pending file is recorded for later resend and the error is rethrown. MontaXml,
 * XmlEnvio, MsgErros and Return are instance state, and each send or cancel overwrites them.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Reflection;
    using System.Threading;

    public class OperacoesNFSeBauru : OperacoesNFSe
    {
        /// <summary>
        /// Its MsgErrosProducao value is passed as the second argument of every service call.
        /// </summary>
        private RetornoXMLSigIss002 XmlRetorno = new RetornoXMLSigIss002();

        /// <summary>
        /// Success flag of the latest attempt; the retry loops check it to stop, and the methods
        /// return it.
        /// </summary>
        private bool Return;
        /// <summary>
        /// Request object for the current call; GeraXmlPrefeitura and the cancel log cast it to
        /// specific service types, so its runtime type must match those casts.
        /// </summary>
        private object XmlEnvio = new object();
        private object MsgErros = new object();
        /// <summary>
        /// Built anew for each document; it creates the request and also turns the raw service
        /// reply into XML text.
        /// </summary>
        private MontaXMLSigIss002 MontaXml;

        /// <summary>
        /// Returns true once GerarNota succeeds; on the final failed attempt it throws instead of
        /// returning false.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXml = new MontaXMLSigIss002(docto);
            XmlEnvio = MontaXml.EnvioP.Rps();
            MsgErros = XmlRetorno.MsgErrosProducao;

            Return = false;
            object objserv = null;
            object result = null; 
            OperacoesWSNFSeFact servwsnfsefact = new OperacoesWSNFSeFact();
            // The factory fills objserv by reference; if it stays null, the GetType call below
            // throws NullReferenceException before any attempt is made.
            servwsnfsefact.RecepcaoLote(ref objserv, ref result);

            // ServicePointManager is process-wide, so this protocol set applies to every later
            // connection in the process, not only this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            Type tipoServ = objserv.GetType();
            Type tipoNFe = servicoNFe.GetType();

            // Only the exact, case-sensitive text "SIM" turns the proxy on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServ.InvokeMember("Proxy", BindingFlags.SetProperty, null, objserv, new object[] { Proxy.DefinirProxy() });
            }
            // The setting is in seconds, e.g. "30" becomes 30000 ms for the client's Timeout
            // property.
            var timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServ.InvokeMember("Timeout", BindingFlags.SetProperty, null, objserv, new object[] { timeOut });
            // This text is used only to derive the file name written by GeraXmlPrefeitura.
            var xmlDados = tipoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            //Gera XML na Prefeitura 
            GeraXmlPrefeitura(XmlEnvio, xmlDados);

            // With Tentativas "3", attempts run 1 to 3; with "0" the loop body never runs and the
            // method returns false.
            for (int Tetativa = 1; Tetativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); Tetativa++)
            {
                try
                {
                    // The message text matters: the catch block searches for it to pick the
                    // internet pending file.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    };

                    // The array is kept so TrataRetornoEnvio sees any values the service writes
                    // back into it through by-reference parameters.
                    object[] args = new[] { XmlEnvio, MsgErros };
                    object retorno = tipoServ.InvokeMember("GerarNota", BindingFlags.InvokeMethod, null, objserv, args);

                    string XmlStringRetorno = string.Empty;
                    string MsgErrosProducao = "";
                    // Only XmlStringRetorno is used afterwards; the error text filled here is
                    // discarded.
                    MontaXml.TrataRetornoEnvio(args, retorno, ref XmlStringRetorno, ref MsgErrosProducao);

                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlStringRetorno });

                    Return = true;
                }
                catch (Exception ex)
                {
                    Return = false;
                    //Verifica se atingiu nro maximo de tentativa
                    if (Tetativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        //Grava Xml de Pendencia para Reenvio posterior
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // The pending file names are the given bases plus ".XML".
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // The stack trace is lost; the new exception carries only the inner
                        // message when one exists, otherwise the outer one.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        throw new Exception(ex.InnerException.Message);
                    }
                    // Waits only between attempts, because the last attempt throws before reaching
                    // here; e.g. Intervalo "5" waits 5000 ms.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (Return)
                {
                    break;
                }
            }
            return Return;
        }

        /// <summary>
        /// Not offered by this service; every call throws.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loads a reply already saved at arqRetorno, trims it and stores it in XMLNFeRetorno.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var objFile = new System.IO.StreamReader(arqRetorno);
            try
            {
                var recepcaoRetorno = objFile.ReadToEnd();

                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { recepcaoRetorno.Trim() });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether or not reading failed, so the file handle is always released.
                objFile.Close();
                objFile.Dispose();
                objFile = null;
            }
        }
        
        /// <summary>
        /// Same retry and pending-file flow as RecepcaoLote, but with the cancellation request and
        /// CancelarNota; no transfer file is written.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXml = new MontaXMLSigIss002(docto);
            XmlEnvio = MontaXml.CancelamentoP.Rps();
            MsgErros = XmlRetorno.MsgErrosProducao;

            Return = false;

            object objserv = null;
            object result = null;

            OperacoesWSNFSeFact servwsnfsefact = new OperacoesWSNFSeFact();
            servwsnfsefact.CancelaNFSe(ref objserv, ref result);

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            Type tipoServ = objserv.GetType();
            Type tipoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServ.InvokeMember("Proxy", BindingFlags.SetProperty, null, objserv, new object[] { Proxy.DefinirProxy() });
            }
            var timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServ.InvokeMember("Timeout", BindingFlags.SetProperty, null, objserv, new object[] { timeOut });

            for (int Tetativa = 1; Tetativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); Tetativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    };

                    // The cast requires XmlEnvio to be tcDadosCancelaNota; if it is not,
                    // InvalidCastException is caught below and counts as a failed attempt.
                    LogApp.WriteMsg("Cancelando XML: " + AuxiliarNFSe.SerializeXml<WSProducaoNFSe.SP_P_Bauru.tcDadosCancelaNota>(new List<WSProducaoNFSe.SP_P_Bauru.tcDadosCancelaNota>() { (WSProducaoNFSe.SP_P_Bauru.tcDadosCancelaNota)XmlEnvio }).OuterXml);

                    object[] args = new[] { XmlEnvio, MsgErros };
                    object retorno = tipoServ.InvokeMember("CancelarNota", BindingFlags.InvokeMethod, null, objserv, args);

                    string XmlStringRetorno = string.Empty;
                    string MsgErrosProducao = "";
                    MontaXml.TrataRetornoEnvio(args, retorno, ref XmlStringRetorno, ref MsgErrosProducao);

                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlStringRetorno });

                    Return = true;
                }
                catch (Exception ex)
                {
                    Return = false;
                    //Verifica se atingiu nro maximo de tentativa
                    if (Tetativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        //Grava Xml de Pendencia para Reenvio posterior
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Here the suffix is lowercase ".xml".
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        else
                        {
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        throw new Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                // Caso cancelamento OK, interrompe o processamento
                if (Return)
                {
                    break;
                }
            }
            return Return;
        }

        /// <summary>
        /// The parsing is done entirely by RetornoXMLSigIss002; this method only passes the text
        /// through.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            return new RetornoXMLSigIss002().TrataRetorno.EnviarLoteRpsResposta(retorno);
        }

        /// <summary>
        /// Stores the parsed reply in XMLNFeRetorno and returns the fixed code "100" whatever the
        /// reply contains.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            string textoRetorno = string.Empty;
            
            textoRetorno = new RetornoXMLSigIss002().TrataRetorno.ConsultaReciboResposta(retorno);
            
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { textoRetorno });
            return "100";
        }

        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            string textoRetorno = string.Empty;
            try
            {
                string XMLCancelamento = string.Empty;
                // LeReciboCancelamento may put a separate cancellation XML into XMLCancelamento;
                // when it does, that XML is stored instead of the returned text.
                textoRetorno = new RetornoXMLSigIss002().TrataRetorno.LeReciboCancelamento(retorno, ref XMLCancelamento);

                Type tipoNFe = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(XMLCancelamento))
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XMLCancelamento });
                }
                else
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { textoRetorno });
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: the caller gets code 200 with the message inside error
                // tags, and XMLNFeRetorno may not have been set.
                textoRetorno = "<Erro>200</Erro><DescErro>"+ex.Message+"</DescErro>";
            }

            return textoRetorno;
        }

        /// <summary>
        /// Compares on the uppercased reply, so case does not matter; e.g.
        /// "&lt;Codigo&gt;335&lt;/Codigo&gt;" becomes "&lt;CODIGO&gt;335&lt;/CODIGO&gt;" and
        /// returns true. A null reply throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains(">E10<") || 
                retorno.ToUpper().Contains("RPS JÁ INFORMADO") || 
                retorno.ToUpper().Contains("<CODIGO>335</CODIGO>") || 
                retorno.ToUpper().Contains("NUMERO DO RPS DEVE SER SUBSEQUENTE");
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast requires the send request type, so this helper only fits RecepcaoLote.
            string XmlData = AuxiliarNFSe.SerializeXml<WSProducaoNFSe.SP_P_Bauru.tcDescricaoRps>((WSProducaoNFSe.SP_P_Bauru.tcDescricaoRps)xml).OuterXml;

            // The name is taken from nomeArquivoEnvio using the configured send extension plus
            // ".XML", and the file goes into the processing folder.
            var arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            // The file is created, passed to GravaBackup, then deleted, so it stays in the
            // processing folder only for those steps.
            OperacoesArquivo.CriaArquivo(arq, XmlData);
            OperacoesArquivo.GravaBackup(arq, "");
            OperacoesArquivo.Deleta(arq);

            // Logs the full serialized request, so every sent document appears in the log.
            LogApp.WriteMsg("Enviando XML: " + XmlData);
        }
    }
}
