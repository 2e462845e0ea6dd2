/*
 * Drives the NFS-e web-service operations: sending a signed RPS batch, polling batch status,
 * fetching the processed batch, querying a note by RPS and cancelling, plus parsers for the
 * replies. Each operation builds its request XML with MontaXMLAbrasf001 and gets a client object
 * from OperacoesWSNFSeFact. It then attaches the certificate, optional proxy and timeout, and
 * calls a service method by name through reflection with the shared header and body, inside a
 * retry loop driven by the Tentativas and Intervalo settings. Replies and pending-file records go
 * back to the caller by setting or invoking members on its servicoNFe object through reflection.
 * ConsultaLote depends on a saved send reply, since it reads the protocol from that file and first
 * runs SituacaoLote, whose outcome it takes from the consultaLote field.
 */
using System;
using System.Linq;
using APP.Framework.WSProducaoNFSe;


namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Instances keep the current request and the last parsed reply in fields that each call
    /// overwrites, so concurrent calls on one instance would share them.
    /// </summary>
    public class OperacoesNFSeBeloHorizonte : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote when the status code is 3 or 4, and checked by ConsultaLote
        /// to decide whether to fetch the batch; it starts false.
        /// </summary>
        bool consultaLote;
        /// <summary>
        /// Request body of the current operation; each public operation overwrites it before its
        /// call, and the signing steps replace it with the signed text read back from disk.
        /// </summary>
        string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply or error fragment produced by the Le* methods, which also return it.
        /// </summary>
        string XmlRetorno = string.Empty;
        string XmlCabec = string.Empty;
        #region Metodos Construtores
        public OperacoesNFSeBeloHorizonte()
        {
            // Fixed header (cabecalho) with data version 1.00, passed unchanged as the first
            // argument of every web-service call in this class.
            XmlCabec = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"1.00\"><versaoDados>1.00</versaoDados></cabecalho>";
        }
        #endregion
        #region OperacoesNFSe Membros
        /// <summary>
        /// Sends the batch built from docto and returns true once an attempt stores a reply; when
        /// the last attempt fails it records a pending file and throws rather than returning false.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            // The batch body is unsigned at this point; the steps below sign it through a temp
            // file.
            XmlEnvio = montaXML.EnviarLoteRpsEnvio();
            System.Random nRandom = new Random(System.DateTime.Now.Millisecond);
            // The signer works on a file path, so the XML is written to a temp file whose name
            // ends in a random integer, e.g. AssinandoNFSe.tmp1804289383; the generator is seeded
            // from the current millisecond, 0 to 999.
            string arqTemp = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + nRandom.Next();
            OperacoesArquivo.CriaArquivo(arqTemp, XmlEnvio);
            Assinatura.AssinaXml(arqTemp, false);
            // The signed text is read back into XmlEnvio and the temp file is deleted, so the
            // request sent below is the signed version.
            System.IO.StreamReader sr = new System.IO.StreamReader(arqTemp);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arqTemp);

            // Set true only after a reply has been stored; it stays false after a failed attempt
            // so the loop carries on.
            bool foiEnviado = false;

            object servicoNFSe = null;
            object cabecMsg = null;

            OperacoesWSNFSeFact operacoesProd = new OperacoesWSNFSeFact();

            // The factory fills servicoNFSe by reference with the client, whose members are then
            // reached only through reflection.
            operacoesProd.RecepcaoLote(ref servicoNFSe, ref cabecMsg);
            
            System.Type Servico = servicoNFSe.GetType();
            System.Type tServicoNFe = servicoNFe.GetType();

            // Attaches the certificate to the client before proxy and timeout are set and before
            // any call.
            Certificado.RelacionarCertObj(servicoNFSe);
            // The proxy is set only when the setting equals "SIM" exactly; the comparison is
            // case-sensitive.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Servico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is taken in seconds, e.g. "30" becomes a Timeout of 30000 ms; a
            // non-numeric value makes Convert.ToInt32 throw before any attempt.
            int iAguardaConexao = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Servico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { iAguardaConexao });
            string recibo = string.Empty;
            // XMLNFeDados on the caller's object gives the input file name; here it only serves to
            // name the copy written by GeraXmlPrefeitura.
            string arqEnvio = tServicoNFe.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            // Writes the copy of the signed request before the first attempt, so it exists even if
            // every attempt fails.
            GeraXmlPrefeitura(XmlEnvio,arqEnvio);
            // With Tentativas 3 and Intervalo 5, failures on attempts 1 and 2 each wait 5 s, and a
            // failure on attempt 3 logs, records a pending file and throws. Tentativas of 0 or
            // less skips the loop, so nothing is sent and false is returned.
            for (int i = 1; i <= System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Connectivity is checked on every attempt; the thrown message carries the
                    // note number and the marker text that the catch block tests.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The raw reply string is stored on servicoNFe as XMLNFeRetorno without
                    // parsing.
                    recibo = (string)Servico.InvokeMember("RecepcionarLoteRps", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFSe, new object[] { XmlCabec, XmlEnvio });
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { recibo });
                    foiEnviado = true;
                   
                }
                catch (Exception e)
                {
                    foiEnviado = false;
                   
                    if (i == System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // The marker text from the connectivity check selects the internet-pending
                        // record; any other failure gets the envio-pending record. Both receive
                        // the final file names with ".XML" appended.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // InvokeMember wraps errors raised inside the called method in a
                        // TargetInvocationException, so the inner message is preferred when
                        // present; only the message text is rethrown, not the original type or
                        // stack.
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Waits Intervalo seconds before the next attempt; nothing waits after the
                        // last one.
                        System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Leaves the loop after the first stored reply, so a success is never sent twice.
                if (foiEnviado)
                    break;

            }

            return foiEnviado;
        }


        /// <summary>
        /// Polls the batch status with the protocol read from the saved send reply at arqRetorno.
        /// Codes 3 and 4 set consultaLote and return. Code 2 waits and moves on to the next
        /// attempt. Any other code stores the parsed reply on servicoNFe and returns.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            System.Xml.XmlDocument RetEnvio = new System.Xml.XmlDocument();
            RetEnvio.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 XMLRetAbrasf001 = new RetornoXMLAbrasf001();
            // Only protocolo is used from this parse; it keys the status request built next.
            XMLRetAbrasf001.EnviarLoteRpsResposta(RetEnvio.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object servicoNFSe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesProd = new OperacoesWSNFSeFact();
            // The factory's SituacaoLote call supplies the client for status queries.
            operacoesProd.SituacaoLote(ref servicoNFSe, ref cabecMsg);

            System.Type Servico = servicoNFSe.GetType();
            System.Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servicoNFSe);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Servico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { Proxy.DefinirProxy() });
            }
            int iAguardaConexao = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Servico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { iAguardaConexao });

            string recibo = string.Empty;
            // Each pass is either a retry after an error or a new poll after code 2, and both use
            // up an attempt. If every attempt returns code 2, the method ends without touching
            // consultaLote or the reply.
            for (int i = 1; i <= System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The status request is sent unsigned, unlike the batch and cancellation
                    // requests.
                    recibo = (string)Servico.InvokeMember("ConsultarSituacaoLoteRps", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFSe, new object[] { XmlCabec, XmlEnvio });
                    string cod = string.Empty;
                    // The parser replaces recibo with its processed text and passes the status
                    // code out through cod.
                    recibo = XMLRetAbrasf001.ConsultarSituacaoLoteRpsResposta(recibo, ref cod);

                    switch (cod)
                    {
                        case "2": //'Lote recebido / aguardando processamento.
                            System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                            break;
                        case "3"://Lote processado com erro.
                            consultaLote = true;
                            return;
                        case "4"://Lote processado com sucesso.
                            consultaLote = true;
                            return;
                        // Reached for any other code, including an empty one; consultaLote is left
                        // as it was.
                        default:
                            tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { recibo });
                            return;
                    }
                }
                catch (Exception e)
                {
                    if (i == System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // Every final failure here records a retorno-pending entry; there is no
                        // separate branch for internet failures.
                        tServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Queries the note issued for the RPS in docto with an unsigned request. Returns true once
        /// the raw reply is stored on servicoNFe; after the last failed attempt it logs and throws
        /// without any pending record.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool consultou = false;
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.ConsultarNfseRpsEnvio();

            object servicoNFSe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesProd = new OperacoesWSNFSeFact();
            // The client comes from the factory's RecepcaoLote call, the same one used for
            // sending.
            operacoesProd.RecepcaoLote(ref servicoNFSe, ref cabecMsg);

            System.Type Servico = servicoNFSe.GetType();
            System.Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servicoNFSe);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Servico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { Proxy.DefinirProxy() });
            }
            int iAguardaConexao = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Servico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { iAguardaConexao });

            string recibo = string.Empty;
            for (int i = 1; i <= System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    
                    // The request is logged in full on every attempt, just before the call.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    recibo = (string)Servico.InvokeMember("ConsultarNfsePorRps", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFSe, new object[] { XmlCabec, XmlEnvio });
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { recibo });
                    consultou = true;
                }
                catch (Exception e)
                {
                    consultou = false;
                    // Only the final attempt rethrows; earlier failures wait Intervalo seconds and
                    // try again.
                    if (i == System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (consultou)
                    break;

            }

            return consultou;
        }

        /// <summary>
        /// Fetches the processed batch only after SituacaoLote has set consultaLote. Any exception
        /// thrown by SituacaoLote propagates from here unchanged.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if (!consultaLote)
                return;

            // The same saved reply file is parsed again to recover the protocol for the fetch
            // request.
            System.Xml.XmlDocument RetEnvio = new System.Xml.XmlDocument();
            RetEnvio.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 XMLRetAbrasf001 = new RetornoXMLAbrasf001();
            XMLRetAbrasf001.EnviarLoteRpsResposta(RetEnvio.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            // The fetch request is sent unsigned, as is the status request.
            XmlEnvio = montaXML.ConsultarLoteRps(protocolo);

            object servicoNFSe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesProd = new OperacoesWSNFSeFact();
            operacoesProd.SituacaoLote(ref servicoNFSe, ref cabecMsg);

            System.Type Servico = servicoNFSe.GetType();
            System.Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servicoNFSe);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Servico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { Proxy.DefinirProxy() });
            }
            int iAguardaConexao = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Servico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { iAguardaConexao });

            string recibo = string.Empty;
            for (int i = 1; i <= System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // On success the raw reply is stored and break leaves the loop at once.
                    recibo = (string)Servico.InvokeMember("ConsultarLoteRps", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFSe, new object[] { XmlCabec, XmlEnvio });
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { recibo });
                    break;
                }
                catch (Exception e)
                {
                    // After the last failed attempt it logs, records a retorno-pending entry with
                    // the ".XML" file names and rethrows the preferred message.
                    if (i == System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        tServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Builds and signs the cancellation request the same way RecepcaoLote signs the batch,
        /// then sends it with the same retry, pending-record and rethrow rules. Returns true once a
        /// reply is stored.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
          
            MontaXMLAbrasf001 montaXML = new MontaXMLAbrasf001(docto);
            XmlEnvio = montaXML.CancelarNfseEnvio();

            System.Random nRandom = new Random(System.DateTime.Now.Millisecond);
            // Uses the same temp-file naming and signing round trip as RecepcaoLote; the signed
            // text replaces XmlEnvio before sending.
            string arqTemp = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + nRandom.Next();
            OperacoesArquivo.CriaArquivo(arqTemp, XmlEnvio);
            Assinatura.AssinaXml(arqTemp, false);
            System.IO.StreamReader sr = new System.IO.StreamReader(arqTemp);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arqTemp);

            bool foiCancelada = false;

            object servicoNFSe = null;
            object cabecMsg = null;

            OperacoesWSNFSeFact operacoesProd = new OperacoesWSNFSeFact();

            // The client comes from the factory's RecepcaoLote call.
            operacoesProd.RecepcaoLote(ref servicoNFSe, ref cabecMsg);
           
            System.Type Servico = servicoNFSe.GetType();
            System.Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servicoNFSe);
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Servico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { Proxy.DefinirProxy() });
            }
            int iAguardaConexao = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Servico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servicoNFSe, new object[] { iAguardaConexao });
            string recibo = string.Empty;
            for (int i = 1; i <= System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    recibo = (string)Servico.InvokeMember("CancelarNfse", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFSe, new object[] { XmlCabec, XmlEnvio });
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { recibo });
                    foiCancelada = true;

                }
                catch (Exception e)
                {
                    // Reset after each failure so only a stored reply ends the loop early.
                    foiCancelada = false;

                    if (i == System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (foiCancelada)
                    break;

            }

            return foiCancelada;
        }

        /// <summary>
        /// Parses a send reply and returns the parser's text; the batch number and protocol it
        /// outputs are discarded, and no caller object is touched.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string numeroLote = string.Empty;
            string protocolo = string.Empty;
            RetornoXMLAbrasf001 XMLRetAbrasf001 = new RetornoXMLAbrasf001();
            XmlRetorno = XMLRetAbrasf001.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a batch fetch reply; when the parser outputs a note, that note becomes
        /// servicoNFe.XMLNFeRetorno, otherwise the parsed text does. A parse error is logged and
        /// replaced by a fixed code-200 fragment, which is both stored and returned.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            System.Type tServicoNFe = servicoNFe.GetType();
            try
            {
                string nota = string.Empty;
                RetornoXMLAbrasf001 XMLRetAbrasf001 = new RetornoXMLAbrasf001();
                XmlRetorno = XMLRetAbrasf001.ConsultaLoteRpsResposta(retorno, ref nota);
                if (!string.IsNullOrEmpty(nota))
                {
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { nota });
                }
                else
                {
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
                // Logs the parsed text even when the note was stored instead.
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) "+XmlRetorno);
            }
            catch (Exception e)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: "+e.Message);
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply and follows the same note-or-text rule for XMLNFeRetorno. On
        /// error it returns the exception message wrapped as code 200 and does not store it on
        /// servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string nota = string.Empty;
                RetornoXMLAbrasf001 XMLRetAbrasf001 = new RetornoXMLAbrasf001();
                XmlRetorno = XMLRetAbrasf001.CancelarNfseResposta(retorno, ref nota);

                // The type lookup sits inside the try, so a null servicoNFe raises
                // NullReferenceException here and ends in the error fragment.
                System.Type tServicoNFe = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(nota))
                {
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { nota });
                }
                else
                {
                    tServicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>"+e.Message+"</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Detects a duplicate-RPS reply: true when the uppercased text contains an element whose
        /// whole content is E10, e.g. &lt;Codigo&gt;E10&lt;/Codigo&gt;, or the phrase "RPS JÁ
        /// INFORMADO" in any case. A null retorno throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

        /// <summary>
        /// Writes the request text to the processing folder, hands that file to GravaBackup,
        /// deletes it and then logs the whole XML, so only the backup copy remains.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            //Chamada da geração do arquivo do provedor da prefeitura

            string strXml = xml.ToString();
            // The name comes from nomeArquivoEnvio through ExtraiNomeArq, given EXT_NFCE_ENV plus
            // ".XML", with "-NFCE-ENV-TRANSF.XML" appended.
            string arqNFCeEnv = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqNFCeEnv, strXml);
            // The backup runs before the delete; in the opposite order there would be no file to
            // copy.
            OperacoesArquivo.GravaBackup(arqNFCeEnv, "");
            OperacoesArquivo.Deleta(arqNFCeEnv);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        #endregion
    }
}
