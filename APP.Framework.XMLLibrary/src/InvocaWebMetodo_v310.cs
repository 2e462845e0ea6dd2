/*
 * Sends an XML message to a web service through reflection and records the answer on the component
 * that produced it. Both Invocar overloads work with three late-bound objects. servicoNFe supplies
 * the payload and receives the results and the file-handling calls. servicoWS is the proxy that
 * gets a certificate, an optional proxy, a timeout and a header before the method named by metodo
 * is called on it. cabecWS is the header object that is filled and attached to servicoWS. The bool
 * overload validates, retries and routes final failures to pendency handlers, while the string
 * overload makes one attempt and returns text.
 */
using System;
using System.Linq;
using System.Xml;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Members of the three objects are reached by name through Type.InvokeMember, so renaming one
    /// of them surfaces only at run time as a reflection exception.
    /// </summary>
    public class InvocaWebMetodo_v310 : InvocaWebMetodo
    {
        /// <summary>
        /// Returns true as soon as one attempt succeeds. It returns false if schema validation
        /// fails or the attempt count is zero or less. When every attempt fails it throws instead,
        /// after calling the matching pendency handler. finalArqEnvio and finalArqRetorno get
        /// ".XML" appended before they are passed to the component's file methods.
        /// </summary>
        public bool Invocar(Object servicoNFe, String versaoDados, Object servicoWS, Object cabecWS, String metodo, String finalArqEnvio, String finalArqRetorno)
        {
            Auxiliar auxiliar = new Auxiliar();
            bool retorno = false;

            Type tipoServicoWS = servicoWS.GetType();
            Type tipoCabecWS = cabecWS.GetType();
            Type componenteTipo = servicoNFe.GetType();

            // The payload is read once from the XMLNFeDados property and reused as the tag in
            // every log message below.
            String XmlNfeDadosMsg = (string)componenteTipo.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, null);

			ValidaXML validador = new ValidaXML();
			// Validation runs before any network setup. A non-empty RetornoString means the
			// payload failed: the component gets the XML and the error text through
			// RegistraFalhaSchema, and the method returns false without contacting the service.
			validador.Validar(XmlNfeDadosMsg);
            string erroSchema = validador.RetornoString;
            if (!String.IsNullOrEmpty(erroSchema))
            {
                LogApp.WriteMsg("Arquivo não validado: " + erroSchema);
                retorno = false;
                componenteTipo.InvokeMember("RegistraFalhaSchema", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { XmlNfeDadosMsg, erroSchema });
                return retorno;
            }
            else
            {
                LogApp.WriteMsg("Validado pelo schema: " + XmlNfeDadosMsg);
            }

            string cabecMsg = (string)componenteTipo.InvokeMember("CabecMsg", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { versaoDados });
            // From here the payload travels as an XmlNode, which is the argument type the proxy
            // method is invoked with.
            XmlNode nfeDadosMsg = auxiliar.StringToXmlNode(XmlNfeDadosMsg);

            LogApp.WriteMsg("Relacionando o certificado: " + XmlNfeDadosMsg);
            // Certificate, proxy and timeout are set once on the proxy object and stay in place
            // for all attempts.
            Certificado.RelacionarCertObj(servicoWS);
            LogApp.WriteMsg("Definindo proxy: " + XmlNfeDadosMsg);
            // The proxy is applied only when UtilizaProxy is exactly "SIM", because Equals here is
            // case-sensitive.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServicoWS.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { Proxy.DefinirProxy() });
            LogApp.WriteMsg("Definindo timeout: " + XmlNfeDadosMsg);
            // AguardaConexao is in seconds, so a setting of "30" gives a 30000 ms timeout. A
            // non-numeric value makes Convert.ToInt32 throw here, before any attempt is made.
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServicoWS.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { milissegundos });
            XmlNode retornoWS;
            
            // Atendendo a nova versão do send.
            if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
            {
                // For the reception method the node is first wrapped by EnviNFe. If the
                // upper-cased finalArqEnvio contains EXT_NFCE_ENV, that already-wrapped node then
                // also goes through EnviNFCe, so the two wrappings apply in this order.
                nfeDadosMsg = (XmlNode)componenteTipo.InvokeMember("EnviNFe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { nfeDadosMsg });
                if ((finalArqEnvio.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV)))
                {
                    nfeDadosMsg = (XmlNode)componenteTipo.InvokeMember("EnviNFCe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { nfeDadosMsg });
                }
            }

            // Reception reads its count from TentativasAuxiliar, which this method resets after a
            // success. It becomes "1" after a DPEC reception and Tentativas after a normal
            // reception, so one call's outcome sets the count for the next reception. The count is
            // copied into a local string, so changes made during the loop do not alter it.
            string tentativas = (metodo == ConfiguracaoEmpresa.MetodoRecepcao) ? ConfiguracaoEmpresa.TentativasAuxiliar : ConfiguracaoEmpresa.Tentativas;
            LogApp.WriteMsg("Definida as tentativas(" + tentativas + "): " + XmlNfeDadosMsg);
            // With a count of 3, a failure on attempt 1 or 2 is logged, reported to
            // XmlTempoVidaProcessamento and followed by an Intervalo pause, and a failure on
            // attempt 3 is final. A count of 0 skips the loop and returns false.
            for (Int32 i = 1; i <= Convert.ToInt32(tentativas); i++)
            {
                try
                {
                    LogApp.WriteMsg("Verificando internet: " + XmlNfeDadosMsg);
                    LogApp.WriteMsg("XML : " + nfeDadosMsg);
                    // Lost connectivity is thrown so it takes the same retry path as a service
                    // error. Its message text is matched again on the final attempt to choose
                    // XmlPendenciaInternet.
                    if ((!InternetCs.CheckForInternetConnection()) || (!InternetCs.IsConnectedToInternet()))
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                    }

                    // DPEC methods get VersaoDPEC attached as sceCabecMsgValue. All other methods
                    // get versaoDados and the ConvertUF state code attached as nfeCabecMsgValue.
                    // The header is refilled on every attempt.
                    if (metodo != ConfiguracaoEmpresa.MetodoRecepcaoDPEC && metodo != ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        tipoCabecWS.InvokeMember("versaoDados", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { versaoDados });
                        tipoCabecWS.InvokeMember("cUF", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado) });
                        tipoServicoWS.InvokeMember("nfeCabecMsgValue", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                    }
                    else
                    {
                        tipoCabecWS.InvokeMember("versaoDados", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoDPEC });
                        tipoServicoWS.InvokeMember("sceCabecMsgValue", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                    }
                    // Result queries wait a fixed 10 seconds before each attempt, on top of the
                    // Intervalo pause after a failed attempt.
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC) 
                        System.Threading.Thread.Sleep(10000);

                    LogApp.WriteMsg("Invocando (" + metodo + "): " + XmlNfeDadosMsg);
                    // The proxy method is found by the name in metodo, called with one XmlNode,
                    // and its result is cast to XmlNode. An exception raised inside it arrives
                    // wrapped in TargetInvocationException, which is why the inner message is
                    // logged in the catch.
                    retornoWS = (XmlNode)tipoServicoWS.InvokeMember(metodo, System.Reflection.BindingFlags.InvokeMethod, null, servicoWS, new object[] { nfeDadosMsg });
                    // A result-query answer whose XML contains both "103" and, case-insensitively,
                    // "LOTE RECEBIDO" is thrown as not yet processed. It is therefore retried
                    // after the pause instead of being stored.
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao && retornoWS.OuterXml.IndexOf("103") != -1 && retornoWS.OuterXml.ToUpper().IndexOf("LOTE RECEBIDO") != -1)
                    {
                        throw new Exception("Lote em processamento");
                    }

                    LogApp.WriteMsg("Atualizando retorno: " + XmlNfeDadosMsg);
                    // The raw response is stored on the component before TrataStatusConsulta and
                    // the file handlers below are called.
                    componenteTipo.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS.OuterXml });
                    if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao)
                    {
                        componenteTipo.InvokeMember("TrataStatusConsulta", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, null);
                    }

                    // Files are handled only when both suffixes are non-empty. Reception, DPEC
                    // reception and NF query go to XmlRetornoLote. Manifest query, event and
                    // result query write nothing here, and every other method goes to XmlRetorno.
                    if (finalArqEnvio != String.Empty && finalArqRetorno != string.Empty)
                    {
                        if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC
                            || metodo == ConfiguracaoEmpresa.MetodoConsultaNF)
                        {
                            componenteTipo.InvokeMember("XmlRetornoLote", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else if (metodo != ConfiguracaoEmpresa.MetodoConsultaManifesto && metodo != ConfiguracaoEmpresa.MetodoEvento 
                            && metodo != ConfiguracaoEmpresa.MetodoRetRecepcao)
                        {
                            componenteTipo.InvokeMember("XmlRetorno", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                    }
                    LogApp.WriteMsg("Retorno registrado: " + XmlNfeDadosMsg);

                    // This reset runs only after a full success, so a failed reception leaves
                    // TentativasAuxiliar unchanged.
                    if (metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                    {
                        ConfiguracaoEmpresa.TentativasAuxiliar = "1";
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
                    {
                        ConfiguracaoEmpresa.TentativasAuxiliar = ConfiguracaoEmpresa.Tentativas;
                    }

                    LogApp.WriteMsg("Retorno OK: " + XmlNfeDadosMsg);
                    retorno = true;
                }
                catch (Exception ex)
                {
                    retorno = false;

                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + XmlNfeDadosMsg + " -> " + ex.Message);
                    if (ex.InnerException != null)
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.Message);
                    // Only the last attempt routes the failure to a pendency handler and rethrows.
                    // The new exception carries just the message, without the original stack or
                    // inner exception.
                    if (i == Convert.ToInt32(tentativas))
                    {
						// Since && binds tighter than ||, this reads as (reception with the
						// internet-failure text in the exception or its inner exception) or any
						// DPEC reception. A DPEC failure therefore always lands in
						// XmlPendenciaInternet, and the next branch is reached only by reception
						// failures with other messages.
						if (metodo == ConfiguracaoEmpresa.MetodoRecepcao && (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET") || 
                            (ex.InnerException != null && ex.InnerException.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))) || (metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC))
                        {
                            componenteTipo.InvokeMember("XmlPendenciaInternet", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                        {
                            componenteTipo.InvokeMember("XmlPendenciaEnvio", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                        {
                            componenteTipo.InvokeMember("XmlPendenciaRetorno", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoCancelamento)
                        {
                            componenteTipo.InvokeMember("XmlPendenciaEnvioCan", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoEvento && ex.Message != "INCONSISTÊNCIA NO ARQUIVO DE ENVIO")
                        {
                            componenteTipo.InvokeMember("XmlPendenciaEnvioEvento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }
                        else if (metodo == ConfiguracaoEmpresa.MetodoInutilizacao)
                        {
                            componenteTipo.InvokeMember("XmlPendenciaRetornoInutilizacao", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", ex });
                        }

                        throw new Exception(ex.Message);
                    }

                    // Reached only for a failed attempt that is not the last. The component
                    // receives the OperacoesWebNFeEnum value matching metodo, and methods outside
                    // these branches skip the call.
                    if (metodo == ConfiguracaoEmpresa.MetodoRecepcao || metodo == ConfiguracaoEmpresa.MetodoRecepcaoDPEC)
                    {
                        componenteTipo.InvokeMember("XmlTempoVidaProcessamento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeRecepcao });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    {
                        componenteTipo.InvokeMember("XmlTempoVidaProcessamento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeRetRecepcao });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoCancelamento)
                    {
                        componenteTipo.InvokeMember("XmlTempoVidaProcessamento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeCancelamento });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoEvento)
                    {
                        componenteTipo.InvokeMember("XmlTempoVidaProcessamento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeRecepcaoEvento });
                    }
                    else if (metodo == ConfiguracaoEmpresa.MetodoInutilizacao)
                    {
                        componenteTipo.InvokeMember("XmlTempoVidaProcessamento", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML", OperacoesWebNFeEnum.NfeInutilizacao });
                    }

                    // Intervalo is in seconds, so a value of "5" pauses 5000 ms before the next
                    // attempt.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (retorno)
                    break;
            }
            LogApp.WriteMsg("Fim das tentativas: " + XmlNfeDadosMsg);
            return (retorno);
        }
		
        /// <summary>
        /// Single-attempt variant with no schema validation, pendency handling or file handling. It
        /// returns the response's OuterXml, or the exception message if the connectivity check,
        /// header setup or call fails, so callers can tell the two apart only by content. For
        /// non-DPEC methods the header version comes from ConfiguracaoEmpresa.VersaoConsulta.
        /// </summary>
        public string Invocar(Object servicoNFe, String versaoDados, Object servicoWS, Object cabecWS, String metodo, String XmlNfeDadosMsg)
        {
            Auxiliar auxiliar = new Auxiliar();
            String retorno = String.Empty;
            Type tipoServicoWS = servicoWS.GetType();
            Type tipoCabecWS = cabecWS.GetType();
            Type componenteTipo = servicoNFe.GetType();
            // Conversion, certificate, proxy, timeout and the EnviNFe wrapping all run outside the
            // try block. Their exceptions therefore propagate to the caller instead of being
            // returned as text.
            XmlNode nfeDadosMsg = auxiliar.StringToXmlNode(XmlNfeDadosMsg);

            Certificado.RelacionarCertObj(servicoWS);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServicoWS.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { Proxy.DefinirProxy() });
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServicoWS.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { milissegundos });

            if (metodo == ConfiguracaoEmpresa.MetodoRecepcao)
            {
                // Only EnviNFe is applied here, with no EXT_NFCE_ENV check as in the retrying
                // overload.
                nfeDadosMsg = (XmlNode)componenteTipo.InvokeMember("EnviNFe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { nfeDadosMsg });
            }

            try
            {
                if ((!InternetCs.CheckForInternetConnection()) || (!InternetCs.IsConnectedToInternet()))
                {
                    throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Arquivo: " + XmlNfeDadosMsg);
                }

                if (metodo != ConfiguracaoEmpresa.MetodoRecepcaoDPEC && metodo != ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                {
                    tipoCabecWS.InvokeMember("versaoDados", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoConsulta });
                    tipoCabecWS.InvokeMember("cUF", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado) });
                    tipoServicoWS.InvokeMember("nfeCabecMsgValue", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                }
                else
                {
                    tipoCabecWS.InvokeMember("versaoDados", System.Reflection.BindingFlags.SetProperty, null, cabecWS, new object[] { ConfiguracaoEmpresa.VersaoDPEC });
                    tipoServicoWS.InvokeMember("sceCabecMsgValue", System.Reflection.BindingFlags.SetProperty, null, servicoWS, new object[] { cabecWS });
                }

                if (metodo == ConfiguracaoEmpresa.MetodoRetRecepcao || metodo == ConfiguracaoEmpresa.MetodoRetRecepcaoDPEC)
                    System.Threading.Thread.Sleep(10000);

                // A failure inside the proxy method arrives wrapped in TargetInvocationException,
                // and the catch returns that outer exception's message.
                retorno = ((XmlNode)tipoServicoWS.InvokeMember(metodo, System.Reflection.BindingFlags.InvokeMethod, null, servicoWS, new object[] { nfeDadosMsg })).OuterXml;
            }
            catch (Exception ex)
            {
                // Catching here means no exception from the check or the call reaches the caller;
                // the string result is the only signal.
                retorno = ex.Message;
            }

            return retorno;
        }
    }
}
