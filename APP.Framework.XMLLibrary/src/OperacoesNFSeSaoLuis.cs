using System;
using System.Reflection;
using System.Xml;
using APP.Framework.ModeloNFSe;
using System.Net.NetworkInformation;
using APP.Database.XMLDatabase;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeSaoLuis : OperacoesNFSe
    {
        Boolean consultaLote;
        /// <summary>
        /// Holds the latest result produced by LeReciboEnvio, LeReciboConsultaLote or
        /// LeRetornoCancelamento; each call overwrites it.
        /// </summary>
        string XmlRetorno;

        /// <summary>
        /// Sends the RPS batch with the web service's "enviar" method. It returns true once a call
        /// succeeds, and false without calling if Tentativas is 0 or less. After the last failed
        /// attempt it throws, so false is never returned after a failure.
        /// </summary>
        public Boolean RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLSTM xmlStm = new XMLSTM(docto);
            string strXml = xmlStm.ReqEnvioLoteRPS();

            Boolean result = false;

            object objExecutar = null;
            object objMetodo = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();

            // The factory fills objExecutar with the client object. Everything after this is
            // late-bound, so if a member such as Proxy, Timeout or enviar is missing, it only
            // fails when invoked.
            ws.RecepcaoLote(ref objExecutar, ref objMetodo);

            Type executar = objExecutar.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            //Associa o certificado ao objeto Integra.
            Certificado.RelacionarCertObj(objExecutar);
            //Associa o Proxy ao objeto Integra.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                executar.InvokeMember("Proxy", BindingFlags.SetProperty, null, objExecutar, new object[1] { Proxy.DefinirProxy() });
            //Associa o Timeout em milisegundos ao objeto Integra.
            int t = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            // AguardaConexao is in seconds and is converted to milliseconds; for example, "30"
            // gives 30000.
            executar.InvokeMember("Timeout", BindingFlags.SetProperty, null, objExecutar, new object[1] { t });

            // servicoNFe must expose a readable XMLNFeDados property, or this throws before any
            // attempt is made.
            string XmlEnviado = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[0]).ToString();

            // With Tentativas = 3 and Intervalo = 5, attempts 1 and 2 each wait 5 s after failing,
            // and a failure on attempt 3 writes the pending-error file and throws.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Thrown inside the try so a missing connection counts as a failed attempt and
                    // is retried like any other error.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    
                    LogApp.WriteMsg("Enviando XML: " + strXml);
                    string strRetorno = (string)executar.InvokeMember("enviar", BindingFlags.InvokeMethod, null, objExecutar, new object[1] { strXml });
                    LogApp.WriteMsg("Retorno do envio XML: " + strRetorno);
                    // The raw response is handed back through servicoNFe's XMLNFeRetorno setter
                    // and not parsed here.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { strRetorno });

                    result = true;

                }
                catch (Exception e)
                {
                    result = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // The message set a few lines above is matched to choose between the
                        // internet pending-error file (code 889 in AuxiliarNFSe) and the send one
                        // (887). Both get ".XML" added to the file endings.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]{finalArqEnvio + ".XML",
                                                                                        finalArqRetorno + ".XML"});
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]{finalArqEnvio + ".XML",
                                                                                        finalArqRetorno + ".XML"});
                        // Only the message is kept. For reflection errors the useful text is in
                        // InnerException, since InvokeMember wraps target exceptions. The original
                        // type and stack trace are lost.
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
                // Stops the loop on the first success. Without this, the call would be sent again
                // on every remaining attempt.
                if (result)
                    break;
            }
            return result;
        }
        /// <summary>
        /// Queries the note by its RPS with "consultarNFSeRps", using the same connection setup and
        /// retry loop as RecepcaoLote. After the last failure it only logs and throws, and writes
        /// no pending-error file. RetornoXMLSTM is created with docto but not used again in this
        /// method.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLSTM retornoXML = new RetornoXMLSTM(docto);

            XMLSTM xmlStm = new XMLSTM(docto);
            string strXml = xmlStm.ReqConsultaNFSeRPS();

            Boolean result = false;

            object objExecutar = null;
            object objMetodo = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();

            ws.ConsultaNFSe_RPS(ref objExecutar, ref objMetodo);

            Type executar = objExecutar.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            //Associa o certificado ao objeto Integra.
            Certificado.RelacionarCertObj(objExecutar);
            //Associa o Proxy ao objeto Integra.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                executar.InvokeMember("Proxy", BindingFlags.SetProperty, null, objExecutar, new object[1] { Proxy.DefinirProxy() });
            //Associa o Timeout em milisegundos ao objeto Integra.
            int t = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            executar.InvokeMember("Timeout", BindingFlags.SetProperty, null, objExecutar, new object[1] { t });



            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + strXml);
                    string strRetorno = (string)executar.InvokeMember("consultarNFSeRps", BindingFlags.InvokeMethod, null, objExecutar, new object[1] { strXml });
                    // Unlike RecepcaoLote, the response is not logged here.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { strRetorno });

                    result = true;

                }
                catch (Exception e)
                {
                    result = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Loads arqRetorno first, so a missing or malformed file throws before any web call. The
        /// request and method are the same RPS query as ConsultaNFSe_RPS, on the client from
        /// SituacaoLote. There is no return value: success shows only through XMLNFeRetorno, and
        /// failure through the exception.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Retorno de Envio do Lote
            XmlDocument xmlRetornoEnviado = new XmlDocument();
            xmlRetornoEnviado.Load(arqRetorno);
            string tipoOperacaoLote = string.Empty;
            string protocolo = string.Empty;

            XMLSTM xmlStm = new XMLSTM(docto);
            string strXml = xmlStm.ReqConsultaNFSeRPS();

            object objExecutar = null;
            object objMetodo = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();

            ws.SituacaoLote(ref objExecutar, ref objMetodo);

            Type executar = objExecutar.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            //Associa o certificado ao objeto Integra.
            Certificado.RelacionarCertObj(objExecutar);
            //Associa o Proxy ao objeto Integra.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                executar.InvokeMember("Proxy", BindingFlags.SetProperty, null, objExecutar, new object[1] { Proxy.DefinirProxy() });
            //Associa o Timeout em milisegundos ao objeto Integra.
            int t = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            executar.InvokeMember("Timeout", BindingFlags.SetProperty, null, objExecutar, new object[1] { t });



            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);

                    // The break right after a success ends the retries. This loop needs no result
                    // flag because nothing follows a success in the iteration.
                    string strRetorno = (string)executar.InvokeMember("consultarNFSeRps", BindingFlags.InvokeMethod, null, objExecutar, new object[1] { strXml });
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { strRetorno });
                    break;


                }
                catch (Exception e)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);                        
                        // Whatever the cause, including a lost connection, the last failure writes
                        // the query pending-error file (code 888 in AuxiliarNFSe) before throwing.
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]{finalArqEnvio + ".XML",
                                                                                                finalArqRetorno + ".XML"});
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the cancellation request with the client's "cancelar" method, using the client
        /// from RecepcaoLote and the same retry and pending-error rules as RecepcaoLote. xmlCanc is
        /// not used after it is created.
        /// </summary>
        public Boolean CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLSTM xmlCanc = new XMLSTM(docto);

            XMLSTM xmlStm = new XMLSTM(docto);
            string strXml = xmlStm.ReqCancelamentoNFSe();

            Boolean result = false;

            object objExecutar = null;
            object objMetodo = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();

            ws.RecepcaoLote(ref objExecutar, ref objMetodo);

            Type executar = objExecutar.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            //Associa o certificado ao objeto Integra.
            Certificado.RelacionarCertObj(objExecutar);
            //Associa o Proxy ao objeto Integra.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                executar.InvokeMember("Proxy", BindingFlags.SetProperty, null, objExecutar, new object[1] { Proxy.DefinirProxy() });
            //Associa o Timeout em milisegundos ao objeto Integra.
            int t = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            executar.InvokeMember("Timeout", BindingFlags.SetProperty, null, objExecutar, new object[1] { t });


            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                   
                    // The result is kept as object and turned to text with ToString, so a null
                    // response throws a NullReferenceException and counts as a failed attempt.
                    object strRetorno = executar.InvokeMember("cancelar", BindingFlags.InvokeMethod, null, objExecutar, new object[1] { strXml });
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { strRetorno.ToString() });
                    result = true;

                }
                catch (Exception e)
                {
                    result = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]{finalArqEnvio + ".XML",
                                                                                                finalArqRetorno + ".XML"});
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]{finalArqEnvio + ".XML",
                                                                                                finalArqRetorno + ".XML"});
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Turns the batch-send response into result XML with RetornoXMLSTM, stores it in
        /// XmlRetorno and returns it. protocolo and recebimento are not used.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string recebimento = string.Empty;


            RetornoXMLSTM xmlRSTM = new RetornoXMLSTM();
            XmlRetorno = xmlRSTM.RetornoEnvioLoteRPS(retorno);
            
                        
            return XmlRetorno;
        }
        /// <summary>
        /// Parses the batch-query response. Any failure becomes error 200, and both the return
        /// value and servicoNFe's XMLNFeRetorno get that error XML instead of an exception.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoServicoNFe = servicoNFe.GetType();

            try
            {
                string notaAutorizada = string.Empty;

                RetornoXMLSTM xmlRSTM = new RetornoXMLSTM();
                XmlRetorno = xmlRSTM.RetornoConsultaLote(retorno, ref notaAutorizada);

                // When RetornoConsultaLote finds an authorized note through its ref argument, that
                // note goes to the caller instead of the summary result. The summary is still
                // returned and logged.
                if (!string.IsNullOrEmpty(notaAutorizada))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { notaAutorizada });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                XmlRetorno = "<Erro>200</Erro>" +
                             "<DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { XmlRetorno });
            }
            return XmlRetorno;

        }
        /// <summary>
        /// Parses the cancellation response, preferring the cancellation XML from the ref argument.
        /// On error, only the return value and XmlRetorno carry error 200 with the exception
        /// message; unlike LeReciboConsultaLote, XMLNFeRetorno is left unchanged.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {

            try
            {

                string xmlCancelamento = string.Empty;

                RetornoXMLSTM xmlRSTM = new RetornoXMLSTM();
                XmlRetorno = xmlRSTM.ReqCancelamentoNFSe(retorno, ref xmlCancelamento);
                
                Type tipoServicoNFe = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(xmlCancelamento))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { xmlCancelamento });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // The exception message is added without escaping, so characters such as "<" in it
                // end up inside DescErro as they are.
                XmlRetorno = "<Erro>200</Erro>" +
                             "<DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Returns true when the response has the code E10 as a whole element value or the text
        /// "RPS já informado", in any letter case.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            if ((retorno.ToUpper().Contains(">E10<")) || 
                (retorno.ToUpper().Contains("RPS JÁ INFORMADO")))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Has no body; calling it has no effect.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
        }
    }
}
