/*
 * Calls a SEFAZ web service method by reflection in the 1.10 style: the header and the data travel
 * as text strings, except for DPEC calls, which send an XmlNode under a SOAP header object. The
 * bool overload reads the data XML from servicoNFe and validates it. It then prepares the client
 * (certificate, optional proxy, timeout) and retries the named method up to Tentativas times.
 * Responses and pending-file handling go back to servicoNFe through members looked up by name. The
 * string overload makes one attempt with caller-supplied XML and returns either the response or an
 * error message. Both read their settings from the shared ConfiguracaoEmpresa.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Reflection;
using APP.Database.XMLDatabase;
using APP.Framework.NfceWebServices;
using APP.Framework.HomologaWebServices;
using APP.Framework.WebServices;
using System.Web.Services.Protocols;

namespace APP.Framework.XMLLibrary
{
    public class InvocaWebMetodo_v110 : InvocaWebMetodo
    {
        #region Invocar

        /// <summary>
        /// Returns true only when an attempt completes, which includes storing the response and
        /// writing any return files. A schema failure returns false without any network call. A
        /// failure on the last attempt throws instead of returning false. servicoNFe must expose
        /// XMLNFeDados, CabecMsg, XMLNFeRetorno and the Xml* file members, because they are reached
        /// by name.
        /// </summary>
        public bool Invocar(object servicoNFe, string versaoDados, object servicoWS, object cabecWS, string metodo, string finalArqEnvio, string finalArqRetorno)
        {
            bool RetornoOk = false;
            Type servicoWSType = servicoWS.GetType();
            // Only DPEC methods use a header object in this flow, so the type is resolved only for
            // them. Other methods leave it null and never enter the branch that uses it.
            Type cabecrWS_110Type = null;
            if (metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
            {
                cabecrWS_110Type = cabecWS.GetType();
            }
            Type servicoNFeType = servicoNFe.GetType();
            string XmlNfeDadosMsg = (string)servicoNFeType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null,
                                                                        servicoNFe, null);
            //Valida informaçoes do XMLNFeDadosMsg antes de enviar ao caminho.
            ValidaXML analiseXML = new ValidaXML();
            analiseXML.Validar(XmlNfeDadosMsg);
            // Any non-empty validation result means the XML failed the schema check. The data is
            // logged, servicoNFe records the failure, and the call ends before touching the
            // network.
            if (!string.IsNullOrEmpty(analiseXML.RetornoString))
            {
                LogApp.WriteMsg("Arquivo não validado: " + XmlNfeDadosMsg);
                RetornoOk = false;
                servicoNFeType.InvokeMember("RegistraFalhaSchema", BindingFlags.InvokeMethod, null, servicoNFe, new object[]{XmlNfeDadosMsg});
                return RetornoOk;
            }
            string cabecMsg = (string) servicoNFeType.InvokeMember("CabecMsg", BindingFlags.InvokeMethod, null,
                                                                   servicoNFe, new object[] {versaoDados});

            Auxiliar oAux = new Auxiliar();
            string XmlNfeDadosMsgStr = oAux.XmlToString(XmlNfeDadosMsg);

            // Referencia o certificado
            Certificado.RelacionarCertObj(servicoWS);
            // The proxy is applied only when the setting is exactly "SIM", compared
            // case-sensitively.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servicoWSType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS,
                                           new object[] {Proxy.DefinirProxy()});
            }
            string retornonfe = string.Empty;
            // AguardaConexao is in seconds and the client timeout is in milliseconds, so a setting
            // of "30" becomes 30000.
            servicoWSType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS,
                                       new object[] { Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao)*1000 });
            // For batch reception, servicoNFe wraps the message text before it is sent. This
            // happens once, outside the loop, so every retry resends the same wrapped text.
            if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
            {
                XmlNfeDadosMsgStr = (string)servicoNFeType.InvokeMember("EnviNFe", BindingFlags.InvokeMethod, null,servicoNFe,new object[] { XmlNfeDadosMsgStr });
            }
            
            // Each pass is one attempt. With Tentativas "3" and Intervalo "5", a method that keeps
            // failing is called three times, with a 5-second pause after each of the first two
            // failures, and the third failure is rethrown.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // A missing connection is raised as an ordinary exception, so it follows the
                    // same retry path. Its message text is matched later to choose the
                    // internet-pending handling.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                    }
                    // Permitir que Retorno espere o processamento da Recepção  
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        // Batch-result queries pause 10 seconds on every attempt, on top of the
                        // retry interval, so the earlier reception has time to be processed.
                        System.Threading.Thread.Sleep(10000);
                    }
                    
                    if (metodo != ConfiguracaoEmpresa.MetodoRecepcaoDPEC && metodo != ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        // Non-DPEC methods take the header string and the data string as two
                        // arguments and return the response as a string.
                        retornonfe = (string) servicoWSType.InvokeMember(metodo, BindingFlags.InvokeMethod, null,servicoWS, new object[] { cabecMsg, XmlNfeDadosMsgStr });
                    }
                    else
                    {                        
                        // DPEC calls carry the version in a SOAP header object instead and send
                        // the data as an XmlNode. The reply node is turned back into text with
                        // OuterXml.
                        cabecrWS_110Type.InvokeMember("versaoDados", BindingFlags.SetProperty, null, cabecWS,
                                                       new object[] { ConfiguracaoEmpresa.VersaoDPEC });

                        servicoWSType.InvokeMember("sceCabecMsgValue", BindingFlags.SetProperty, null, servicoWS,
                                                           new object[] { cabecWS });

                        XmlNode XmlNodeDPEC = oAux.StringToXmlNode(XmlNfeDadosMsg);

                        retornonfe = ((XmlNode)servicoWSType.InvokeMember(metodo, BindingFlags.InvokeMethod, null, servicoWS, new object[] {
                        XmlNodeDPEC })).OuterXml;
                    }

                    // Lê o retorno do WebService
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                                                    new object[] { retornonfe });
                    //*********************************************
                    //***  CONSULTA A SITUAÇÂO DO LOTE ENVIADO   ***
                    //*********************************************
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao)
                    {
                        // Only a batch-result query has its status handled by servicoNFe, and this
                        // runs after the response has been stored through XMLNFeRetorno.
                        servicoNFeType.InvokeMember("TrataStatusConsulta", BindingFlags.InvokeMethod, null, servicoNFe, null);
                    }
                    // Grava o retorno do Lote em arquivo XML
                    if (finalArqEnvio != string.Empty && finalArqRetorno != string.Empty)
                    {
                        if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        { 
                            servicoNFeType.InvokeMember("XmlRetornoLote", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servicoNFeType.InvokeMember("XmlRetorno", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                    }

                    RetornoOk = true;
                }

                    #region Tratamento de erro...

                catch (Exception ex)
                {
                    RetornoOk = false;
                    // Only the last attempt records a pending state and rethrows. Earlier failures
                    // just wait for the interval and loop.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // DPEC reception always ends as internet-pending. Batch reception does too
                        // when the outer or inner message carries the connection-failure text. So
                        // the XmlPendenciaEnvio branch below is reached only by batch reception
                        // failing for some other reason.
                        if ((metodo == ConfiguracaoEmpresa.MetodoRecepcao &&
                             (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET") ||
                              (ex.InnerException != null && ex.InnerException.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET")))) ||
                            metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaInternet", BindingFlags.InvokeMethod, null,
                                                        servicoNFe, new object[] {finalArqEnvio + ".XML", finalArqRetorno + ".XML"});
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaEnvio",BindingFlags.InvokeMethod, null,servicoNFe, new object[] {finalArqEnvio + ".XML", finalArqRetorno + ".XML"});
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaRetorno",BindingFlags.InvokeMethod, null,servicoNFe, new object[] {finalArqEnvio + ".XML", finalArqRetorno + ".XML"});
                        }
                        // The rethrown exception carries only a message, taken from the inner
                        // exception when there is one. The original exception type and stack are
                        // not passed on.
                        if(ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        throw new Exception(ex.InnerException.Message);
                    }    
                    //Permite que haja tentativas a cada x segundos
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)*1000);
                }

                #endregion
                if(RetornoOk)
                {
                    break;
                }
            }//Fim da contagem de quantidade de tentativas configurada
            return RetornoOk;
        }

        /// <summary>
        /// Makes a single attempt with no schema validation. The header string comes from Auxiliar
        /// rather than from servicoNFe. The certificate, proxy and timeout are set up the same way
        /// as in the retrying overload.
        /// </summary>
        public string Invocar(object servicoNFe, string versaoDados, object servicoWS, object cabecWS, string metodo, string XmlNfeDadosMsg)
        {
            // Invocar o método do Web Service da SEFAZ que retorna string (estilo 1.10: cabeçalho e dados em texto)
            string retornonfe = string.Empty;
            Type servicoWSType = servicoWS.GetType();
            Auxiliar oAux = new Auxiliar();
            string cabecMsg = oAux.CabecMsg(versaoDados);
            string XmlNfeDadosMsgStr = oAux.XmlToString(XmlNfeDadosMsg);

            // Referencia o certificado
            Certificado.RelacionarCertObj(servicoWS);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servicoWSType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new object[] { Proxy.DefinirProxy() });
            }
            servicoWSType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS,
                                       new object[] { Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000 });
            try
            {
                if (!InternetCs.IsConnectedToInternet())
                {
                    throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                }
                retornonfe = (string)servicoWSType.InvokeMember(metodo, BindingFlags.InvokeMethod, null, servicoWS, new object[] { cabecMsg, XmlNfeDadosMsgStr });
            }
            catch (Exception ex)
            {
                // Error text comes back through the same string as a successful response, so
                // callers receive one string either way.
                retornonfe = ex.Message;
            }
            return retornonfe;
        }

        #endregion


    }//classe
}//Namespace
