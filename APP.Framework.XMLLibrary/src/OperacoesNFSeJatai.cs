/*
 * Builds, signs and sends NFSe request XML for this municipality's ISSWeb layout, and reads back
 * its responses. MontaXMLISSWeb builds each request with the "p:" prefix. OperacoesWSNFSeFact
 * supplies a web service client object by ref, and the certificate, optional proxy and timeout are
 * attached to it before its service method is called by name through reflection. Each call runs
 * inside a retry loop driven by ConfiguracaoEmpresa.Tentativas and Intervalo. A successful
 * response is written to servicoNFe's XMLNFeRetorno property. The instance fields XmlEnvio and
 * XmlRetorno are overwritten by every call, so one instance should not serve two operations at
 * once.
 */
using System;
using System.IO;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services;
using System.Reflection;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeJatai : OperacoesNFSe
    {
        /// <summary>
        /// Request XML of the latest send, RPS query or cancellation; the signed text replaces the
        /// unsigned one in the send and cancel flows.
        /// </summary>
        private string XmlEnvio = String.Empty;
        /// <summary>
        /// Result of the latest LeReciboConsultaLote or LeRetornoCancelamento, which is also what
        /// those methods return.
        /// </summary>
        private string XmlRetorno = String.Empty;

        #region Recepção

        /// <summary>
        /// Sends the signed generation request through gerarNfse and returns true on the first
        /// attempt that succeeds. If Tentativas converts to 0 or less, the loop never runs and
        /// false is returned without any call. If the last attempt fails, a pending record is
        /// written and an exception is thrown instead of returning false.
        /// </summary>
        public Boolean RecepcaoLote(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            MontaXMLISSWeb montaXML = new MontaXMLISSWeb(docto, "p:");
            XmlEnvio = montaXML.GerarNfseEnvio();

            // The random suffix, for example "AssinandoNFSe.tmp12345", gives each signing its own
            // temp file name in the processing folder.
            Random rand = new Random(DateTime.Now.Millisecond);
            String arqAssin = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rand.Next();

            // Signing works on files, so the XML is written, signed in place and read back into
            // XmlEnvio before the temp file is deleted.
            OperacoesArquivo.CriaArquivo(arqAssin, XmlEnvio);
            Assinatura.AssinaXml(arqAssin, false);

            StreamReader sr = new StreamReader(arqAssin);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(arqAssin);

            Boolean retorno = false;
            object objCliente = null;
            object objSecurity = null;

            OperacoesWSNFSeFact operacaoWsNFSeFact = new OperacoesWSNFSeFact();
            operacaoWsNFSeFact.RecepcaoLote(ref objCliente, ref objSecurity);

            // Every member below is reached by name at run time, so the client type must expose
            // Proxy, Timeout and gerarNfse. Failures in these setup steps happen outside the retry
            // loop and reach the caller directly.
            Type typeCliente = objCliente.GetType();
            Type typeNFe = servicoNFe.GetType();

            // The certificate is attached before any request, since the call is made with it.
            Certificado.RelacionarCertObj(objCliente);

            // Only the exact, case-sensitive text "SIM" turns the proxy on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, objCliente, new Object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds; a value of 30 gives a 30000 ms client timeout.
            Int32 timeout = (Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, objCliente, new Object[] { timeout });

            String strRetorno = String.Empty;

            // The name of the send file comes from servicoNFe and is only used to name the backup
            // copy.
            String nomeArquivoEnvio = typeNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            // The backup and the log of the request are made once, before the first attempt, not
            // on each retry.
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // Example with Tentativas = 3: failures on attempts 1 and 2 each sleep for Intervalo
            // seconds; a failure on attempt 3 logs, records the pending state and throws.
            for (Int32 i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The message thrown here is matched by its text in the catch, which routes it
                    // to the no-Internet pending path.
                    if (!(InternetCs.IsConnectedToInternet()))
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    strRetorno = (String)typeCliente.InvokeMember("gerarNfse", BindingFlags.InvokeMethod, null, objCliente, new object[] { XmlEnvio });
                    LogApp.WriteMsg("Retorno do Enviando XML: " + strRetorno);

                    // The response is stored before success is flagged, so an error while setting
                    // it is treated as a failed attempt and the request is sent again.
                    typeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });

                    retorno = true;
                }
                catch (Exception er)
                {
                    retorno = false;

                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + er.Message);

                        // Any exception whose message contains this text, including one raised by
                        // the service itself, takes the no-Internet branch.
                        if (er.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Both pending methods get the caller's final names with ".XML"
                            // appended.
                            typeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // Reflection wraps errors raised inside the invoked method in an outer
                        // exception, so the inner message is usually the service's own error. Only
                        // that message text is passed on; the original type and stack trace are
                        // dropped.
                        if (er.InnerException == null)
                            throw new Exception(er.Message);
                        else
                            throw new Exception(er.InnerException.Message);
                    }
                    else
                    {
                        // Intervalo is in seconds, converted here to milliseconds.
                        System.Threading.Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (retorno)
                    break;
            }

            return retorno;
        }

        #endregion

        #region Consulta RPS

        /// <summary>
        /// Queries an NFSe by RPS through consultarNfseRps, using the same client setup, retry loop
        /// and pending handling as RecepcaoLote. The request is not signed and no backup copy is
        /// written.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            Boolean retorno = false;

            MontaXMLISSWeb montaXML = new MontaXMLISSWeb(docto, "p:");
            XmlEnvio = montaXML.ConsultarNfseRps();

            object objCliente = null;
            object objSecurity = null;

            OperacoesWSNFSeFact operacaoWsNFSeFact = new OperacoesWSNFSeFact();
            operacaoWsNFSeFact.ConsultaNFSe_RPS(ref objCliente, ref objSecurity);

            Type typeCliente = objCliente.GetType();
            Type typeNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objCliente);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, objCliente, new Object[] { Proxy.DefinirProxy() });
            }

            Int32 timeout = (Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, objCliente, new Object[] { timeout });

            String strRetorno = String.Empty;

            for (Int32 i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!(InternetCs.IsConnectedToInternet()))
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    // The request is logged inside the loop, so it appears in the log once per
                    // attempt.
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    strRetorno = (String)typeCliente.InvokeMember("consultarNfseRps", BindingFlags.InvokeMethod, null, objCliente, new object[] { XmlEnvio });
                    typeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });

                    retorno = true;
                }
                catch (Exception er)
                {
                    retorno = false;

                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + er.Message);

                        if (er.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (er.InnerException == null)
                            throw new Exception(er.Message);
                        else
                            throw new Exception(er.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (retorno)
                    break;
            }

            return retorno;
        }

        #endregion

        #region Consulta Lote

        /// <summary>
        /// Makes no web service call; it loads a response file from disk and copies its XML into
        /// XMLNFeRetorno. Load throws if the file is missing or is not well-formed XML.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.Load(arqRetorno);

            Type typeNFe = servicoNFe.GetType();

            typeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno.OuterXml });
        }

        #endregion

        #region Cancelamento

        /// <summary>
        /// Builds the cancellation request, signs it through a temp file as RecepcaoLote does, and
        /// sends it through cancelarNfse. It returns true on success and throws after the last
        /// failed attempt, following the same retry and pending rules.
        /// </summary>
        public Boolean CancelaNFSe(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            MontaXMLISSWeb montaXML = new MontaXMLISSWeb(docto, "p:");
            XmlEnvio = montaXML.CancelarNfseEnvio();

            Random rand = new Random(DateTime.Now.Millisecond);
            String arqAssin = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rand.Next();

            OperacoesArquivo.CriaArquivo(arqAssin, XmlEnvio);
            Assinatura.AssinaXml(arqAssin, false);

            StreamReader sr = new StreamReader(arqAssin);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(arqAssin);

            Boolean retorno = false;
            object objCliente = null;
            object objSecurity = null;

            OperacoesWSNFSeFact operacaoWsNFSeFact = new OperacoesWSNFSeFact();
            operacaoWsNFSeFact.RecepcaoLote(ref objCliente, ref objSecurity);

            Type typeCliente = objCliente.GetType();
            Type typeNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objCliente);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, objCliente, new Object[] { Proxy.DefinirProxy() });
            }

            Int32 timeout = (Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, objCliente, new Object[] { timeout });

            String strRetorno = String.Empty;

            for (Int32 i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!(InternetCs.IsConnectedToInternet()))
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    // No backup file is written and the request is not logged before this call in
                    // this flow.
                    strRetorno = (String)typeCliente.InvokeMember("cancelarNfse", BindingFlags.InvokeMethod, null, objCliente, new object[] { XmlEnvio });
                    typeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });

                    retorno = true;
                }
                catch (Exception er)
                {
                    retorno = false;

                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + er.Message);

                        if (er.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (er.InnerException == null)
                            throw new Exception(er.Message);
                        else
                            throw new Exception(er.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (retorno)
                    break;
            }

            return retorno;
        }

        #endregion

        #region Leitura dos Retornos

        /// <summary>
        /// Parsing of the generation response is done entirely by
        /// RetornoXMLISSWeb.GerarNfseResposta.
        /// </summary>
        public String LeReciboEnvio(String retorno)
        {
            RetornoXMLISSWeb retornoXML = new RetornoXMLISSWeb();
            return retornoXML.GerarNfseResposta(retorno);
        }

        /// <summary>
        /// Parses a lot query response. If the parser fills xmlAux, that text is stored on
        /// servicoNFe; otherwise the parsed result itself is stored.
        /// </summary>
        public String LeReciboConsultaLote(object servicoNFe, String retorno)
        {
            Type typeService = servicoNFe.GetType();

            try
            {
                String xmlAux = String.Empty;

                RetornoXMLISSWeb retornoXML = new RetornoXMLISSWeb();
                XmlRetorno = retornoXML.ConsultaLoteResposta(retorno, ref xmlAux);

                if (!String.IsNullOrEmpty(xmlAux))
                {
                    typeService.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlAux });
                }
                else
                {
                    typeService.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch
            {
                // Any parsing or reflection error is swallowed here, and the caller receives the
                // text "200" instead of an exception.
                XmlRetorno = "200";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation response and always stores xmlAux on servicoNFe, even when the
        /// parser left it empty. On error, it returns an error fragment instead of throwing.
        /// </summary>
        public String LeRetornoCancelamento(object servicoNFe, String retorno)
        {
            try
            {
                String xmlAux = String.Empty;

                RetornoXMLISSWeb retornoXML = new RetornoXMLISSWeb();
                XmlRetorno = retornoXML.CancelarNfseResposta(retorno, ref xmlAux);

                Type typeService = servicoNFe.GetType();
                typeService.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlAux });
            }
            catch (Exception er)
            {
                // The fragment has two sibling elements and no root; a message "timeout" yields
                // "<Erro>200</Erro><DescErro>timeout</DescErro>".
                XmlRetorno = "<Erro>200</Erro><DescErro>" + er.Message + "</DescErro>";
            }

            return XmlRetorno;

        }

        /// <summary>
        /// Reports whether the response says the RPS was already declared, ignoring case through
        /// ToUpper. retorno must not be null.
        /// </summary>
        public Boolean VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains("FOI DECLARADA ANTERIORMENTE");
        }

        #endregion

        #region Gera Arquivo XML - TRANSFORMAÇÃO

        /// <summary>
        /// Keeps a backup copy of the XML about to be sent, then logs it. ToString on a string
        /// argument returns the same text.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string arqEnvio = xml.ToString();

            // The name is built from what ExtraiNomeArq returns for the send file and the
            // EXT_NFCE_ENV + ".XML" ending. If it returns "ABC", the file is
            // "<PastaEnviadoProcessamento>\ABC-NFCE-ENV-TRANSF.XML".
            string arqBackup = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arqBackup, arqEnvio);

            // GravaBackup must run while the file still exists; only after it returns is the
            // working copy deleted.
            OperacoesArquivo.GravaBackup(arqBackup, "");
            OperacoesArquivo.Deleta(arqBackup);

            // For RecepcaoLote this is the only log of the request, written once before the first
            // attempt.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        #endregion
    }
}
