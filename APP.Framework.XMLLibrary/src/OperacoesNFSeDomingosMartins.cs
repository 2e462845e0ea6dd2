/*
 * Sends RPS batches to the municipal NFS-e web service, queries them by RPS number or by protocol,
 * and cancels notes, calling every remote method by name through reflection on connection objects
 * supplied by OperacoesWSNFSeFact. Each remote operation sets the optional proxy and the timeout,
 * then retries up to Tentativas times with an Intervalo-second pause after each failed attempt. On
 * the last failure it records a pending file through the caller's XmlPendencia* method and
 * rethrows. Sending and cancelling first open a session whose hash is kept in HashIdentificador
 * and close it after the call. Replies are parsed by RetornoXMLEL and handed back through the
 * caller's XMLNFeRetorno property; the Le* methods parse replies that were already received.
 */
using APP.Framework.ModeloNFSe;
using System;
using APP.Database.XMLDatabase;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeDomingosMartins : OperacoesNFSe
    {
        /// <summary>
        /// Set only by RecepcaoLote; CancelaNFSe logs this field as well, so there it shows the
        /// last batch sent through this instance, or empty if none was sent.
        /// </summary>
        string XmlEnvio = string.Empty;
        /// <summary>
        /// Shared result slot for LeReciboConsultaLote and LeRetornoCancelamento; each call
        /// overwrites it before returning it.
        /// </summary>
        string XmlRetorno = string.Empty;
        /// <summary>
        /// Session hash returned by autenticarContribuinte, passed to EnviarLoteRpsEnvio and then
        /// to finalizarSessao; it stays set between calls on the same instance.
        /// </summary>
        string HashIdentificador = string.Empty;

        /// <summary>
        /// Opens a session with the municipal code and password. Failures are only logged, so
        /// HashIdentificador keeps its earlier value (empty on the first call) and the caller goes
        /// on to the remote call anyway.
        /// </summary>
        private void IdentificacaoPrestrador(object wsNfe)
        {
            Type conexaoWebservice = wsNfe.GetType();

            try
            {
                LogApp.WriteMsg("Gerando Hash Identificador - Código Empresa: " + ConfiguracaoEmpresa.CodPrefeitura);
                HashIdentificador = (string)conexaoWebservice.InvokeMember("autenticarContribuinte", System.Reflection.BindingFlags.InvokeMethod, null, wsNfe, new object[] {
                                                               ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura});
                LogApp.WriteMsg("Hash Identificador gerado: " + HashIdentificador);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("Hash. Erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the session opened by IdentificacaoPrestrador using the stored hash. Exceptions
        /// are not caught here, so they reach the caller's retry loop as a failed attempt.
        /// </summary>
        private void FinalizaPrestrador(object wsNfe)
        {
            Type conexaoWebservice = wsNfe.GetType();
            conexaoWebservice.InvokeMember("finalizarSessao", System.Reflection.BindingFlags.InvokeMethod, null, wsNfe, new object[] { HashIdentificador });
        }

        #region CUSTOMER-SPECIFIC OPERATIONS
        /// <summary>
        /// Returns true once an attempt succeeds and false if the loop never runs (Tentativas of
        /// zero or less). Otherwise it throws after the last failed attempt.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLEL r = new RetornoXMLEL();
            MontaXMLEL xmlNfse = new MontaXMLEL(docto);

            // The batch XML is built once and reused unchanged by every retry.
            XmlEnvio = xmlNfse.LoteRps();
            bool enviado = false;

            LogApp.WriteMsg("XML ENVIO 1: " + XmlEnvio);

            object conexaoWebservice = null;
            object servicoNfse = null;
            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            // The factory fills both references; only the connection object is used here, and the
            // batch-reception connection is chosen.
            factory.RecepcaoLote(ref conexaoWebservice, ref servicoNfse);

            Type tipoConexaoWebservice = conexaoWebservice.GetType();
            Type nfeServico = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoConexaoWebservice.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { Proxy.DefinirProxy() });

            // AguardaConexao is in seconds and the proxy's Timeout is in milliseconds, e.g. 30
            // becomes 30000.
            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoConexaoWebservice.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { aguardaConexao });

            // The caller's file name is used only to name the copy of the outgoing XML. That copy
            // is written once, before any attempt, not once per retry.
            string nomeArquivoEnvio = nfeServico.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // Example with Tentativas 3 and Intervalo 5: attempts 1 and 2 fail and each sleeps 5
            // s; attempt 3 fails, so the pending file is recorded and the exception is thrown with
            // no further sleep.
            for (int numeroTentaiva = 1; numeroTentaiva <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); numeroTentaiva++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {

                        // The text of this message is matched in the catch block below to pick the
                        // internet-pending file, so both must change together.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // Authentication and finalization happen inside the loop, so each retry opens
                    // and closes a fresh session.
                    IdentificacaoPrestrador(conexaoWebservice);

                    object xmlEnvioLote = tipoConexaoWebservice.InvokeMember("EnviarLoteRpsEnvio", System.Reflection.BindingFlags.InvokeMethod, null, conexaoWebservice, new object[] {
                                                               ConfiguracaoEmpresa.CodPrefeitura, HashIdentificador, XmlEnvio});
                    FinalizaPrestrador(conexaoWebservice);
                    string enviarLote = string.Empty;

                    // The reply object is converted to text by RetornoXMLEL before it is stored on
                    // the caller's service object.
                    enviarLote = r.TrataRetornoEnvioLote(xmlEnvioLote, enviarLote);
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { enviarLote });

                    enviado = true;

                }
                catch (Exception ex)
                {
                    // The pending file and the rethrow happen only on the final attempt; earlier
                    // failures just wait and loop.
                    enviado = false;
                    if (numeroTentaiva == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // An internet-check failure is recorded with a different pending method
                        // than a web-service failure, so the two cases can be told apart later.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            nfeServico.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            nfeServico.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // InvokeMember wraps exceptions thrown by the invoked method in
                        // TargetInvocationException, so the inner message is the web service's own
                        // error text.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (enviado) break;
            }

            return enviado;
        }

        /// <summary>
        /// Looks up a note by its RPS number. It uses no authentication session, unlike sending and
        /// cancelling. It returns true on the first successful attempt.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLEL r = new RetornoXMLEL();
            MontaXMLEL xmlNfse = new MontaXMLEL(docto);

            bool enviado = false;

            object conexaoWebservice = null;
            object servicoNfse = null;
            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            // Uses the lot-query connection from the factory, the same one ConsultaLote uses.
            factory.ConsultaLote(ref conexaoWebservice, ref servicoNfse);

            Type tipoConexaoWebservice = conexaoWebservice.GetType();
            Type nfeServico = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoConexaoWebservice.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoConexaoWebservice.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { aguardaConexao });

            for (int numeroTentaiva = 1; numeroTentaiva <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); numeroTentaiva++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {

                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Consultanto situação do RPS: " + docto.Numero);
                    // The RPS number comes from the XML builder for this document, not directly
                    // from docto.
                    string numeroRPS = xmlNfse.NumeroRps();

                    // In this call the RPS number comes before the municipal code, the reverse of
                    // the other remote calls.
                    object consultarNFSeRps = tipoConexaoWebservice.InvokeMember("ConsultarNfseRpsEnvio", System.Reflection.BindingFlags.InvokeMethod, null, conexaoWebservice, new object[] {
                                                               numeroRPS, ConfiguracaoEmpresa.CodPrefeitura });

                    LogApp.WriteMsg("Retorno da situação: " + consultarNFSeRps);
                    string consultarNFSe = string.Empty;
                    consultarNFSe = r.TrataRetornoConsultaNFSe_RPS(consultarNFSeRps, consultarNFSe);

                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { consultarNFSe });

                    enviado = true;

                }
                catch (Exception ex)
                {
                    enviado = false;
                    if (numeroTentaiva == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Any final failure is recorded as a return pending, even a missing
                        // internet connection, unlike RecepcaoLote and CancelaNFSe.
                        nfeServico.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (enviado) break;
            }

            return enviado;
        }

        /// <summary>
        /// Queries a batch by the protocol read from a stored reply. It returns nothing: a normal
        /// return means an attempt succeeded or the loop did not run, and the last failure throws.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            string numeroLote = string.Empty;
            string numeroProtocolo = string.Empty;

            RetornoXMLEL r = new RetornoXMLEL();
            // Both the lot number and the protocol are read from arqRetorno, but only the protocol
            // is sent; the lot number is only logged.
            r.RecuperaNumProtocolo(arqRetorno, ref numeroLote, ref numeroProtocolo);

            object conexaoWebservice = null;
            object servicoNfse = null;
            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.ConsultaLote(ref conexaoWebservice, ref servicoNfse);

            Type tipoConexaoWebservice = conexaoWebservice.GetType();
            Type nfeServico = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoConexaoWebservice.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoConexaoWebservice.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { aguardaConexao });

            for (int numeroTentaiva = 1; numeroTentaiva <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); numeroTentaiva++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {

                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Documento: " + docto.Numero + " Consultando situação do lote: " + numeroLote + " Protocolo: " + numeroProtocolo);

                    object consultarNfse = tipoConexaoWebservice.InvokeMember("ConsultarLoteRpsEnvio", System.Reflection.BindingFlags.InvokeMethod, null, conexaoWebservice, new object[] {
                                                               ConfiguracaoEmpresa.CodPrefeitura, numeroProtocolo });

                    LogApp.WriteMsg("Documento: " + docto.Numero + " Retorno situação do lote: " + consultarNfse);
                    string consultarLote = string.Empty;
                    consultarLote = r.TrataRetornoConsultaLote(consultarNfse, consultarLote);

                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { consultarLote });

                    // Success leaves the loop at once, so no success flag is needed here.
                    break;

                }
                catch (Exception ex)
                {
                    if (numeroTentaiva == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        nfeServico.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Cancels the note whose number is docto.Numero. It returns true on success; it returns
        /// false, without a pending file or an exception, when every attempt gets a null reply.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLEL r = new RetornoXMLEL();
            string numeroNFSe = docto.Numero.ToString();
            bool cancelado = false;

            object conexaoWebservice = null;
            object servicoNfse = null;
            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            // Cancellation uses the batch-reception connection, not the query connection.
            factory.RecepcaoLote(ref conexaoWebservice, ref servicoNfse);

            Type tipoConexaoWebservice = conexaoWebservice.GetType();
            Type nfeServico = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoConexaoWebservice.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoConexaoWebservice.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, conexaoWebservice, new object[] { aguardaConexao });

            for (int numeroTentaiva = 1; numeroTentaiva <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); numeroTentaiva++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {

                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);

                    IdentificacaoPrestrador(conexaoWebservice);
                    // A session is opened around this call, but the arguments are only the
                    // municipal code and the note number.
                    object cancelarNfse = tipoConexaoWebservice.InvokeMember("CancelarNfseEnvio", System.Reflection.BindingFlags.InvokeMethod, null, conexaoWebservice, new object[] {
                                                               ConfiguracaoEmpresa.CodPrefeitura, numeroNFSe });
                    FinalizaPrestrador(conexaoWebservice);
                    string cancelarLote = string.Empty;

                    // The reply is parsed and stored on the caller's service object before the
                    // null check, so a null reply is still passed to the parser.
                    cancelarLote = r.TrataRetornoCancelamento(cancelarNfse, cancelarLote);
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { cancelarLote });

                    // A null reply counts as a used attempt and triggers a pause and a retry. It
                    // skips the catch block, so if the last attempt is null the loop ends with
                    // cancelado still false.
                    if (cancelarNfse == null)
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }

                    cancelado = true;
                }
                catch (Exception ex)
                {
                    cancelado = false;
                    if (numeroTentaiva == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            nfeServico.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            nfeServico.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (cancelado) break;
            }

            return cancelado;
        }

        /// <summary>
        /// Parses a send reply without contacting the web service.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLEL r = new RetornoXMLEL();
            return r.EnviarLoteRpsResposta(retorno);
        }

        /// <summary>
        /// Parses a lot-query reply and stores the result on the service object. servicoNFe is
        /// dereferenced before the try, so a null service object throws to the caller instead of
        /// producing the error reply.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type nfeServico = servicoNFe.GetType();

            string xmlNFSeRetorno = string.Empty;

            try
            {
                RetornoXMLEL r = new RetornoXMLEL();
                // The parser returns one value and may fill xmlNFSeRetorno. When that is filled,
                // it is what the service object receives, but the method still returns the
                // parser's value.
                XmlRetorno = r.ConsultaReciboResposta(retorno, ref xmlNFSeRetorno);

                if (!string.IsNullOrEmpty(xmlNFSeRetorno))
                {
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlNFSeRetorno });
                }
                else
                {
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // On any parsing failure, a fixed Erro/DescErro pair with code 200 is both stored
                // on the service object and returned.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply. It returns "100" when the parser yields a note number and
        /// otherwise returns the parser's text.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            string numeroNFSe = string.Empty;

            try
            {
                RetornoXMLEL r = new RetornoXMLEL();

                XmlRetorno = r.LeReciboCancelamento(retorno, ref numeroNFSe);

                Type nfeServico = servicoNFe.GetType();

                // On success the service object receives the bare note number rather than XML,
                // while the caller receives the code "100".
                if (!string.IsNullOrEmpty(numeroNFSe))
                {
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { numeroNFSe });
                    XmlRetorno = "100";
                }
                else
                {
                    nfeServico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // Unlike LeReciboConsultaLote, this error text is only returned and is not stored
                // on the service object.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";

            }
            return XmlRetorno;
        }

        /// <summary>
        /// Case-insensitive check of a reply for the two messages treated as meaning the RPS was
        /// already received. A null reply throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains("RPS JÁ INFORMADO") || retorno.ToUpper().Contains("CAMPO NUMEROLOTE INFORMADO INCORRETAMENTE"));
        }

        /// <summary>
        /// Writes the outgoing XML to the processing folder, passes that file to GravaBackup, then
        /// deletes it, so the working file does not remain. For example, if ExtraiNomeArq yields
        /// ABC, the path is the folder followed by \ABC-NFCE-ENV-TRANSF.XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string editaXml = xml.ToString();

            string arquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE" + "-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arquivo, editaXml);
            OperacoesArquivo.GravaBackup(arquivo, "");
            OperacoesArquivo.Deleta(arquivo);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        #endregion
    }
}
