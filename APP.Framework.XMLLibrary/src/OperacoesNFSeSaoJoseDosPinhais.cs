/*
 * Handles the NFS-e web-service exchanges for one municipality: sending a signed RPS batch,
 * polling the batch status, fetching the processed batch, querying a note by its RPS, cancelling a
 * note, and parsing the replies. Each sending method builds its request with XMLISSOnline20 and
 * gets a service object from OperacoesWSNFSeFact. It then sets the certificate, an optional proxy
 * and a timeout, and calls the remote operation by name through reflection inside a retry loop
 * driven by the company's Tentativas and Intervalo settings. Replies go back into the caller's
 * servicoNFe object through its XMLNFeRetorno property. ConsultaLote runs SituacaoLote first,
 * because the shared consultaLote flag decides whether the batch fetch happens.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Xml;

    /// <summary>
    /// All calls on the service object and on servicoNFe are late-bound by member name, so a
    /// renamed operation or property on either side compiles fine but fails at run time with a
    /// reflection exception.
    /// </summary>
    public class OperacoesNFSeSaoJoseDosPinhais : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote when the status reply reports situation 3 or 4, and read by
        /// ConsultaLote to decide whether to fetch the batch. Nothing in this class sets it back to
        /// false, so once true it stays true for the lifetime of the instance.
        /// </summary>
        private bool consultaLote = false;
        /// <summary>
        /// Request XML of the most recent operation. Each sending method overwrites it before its
        /// retry loop, and the loop resends this same text on every attempt.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply from LeReciboEnvio, LeReciboConsultaLote or LeRetornoCancelamento,
        /// which is also what each of them returns.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;

        public OperacoesNFSeSaoJoseDosPinhais()
        {

        }

        /// <summary>
        /// Sends the RPS batch and returns true once one attempt gets a reply. If Tentativas
        /// converts to zero or less, the loop never runs and the method returns false without
        /// calling the service. On the last failed attempt it registers a pending file through
        /// servicoNFe and throws.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Batch and cancel requests are built with an empty second argument, while the status,
            // batch and RPS queries pass "tipos:".
            XMLISSOnline20 envio_NFe = new XMLISSOnline20(docto, "");
            this.XmlEnvio = envio_NFe.EnviarLoteRpsEnvio();

            Random random;
            // The signer works on a file, so the request is written to a temporary file in the
            // processing folder, with a random number appended to the name.
            string pastaArqEsc = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + unchecked((random = new Random(DateTime.Now.Millisecond)).Next());
            OperacoesArquivo.CriaArquivo(pastaArqEsc, this.XmlEnvio);
            // The file is read back after signing, so XmlEnvio is replaced by whatever AssinaXml
            // leaves in that file. The temporary file is deleted right after.
            Assinatura.AssinaXml(pastaArqEsc, false);
            var result = Assinatura.sDigitalSignature;

            StreamReader sr = new StreamReader(pastaArqEsc);
            this.XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(pastaArqEsc);

            bool success = false;

            object _Servico = null;
            object _Cabec = null;

            OperacoesWSNFSeFact opWs = new OperacoesWSNFSeFact();
            // Fills _Servico and _Cabec by reference. Only _Servico is used afterwards.
            opWs.RecepcaoLote(ref _Servico, ref _Cabec);
            Type tipoServico = _Servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(_Servico);
            // The comparison is exact and case-sensitive, so only the value "SIM" turns the proxy
            // on.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { APP.Framework.XMLLibrary.Proxy.DefinirProxy() });

            // AguardaConexao is in seconds and the service expects milliseconds, so "30" becomes a
            // 30000 ms timeout.
            int timeOut = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { timeOut });

            string retorno = string.Empty;
            // Reads the caller's send-file name from servicoNFe. GeraXmlPrefeitura uses it only to
            // name the backup of the signed request.
            string arqEnvioXML = tipoServicoNFe.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // Backs up the signed request once, before any attempt, so a copy exists even if every
            // send fails.
            GeraXmlPrefeitura(this.XmlEnvio, arqEnvioXML);

            // Example with Tentativas 3 and Intervalo 5: a first failure sleeps 5 s, a second
            // sleeps 5 s, and the third registers the pending file and throws without sleeping.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // A missing connection is raised as an ordinary exception so it goes through
                    // the same retry path. Its message text is what the catch block later matches
                    // to pick the internet-pending route.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("<RecepcaoLote> Enviando XML: " + this.XmlEnvio);
                    // The first argument is passed as an empty string and the signed batch goes in
                    // the second.
                    retorno = (string)tipoServico.InvokeMember("RecepcionarLoteRpsV3", System.Reflection.BindingFlags.InvokeMethod, null, _Servico, new object[] { string.Empty, this.XmlEnvio });

                    LogApp.WriteMsg("<RecepcaoLote> Retorno do envio XML: " + retorno);
                    // The raw reply is stored on servicoNFe as is. Parsing it is left to
                    // LeReciboEnvio.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });

                    success = true;
                }
                catch (Exception exception)
                {
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exception.Message + "-" + exception.InnerException);
                    success = false;

                    // Only the final attempt records a pending file and throws. Earlier failures
                    // fall through to the sleep and retry.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        // Uppercasing the message makes the match case-insensitive. Connection
                        // failures are filed through XmlPendenciaInternetNFSe and every other
                        // error through XmlPendenciaEnvioNFSe, both with ".XML" appended to the
                        // given names.
                        if (exception.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            LogApp.WriteMsg("FALHA DA CONEXÃO COM A INTERNET");
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // The rethrow is a new plain Exception that keeps only one message, the
                        // inner exception's if there is one, so callers lose the original type and
                        // stack trace.
                        if (exception.InnerException == null)
                            throw new Exception(exception.Message);
                        else
                            throw new Exception(exception.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Reads the protocol from the saved send reply, asks for the batch status, and acts on the
        /// situation code. Codes 3 and 4 set consultaLote and return. Code 2 waits Intervalo
        /// seconds and asks again. Any other code stores the parsed reply on servicoNFe and
        /// returns.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument xmlRet = new XmlDocument();
            // arqRetorno must be a path to a well-formed XML file; XmlDocument.Load throws before
            // any service call otherwise.
            xmlRet.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 readXml = new RetornoXMLAbrasf001();
            // Only the protocol is used from here on. numeroLote is filled but not read.
            readXml.EnviarLoteRpsResposta(xmlRet.OuterXml, ref numeroLote, ref protocolo);

            XMLISSOnline20 envio_NFe = new XMLISSOnline20(docto, "tipos:");
            this.XmlEnvio = envio_NFe.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object _Servico = null;
            object _Cabec = null;

            OperacoesWSNFSeFact opWs = new OperacoesWSNFSeFact();
            opWs.SituacaoLote(ref _Servico, ref _Cabec);
            Type tipoServico = _Servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(_Servico);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { APP.Framework.XMLLibrary.Proxy.DefinirProxy() });

            int timeOut = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { timeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("<SituacaoLote> Enviando XML: " + this.XmlEnvio);
                    retorno = (string)tipoServico.InvokeMember("ConsultarSituacaoLoteRpsV3", System.Reflection.BindingFlags.InvokeMethod, null, _Servico, new object[] { string.Empty, this.XmlEnvio });

                    LogApp.WriteMsg("<SituacaoLote> Retorno do envio XML: " + retorno);
                    string situacao = string.Empty;
                    // The raw reply is replaced by its parsed form, and situacao receives the code
                    // the switch tests.
                    retorno = readXml.ConsultarSituacaoLoteRpsResposta(retorno, ref situacao);

                    LogApp.WriteMsg("<SituacaoLote> Retorno ConsultarSituacaoLoteRpsResposta: " + retorno + " - Situação: " + situacao);

                    switch (situacao)
                    {
                        case "2": //este lote ainda não foi processado.
                            // The break leaves only the switch, so the loop moves on to the next
                            // attempt. If situation 2 lasts through all Tentativas, the method
                            // ends normally with consultaLote unchanged and nothing stored on
                            // servicoNFe.
                            Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                            break;
                        case "3": //lote ou processado totalmente ou não houve falha na transmissão.
                            consultaLote = true;
                            return;
                        case "4": //Lote processado, contendo nota(s) com erro
                            consultaLote = true;
                            return;
                        default:
                            // Any code other than 2, 3 or 4, including an empty one, ends polling
                            // here with the parsed reply passed to the caller.
                            tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                            return;
                    }
                }
                catch (Exception exception)
                {
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exception.Message + "-" + exception.InnerException);

                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        // Status failures are filed only through XmlPendenciaRetornoNFSe, with no
                        // separate route for connection failures.
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exception.InnerException == null)
                            throw new Exception(exception.Message);
                        else
                            throw new Exception(exception.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Queries a note by its RPS and returns true when a reply is stored. The service object
        /// comes from the same factory call that RecepcaoLote uses, and the request is sent
        /// unsigned as a single argument.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool success = false;

            XMLISSOnline20 env = new XMLISSOnline20(docto, "tipos:");
            XmlEnvio = env.ConsultarNfseRpsEnvio();

            object _Servico = null;
            object _Cabec = null;

            OperacoesWSNFSeFact opWs = new OperacoesWSNFSeFact();
            opWs.RecepcaoLote(ref _Servico, ref _Cabec);
            Type tipoServico = _Servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(_Servico);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { APP.Framework.XMLLibrary.Proxy.DefinirProxy() });

            int timeOut = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { timeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("<ConsultaNFSe_RPS> Enviando XML: " + this.XmlEnvio);
                    retorno = (string)tipoServico.InvokeMember("ConsultarNFSePorRPS", System.Reflection.BindingFlags.InvokeMethod, null, _Servico, new object[] { XmlEnvio });

                    LogApp.WriteMsg("<ConsultaNFSe_RPS> Retorno Envio XML: " + retorno);
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });

                    success = true;
                }
                catch (Exception exception)
                {
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exception.Message + "-" + exception.InnerException);
                    success = false;

                    // Unlike the other sending methods, an exhausted retry here throws without
                    // registering any pending file.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        if (exception.InnerException == null)
                            throw new Exception(exception.Message);
                        else
                            throw new Exception(exception.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (success)
                    break;

            }


            return success;
        }

        /// <summary>
        /// Fetches the processed batch, but only after SituacaoLote has reported situation 3 or 4.
        /// For any other outcome it returns without a call, leaving servicoNFe as SituacaoLote set
        /// it.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            this.SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

            if (!consultaLote)
                return;

            XmlDocument xmlRet = new XmlDocument();
            // The saved send reply is loaded and parsed a second time to get the protocol again,
            // since SituacaoLote does not share it.
            xmlRet.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 readXml = new RetornoXMLAbrasf001();
            readXml.EnviarLoteRpsResposta(xmlRet.OuterXml, ref numeroLote, ref protocolo);

            XMLISSOnline20 envio_NFe = new XMLISSOnline20(docto, "tipos:");
            this.XmlEnvio = envio_NFe.ConsultarLoteRps(protocolo);

            object _Servico = null;
            object _Cabec = null;

            OperacoesWSNFSeFact opWs = new OperacoesWSNFSeFact();
            // Uses the same service factory call as SituacaoLote.
            opWs.SituacaoLote(ref _Servico, ref _Cabec);
            Type tipoServico = _Servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(_Servico);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { APP.Framework.XMLLibrary.Proxy.DefinirProxy() });

            int timeOut = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { timeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("<ConsultaLote> Enviando XML: " + this.XmlEnvio);
                    retorno = (string)tipoServico.InvokeMember("ConsultarLoteRpsV3", System.Reflection.BindingFlags.InvokeMethod, null, _Servico, new object[] { string.Empty, this.XmlEnvio });

                    LogApp.WriteMsg("<ConsultaLote> Retorno Envio XML: " + retorno);
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });

                    // The first successful reply ends the loop directly. No flag is kept, since
                    // the method returns nothing.
                    break;
                }
                catch (Exception exception)
                {
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exception.Message + "-" + exception.InnerException);

                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exception.InnerException == null)
                            throw new Exception(exception.Message);
                        else
                            throw new Exception(exception.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Builds the cancel request, signs it through the same temporary-file round trip as
        /// RecepcaoLote, and sends it with the same retry and pending-file handling. Returns true
        /// once a reply is stored.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSOnline20 env = new XMLISSOnline20(docto, "");
            XmlEnvio = env.CancelarNfseEnvio();

            Random random;
            string pastaArqEsc = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + unchecked((random = new Random(DateTime.Now.Millisecond)).Next());
            OperacoesArquivo.CriaArquivo(pastaArqEsc, XmlEnvio);
            Assinatura.AssinaXml(pastaArqEsc, false);

            StreamReader sr = new StreamReader(pastaArqEsc);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(pastaArqEsc);

            bool success = false;

            object _Servico = null;
            object _Cabec = null;

            OperacoesWSNFSeFact opWs = new OperacoesWSNFSeFact();
            opWs.RecepcaoLote(ref _Servico, ref _Cabec);
            Type tipoServico = _Servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(_Servico);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { APP.Framework.XMLLibrary.Proxy.DefinirProxy() });

            int timeOut = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, _Servico, new object[] { timeOut });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("<CancelaNFSe> Enviando XML: " + this.XmlEnvio);
                    // CancelarNfse takes the signed request as its only argument.
                    retorno = (string)tipoServico.InvokeMember("CancelarNfse", System.Reflection.BindingFlags.InvokeMethod, null, _Servico, new object[] { XmlEnvio });

                    LogApp.WriteMsg("<CancelaNFSe> Retorno Envio XML: " + retorno);
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });

                    success = true;
                }
                catch (Exception exception)
                {
                    LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exception.Message + "-" + exception.InnerException);
                    success = false;

                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        if (exception.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exception.InnerException == null)
                            throw new Exception(exception.Message);
                        else
                            throw new Exception(exception.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Parses a batch-send reply and returns the processed text, also keeping it in XmlRetorno.
        /// Protocol and batch number are read into locals and dropped.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 readXml = new RetornoXMLAbrasf001();

            LogApp.WriteMsg("<LeReciboEnvio> Processando retorno em EnviarLoteRpsResposta: " + retorno);
            this.XmlRetorno = readXml.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            LogApp.WriteMsg("<LeReciboEnvio> Retorno do processamento em EnviarLoteRpsResposta: " + this.XmlRetorno);

            return this.XmlRetorno;
        }

        /// <summary>
        /// Parses a batch-fetch reply. If an authorization number comes back, servicoNFe gets that
        /// number; otherwise it gets the parsed reply. Any parsing or reflection error is turned
        /// into an error fragment, which is stored on servicoNFe and returned instead of being
        /// thrown.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // Taken before the try, so a null servicoNFe throws to the caller rather than reaching
            // the catch that stores the error text.
            Type tipoServicoNFe = servicoNFe.GetType();

            try
            {
                string numAutorizado = string.Empty;

                RetornoXMLAbrasf001 readXml = new RetornoXMLAbrasf001();

                LogApp.WriteMsg("<LeReciboConsultaLote> Processando o retorno em ConsultaLoteRpsResposta: " + retorno);
                // numAutorizado stays empty when the reply carries no authorization, which picks
                // the else branch below.
                this.XmlRetorno = readXml.ConsultaLoteRpsResposta(retorno, ref numAutorizado);

                LogApp.WriteMsg("<LeReciboConsultaLote> Retorno do processamento em ConsultaLoteRpsResposta: " + this.XmlRetorno + " - Autorizacao: " + numAutorizado);

                if (!String.IsNullOrEmpty(numAutorizado))
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { numAutorizado });
                else
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { this.XmlRetorno });

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + this.XmlRetorno);
            }
            catch (Exception exception)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + exception.Message + "-" + exception.InnerException);

                // The fixed code 200 and message mark a possibly unconfirmed note. It has two
                // sibling elements and no single root.
                this.XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { this.XmlRetorno });
            }

            return this.XmlRetorno;
        }
        /// <summary>
        /// Parses a cancel reply the same way LeReciboConsultaLote parses a batch reply, storing
        /// the cancel number if there is one and the parsed text otherwise. On error it returns an
        /// error fragment built from the exception message but does not store it on servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string numCancelado = string.Empty;

                RetornoXMLAbrasf001 readXml = new RetornoXMLAbrasf001();

                LogApp.WriteMsg("<LeRetornoCancelamento> Processando o retorno em CancelarNfseResposta: " + retorno);
                this.XmlRetorno = readXml.CancelarNfseResposta(retorno, ref numCancelado);

                LogApp.WriteMsg("<LeRetornoCancelamento> Retorno do processamento em CancelarNfseResposta: " + this.XmlRetorno + " - Cancelamento: " + numCancelado);

                Type tipoServicoNFe = servicoNFe.GetType();
                if (!String.IsNullOrEmpty(numCancelado))
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { numCancelado });
                else
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { this.XmlRetorno });
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("Erro LeRetornoCancelamento: " + ex.Message + "-" + ex.InnerException);
                // The exception message is inserted without escaping, so XML-special characters in
                // it pass straight into the fragment.
                this.XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return this.XmlRetorno;
        }

        /// <summary>
        /// Uppercasing both sides makes the test case-insensitive. The first pattern matches the
        /// code only as the whole content of an element, such as &lt;Codigo&gt;E10&lt;/Codigo&gt;,
        /// not E100. A null retorno throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

            /// <summary>
            /// Writes the request text to a transfer file named after the caller's send file, hands
            /// it to GravaBackup, and then deletes the working copy, so only the backup remains.
            /// </summary>
            public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The parameter is object, so any value is written through ToString. A string passes
            // through unchanged.
            string arquivo = xml.ToString();
            // The base name comes from ExtraiNomeArq using the EXT_NFCE_ENV setting plus ".XML",
            // and "-NFCE-ENV-TRANSF.XML" is appended to it.
            string arqEnvioTransf = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnvioTransf, arquivo);
            OperacoesArquivo.GravaBackup(arqEnvioTransf, "");
            OperacoesArquivo.Deleta(arqEnvioTransf);

            LogApp.WriteMsg("<GeraXmlPrefeitura> Enviando XML: " + xml);
        }
    }
}
