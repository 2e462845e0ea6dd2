/*
 * Calls a SEFAZ web service method by reflection in the 2.00 style: the data is sent as an
 * XmlNode, and the version and state code travel in a SOAP header object. DPEC calls use a
 * different header property and version. The bool overload reads the data XML from servicoNFe,
 * validates it and prepares the client (certificate, optional proxy, timeout). It then retries
 * until one attempt succeeds or the attempts run out, reporting responses, pending states and
 * processing timeouts back to servicoNFe through members looked up by name. The string overload
 * makes one attempt with caller-supplied XML and returns the response text or an error message.
 * Attempt counts, intervals, versions and the state come from ConfiguracaoEmpresa, and this file
 * both reads and writes TentativasAuxiliar.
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
    public class InvocaWebMetodo_v200 : InvocaWebMetodo
    {
        #region Invocar

        /// <summary>
        /// Returns true once an attempt stores the response and writes any return files. A schema
        /// failure returns false with no call made, and a failure on the last attempt throws.
        /// Unlike the 1.10 flow, cabecWS is needed for every method, because its type is read here
        /// before anything else.
        /// </summary>
        public bool Invocar(object servicoNFe,string versaoDados, object servicoWS, object cabecWS, string metodo, string finalArqEnvio, string finalArqRetorno)
        {
            // Chama o método do WebService do SEFAZ
            //'Consulta, Recepção, Retorno
            //'Cancelamento, Inutilização
            //'ConsultaCadastro
            //'Evento

            Auxiliar oAux = new Auxiliar();
            bool RetornoOk = false;
            Type servicoWSType = servicoWS.GetType();
            Type cabecrWS_200Type = cabecWS.GetType();
            Type servicoNFeType = servicoNFe.GetType();            
            string XmlNfeDadosMsg = (string)servicoNFeType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null);
            //Valida informaçoes do XMLNFeDadosMsg antes de enviar ao caminho.
            ValidaXML analiseXML = new ValidaXML();
            analiseXML.Validar(XmlNfeDadosMsg);
            string retornoAnalise = analiseXML.RetornoString;
            // A non-empty result from ValidaXML means the schema check failed. The result text is
            // logged and passed with the XML to RegistraFalhaSchema, and no network call is made.
            if (!string.IsNullOrEmpty(retornoAnalise))
            {
                LogApp.WriteMsg("Arquivo não validado: " + retornoAnalise);
                RetornoOk = false;
                servicoNFeType.InvokeMember("RegistraFalhaSchema", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { XmlNfeDadosMsg, retornoAnalise });
                return RetornoOk;
            }
            string cabecMsg = (string)servicoNFeType.InvokeMember("CabecMsg", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { versaoDados });
            // The data is parsed into an XmlNode once, before the loop, so every attempt sends the
            // same node.
            XmlNode XmlNfeDadosMsgNode = oAux.StringToXmlNode(XmlNfeDadosMsg);            

            // Referencia o certificado
            Certificado.RelacionarCertObj(servicoWS);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servicoWSType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new object[] { Proxy.DefinirProxy() });
            }
            XmlNode retornonfe;
            // AguardaConexao is in seconds, so "30" gives a 30000 ms client timeout.
            int tempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            servicoWSType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS, new object[] { tempo });

            // envio de lote
            if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
            {
                // For batch reception, servicoNFe wraps the node into the sending envelope.
                // Retries reuse the wrapped node.
                XmlNfeDadosMsgNode = (XmlNode)servicoNFeType.InvokeMember("EnviNFe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { XmlNfeDadosMsgNode });
            }
            // Batch reception takes its attempt count from TentativasAuxiliar, which this method
            // rewrites after a success. A successful DPEC reception sets it to "1", so the next
            // batch reception makes only one attempt, until a successful batch reception restores
            // it to Tentativas.
            string tentativasEnvio = metodo == ConfiguracaoEmpresa.MetodoRecepcao
                                         ? ConfiguracaoEmpresa.TentativasAuxiliar
                                         : ConfiguracaoEmpresa.Tentativas;
            for (int i = 1; i <= Convert.ToInt32(tentativasEnvio); i++)
            {
                try
                {
                    // Two separate connectivity checks must both pass. A failure is raised as an
                    // exception whose text the last-attempt handler matches to choose the
                    // internet-pending path.
                    if (!InternetCs.CheckForInternetConnection() || !InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                    }
                    // The header object is filled and attached on every attempt. Regular methods
                    // get versaoDados and the numeric state code from ConvertUF under
                    // nfeCabecMsgValue. DPEC methods get VersaoDPEC under sceCabecMsgValue.
                    if (metodo != ConfiguracaoEmpresa.MetodoRecepcaoDPEC && metodo != ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        cabecrWS_200Type.InvokeMember("versaoDados", BindingFlags.SetProperty, null, cabecWS, new object[] { versaoDados });
                        cabecrWS_200Type.InvokeMember("cUF", BindingFlags.SetProperty, null, cabecWS, new object[] { ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado) });
                        servicoWSType.InvokeMember("nfeCabecMsgValue", BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                    }
                    else
                    {
                        cabecrWS_200Type.InvokeMember("versaoDados", BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoDPEC });
                        servicoWSType.InvokeMember("sceCabecMsgValue", BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                    }
                    // Permitir que Retorno espere o processamento da Recepção  
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        // Batch-result queries wait 10 seconds before each attempt, in addition to
                        // the retry interval after a failure.
                        System.Threading.Thread.Sleep(10000);
                    }
                    retornonfe = (XmlNode)servicoWSType.InvokeMember(metodo, BindingFlags.InvokeMethod, null, servicoWS, new object[] { XmlNfeDadosMsgNode });

                    // A result query whose reply contains both "103" and "LOTE RECEBIDO" is turned
                    // into a failure, which forces another wait and query. On the last attempt it
                    // ends as a pending return like any other error. The "103" test is a plain
                    // substring search over the whole reply text.
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao && retornonfe.OuterXml.IndexOf("103") != -1 && retornonfe.OuterXml.ToUpper().IndexOf("LOTE RECEBIDO") != -1)
                    {
                        throw new Exception("Lote em processamento");
                    }
                    // Lê o retorno do WebService
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornonfe.OuterXml });

                    //*********************************************
                    //***  CONSULTA A SITUAÇÂO DO LOTE ENVIADO   ***
                    //*********************************************
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao)
                    {
                        // Status handling for a result query runs only after the reply has been
                        // stored through XMLNFeRetorno.
                        servicoNFeType.InvokeMember("TrataStatusConsulta", BindingFlags.InvokeMethod, null, servicoNFe, null);
                    }
                    // Grava o retorno do Lote em arquivo XML
                    if (finalArqEnvio != string.Empty && finalArqRetorno != string.Empty)
                    {
                        // Reception, DPEC reception and NF consultation save their files through
                        // XmlRetornoLote. Manifest queries and events write no return file here,
                        // and every other method uses XmlRetorno. Both suffixes must be non-empty,
                        // and ".XML" is appended here.
                        if (metodo == ConfiguracaoEmpresa.MetodoRecepcao | metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC
                            | metodo == ConfiguracaoEmpresa.MetodoConsultaNF)
                        {
                            servicoNFeType.InvokeMember("XmlRetornoLote", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else if (metodo != ConfiguracaoEmpresa.MetodoConsultaManifesto && metodo != ConfiguracaoEmpresa.MetodoEvento)
                        {
                            servicoNFeType.InvokeMember("XmlRetorno", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                    }

                    // Updates the shared attempt count that the next batch reception reads into
                    // tentativasEnvio.
                    if (metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                    {ConfiguracaoEmpresa.TentativasAuxiliar = "1";}                
                    else if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
                    {ConfiguracaoEmpresa.TentativasAuxiliar = ConfiguracaoEmpresa.Tentativas;}                     
                    RetornoOk = true;
                }

                #region Tratamento de erro...

                catch (Exception ex)
                {
                    RetornoOk = false;
                    // Only the final attempt logs, records a pending state and rethrows. The inner
                    // message is logged separately because the rethrown exception keeps only the
                    // outer message.
                    if (i == Convert.ToInt32(tentativasEnvio))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.Message);
                        }
                        // DPEC reception always ends as internet-pending, as does batch reception
                        // whose outer or inner message carries the connection-failure text. So the
                        // XmlPendenciaEnvio branch is reached only by batch reception failing some
                        // other way. A method matching none of these branches, for example
                        // MetodoInutilizacao, is only logged and rethrown.
                        if ((metodo == ConfiguracaoEmpresa.MetodoRecepcao && (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET") || (ex.InnerException != null && ex.InnerException.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET")))) || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaInternet", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        {
                            // Unlike the internet-pending call, these pending handlers also
                            // receive the exception itself as a third argument.
                            servicoNFeType.InvokeMember("XmlPendenciaEnvio", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaRetorno", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoCancelamento)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaEnvioCan", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoEvento)
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaEnvioEvento", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        
                        // Only the message survives here; the original type, stack and inner
                        // exception are not passed on.
                        throw new Exception(ex.Message);
                    }
                    
                    // After a non-final failure, XmlTempoVidaProcessamento is called with the
                    // operation the method belongs to. Reception and result queries, DPEC
                    // included, share NfeRecepcao, while cancellation, events and inutilização
                    // each pass their own value. Other methods skip this step and only wait for
                    // the interval.
                    if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC || metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        servicoNFeType.InvokeMember("XmlTempoVidaProcessamento", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeRecepcao });                        
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoCancelamento)
                    {
                        servicoNFeType.InvokeMember("XmlTempoVidaProcessamento", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeCancelamento });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoEvento)
                    {
                        servicoNFeType.InvokeMember("XmlTempoVidaProcessamento", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeRecepcaoEvento });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoInutilizacao)
                    {
                        servicoNFeType.InvokeMember("XmlTempoVidaProcessamento", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeInutilizacao });
                    }                                     

                    //Permite que haja tentativas a cada x segundos
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (RetornoOk)
                {
                    break;
                }
            }

            #endregion
            return RetornoOk;
        }

        /// <summary>
        /// Makes one attempt with caller-supplied XML and no schema check. The header version comes
        /// from VersaoConsulta, or from VersaoDPEC for DPEC methods. Any exception inside the try,
        /// including the failed connection check, becomes the returned string, so a response and an
        /// error message arrive the same way.
        /// </summary>
        public string Invocar(object servicoNFe, string versaoDados, object servicoWS, object cabecWS, string metodo, string XmlNfeDadosMsg)
        {
            // Invocar o método do Web Service da SEFAZ que retorna string

            string retorno = string.Empty;
            Type servicoWSType = servicoWS.GetType();
            Type cabecrWS_200Type = cabecWS.GetType();
            Type servicoNFeType = servicoNFe.GetType();            
            Auxiliar oAux = new Auxiliar();
            XmlNode XmlNfeDadosMsgNode = oAux.StringToXmlNode(XmlNfeDadosMsg);

            // Referencia o certificado
            Certificado.RelacionarCertObj(servicoWS);

            // Diz se esta usando Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servicoWSType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new object[] { Proxy.DefinirProxy() });
            }

            int tempo = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            servicoWSType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS, new object[] { tempo });

            // envio de lote
            if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
            {
                XmlNfeDadosMsgNode = (XmlNode)servicoNFeType.InvokeMember("EnviNFe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { XmlNfeDadosMsgNode });
            }

            XmlNode retornonfe;
            // Work done before this block (parsing, certificate, proxy, timeout and batch
            // wrapping) is not caught here. Its exceptions reach the caller instead of becoming
            // the returned text.
            try
            {
                if (!InternetCs.CheckForInternetConnection() || !InternetCs.IsConnectedToInternet())
                {
                    throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                }

                // '*** chamada do metodo da NFe ***
                if (metodo != ConfiguracaoEmpresa.MetodoRecepcaoDPEC && metodo != ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                {
                    cabecrWS_200Type.InvokeMember("versaoDados", BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoConsulta });
                    cabecrWS_200Type.InvokeMember("cUF", BindingFlags.SetProperty, null, cabecWS, new object[] { ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado) });
                    servicoWSType.InvokeMember("nfeCabecMsgValue", BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                }
                else
                {
                    cabecrWS_200Type.InvokeMember("versaoDados", BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoDPEC });
                    servicoWSType.InvokeMember("sceCabecMsgValue", BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                }

                // Permitir que Retorno espere o processamento da Recepção  
                if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC )
                {
                    // Result queries still wait 10 seconds before the single call.
                    System.Threading.Thread.Sleep(10000);
                }

                retornonfe = (XmlNode)servicoWSType.InvokeMember(metodo, BindingFlags.InvokeMethod, null, servicoWS, new object[] { XmlNfeDadosMsgNode });

                // OuterXml turns the reply node back into text for the caller.
                retorno = retornonfe.OuterXml;
            }

            #region Tratamento de erro...

            catch (Exception ex)
            {
                retorno = ex.Message;
            }

            #endregion


            return retorno;
        }

        #endregion // Invocar

    }//classe
}//Namespace
