/*
 * Builds, signs and sends NFS-e service-invoice XML to the Primavera do Leste SOAP endpoints and
 * reads back the answers. Send, status query, lot query, query by RPS and cancellation each follow
 * the same path: a MontaXMLAbaco builder makes the request body, sometimes signed through a
 * temporary file, and a generated SOAP client is sent the header string plus the body. The server
 * reply is pushed into the caller's servicoNFe object by reflection. Lot retrieval must run after
 * a send, because SituacaoLote and ConsultaLote read the protocol from the saved send-reply file,
 * and ConsultaLote depends on the consultaLote flag that SituacaoLote sets. RetornoXMLAbaco parses
 * the replies in the Le* methods.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Threading;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary.NFS_e;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Implements OperacoesNFSe for this municipality. The XmlEnvio, XmlRetorno and consultaLote
    /// fields are per-instance state, so calls on one instance share them.
    /// </summary>
    public class OperacoesNFSePrimaveiraDoLeste : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote only when the lot status comes back as "3" or "4".
        /// ConsultaLote reads it to decide whether to fetch the lot contents. No shown code sets it
        /// back to false.
        /// </summary>
        bool consultaLote = false;

        /// <summary>
        /// Request body of the most recent operation. Every public operation overwrites it before
        /// sending, so it holds only the latest request.
        /// </summary>
        string XmlEnvio = string.Empty;
        string XmlRetorno = string.Empty;

        #region Métodos da interface

        /// <summary>
        /// Sends the signed RPS lot. Attempts up to Tentativas times, waiting Intervalo seconds
        /// between failed attempts, and stores the raw reply in servicoNFe.XMLNFeRetorno. Returns
        /// true on the first successful call. Returns false without any call if Tentativas is zero
        /// or less. After the last failure it marks the note as pending and throws.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {

            ///Lote Rps Envio
            MontaXMLAbaco montaAbaco = new MontaXMLAbaco(docto);

            // The unsigned lot XML is built from the document model first. The signing step below
            // replaces it with the signed text.
            XmlEnvio = montaAbaco.EnviarLoteRpsEnvio();

            // Passed as the first argument of Execute, with the body as the second. Only this send
            // header carries a namespace attribute; the other operations send the header without
            // one.
            string cabecalho = "<cabecalho versao=\"201001\" xmlns=\"http://www.e-nfs.com.br\"><versaoDados>V2010</versaoDados></cabecalho>";

            Random rnd = new Random(System.DateTime.Now.Millisecond);
            // The random suffix keeps temporary signing files apart in the processing folder. The
            // generator is seeded with the current millisecond, so it yields a value from 0 to 999
            // as its seed.
            string caminhoArquivoAssinado = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();

            OperacoesArquivo.CriaArquivo(caminhoArquivoAssinado, XmlEnvio);

            // The signature works on a file path, not a string. The signed XML is therefore read
            // back from the same path afterwards, and writing the file must come first.
            Assinatura.AssinaXml(caminhoArquivoAssinado,false);

            StreamReader sr = new StreamReader(caminhoArquivoAssinado);
            // Replaces the unsigned request with the signed file contents. This signed text is
            // what is logged and sent.
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            // The temporary file is removed once its contents are in memory. If signing or reading
            // throws, this line is not reached.
            OperacoesArquivo.Deleta(caminhoArquivoAssinado);

            bool retorno = false;

            object objWSNFeAut = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            // The factory fills objWSNFeAut by reference. Certificate, proxy and timeout below are
            // applied to that object. The actual request goes through the separately created
            // client inside the loop, which receives the same settings.
            factory.RecepcaoLote(ref objWSNFeAut, ref cabecMsg);

            // SecurityProtocol is a process-wide static, so this TLS 1.0–1.2 setting affects every
            // outgoing connection in the application, not just this call.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            Type tipoWSNFeAutorizacao = objWSNFeAut.GetType();
            Type tipoNFe = servicoNFe.GetType();

            // Relacionar Certificado Cliente
            Certificado.RelacionarCertObj(objWSNFeAut);

            //definindo propriedades
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFeAutorizacao.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { Proxy.DefinirProxy() });
            }

            // The configured wait is scaled by 10000 here, while the other operations scale it by
            // 1000. For example, AguardaConexao "3" gives 30000 here and 3000 in the queries.
            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 10000;

            tipoWSNFeAutorizacao.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { timeOut });

            string retLoteEnvio = string.Empty;

            // XMLNFeDados is read from servicoNFe by reflection. It is used only as the file name
            // source for the copy written by GeraXmlPrefeitura.
            string xdados = tipoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            // Saves a backup copy of the signed request before any network attempt, so the copy
            // exists even if every attempt fails.
            GeraXmlPrefeitura(XmlEnvio, xdados);

            // Example: Tentativas "3" and Intervalo "5" allow up to three calls. The two sleeps
            // after failed calls add ten seconds. A third failure throws instead of sleeping.
            for (int iTentativas = 1; iTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); iTentativas++)
            {
                try
                {
                    // The message text built here is matched in the catch block. Changing the
                    // wording would send connection failures to the generic pending path.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    // Saves the current global protocol setting before overriding it. The saved
                    // value is put back only after a successful call, because the restore line
                    // sits after Execute in the try block.
                    SecurityProtocolType tmpSSPCache = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                    WSProducaoNFSe.MT_P_PrimaveraDoLeste.RecepcionarLoteRPS servico = new WSProducaoNFSe.MT_P_PrimaveraDoLeste.RecepcionarLoteRPS();
                    servico.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/arecepcionarloterps";
                    Certificado.RelacionarCertObj(servico);
                    if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                    {
                        servico.GetType().InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
                    }
                    servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    // Execute returns the server's reply as a string. Any SOAP or transport error
                    // lands in the catch block and counts as a failed attempt.
                    retLoteEnvio = servico.Execute(cabecalho, XmlEnvio);

                    // XMLNFeRetorno must be a settable public property on the runtime type of
                    // servicoNFe. Otherwise InvokeMember throws, and that also counts as a failed
                    // attempt.
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retLoteEnvio });

                    ServicePointManager.SecurityProtocol = tmpSSPCache;

                    retorno = true;
                }
                catch (Exception err)
                {
                    retorno = false;
                    // Pending marking, logging and rethrowing happen only on the final attempt.
                    // Earlier attempts just sleep and loop.
                    if (iTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        // A failure from the internet check above is routed to
                        // XmlPendenciaInternetNFSe. Any other error is routed to
                        // XmlPendenciaEnvioNFSe. Both receive the file-name stems with ".XML"
                        // appended.
                        if (err.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // The rethrown exception carries only a message: the inner exception's
                        // message when there is one, otherwise the outer message. The original
                        // stack trace is not kept.
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }
                        throw new Exception(err.InnerException.Message);
                    }
                    // Intervalo is read in seconds. For example, "5" becomes 5000 ms.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (retorno)
                    break;
            }
            return retorno;
        }

        /// <summary>
        /// Polls the lot status using the protocol from the saved send reply at arqRetorno. Status
        /// "2" means wait and poll again. Status "3" or "4" sets consultaLote and returns. Any
        /// other status stores the parsed reply in servicoNFe. If every attempt returns "2", the
        /// method ends quietly with nothing stored and consultaLote unchanged.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // arqRetorno is a file path, not XML text. Load throws if the file is missing or is
            // not well-formed.
            xmlDoc.Load(arqRetorno);

            string cabecalho = "<cabecalho versao=\"201001\"><versaoDados>V2010</versaoDados></cabecalho>";

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            // NROLOTE, CODVERIFICACAO (Primavera do Leste)
            RetornoXMLAbaco retEnvio = new RetornoXMLAbaco();
            
            // Pulls the lot number and protocol out of the send reply by reference. Only the
            // protocol is used to build the status query.
            retEnvio.EnviarLoteRpsResposta(xmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbaco montaAbaco = new MontaXMLAbaco(docto);
            XmlEnvio = montaAbaco.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object objWSNFeAut = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.SituacaoLote(ref objWSNFeAut, ref cabecMsg);

            Type tipoWSNFeAutorizacao = objWSNFeAut.GetType();

            // Relacionar Certificado Cliente
            Type tipoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objWSNFeAut);

            //definindo propriedades
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFeAutorizacao.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { Proxy.DefinirProxy() });
            }

            // Here the timeout is AguardaConexao × 1000. For example, "30" gives 30000.
            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoWSNFeAutorizacao.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { timeOut });

            string retSituacao = string.Empty;

            // Each loop pass is both a retry on error and a poll while status is "2". A "2" reply
            // uses up one of the Tentativas just as a failure does.
            for (int iTentativas = 1; iTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); iTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    SecurityProtocolType tmpSSPCache = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                    WSProducaoNFSe.MT_P_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps servico = new WSProducaoNFSe.MT_P_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps();
                    servico.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarsituacaoloterps";
                    Certificado.RelacionarCertObj(servico);
                    if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                    {
                        servico.GetType().InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
                    }
                    servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

                    retSituacao = servico.Execute(cabecalho, XmlEnvio);

                    string situcaoLote = string.Empty;

                    // Replaces the raw reply with the parsed result and outputs the lot status
                    // code through situcaoLote.
                    retSituacao = retEnvio.ConsultarSituacaoLoteRpsResposta(retSituacao, ref situcaoLote);

                    switch (situcaoLote)
                    {
                        // After sleeping, break only leaves the switch. The for loop then sends
                        // the query again on the next pass.
                        case "2":
                            Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                            break;
                        // For "3" and "4" the method returns without storing any reply in
                        // servicoNFe and without restoring the saved protocol setting.
                        // ConsultaLote then fetches the actual lot contents.
                        case "3":
                            consultaLote = true;
                            return;
                        case "4":
                            consultaLote = true;
                            return;
                        // Any other code, including an empty one, is treated as final. The parsed
                        // reply is handed to servicoNFe.
                        default:
                            tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retSituacao });
                            ServicePointManager.SecurityProtocol = tmpSSPCache;
                            return;
                    }
                }
                catch (Exception err)
                {
                    // A failed status query on the last attempt is marked through
                    // XmlPendenciaRetornoNFSe, whatever the cause, and then rethrown.
                    if (iTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        tipoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });                        
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }
                        throw new Exception(err.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Asks for the NFS-e issued for the document's RPS and stores the raw reply in servicoNFe.
        /// Returns true on the first successful call. Unlike the send and cancel paths, the final
        /// failure only logs and rethrows; no pending method is invoked on servicoNFe.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool retorno = false;

            string cabecalho = "<cabecalho versao=\"201001\"><versaoDados>V2010</versaoDados></cabecalho>";

            MontaXMLAbaco montaAbaco = new MontaXMLAbaco(docto);
            // This request is sent unsigned. Only the send and cancel bodies go through the
            // signing file step.
            XmlEnvio = montaAbaco.ConsultarNfseRpsEnvio();
            
            object objWSNFeAut = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.ConsultaNFSe_RPS(ref objWSNFeAut, ref cabecMsg);

            Type tipoWSNFeAutorizacao = objWSNFeAut.GetType();

            // Relacionar Certificado Cliente
            Type tipoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objWSNFeAut);

            //definindo propriedades
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFeAutorizacao.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { Proxy.DefinirProxy() });
            }

            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoWSNFeAutorizacao.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { timeOut });

            string retNFSePorRps = string.Empty;

            // Same retry pattern as the send. With Tentativas "1", a single failure throws
            // straight away with no sleep.
            for (int iTentativas = 1; iTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); iTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    SecurityProtocolType tmpSSPCache = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                    WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps servico = new WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps();                    
                    servico.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarnfseporrps";
                    Certificado.RelacionarCertObj(servico);
                    if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                    {
                        servico.GetType().InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
                    }
                    servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    retNFSePorRps = servico.Execute(cabecalho, XmlEnvio);

                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retNFSePorRps });

                    ServicePointManager.SecurityProtocol = tmpSSPCache;

                    retorno = true;
                }
                catch (Exception err)
                {
                    retorno = false;
                    if (iTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }
                        throw new Exception(err.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (retorno)
                    break;
            }
            return retorno;
        }

        /// <summary>
        /// Runs SituacaoLote first. Only when it reports status "3" or "4" does this method reload
        /// the send reply, build the lot query from its protocol, and send it.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Any exception from the status poll propagates from here, so the lot query is never
            // attempted in that case.
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

            // With status "2" exhausted or a final status stored by SituacaoLote, the flag stays
            // false and nothing more is sent. This holds only if no earlier call on this instance
            // set the flag.
            if (!consultaLote)
                return;
            
            string cabecalho = "<cabecalho versao=\"201001\"><versaoDados>V2010</versaoDados></cabecalho>";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            // NROLOTE, CODVERIFICACAO (Primavera do Leste)
            RetornoXMLAbaco retEnvio = new RetornoXMLAbaco();

            // The send reply is parsed again here, the same way SituacaoLote parsed it, to get the
            // protocol.
            retEnvio.EnviarLoteRpsResposta(xmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbaco montaAbaco = new MontaXMLAbaco(docto);
            // The protocol goes into the lot query body. This overwrites the status-query body
            // that SituacaoLote left in XmlEnvio.
            XmlEnvio = montaAbaco.ConsultarLoteRps(protocolo);

            object objWSNFeAut = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.ConsultaLote(ref objWSNFeAut, ref cabecMsg);

            Type tipoWSNFeAutorizacao = objWSNFeAut.GetType();

            // Relacionar Certificado Cliente
            Type tipoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objWSNFeAut);

            //definindo propriedades
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFeAutorizacao.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { Proxy.DefinirProxy() });
            }

            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoWSNFeAutorizacao.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { timeOut });

            string retLoteRps = string.Empty;

            for (int iTentativas = 1; iTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); iTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    SecurityProtocolType tmpSSPCache = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                    WSProducaoNFSe.MT_P_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps servico = new WSProducaoNFSe.MT_P_PrimaveraDoLesteConsLoteRps.ConsultarLoteRps();
                    servico.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarloterps";
                    Certificado.RelacionarCertObj(servico);
                    if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                    {
                        servico.GetType().InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
                    }
                    servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

                    retLoteRps = servico.Execute(cabecalho, XmlEnvio);

                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retLoteRps });

                    ServicePointManager.SecurityProtocol = tmpSSPCache;
                    // Leaving the loop right after the first successful call and store replaces
                    // the retorno flag used by the other methods. This method returns nothing.
                    break;
                }
                catch (Exception err)
                {
                    // Final failure is marked through XmlPendenciaRetornoNFSe, like the status
                    // poll, and then rethrown.
                    if (iTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        tipoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }
                        throw new Exception(err.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Builds and signs the cancellation request, then sends it with the same retry,
        /// pending-marking and rethrow rules as RecepcaoLote. The request and the raw reply are
        /// also written to the log.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLAbaco montaAbaco = new MontaXMLAbaco(docto);
            // The builder takes the note to cancel from the docto model passed to its constructor.
            XmlEnvio = montaAbaco.CancelarNfseEnvio();

            string cabecalho = "<cabecalho versao=\"201001\"><versaoDados>V2010</versaoDados></cabecalho>";

            LogApp.WriteMsg("XmlEnvio " + XmlEnvio);

            Random rnd = new Random(System.DateTime.Now.Millisecond);
            // Same temporary-file scheme as the send: random suffix, sign in place, read back,
            // then delete.
            string caminhoArquivoAssinado = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();

            OperacoesArquivo.CriaArquivo(caminhoArquivoAssinado, XmlEnvio);

            Assinatura.AssinaXml(caminhoArquivoAssinado,false);

            StreamReader sr = new StreamReader(caminhoArquivoAssinado);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(caminhoArquivoAssinado);

            bool retorno = false;

            object objWSNFeAut = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.CancelaNFSe(ref objWSNFeAut, ref cabecMsg);

            Type tipoWSNFeAutorizacao = objWSNFeAut.GetType();

            // Relacionar Certificado Cliente
            Type tipoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objWSNFeAut);

            //definindo propriedades
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFeAutorizacao.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { Proxy.DefinirProxy() });
            }

            int timeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoWSNFeAutorizacao.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFeAut, new object[] { timeOut });

            string retCancelamento = string.Empty;

            // Returns true on the first success. A failure on the last attempt marks the note as
            // pending and throws, so false is returned only when Tentativas is zero or less.
            for (int iTentativas = 1; iTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); iTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    SecurityProtocolType tmpSSPCache = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                    WSProducaoNFSe.MT_P_PrimaveraDoLesteCanc.CancelarNfse servico = new WSProducaoNFSe.MT_P_PrimaveraDoLesteCanc.CancelarNfse();
                    servico.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/acancelarnfse";
                    Certificado.RelacionarCertObj(servico);
                    if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                    {
                        servico.GetType().InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
                    }
                    servico.GetType().InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { timeOut });

                    LogApp.WriteMsg("XmlEnvio Assinado " + XmlEnvio);
                    retCancelamento = servico.Execute(cabecalho, XmlEnvio);
                    LogApp.WriteMsg("Xml Retorno" + retCancelamento);
                    
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retCancelamento });

                    ServicePointManager.SecurityProtocol = tmpSSPCache;

                    retorno = true;
                }
                catch (Exception err)
                {
                    retorno = false;
                    // As in the send, the connection-failure message routes to the internet
                    // pending method. Every other error routes to the send pending method.
                    if (iTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        if (err.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }
                        throw new Exception(err.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (retorno)
                    break;
            }
            return retorno;
        }
        #endregion

        #region Métodos para ler Retornos

        /// <summary>
        /// Parses a send reply given as XML text and returns the parsed form. The lot number and
        /// protocol extracted by reference are not used here.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;

            // NROLOTE, CODVERIFICACAO (Primavera do Leste)
            RetornoXMLAbaco retEnvio = new RetornoXMLAbaco();
            string numeroLote = string.Empty;
            // Also stored in XmlRetorno, overwriting whatever an earlier reader left there.
            XmlRetorno = retEnvio.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;        
        }

        /// <summary>
        /// Parses a lot-query reply and stores the result in servicoNFe. It returns the parsed
        /// text, or a fixed error fragment if parsing or the reflected set throws.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoNFe = servicoNFe.GetType();

            try
            {
                string nfe = string.Empty;
                RetornoXMLAbaco retEnvio = new RetornoXMLAbaco();
                XmlRetorno = retEnvio.ConsultaLoteRpsResposta(retorno, ref nfe);

                // When the parser extracts an invoice, that invoice is stored. Otherwise the whole
                // parsed reply is stored, so servicoNFe always gets something on the success path.
                if (!string.IsNullOrEmpty(nfe))
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { nfe });
                }
                else
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch(Exception err)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: "+err.Message);
                // Error code 200 plus a fixed description is both stored and returned. The caller
                // then sees an error shape instead of an exception.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply. It prefers the cancellation element extracted by reference,
        /// falling back to the whole parsed reply. On any exception it only returns an error
        /// fragment with the message and stores nothing in servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string retCancelamento = string.Empty;
                RetornoXMLAbaco retEnvio = new RetornoXMLAbaco();
                XmlRetorno = retEnvio.CancelarNfseResposta(retorno, ref retCancelamento);
                
                LogApp.WriteMsg("LeRetornoCancelamento: " + XmlRetorno);

                Type tipoNFe = servicoNFe.GetType();

                // An empty or null extraction falls back to the parsed reply, as in
                // LeReciboConsultaLote.
                if (!string.IsNullOrEmpty(retCancelamento))
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retCancelamento });
                }
                else
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch(Exception err)
            {
                // XmlRetorno is overwritten with the error fragment, so a later reader sees this
                // error, not the earlier reply.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + err.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Detects the server's "RPS already informed" answer, either by the error code element or
        /// by the text. Upper-casing makes the text match case-insensitive. A null retorno throws
        /// NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            // ">E10<" matches the code only as a whole element value. For example,
            // "<Codigo>E10</Codigo>" matches, but "E100" inside a longer value does not.
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }
        #endregion

        /// <summary>
        /// Writes the outgoing XML to a file named after nomeArquivoEnvio, hands it to GravaBackup,
        /// then deletes the working copy, so only the backup remains. RecepcaoLote calls it with
        /// the signed body as xml and XMLNFeDados as the name.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string xdados = xml.ToString();

            // ExtraiNomeArq is given the name and the EXT_NFCE_ENV + ".XML" ending.
            // "-NFCE-ENV-TRANSF.XML" is appended to the result, and the file goes in the
            // processing folder.
            string arqEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnvio, xdados);
            // The backup must run before the delete, because the delete removes the only file
            // GravaBackup was given.
            OperacoesArquivo.GravaBackup(arqEnvio, "");
            OperacoesArquivo.Deleta(arqEnvio);
            
            LogApp.WriteMsg("Enviando XML: " + xml);        
        }

    }
}
