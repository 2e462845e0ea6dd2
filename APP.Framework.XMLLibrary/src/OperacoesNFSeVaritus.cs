/*
 * Runs the Varitus NFS-e exchanges: send, consult by RPS and cancel. Each one builds its request
 * XML with MontaXMLVaritus and gets a client object from OperacoesWSNFSeFact, then calls that
 * client through reflection, so its type is only known at run time. Proxy and timeout are set from
 * ConfiguracaoEmpresa, and a retry loop then checks connectivity, sends, and stores the raw
 * response in the caller's servicoNFe through its XMLNFeRetorno property. Known exception messages
 * count as a result and are wrapped into a small response XML; any other failure on the last
 * attempt is rethrown. The Le* methods then parse responses with RetornoXMLVaritus.
 */
using APP.Framework.HomologaWebServices;
using APP.Framework.ModeloNFSe;
using APP.Framework.WebServices;
using APP.Database.XMLDatabase;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Varitus-specific operations on top of OperacoesNFSe; an instance keeps only the latest
    /// request and parsed response in its two fields.
    /// </summary>
    public class OperacoesNFSeVaritus : OperacoesNFSe
    {
        #region VARIAVEIS GLOBAIS
        /// <summary>
        /// Request XML of the most recent operation; each of RecepcaoLote, ConsultaNFSe_RPS and
        /// CancelaNFSe overwrites it before sending.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Parsed result of the most recent Le* call, overwritten by each of them.
        /// </summary>
        private string XmlRetorno = string.Empty;
        #endregion

        /// <summary>
        /// REALIZA O GERENCIA O ENVIO E RETORNO DE UM RECEPÇÃO DE LOTE
        /// </summary>
        /// <param name="servicoNFe">objeto de referencia ao serviço WS</param>
        /// <param name="docto">objeto modelo genérico de nota</param>
        /// <param name="finalArqEnvio">arquvio XML de de envio</param>
        /// <param name="finalArqRetorno">arquivo XML de retorno</param>
        /// <returns></returns>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The request is built from docto before any client exists, so an error while building
            // the XML is thrown before any connection is attempted.
            MontaXMLVaritus en_montarXML = new MontaXMLVaritus(docto);
            XmlEnvio = en_montarXML.EnviarLoteRpsEnvio();
            bool enviado = false;
            object servico = null;
            object Header = null;
            OperacoesWSNFSeFact en_operacaoWSNFSe = new OperacoesWSNFSeFact();
            // The factory fills servico by reference; it must come back non-null, because GetType
            // on the next line dereferences it.
            en_operacaoWSNFSe.RecepcaoLote(ref servico, ref Header);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            // Only the exact text "SIM" turns the proxy on; string.Equals is case-sensitive, so
            // "sim" leaves the proxy off.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            // AguardaConexao holds seconds and the client's Timeout takes milliseconds: a value of
            // "30" gives 30000.
            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

            string aux = string.Empty;
            LogApp.WriteMsg("XML de Envio Varitus: " + XmlEnvio);
            // Tentativas sets the number of attempts, e.g. "3" with Intervalo "5" means three
            // sends with a 5 s pause after the first and second failures, and a throw after the
            // third. With Tentativas at 0 the body never runs and the method returns false without
            // sending.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    // The response is cast to string, and it is also the value that the parsing
                    // methods receive later through XMLNFeRetorno.
                    aux = (string)tipoServico.InvokeMember("serviceGenerateNFSe",
                          BindingFlags.InvokeMethod, null, servico,
                          new object[] { XmlEnvio });

                    // The raw response goes to the caller's object, which is how LeReciboEnvio
                    // later gets its input.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                     BindingFlags.SetProperty,
                     null,
                     servicoNFe,
                     new object[] { aux });

                    enviado = true;
                }
                catch (Exception ex)
                {
                    string inner = ex.InnerException != null ? ex.InnerException.ToString() : string.Empty;
                    // Messages saying the RPS was already processed or already exists count as a
                    // completed send rather than a failure. The inner exception is searched with
                    // ToString, so its stack text is included; only the outer message is checked
                    // for "INFORMADO JÁ EXISTE".
                    if (inner.Contains("PROCESSADA") || inner.Contains("INFORMADO JÁ EXISTE") || ex.Message.Contains("INFORMADO JÁ EXISTE") || inner.Contains("RPS já informado"))
                    {
                        enviado = true;
                        // The message is wrapped in a generationResponse element so the caller
                        // still receives XML; the inner exception's message is used when there is
                        // one.
                        aux = string.Format("<generationResponse><mensagem>{0}</mensagem></generationResponse>", (ex.InnerException ?? ex).Message);
                        tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                         BindingFlags.SetProperty,
                         null,
                         servicoNFe,
                         new object[] { aux });

                        // Stops the retries at once, with no pause, since the outcome is already
                        // known.
                        break;
                    }
                    else
                    {
                        enviado = false;
                        // Only the last attempt records a pending file and rethrows; earlier
                        // failures sleep Intervalo seconds and try again.
                        if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                            // Picks which pending method to call. Upper-casing the message matches
                            // the connectivity text thrown above, which is already upper case.
                            if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                                tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    servicoNFe,
                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                            else
                                tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    servicoNFe,
                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });


                            // The rethrow is a new Exception that carries only the message (the
                            // inner one when present), not the original type or stack.
                            if (ex.InnerException == null)
                                throw new Exception(ex.Message);
                            else
                                throw new Exception(ex.InnerException.Message);
                        }
                        else
                            System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // A successful send leaves the loop; otherwise the next attempt runs.
                if (enviado)
                    break;
            }

            return enviado;
        }

        /// <summary>
        /// GERENCIA O ENVIO E RETORNO DA CONSULTA DE NFSE POR RPS
        /// </summary>
        /// <param name="servicoNFe">objeto de referencia ao serviço WS</param>
        /// <param name="docto">objeto modelo generico de nota</param>
        /// <param name="finalArqEnvio">arquvio XML de de envio</param>
        /// <param name="finalArqRetorno">arquivo XML de retorno</param>
        /// <returns></returns>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLVaritus en_montarXML = new MontaXMLVaritus(docto);
            // Builds the situation-query XML for the RPS held in docto.
            XmlEnvio = en_montarXML.ConsultarSituacaoLoteRpsEnvio();
            bool enviado = false;
            object servico = null;
            object Header = null;
            OperacoesWSNFSeFact en_operacaoWSNFSE = new OperacoesWSNFSeFact();
            en_operacaoWSNFSE.ConsultaNFSe_RPS(ref servico, ref Header);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            int timeOut = Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando Consulta NFSe por RPS: " + XmlEnvio);

                    // The response is kept as object and converted with ToString for the checks
                    // below.
                    object aux = tipoServico.InvokeMember("serviceConsultRps",
                            BindingFlags.InvokeMethod, null, servico,
                            new object[] { XmlEnvio });

                    LogApp.WriteMsg("Retorno do Enviando Consulta NFSe por RPS: " + aux);

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                BindingFlags.SetProperty,
                null,
                servicoNFe,
                new object[] { aux });

                    // This check is inverted: a response that mentions processed in any of the
                    // four spellings sets enviado to false. The loop then queries again right
                    // away, with no sleep, since the sleep only runs in the catch. After
                    // Tentativas such replies the method returns false, and XMLNFeRetorno holds
                    // the last one.
                    if (aux.ToString().Contains("processada") ||
                        aux.ToString().Contains("PROCESSADA") ||
                        aux.ToString().Contains("PROCESSADO") ||
                        aux.ToString().Contains("processado"))
                    {
                        enviado = false;
                    }
                    else
                        enviado = true;

                }
                catch (Exception ex)
                {
                    // An inner message containing "NFSeKey" counts as the answer to the query and
                    // is wrapped in a consultRpsResponse element for the parser.
                    if (ex.InnerException != null && ex.InnerException.Message.Contains("NFSeKey"))
                    {
                        enviado = true;
                        string aux = string.Format("<consultRpsResponse><mensagem>{0}</mensagem></consultRpsResponse>", ex.InnerException.Message);
                        LogApp.WriteMsg("Falha no Envio da Consulta Retorno: " + aux);
                        tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                                BindingFlags.SetProperty,
                                null,
                                servicoNFe,
                                new object[] { aux });

                        break;
                    }
                    else
                    {
                        enviado = false;
                        // On the last failed attempt this method only logs and rethrows; unlike
                        // send and cancel, it calls no pending-file method.
                        if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                            if (ex.InnerException == null)
                                throw new Exception(ex.Message);
                            else
                                throw new Exception(ex.InnerException.Message);
                        }
                        else
                            System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (enviado)
                    break;
            }

            return enviado;
        }

        /// <summary>
        /// GERENCIA O CANCELAMENTO DE LOTE DE NOTAS
        /// </summary>
        /// <param name="servicoNFe">objeto de referencia ao serviço WS</param>
        /// <param name="docto">objeto modelo generico de nota</param>
        /// <param name="finalArqEnvio">arquvio XML de de envio</param>
        /// <param name="finalArqRetorno">arquivo XML de retorno</param>
        /// <returns></returns>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLVaritus en_montarXML = new MontaXMLVaritus(docto);
            // Builds the cancellation XML from docto.
            XmlEnvio = en_montarXML.CancelarNfseEnvio();
            bool enviado = false;
            object servico = null;
            object Header = null;
            OperacoesWSNFSeFact en_operacaoWSNFSE = new OperacoesWSNFSeFact();
            en_operacaoWSNFSE.CancelaNFSe(ref servico, ref Header);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });

            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

            string aux = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando Cancelamento NFSe por RPS: " + XmlEnvio);

                    aux = (string)tipoServico.InvokeMember("serviceCancelNFSe",
                            BindingFlags.InvokeMethod, null, servico,
                            new object[] { XmlEnvio });

                    LogApp.WriteMsg("Retorno do Enviando Cancelamento NFSe: " + aux);

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                                BindingFlags.SetProperty,
                                null,
                                servicoNFe,
                                new object[] { aux });

                    enviado = true;

                }
                catch (Exception ex)
                {
                    // Every exception is logged before it is sorted, including the ones that are
                    // then counted as a successful cancellation.
                    LogApp.WriteMsg("Retorno Exceção do Enviando Cancelamento NFSe: e: " + ex.Message);

                    // An inner exception whose text contains "sucesso" or "cancelada" counts as a
                    // completed cancellation, and its message is wrapped in a cancelResponse
                    // element.
                    if (ex.InnerException != null && (ex.InnerException.ToString().Contains("sucesso") || ex.InnerException.ToString().Contains("cancelada")))
                    {
                        enviado = true;
                        aux = string.Format("<cancelResponse><mensagem>{0}</mensagem></cancelResponse>", ex.InnerException.Message);
                        tipoServicoNFe.InvokeMember("XMLNFeRetorno",
                   BindingFlags.SetProperty,
                   null,
                   servicoNFe,
                   new object[] { aux });
                        break;
                    }
                    else
                    {
                        enviado = false;
                        if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                        {
                            // Same pending dispatch as in RecepcaoLote: connectivity failures go
                            // to XmlPendenciaInternetNFSe and all others to XmlPendenciaEnvioNFSe,
                            // with ".XML" appended to both file names.
                            if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                                tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe",
                                    BindingFlags.InvokeMethod,
                                    null,
                                   servicoNFe,
                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                            else
                                tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    servicoNFe,
                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                            if (ex.InnerException == null)
                                throw new Exception(ex.Message);
                            else
                                throw new Exception(ex.InnerException.Message);
                        }
                        else
                            System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (enviado)
                    break;
            }

            return enviado;
        }

        /// <summary>
        /// O Varitus gera a NFS-e na hora; a nota do RPS enviado é lida pela consulta de NFS-e por RPS
        /// (serviceConsultRps), que deixa a resposta em XMLNFeRetorno para LeReciboConsultaLote.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The consultation answer is left in servicoNFe.XMLNFeRetorno for
            // LeReciboConsultaLote. Exceptions thrown by ConsultaNFSe_RPS reach the caller of this
            // method.
            ConsultaNFSe_RPS(servicoNFe, docto, finalArqEnvio, finalArqRetorno);
        }

        public string LeReciboEnvio(string retorno)
        {
            // A response that mentions processing in any of these four spellings is returned as it
            // is, without parsing.
            if (retorno.Contains("PROCESSADA") ||
                retorno.Contains("processado") ||
                retorno.Contains("processada") ||
                retorno.Contains("PROCESSADO"))
            {
                return retorno;
            }
            else
            {
                string xmlString = string.Empty;
                string nSerieNFe = string.Empty;
                RetornoXMLVaritus RetVaritus = new RetornoXMLVaritus();
                // Other responses are parsed by RetornoXMLVaritus; the parsed result is stored in
                // XmlRetorno and returned.
                XmlRetorno = RetVaritus.serviceGenerateNFSe(retorno, ref nSerieNFe, ref xmlString);

                return XmlRetorno;
            }
        }

        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            string xmlString = string.Empty;
            RetornoXMLVaritus RetVaritus = new RetornoXMLVaritus();
            // The parser fills xmlString, which then replaces the raw response in
            // servicoNFe.XMLNFeRetorno, so later readers of that property see the parsed form.
            XmlRetorno = RetVaritus.ConsultarSituacaoLoteRpsResposta(retorno, ref xmlString);
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno",
                                        BindingFlags.SetProperty,
                                        null,
                                        servicoNFe,
                                        new object[] { xmlString });
            return XmlRetorno;
        }

        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            string xmlString = string.Empty;
            RetornoXMLVaritus RetVaritus = new RetornoXMLVaritus();
            // Same pattern as the consultation: the cancellation response is parsed and xmlString
            // is written back into XMLNFeRetorno.
            XmlRetorno = RetVaritus.CancelarNfseResposta(retorno, ref xmlString);
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno",
                                        BindingFlags.SetProperty,
                                        null,
                                        servicoNFe,
                                        new object[] { xmlString });
            return XmlRetorno;
        }

        public bool VerificaRPSJaInformado(string retorno)
        {
            // Each branch returns the same test it just passed, so the result is true exactly when
            // any of the five case-sensitive markers appears; e.g. a reply with only "processado"
            // in lower case gives true through the third branch.
            if (retorno.Contains("PROCESSADO"))
                return retorno.Contains("PROCESSADO");
            else if (retorno.Contains("processada"))
                return retorno.Contains("processada");
            else if (retorno.Contains("processado"))
                return retorno.Contains("processado");
            else if (retorno.Contains("RPS já informado"))
                return retorno.Contains("RPS já informado");
            else
                return retorno.Contains("PROCESSADA");
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string pastaEnviadoProcessamento = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento;
            // ExtraiNomeArq drops as many trailing characters as the suffix EXT_NFCE_ENV + ".XML"
            // is long, without checking that they match; the name left over gets
            // "-NFCE-ENV-TRANSF.XML" and goes into PastaEnviadoProcessamento.
            string nomeArqProcessando = pastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            // Writes the content to that file, replacing any earlier file with the same name.
            OperacoesArquivo.CriaArquivo(nomeArqProcessando, xml.ToString());
            // The backup needs the file to exist, so it must come after CriaArquivo and before the
            // delete.
            OperacoesArquivo.GravaBackup(nomeArqProcessando);
            // Removes the working file, so that only the backed-up copy is kept.
            OperacoesArquivo.Deleta(nomeArqProcessando);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
