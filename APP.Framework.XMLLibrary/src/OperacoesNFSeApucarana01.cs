/*
 * Handles the NFS-e exchanges with the municipal web service: sending a signed RPS lot, polling
 * its status, fetching the lot result, querying a note by RPS, cancelling a note, and parsing the
 * replies. Each outgoing operation builds its XML with MontaXMLAbrasf001 and gets a service object
 * from OperacoesWSNFSeFact. It then attaches the certificate, an optional proxy and a timeout, and
 * calls the remote method by name through reflection with XmlCabec and the body. Failed calls are
 * retried up to Tentativas times, with Intervalo seconds between tries. Results go back to the
 * caller by setting the XMLNFeRetorno property on the servicoNFe object, also through reflection.
 * ConsultaLote relies on the consultaLote flag that SituacaoLote sets on the same instance.
 */
using System;
using System.Linq;
using APP.Framework.ModeloNFSe;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Web.Services.Protocols;
using APP.Database.XMLDatabase;
using APP.Framework.NfceWebServices;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Keeps per-instance state in the fields below, so the XML built by one operation stays in
    /// XmlEnvio until the next operation on the same instance replaces it.
    /// </summary>
    public class OperacoesNFSeApucarana01 : OperacoesNFSe
    {
        //Definir o XML de Envio e Retorno
        private bool consultaLote = false;
        /// <summary>
        /// Body of the request being sent; every outgoing operation overwrites it, and in
        /// RecepcaoLote and CancelaNFSe it ends up holding the text read back after signing.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply, written and returned by LeReciboEnvio, LeReciboConsultaLote and
        /// LeRetornoCancelamento.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;

        public OperacoesNFSeApucarana01()
        {
            // This fixed header is the first argument of every remote call below, and XmlEnvio is
            // the second.
            XmlCabec = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"1.00\"><versaoDados>1.00</versaoDados></cabecalho>";
        }

        /// <summary>
        /// Returns true as soon as one attempt has called RecepcionarLoteRps and stored its reply
        /// on servicoNFe. After the final failed attempt it records a pending item through
        /// servicoNFe and throws. When Tentativas is zero or less, the loop never runs and false is
        /// returned.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Aqui podemos montar o XML de Envio para o Web Service
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.EnviarLoteRpsEnvio();

            /* Assinando o arquivo de lote de RPS */
            Random rnd = new Random(DateTime.Now.Millisecond);
            // A generator seeded with the current millisecond adds a numeric suffix, e.g.
            // AssinandoNFSe.tmp1804289383, so temporary names in the processing folder are
            // unlikely to repeat.
            string arqEntrada = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqEntrada, XmlEnvio);
            // Signing works on a file, so the XML is written out, signed, read back into XmlEnvio
            // and the temporary file is deleted; the body sent later is the text as it stood after
            // AssinaXml.
            Assinatura.AssinaXml(arqEntrada, false);
            StreamReader strReader = new StreamReader(arqEntrada);
            XmlEnvio = strReader.ReadToEnd();
            strReader.Close();
            strReader.Dispose();
            strReader = null;
            OperacoesArquivo.Deleta(arqEntrada);

            // Aqui iniciaremos a comunicação com o WebService para recepcionar o XML montado acima
            bool status = false;
            object webService = null;
            Object objProperties = null;
            OperacoesWSNFSeFact operacaoWs = new OperacoesWSNFSeFact();
            // The factory fills webService through the ref argument; the GetType call right after
            // dereferences it, so a null here throws before any request.
            operacaoWs.RecepcaoLote(ref webService, ref objProperties);
            // Pegando as propriedades do objeto de envio de notas
            Type wsType = webService.GetType();
            Type servicoType = servicoNFe.GetType();
            // Certificate, proxy and timeout are applied to the service object once, before the
            // retry loop, not on each attempt.
            Certificado.RelacionarCertObj(webService);
            // The proxy is set only when the setting equals "SIM" exactly; the comparison is
            // case-sensitive, so "sim" leaves the object's default.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                wsType.InvokeMember("Proxy", BindingFlags.SetProperty, null, webService, new Object[] { Proxy.DefinirProxy() });
            }

            // Converts the seconds in AguardaConexao to milliseconds, e.g. 30 becomes 30000; a
            // non-numeric setting makes Convert.ToInt32 throw before anything is sent.
            int intTimeOut = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            wsType.InvokeMember("Timeout", BindingFlags.SetProperty, null, webService, new Object[] { intTimeOut });

            string retorno = string.Empty;
            // XMLNFeDados is read from servicoNFe and used only to derive the file name in
            // GeraXmlPrefeitura, not as the body being sent.
            string xmlEnviado = servicoType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            // A copy of the signed body is written and backed up before the first attempt, so the
            // copy exists even when every attempt fails.
            GeraXmlPrefeitura(XmlEnvio, xmlEnviado);

            // Tentativas is converted again on every iteration; with 3, the call is tried at most
            // three times, sleeping Intervalo seconds after the first and second failures.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The message thrown here is recognised later by its text, in the catch block,
                    // to choose the internet-pendency path.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    // The remote method is invoked by name, so a wrong name or argument count only
                    // shows up at run time, as an exception caught below.
                    retorno = (string)wsType.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, webService, new Object[] { XmlCabec, XmlEnvio });
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                    status = true;
                }
                catch (Exception ex)
                {
                    status = false;
                    // Only the last failed attempt logs, records a pending item and rethrows;
                    // earlier failures are absorbed after the sleep.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Upper-casing the message lets this test match the text thrown by the
                        // connectivity check, and any other failure is recorded as a send
                        // pendency; both calls get the two names with ".XML" appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            servicoType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            servicoType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // Reflection wraps an exception raised inside the invoked method in a
                        // TargetInvocationException, so the inner message, when present, is the
                        // actual service error; only that message is carried into the new
                        // exception.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                // status is true only when the try block ran to its end, so this stops retrying
                // after the first success.
                if (status)
                    break;
            }

            return status;
        }

        /// <summary>
        /// Reads the protocol from the saved send reply, asks for the lot status and acts on the
        /// answer. It returns nothing and reports through servicoNFe, the consultaLote field or an
        /// exception.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Recuperar o protocolo de consulta para envio
            XmlDocument xmlRetorno = new XmlDocument();
            // arqRetorno is a file path; the loaded XML goes as text to EnviarLoteRpsResposta,
            // which fills numeroLote and protocolo through ref arguments, and only protocolo is
            // used.
            xmlRetorno.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 re = new RetornoXMLAbrasf001();
            re.EnviarLoteRpsResposta(xmlRetorno.OuterXml, ref numeroLote, ref protocolo);

            // Aqui podemos montar o XML de Envio para o Web Service
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.ConsultarSituacaoLoteRpsEnvio(protocolo);

            // Aqui iniciaremos a comunicação com o WebService para recepcionar o XML montado acima
            object webService = null;
            Object objProperties = null;
            OperacoesWSNFSeFact operacaoWs = new OperacoesWSNFSeFact();
            // The service object for status queries comes from the factory's SituacaoLote; the
            // send uses the factory's RecepcaoLote instead.
            operacaoWs.SituacaoLote(ref webService, ref objProperties);
            // Pegando as propriedades do objeto de envio de notas
            Type wsType = webService.GetType();
            Type servicoType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(webService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                wsType.InvokeMember("Proxy", BindingFlags.SetProperty, null, webService, new Object[] { Proxy.DefinirProxy() });
            }

            int intTimeOut = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            wsType.InvokeMember("Timeout", BindingFlags.SetProperty, null, webService, new Object[] { intTimeOut });

            string retorno = string.Empty;

            // This loop serves both to retry after errors and to poll while the lot is still
            // processing.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet()) 
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    retorno = (string)wsType.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod, null, webService, new Object[] { XmlCabec, XmlEnvio });

                    string situacao = string.Empty;
                    // The parser returns the reply text to be stored and reports the status code
                    // through situacao.
                    retorno = re.ConsultarSituacaoLoteRpsResposta(retorno, ref situacao);

                    // EM PROCESSAMENTO
                    if (situacao.Equals("2"))
                    {
                        // Status 2 sleeps and uses up one attempt; e.g. with Tentativas 3 and
                        // Intervalo 5 the lot is polled at most three times over about 15 seconds.
                        // If it is still 2 on the last attempt, the loop ends without setting
                        // XMLNFeRetorno and without throwing.
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    // LOTE NAO EXISTE
                    else if (situacao.Equals("3"))
                    {
                        // Statuses 3 and 4 do not store the reply; they only flag that
                        // ConsultaLote should fetch the full lot result.
                        consultaLote = true;
                        break;
                    }
                    // PROCESSADO COM FALHA
                    else if (situacao.Equals("4"))
                    {
                        consultaLote = true;
                        break;
                    }
                    // PROCESSADO COM SUCESSO
                    else
                    {
                        // Any status other than 2, 3 or 4, including an empty one, takes this
                        // branch, and the parsed reply is stored on servicoNFe.
                        servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // On the last failed attempt the pendency is always recorded as a return
                    // pendency; there is no separate internet case here.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        servicoType.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Queries a note by its RPS with the same retry pattern; nothing is signed, and a final
        /// failure rethrows without recording a pendency.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool status = false;

            // Aqui podemos montar o XML de Envio para o Web Service
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.ConsultarNfseRpsEnvio();

            // Aqui iniciaremos a comunicação com o WebService para recepcionar o XML montado acima
            object webService = null;
            Object objProperties = null;
            OperacoesWSNFSeFact operacaoWs = new OperacoesWSNFSeFact();
            // The service object is taken from the factory's RecepcaoLote, the same one used for
            // the lot send.
            operacaoWs.RecepcaoLote(ref webService, ref objProperties);
            // Pegando as propriedades do objeto de envio de notas
            Type wsType = webService.GetType();
            Type servicoType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(webService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                wsType.InvokeMember("Proxy", BindingFlags.SetProperty, null, webService, new Object[] { Proxy.DefinirProxy() });
            }

            int intTimeOut = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            wsType.InvokeMember("Timeout", BindingFlags.SetProperty, null, webService, new Object[] { intTimeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    // The full request body is logged on every attempt, before the call.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio); 
                    retorno = (string)wsType.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, webService, new Object[] { XmlCabec, XmlEnvio });
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                    status = true;
                }
                catch (Exception ex)
                {
                    status = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (status)
                    break;
            }

            return status;
        }

        /// <summary>
        /// Runs SituacaoLote first and continues only if consultaLote is true afterwards. The
        /// protocol is then read again from the same file, because SituacaoLote keeps it only in a
        /// local variable.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if (consultaLote == false)
                return;

            //Recuperar o protocolo de consulta para envio
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 re = new RetornoXMLAbrasf001();
            re.EnviarLoteRpsResposta(xmlRetorno.OuterXml, ref numeroLote, ref protocolo);
            
            // Aqui podemos montar o XML de Envio para o Web Service
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            // Builds the lot-result query from the protocol; it is sent to ConsultarLoteRps
            // through the status service object below.
            XmlEnvio = montaXML.ConsultarLoteRps(protocolo);

            object webService = null;
            Object objProperties = null;
            OperacoesWSNFSeFact operacaoWs = new OperacoesWSNFSeFact();
            operacaoWs.SituacaoLote(ref webService, ref objProperties);
            // Pegando as propriedades do objeto de envio de notas
            Type wsType = webService.GetType();
            Type servicoType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(webService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                wsType.InvokeMember("Proxy", BindingFlags.SetProperty, null, webService, new Object[] { Proxy.DefinirProxy() });
            }

            int intTimeOut = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            wsType.InvokeMember("Timeout", BindingFlags.SetProperty, null, webService, new Object[] { intTimeOut });

            string retorno = string.Empty;
        
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    retorno = (string)wsType.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, webService, new Object[] { XmlCabec, XmlEnvio });
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                    // No status flag is kept here; a successful attempt stores the reply and
                    // leaves the loop directly.
                    break;
                }
                catch (Exception ex)
                {
                    // A final failure records a return pendency and rethrows, as in SituacaoLote.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        servicoType.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Cancels a note with the same steps as RecepcaoLote: build, sign via a temporary file,
        /// call CancelarNfse with retries, and choose between internet and send pendency on final
        /// failure. Unlike the send, it writes no copy through GeraXmlPrefeitura.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Aqui podemos montar o XML de Envio para o Web Service
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.CancelarNfseEnvio();

            /* Assinando o arquivo de cancelamento de NFS-e */
            Random rnd = new Random(DateTime.Now.Millisecond);
            string arqEntrada = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqEntrada, XmlEnvio);
            Assinatura.AssinaXml(arqEntrada, false);
            StreamReader strReader = new StreamReader(arqEntrada);
            XmlEnvio = strReader.ReadToEnd();
            strReader.Close();
            strReader.Dispose();
            strReader = null;
            OperacoesArquivo.Deleta(arqEntrada);

            // Aqui iniciaremos a comunicação com o WebService para recepcionar o XML montado acima
            bool status = false;
            object webService = null;
            Object objProperties = null;
            OperacoesWSNFSeFact operacaoWs = new OperacoesWSNFSeFact();
            // The cancel call also uses the service object from the factory's RecepcaoLote.
            operacaoWs.RecepcaoLote(ref webService, ref objProperties);
            // Pegando as propriedades do objeto de envio de notas
            Type wsType = webService.GetType();
            Type servicoType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(webService);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                wsType.InvokeMember("Proxy", BindingFlags.SetProperty, null, webService, new Object[] { Proxy.DefinirProxy() });
            }

            int intTimeOut = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            wsType.InvokeMember("Timeout", BindingFlags.SetProperty, null, webService, new Object[] { intTimeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    retorno = (string)wsType.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, webService, new Object[] { XmlCabec, XmlEnvio });
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                    status = true;
                }
                catch (Exception ex)
                {
                    status = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            servicoType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            servicoType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (status)
                    break;
            }

            return status;

        }

        /// <summary>
        /// Parses a send reply, keeps the result in XmlRetorno and returns it; the lot number and
        /// protocol extracted through the ref arguments are not used here.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 re = new RetornoXMLAbrasf001();
            XmlRetorno = re.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot-result reply and stores one text on servicoNFe: the XmlConsulta output when
        /// it is non-empty, otherwise the parser's return value.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type servicoType = servicoNFe.GetType();

            try
            {
                string XmlConsulta = string.Empty;
                RetornoXMLAbrasf001 re = new RetornoXMLAbrasf001();
                XmlRetorno = re.ConsultaLoteRpsResposta(retorno, ref XmlConsulta);

                if (!string.IsNullOrEmpty(XmlConsulta))
                {
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlConsulta });
                } else
                {
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // Any failure replaces the result with a fixed fragment carrying code 200; the
                // fragment is both stored on servicoNFe and returned, so the caller still gets
                // text back.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancel reply; when arqSaida comes back non-empty, it is stored on servicoNFe in
        /// place of the returned text.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string arqSaida = string.Empty;
                RetornoXMLAbrasf001 re = new RetornoXMLAbrasf001();
                XmlRetorno = re.CancelarNfseResposta(retorno, ref arqSaida);

                Type servicoType = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(arqSaida))
                {
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { arqSaida });
                }
                else
                {
                    servicoType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // Unlike LeReciboConsultaLote, the error fragment here carries the exception
                // message and is only returned, not stored on servicoNFe.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Both checks upper-case the reply, so case does not matter. "&gt;E10&lt;" matches only
        /// when E10 is the whole text of an element, e.g. &lt;Codigo&gt;E10&lt;/Codigo&gt; but not
        /// E100. A null reply throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        { 
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"); 
        }

        /// <summary>
        /// Writes the XML to a file in the processing folder, named from nomeArquivoEnvio plus the
        /// suffix -NFCE-ENV-TRANSF.XML. It passes that file to GravaBackup, deletes the working
        /// file, and logs the whole XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // xml is typed as object and turned into text with ToString, so a null argument throws
            // here.
            string strXml = xml.ToString();
            string arqGerenciarNfe = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqGerenciarNfe, strXml);
            OperacoesArquivo.GravaBackup(arqGerenciarNfe, string.Empty);
            OperacoesArquivo.Deleta(arqGerenciarNfe);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
