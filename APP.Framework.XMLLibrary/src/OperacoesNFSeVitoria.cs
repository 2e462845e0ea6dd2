/*
 * Sends NFS-e requests to a municipal web service and reads its replies. Each sending method
 * builds the request with MontaXmlAbrasf00201, gets a client object from OperacoesWSNFSeFact,
 * attaches the certificate, an optional proxy and a timeout, and then calls the remote operation
 * by reflection inside a retry loop. The Tentativas and Intervalo settings of
 * XMLDatabase.ConfiguracaoEmpresa drive that loop. Replies reach the caller through the
 * XMLNFeRetorno property of its servicoNFe object, and the Le* methods turn reply strings into
 * results with RetornoXMLAbrasf00201. XmlEnvio and XmlRetorno are overwritten by each call, so
 * they hold only the latest request or reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

using APP.Framework.XMLLibrary;
using APP.Database;
using XMLDatabase = APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeVitoria : OperacoesNFSe
    {
        /// <summary>
        /// Last request XML built by a sending method; for reception and cancellation it holds the
        /// signed text, which is what the retry loop sends.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply from a Le* method, which is also the value those methods return.
        /// </summary>
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Builds the lot-sending request, signs it, keeps a copy through GeraXmlPrefeitura and
        /// calls RecepcionarLoteRps until one attempt succeeds. Returns true on success; after the
        /// last failed attempt it records a pending item on servicoNFe and throws, so false comes
        /// back only when Tentativas is zero or less and the loop never runs.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, String finalArqRetorno)
        {
            MontaXmlAbrasf00201 montaXmlAbrasf00201 = new MontaXmlAbrasf00201(docto);
            XmlEnvio = montaXmlAbrasf00201.EnviarLoteRpsEnvio();
            
            //ASSINA O XML ANTES DE ENVIAR
            string arq = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + new Random(DateTime.Now.Millisecond).Next();
            // AssinaXml works on a file path, so the request goes through a temporary file: it is
            // written, signed, read back from the same path into XmlEnvio, and deleted before
            // anything is sent.
            OperacoesArquivo.CriaArquivo(arq, XmlEnvio);
            Assinatura.AssinaXml(arq, false);
            StreamReader sr = new StreamReader(arq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arq);

            Boolean statusEnvio = false;
            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsnfse = new OperacoesWSNFSeFact();

            // Fills servico by reference with the web-service client; it must be non-null
            // afterwards, since GetType is called on it next.
            wsnfse.RecepcaoLote(ref servico, ref cabecMsg);
            
            Type tipoServico = servico.GetType();
            Type objNfe = servicoNFe.GetType();
            
            // The certificate, proxy and timeout are set on the client once, before the first
            // attempt, and every retry reuses them.
            Certificado.RelacionarCertObj(servico);
            // The proxy is used only when UtilizaProxy is exactly "SIM"; the comparison is
            // case-sensitive.
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            // AguardaConexao is read as seconds and converted to milliseconds, e.g. "30" gives
            // 30000.
            int pvTimeout = System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { pvTimeout });
            String retornoWS = string.Empty;
            // The name read from servicoNFe's XMLNFeDados property is used only to name the copy
            // written by GeraXmlPrefeitura.
            String nomeArquivoEnvio = objNfe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            // The copy is made from the signed XML before any network attempt, so it exists even
            // if every attempt fails.
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // Attempts run from 1 to Tentativas; with Tentativas "3", attempts 1 and 2 sleep after
            // failing and attempt 3 throws.
            for (int i = 1; i <= System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The connectivity check throws its own exception, and the catch block matches
                    // that text to decide which kind of pending item to record.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    retornoWS = (string)tipoServico.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlEnvio });
                    // The raw reply reaches the caller only through servicoNFe's XMLNFeRetorno
                    // property; the method itself returns just a flag.
                    objNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });
                    statusEnvio = true;
                }
                catch (Exception ex)
                {
                    statusEnvio = false;
                    // Failures before the last attempt are swallowed and retried; only the last
                    // one logs, records a pending item and rethrows.
                    if (i == System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // An internet failure is recorded with XmlPendenciaInternetNFSe and any
                        // other failure with XmlPendenciaEnvioNFSe; both get the two file names
                        // with ".XML" appended, e.g. finalArqEnvio "ABC" becomes "ABC.XML".
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            objNfe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            objNfe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The rethrown exception is a plain Exception that carries the inner
                        // message when there is one, so callers lose the original exception type
                        // and stack trace.
                        if (ex.InnerException != null)
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }

                    // Intervalo is read as seconds, e.g. "5" pauses 5000 ms; the final attempt
                    // throws before reaching this pause.
                    System.Threading.Thread.Sleep(System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                
                if (statusEnvio) 
                {
                    break;
                }
            }

            return statusEnvio;
        }

        /// <summary>
        /// Queries an NFS-e by its RPS with ConsultarNfsePorRps, using the same client obtained
        /// through wsnfse.RecepcaoLote. Unlike reception and cancellation, the request is not
        /// signed and no copy is written. After the last failed attempt it logs and throws without
        /// recording any pending item.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, String finalArqRetorno)
        {
            Boolean statusConsultaNFSe = false;
            MontaXmlAbrasf00201 montaXmlAbrasf00201 = new MontaXmlAbrasf00201(docto);
            XmlEnvio = montaXmlAbrasf00201.ConsultarNfseRpsEnvio();

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsnfse = new OperacoesWSNFSeFact();

            //PEGA CABEC E NFEDADOS DO WS NFE FACULTATIVO
            wsnfse.RecepcaoLote(ref servico, ref cabecMsg);

            //CABEC E NFEDADOS ESCOLHIDOS PARA WS NFSE PREFERENCIAL            
            Type tipoServico = servico.GetType();
            Type objNfe = servicoNFe.GetType();
            //RELACIONA O CERTIFICADO
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            int pvTimeout = System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { pvTimeout });
            String retornoWS = string.Empty;

            // Same return rules as RecepcaoLote: true on success, an exception after the last
            // failure, and false only when Tentativas is zero or less.
            for (int i = 1; i <= System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    retornoWS = (string)tipoServico.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlEnvio });
                    objNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });
                    statusConsultaNFSe = true;
                }
                catch (Exception ex)
                {
                    statusConsultaNFSe = false;
                    if (i == System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException != null)
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }

                    System.Threading.Thread.Sleep(System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (statusConsultaNFSe)
                {
                    break;
                }
            }

            return statusConsultaNFSe;
        }

        /// <summary>
        /// Reads the lot-sending reply from the file at arqRetorno, takes the protocol number from
        /// it and sends ConsultarLoteRps with that protocol, using the client from
        /// wsnfse.ConsultaLote. The reply goes only to servicoNFe's XMLNFeRetorno. After the last
        /// failed attempt, whatever the cause, XmlPendenciaRetornoNFSe is recorded and an exception
        /// is thrown.
        /// </summary>
        public void ConsultaLote(object servicoNFe, String arqRetorno, MDoctoNFSe docto, string finalArqEnvio, String finalArqRetorno)
        {
            XmlDocument doRetEnvLote = new XmlDocument();
            // Load reads from a path, so arqRetorno must name an existing XML file; the parser
            // below receives the whole document as text.
            doRetEnvLote.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf00201 retorno = new RetornoXMLAbrasf00201();
            retorno.EnviarLoteRpsResposta(doRetEnvLote.OuterXml, ref numeroLote, ref protocolo);

            MontaXmlAbrasf00201 montaXmlAbrasf00201 = new MontaXmlAbrasf00201(docto);
            XmlEnvio = montaXmlAbrasf00201.ConsultarLoteRps(protocolo);

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsnfse = new OperacoesWSNFSeFact();
            wsnfse.ConsultaLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type objNfe = servicoNFe.GetType();
            //RELACIONA O CERTIFICADO
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            int pvTimeout = System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { pvTimeout });
            string retornoWS = string.Empty;

            for (int i = 1; i <= System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    retornoWS = (string)tipoServico.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlEnvio });
                    objNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });
                    // Success leaves the loop directly, so no status flag is needed; if Tentativas
                    // is zero or less, the query is never sent and the method returns silently.
                    break;
                }
                catch (Exception ex)
                {
                    if (i == System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        objNfe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException != null)
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }

                    System.Threading.Thread.Sleep(System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Builds and signs the cancellation request and calls CancelarNfse with the client from
        /// wsnfse.RecepcaoLote. Retry, pending-item and return rules match RecepcaoLote, except
        /// that no copy of the request is written.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, String finalArqRetorno)
        {
            MontaXmlAbrasf00201 montaXmlAbrasf00201 = new MontaXmlAbrasf00201(docto);
            XmlEnvio = montaXmlAbrasf00201.CancelarNfseEnvio();

            //ASSINA O XML ANTES DE ENVIAR
            string arq = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + new Random(DateTime.Now.Millisecond).Next();
            // Same temporary-file signing sequence as in RecepcaoLote; the signed text replaces
            // XmlEnvio.
            OperacoesArquivo.CriaArquivo(arq, XmlEnvio);
            Assinatura.AssinaXml(arq, false);
            StreamReader sr = new StreamReader(arq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arq);

            Boolean statusCancelamento = false;
            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsnfse = new OperacoesWSNFSeFact();

            //PEGA CABEC E NFEDADOS DO WS NFE FACULTATIVO
            wsnfse.RecepcaoLote(ref servico, ref cabecMsg);

            //CABEC E NFEDADOS ESCOLHIDOS PARA WS NFSE PREFERENCIAL            
            Type tipoServico = servico.GetType();
            Type objNfe = servicoNFe.GetType();
            //RELACIONA O CERTIFICADO
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            int pvTimeout = System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { pvTimeout });
            String retornoWS = string.Empty;

            for (int i = 1; i <= System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }


                    retornoWS = (string)tipoServico.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { XmlEnvio });
                    objNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });
                    statusCancelamento = true;
                }
                catch (Exception ex)
                {
                    statusCancelamento = false;
                    if (i == System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            objNfe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            objNfe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException != null)
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }

                    System.Threading.Thread.Sleep(System.Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (statusCancelamento)
                {
                    break;
                }
            }

            return statusCancelamento;
        }

        /// <summary>
        /// Parses the lot-sending reply with EnviarLoteRpsResposta and returns its result; the lot
        /// number and protocol it fills are dropped.
        /// </summary>
        public string LeReciboEnvio(String retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf00201 retornoXmlAbrasf00201 = new RetornoXMLAbrasf00201();
            XmlRetorno = retornoXmlAbrasf00201.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot-query reply. ConsultaLoteRpsResposta returns a result and may also fill
        /// xmlRetorno: servicoNFe receives xmlRetorno when it is non-empty and the returned result
        /// otherwise, while the method always returns the result. Any exception is logged and
        /// replaced by a fixed code 200 fragment, which is both stored on servicoNFe and returned.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, String retorno)
        {
            Type obj = servicoNFe.GetType();

            try
            {
                string xmlRetorno = string.Empty;
                RetornoXMLAbrasf00201 retornoXmlAbrasf00201 = new RetornoXMLAbrasf00201();
                XmlRetorno = retornoXmlAbrasf00201.ConsultaLoteRpsResposta(retorno, ref xmlRetorno);
                if (!string.IsNullOrEmpty(xmlRetorno))
                {
                    obj.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlRetorno });
                }
                else
                {
                    obj.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                    
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex) 
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                obj.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });

            }

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply: servicoNFe gets the xmlRetorno filled by
        /// CancelarNfseResposta, even when it stays empty, and the method returns the parser's
        /// result. On an exception, a code 200 fragment carries the exception message and
        /// servicoNFe is left untouched.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, String retorno)
        {
            try
            {
                string xmlRetorno = string.Empty;
                RetornoXMLAbrasf00201 retornoXmlAbrasf00201 = new RetornoXMLAbrasf00201();
                XmlRetorno = retornoXmlAbrasf00201.CancelarNfseResposta(retorno, ref xmlRetorno);
                Type obj = servicoNFe.GetType();                
                obj.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlRetorno });
            }
            catch(Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Detects a reply reporting an already-submitted RPS. Either "&gt;E10&lt;" appears,
        /// meaning an element whose whole content is E10, or the phrase "RPS JÁ INFORMADO" appears;
        /// both are matched on the upper-cased reply. A null reply throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(String retorno)
        {
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        /// <summary>
        /// Writes the XML to the processing folder under a name derived from nomeArquivoEnvio plus
        /// "-NFCE-ENV-TRANSF.XML", hands that file to GravaBackup, then deletes the working file.
        /// xml arrives as an object and is converted with ToString.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string data = xml.ToString();

            //Gera Arquivo na Pasta de Processamento
            string arq = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
             OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
             "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arq, data);

            //GERA CÓPIA XML EM DETERMINADA PASTA
            OperacoesArquivo.GravaBackup(arq, "");
            //APAGA ARQUIVO RESIDUAL DA PASTA DE PROCESSAMENTO
            OperacoesArquivo.Deleta(arq);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
