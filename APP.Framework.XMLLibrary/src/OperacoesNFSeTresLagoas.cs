/*
 * Sends NFS-e requests to a web service and records the replies on a service object passed in by
 * the caller. The four requests are lot submission, RPS query, lot status polling and
 * cancellation. Each operation builds its request with MontaXMLNeaInformatica and gets a
 * connection object from OperacoesWSNFSeFact. It then sets the certificate, an optional proxy and
 * a timeout on that object through reflection, and retries the call up to
 * ConfiguracaoEmpresa.Tentativas times, pausing Intervalo seconds between tries. Replies go to
 * servicoNFe through its XMLNFeRetorno property, and some operations call pending-file methods on
 * servicoNFe before rethrowing the last error. The Le* methods parse replies already received with
 * RetornoXMLAbrasf001 and keep the result in the shared XmlRetorno field.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.MS_P_TresLagoas;
using System;
using System.Reflection;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Instances hold state between calls: consultaLote and XmlRetorno are overwritten by the
    /// methods that use them, so concurrent operations on one instance would overwrite each other's
    /// values.
    /// </summary>
    public class OperacoesNFSeTresLagoas : OperacoesNFSe
    {
        /// <summary>
        /// Set to true only when a lot status poll reports situation 3 or 4; no shown code sets it
        /// back to false.
        /// </summary>
        private bool consultaLote;
        /// <summary>
        /// Last text produced by LeReciboEnvio, LeReciboConsultaLote or LeRetornoCancelamento; each
        /// of them overwrites it and returns it.
        /// </summary>
        private string XmlRetorno;

        #region Métodos
        /// <summary>
        /// Submits the RPS lot built from docto and stores the converted reply in
        /// servicoNFe.XMLNFeRetorno; returns true when an attempt completes. On the last failed
        /// attempt it files a pending record and rethrows instead of returning false.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLNeaInformatica retornoXML = new RetornoXMLNeaInformatica(docto);
            MontaXMLNeaInformatica montaXML = new MontaXMLNeaInformatica(docto);
            // The request object is built once, so every retry sends the same lot.
            RecepcionarLoteRps lote = montaXML.EnviarLoteRpsEnvio();

            // Stays false unless an attempt completes; if Tentativas converts to 0 or less, the
            // loop never runs and false is returned without any web service call.
            bool status = false;

            // 1º Busca a Classe de Conexão com o WebSevice conforme (Amb/UF/Versão)
            object metodoConexao = null;
            object cabecalho = null;

            OperacoesWSNFSeFact servicoWSNFSe = new OperacoesWSNFSeFact();
            // The factory fills metodoConexao by ref. All setup up to the loop runs outside the
            // try, so a failure here, such as a null connection object at GetType, propagates at
            // once with no retry and no pending file.
            servicoWSNFSe.RecepcaoLote(ref metodoConexao, ref cabecalho);

            // 2º Invoca os metodos necessários para conectar o webservice
            Type Classe = metodoConexao.GetType();
            // servicoNFe is reached only by member name, so XMLNFeDados, XMLNFeRetorno and the
            // pending methods must exist on its runtime type; reflection throws when a named
            // member is missing.
            Type ClasseServico = servicoNFe.GetType();

            // Relacionar e Selecionar o Certificado
            Certificado.RelacionarCertObj(metodoConexao);

            // string.Equals is ordinal and case-sensitive, so only exactly "SIM" turns the proxy
            // on; "sim" leaves it off.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                Classe.InvokeMember("Proxy", BindingFlags.SetProperty, null, metodoConexao, new Object[] { Proxy.DefinirProxy() });

            // AguardaConexao is in seconds and the Timeout property takes milliseconds: "30" gives
            // 30000. A non-numeric setting makes Convert.ToInt32 throw FormatException before any
            // attempt.
            int intTempoConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            Classe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                metodoConexao,
                                new Object[] { intTempoConexao });

            // Gera Arquivo para Prefeitura
            string arq = ClasseServico.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            // The prefecture file is written once, before the loop, so retries do not write it
            // again; xml must be a RecepcionarLoteRps, which lote is.
            GeraXmlPrefeitura(lote, arq);

            // laço para tentar a conexão com o WEbService por x vezes
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                // The connectivity check sits inside the try, so being offline counts as a failed
                // attempt and is retried like any web service error.
                try
                {
                    // 3º Invoca o método que envia o XML para o SEFAZ
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    else
                    {
                        // The call is made by name on the connection object, whose generated type
                        // decides the parameter and return types.
                        object xmlRetorno = Classe.InvokeMember("RecepcionarLoteRps",
                                                                BindingFlags.InvokeMethod, null, metodoConexao, new Object[] { lote });

                        // The raw service response is converted by RetornoXMLNeaInformatica; a
                        // null result would make the ToString below throw, and that is also caught
                        // and retried.
                        xmlRetorno = retornoXML.RecepcionarLoteRpsResponse(xmlRetorno);

                        // The reply is stored before status is set, so if storing it throws, the
                        // attempt counts as failed and is retried.
                        ClasseServico.InvokeMember("XMLNFeRetorno",
                                                    BindingFlags.SetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new Object[] { xmlRetorno.ToString() });
                        status = true;
                    }
                }
                catch (Exception ex)
                {
                    status = false;
                    // Worked example with Tentativas = 3: failures at i = 1 and 2 only sleep, and
                    // a failure at i = 3 logs, files a pending record and rethrows.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // The test matches the message thrown by the connectivity check above, so
                        // offline failures go to XmlPendenciaInternetNFSe and every other error
                        // goes to XmlPendenciaEnvioNFSe; changing that message text changes which
                        // pending method runs.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            ClasseServico.InvokeMember("XmlPendenciaInternetNFSe",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        servicoNFe,
                                                        new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            ClasseServico.InvokeMember("XmlPendenciaEnvioNFSe",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        servicoNFe,
                                                        new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // A new plain Exception carries only the inner message when there is one,
                        // otherwise the outer message, so callers see neither the original
                        // exception type nor its stack.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        // Intervalo is in seconds; "5" blocks the calling thread for 5000 ms
                        // before the next attempt.
                        int intervalo = (Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        System.Threading.Thread.Sleep(intervalo);
                    }
                }

                // Confere se o que foi selecionado para consultar foi conectado
                if (status) break;
            }

            return status;
        }

        /// <summary>
        /// Follows the same setup and retry pattern as RecepcaoLote, but sends an RPS query and
        /// takes the reply from the ConsultarNfsePorRpsResposta property. After the last failure it
        /// logs and rethrows without filing any pending record.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLNeaInformatica retornoXML = new RetornoXMLNeaInformatica(docto);
            MontaXMLNeaInformatica montaXML = new MontaXMLNeaInformatica(docto);
            // Built once before the loop, so every attempt sends the same query.
            ConsultarNfsePorRps rps = montaXML.ConsultarNfseRpsEnvio();

            bool status = false;

            // 1º Busca a Classe de Conexão com o WebSevice conforme (Amb/UF/Versão)
            object metodoConexao = null;
            object cabecalho = null;

            OperacoesWSNFSeFact servicoWSNFSe = new OperacoesWSNFSeFact();
            // The connection object comes from the factory's ConsultaNFSe_RPS entry, so its
            // runtime type must expose ConsultarNfsePorRps.
            servicoWSNFSe.ConsultaNFSe_RPS(ref metodoConexao, ref cabecalho);

            // 2º Invoca os metodos necessários para conectar o webservice
            Type Classe = metodoConexao.GetType();
            Type ClasseServico = servicoNFe.GetType();

            // Relacionar e Selecionar o Certificado
            Certificado.RelacionarCertObj(metodoConexao);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                Classe.InvokeMember("Proxy", BindingFlags.SetProperty, null, metodoConexao, new Object[] { Proxy.DefinirProxy() });

            int intTempoConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            Classe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                metodoConexao,
                                new Object[] { intTempoConexao });

            // laço para tentar a conexão com o WEbService por x vezes
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // 3º Invoca o método que envia o XML para o SEFAZ
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    else
                    {
                        LogApp.WriteMsg("Enviando XML: " + rps);
                        object xmlRetorno = Classe.InvokeMember("ConsultarNfsePorRps",
                                                                BindingFlags.InvokeMethod, null, metodoConexao, new Object[] { rps });
                        // The cast throws InvalidCastException if the property is not a string,
                        // and a null response throws at GetType; both happen inside the try and
                        // use up an attempt.
                        string xmlRetorno_string = (string)xmlRetorno.GetType().InvokeMember("ConsultarNfsePorRpsResposta",
                                                                BindingFlags.GetProperty, null, xmlRetorno, new Object[] { });

                        ClasseServico.InvokeMember("XMLNFeRetorno",
                                                    BindingFlags.SetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new Object[] { xmlRetorno_string });

                        status = true;
                    }
                }
                catch (Exception ex)
                {
                    status = false;
                    // Same final-attempt rule as in RecepcaoLote: earlier failures sleep Intervalo
                    // seconds, and the last one rethrows with only the message.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        int intervalo = (Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        System.Threading.Thread.Sleep(intervalo);
                    }
                }

                // Confere se o que foi selecionado para consultar foi conectado
                if (status) break;
            }

            return status;
        }

        /// <summary>
        /// Reads a property named "return" from a response object by reflection and casts it to
        /// string; a null property value comes back as null, and a null argument throws at GetType.
        /// </summary>
        public string ConsultarNfseRpsResponse(object _xmlRetorno)
        {
            Type Classe = _xmlRetorno.GetType();

            object xmlObjecto = Classe.InvokeMember("return",
                                                    BindingFlags.GetProperty, null, _xmlRetorno, new Object[] { });

            string _InfXmlNF = (string)xmlObjecto;

            return _InfXmlNF;
        }

        /// <summary>
        /// Polls the lot status using the protocol taken from a stored submission reply. Each poll
        /// writes the reply to servicoNFe and decides from the reported situation whether to wait,
        /// stop or keep polling. It returns nothing; the outcome shows only through servicoNFe, the
        /// consultaLote field or an exception.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Consultar o Retorno para retirar o Protocolo para fazer as demais verificações
            XmlDocument arqXml = new XmlDocument();
            // arqRetorno is loaded as an XML file outside the retry loop, so a missing or
            // malformed file throws at once without a pending record.
            arqXml.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 ra = new RetornoXMLAbrasf001();
            // numeroLote and protocolo are filled by ref from the submission reply; only protocolo
            // is used below, and an empty one is sent as is.
            ra.EnviarLoteRpsResposta(arqXml.OuterXml, ref numeroLote, ref protocolo);

            RetornoXMLNeaInformatica retornoXML_ABRASF = new RetornoXMLNeaInformatica(docto);
            MontaXMLNeaInformatica montaXML = new MontaXMLNeaInformatica(docto);
            ConsultarLoteRps lote = montaXML.ConsultarLoteRps(protocolo);

            // 1º Busca a Classe de Conexão com o WebSevice conforme (Amb/UF/Versão)
            object metodoConexao = null;
            object cabecalho = null;

            OperacoesWSNFSeFact servicoWSNFSe = new OperacoesWSNFSeFact();
            // The connection comes from the factory's SituacaoLote entry, unlike the submission,
            // which uses RecepcaoLote.
            servicoWSNFSe.SituacaoLote(ref metodoConexao, ref cabecalho);

            // 2º Invoca os metodos necessários para conectar o webservice
            Type Classe = metodoConexao.GetType();
            Type ClasseServico = servicoNFe.GetType();

            // Relacionar e Selecionar o Certificado
            Certificado.RelacionarCertObj(metodoConexao);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                Classe.InvokeMember("Proxy", BindingFlags.SetProperty, null, metodoConexao, new Object[] { Proxy.DefinirProxy() });

            int intTempoConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            Classe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                metodoConexao,
                                new Object[] { intTempoConexao });

            // laço para tentar a conexão com o WEbService por x vezes
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // 3º Invoca o método que envia o XML para o SEFAZ
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    else
                    {
                        object retConsultar = Classe.InvokeMember("ConsultarLoteRps",
                                                                BindingFlags.InvokeMethod, null, metodoConexao, new Object[] { lote });

                        // Guarda a Situação de Recebimento
                        string situacaoLote = string.Empty;
                        // The raw response is first turned into XML text, then parsed again to
                        // fill situacaoLote by ref. The text is what gets stored in servicoNFe.
                        string xmlRetorno = retornoXML_ABRASF.ConsultarLoteRpsResponse(retConsultar);
                        retConsultar = retornoXML_ABRASF.ConsultarSituacaoLoteRpsResposta(xmlRetorno, ref situacaoLote);

                        // Written on every poll, so servicoNFe ends up holding the reply from the
                        // last poll made.
                        ClasseServico.InvokeMember("XMLNFeRetorno",
                                                    BindingFlags.SetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new Object[] { xmlRetorno });

                        // Any value other than 2, 3 or 4, including an empty one, leaves the
                        // switch without action, and the break after the try ends polling.
                        switch (situacaoLote)
                        {
                            // Situation 2 waits and polls again, using up an attempt. With
                            // Tentativas = 3, a lot still at 2 on the third poll ends the loop and
                            // the method returns normally with no exception.
                            case "2":
                                int intervalo = (Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                                System.Threading.Thread.Sleep(intervalo);
                                continue;

                            // Situation 3 returns from the method at once.
                            case "3":
                                consultaLote = true;
                                return;
                            // This break only leaves the switch; the break after the try then ends
                            // the loop, so situation 4 also ends polling.
                            case "4":
                                consultaLote = true;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other operations, the last failure always files
                    // XmlPendenciaRetornoNFSe, whatever the cause, and then rethrows only the
                    // message.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        ClasseServico.InvokeMember("XmlPendenciaRetornoNFSe",
                                                    BindingFlags.InvokeMethod,
                                                    null,
                                                    servicoNFe,
                                                    new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        int intervalo = (Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        System.Threading.Thread.Sleep(intervalo);
                        // The continue skips the break that follows the try, so a failed poll that
                        // is not the last one leads to another attempt.
                        continue;
                    }
                }

                // Confere se o que foi selecionado para consultar foi conectado
                break;
            }
        }
        #endregion

        #region Cancelamento

        /// <summary>
        /// Sends a cancellation request with the same setup and retry pattern as RecepcaoLote,
        /// including the pending-file choice between internet and send failures on the last
        /// attempt.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLNeaInformatica retornoXML = new RetornoXMLNeaInformatica(docto);
            MontaXMLNeaInformatica montaXML = new MontaXMLNeaInformatica(docto);
            // Built once before the loop, so retries resend the same request.
            CancelarNfse cancelamento = montaXML.CancelarNfse();

            bool status = false;

            // 1º Busca a Classe de Conexão com o WebSevice conforme (Amb/UF/Versão)
            object metodoConexao = null;
            object cabecalho = null;

            OperacoesWSNFSeFact servicoWSNFSe = new OperacoesWSNFSeFact();
            // The connection object comes from the factory's RecepcaoLote entry, the same one lot
            // submission uses, so the object it returns must expose CancelarNfse.
            servicoWSNFSe.RecepcaoLote(ref metodoConexao, ref cabecalho);

            // 2º Invoca os metodos necessários para conectar o webservice
            Type Classe = metodoConexao.GetType();
            Type ClasseServico = servicoNFe.GetType();

            // Relacionar e Selecionar o Certificado
            Certificado.RelacionarCertObj(metodoConexao);

            // Guardar no Methodo o Endereço do Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                Classe.InvokeMember("Proxy", BindingFlags.SetProperty, null, metodoConexao, new Object[] { Proxy.DefinirProxy() });

            int intTempoConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            Classe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                metodoConexao,
                                new Object[] { intTempoConexao });

            // laço para tentar a conexão com o WEbService por x vezes
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // 3º Invoca o método que envia o XML para o SEFAZ
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    else
                    {
                        object xmlRetorno = Classe.InvokeMember("CancelarNfse",
                                                                BindingFlags.InvokeMethod, null, metodoConexao, new Object[] { cancelamento });

                        // The reply is converted by RetornoXMLNeaInformatica before ToString
                        // stores it, as in RecepcaoLote.
                        xmlRetorno = retornoXML.CancelarNfseResponse(xmlRetorno);

                        ClasseServico.InvokeMember("XMLNFeRetorno",
                                                    BindingFlags.SetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new Object[] { xmlRetorno.ToString() });
                        status = true;
                    }
                }
                catch (Exception ex)
                {
                    status = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            ClasseServico.InvokeMember("XmlPendenciaInternetNFSe",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        servicoNFe,
                                                        new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            ClasseServico.InvokeMember("XmlPendenciaEnvioNFSe",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        servicoNFe,
                                                        new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                           throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        int intervalo = (Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        System.Threading.Thread.Sleep(intervalo);
                    }
                }

                // Confere se o que foi selecionado para consultar foi conectado
                if (status) break;
            }

            // True only if an attempt completed; the last failure throws instead of reaching this
            // line.
            return status;
        }

        #endregion

        /// <summary>
        /// Parses a submission reply and returns the text that RetornoXMLAbrasf001 produces, also
        /// keeping it in XmlRetorno; the lot number and protocol it extracts are not returned.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 ra = new RetornoXMLAbrasf001();
            XmlRetorno = ra.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot query reply and stores one result on servicoNFe: the rt text when it is
        /// non-empty, otherwise the parsed XmlRetorno. It always returns XmlRetorno, which on error
        /// is a fixed error fragment.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // Pega acesso a classe XMLNota
            Type ClasseServico = servicoNFe.GetType();
            try
            {
                // Trata o retorno do WEbService
                string rt = string.Empty;

                RetornoXMLAbrasf001 xr = new RetornoXMLAbrasf001();
                // rt is filled by ref and takes priority over the returned text when choosing what
                // servicoNFe receives.
                XmlRetorno = xr.ConsultaLoteRpsResposta(retorno, ref rt);

                if (!string.IsNullOrEmpty(rt))
                {
                    ClasseServico.InvokeMember("XMLNFeRetorno",
                                            BindingFlags.SetProperty,
                                            null,
                                            servicoNFe,
                                            new Object[] { rt });
                }
                else
                {
                    ClasseServico.InvokeMember("XMLNFeRetorno",
                                            BindingFlags.SetProperty,
                                            null,
                                            servicoNFe,
                                            new Object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception _ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + _ex.Message);
                // Any parse or storage failure is reported through this fixed fragment of two
                // sibling elements, which is both stored on servicoNFe and returned.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                ClasseServico.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new Object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply and stores retXML on servicoNFe when it is non-empty,
        /// otherwise the parsed XmlRetorno; the result is also returned.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string retXML = string.Empty;

                RetornoXMLAbrasf001 xr = new RetornoXMLAbrasf001();
                XmlRetorno = xr.CancelarNfseResposta(retorno, ref retXML);

                Type ClasseServico = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(retXML))
                {
                    ClasseServico.InvokeMember("XMLNFeRetorno",
                                            BindingFlags.SetProperty,
                                            null,
                                            servicoNFe,
                                            new Object[] { retXML });  
                }
                else
                {
                    ClasseServico.InvokeMember("XMLNFeRetorno",
                                            BindingFlags.SetProperty,
                                            null,
                                            servicoNFe,
                                            new Object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // With a message of "Timeout", XmlRetorno becomes
                // "<Erro>200</Erro><DescErro>Timeout</DescErro>". Unlike LeReciboConsultaLote,
                // this error text is returned but not stored on servicoNFe.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Case-insensitive through ToUpper. "&lt;Codigo&gt;E10&lt;/Codigo&gt;" matches because the
        /// code sits between &gt; and &lt;, while "&lt;Codigo&gt;E100&lt;/Codigo&gt;" does not; a
        /// null retorno throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            if (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
                return true;
            else
                return false;
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast throws InvalidCastException for anything that is not a RecepcionarLoteRps.
            string xmlEnvio = (AuxiliarNFSe.SerializeXml<RecepcionarLoteRps>((RecepcionarLoteRps)xml)).OuterXml;

            // The temporary path is the processing folder plus the name that ExtraiNomeArq derives
            // from nomeArquivoEnvio and the envio suffix, followed by "-NFCE-ENV-TRANSF.XML".
            string arqTemp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqTemp, xmlEnvio);
            OperacoesArquivo.GravaBackup(arqTemp, "");
            // Runs after GravaBackup, so no temporary file is left in the processing folder; if
            // either earlier step throws, the file may stay.
            OperacoesArquivo.Deleta(arqTemp);

            // The serialized XML is logged in full on every submission.
            LogApp.WriteMsg("Enviando XML: " + xmlEnvio);
        }
    }
}
