/*
 * Sends NFS-e documents to a municipal web service and reads back its replies, reaching the
 * service only through reflection on objects handed out by OperacoesWSNFSeFact. Each operation
 * builds request XML with MontaXMLGovernancaBrasil, signs it through a temporary file for lot
 * submission and cancellation, and prepares the service object with a certificate, an optional
 * proxy and a timeout. It then calls the remote method in a retry loop driven by
 * ConfiguracaoEmpresa.Tentativas and Intervalo, storing each reply in the XMLNFeRetorno property
 * of servicoNFe. The LeRecibo and LeRetorno methods parse replies with RetornoXMLGovernancaBrasil.
 * ConsultaLote runs SituacaoLote first and relies on the consultaLote field it sets, while
 * XmlEnvio and XmlRetorno keep only the latest request and parsed reply.
 */
using System;
using System.Linq;
using System.Reflection;
using APP.Framework.ModeloNFSe;
using APP.Database.XMLDatabase;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeContagem : OperacoesNFSe
    {
        /// <summary>
        /// Request XML of the most recent operation; every operation overwrites it before calling
        /// the service, and for signed requests it holds the signed text read back from disk.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Parsed reply from the last LeReciboEnvio, LeReciboConsultaLote or LeRetornoCancelamento
        /// call, or the error fragment that one of them built.
        /// </summary>
        private string XmlRetorno = string.Empty;
        /// <summary>
        /// Set to true by SituacaoLote only when the lot status is 3 or 4; ConsultaLote reads it to
        /// decide whether to query the lot contents.
        /// </summary>
        private bool consultaLote;

        #region IOperacoesNFSe Members

        /// <summary>
        /// Builds, signs and sends the RPS lot; it returns true as soon as one attempt gets a
        /// reply. If Tentativas is 0 or negative the loop never runs and it returns false without
        /// contacting the service. On the last failed attempt it records a pending item and throws
        /// instead of returning false.
        /// </summary>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLGovernancaBrasil montaXMLGovernanca = new MontaXMLGovernancaBrasil(docto);
            this.XmlEnvio = montaXMLGovernanca.EnviarLoteRpsEnvio();

            // The random suffix varies the temporary file name between calls. For example, a value
            // of 12345 yields a file in PastaEnviadoProcessamento ending in
            // "AssinandoNFSe.tmp12345".
            Random rndGera = new Random(DateTime.Now.Millisecond);
            string arquivoEntradaSchema = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rndGera.Next();
            OperacoesArquivo.CriaArquivo(arquivoEntradaSchema, this.XmlEnvio);

            // Signing works on the file in place, so the signed XML must be read back from the
            // same path afterwards.
            Assinatura.AssinaXml(arquivoEntradaSchema, false);

            // The reader is closed before Deleta because StreamReader keeps the file open without
            // delete sharing, and deleting an open file would fail.
            System.IO.StreamReader sr = new System.IO.StreamReader(arquivoEntradaSchema);
            this.XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arquivoEntradaSchema);
            Boolean conectado = false;
            Object servico = null;
            Object oRetorno = null;
            OperacoesWSNFSeFact wsFact = new OperacoesWSNFSeFact();
            // The factory fills servico by ref; everything after this point uses it through
            // reflection, so it must expose Proxy, Timeout and RecepcionarLoteRps.
            wsFact.RecepcaoLote(ref servico, ref oRetorno);
            Type serv = servico.GetType();
            Type tipNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            // This is an exact, case-sensitive match on "SIM"; any other value leaves the
            // service's default proxy in place.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                serv.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is in seconds and the Timeout property takes milliseconds. For
            // example, a value of 30 gives 30000.
            int tmp = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            serv.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tmp });

            string arqRetorno = string.Empty;
            // The XMLNFeDados property of servicoNFe supplies the file name from which
            // GeraXmlPrefeitura derives the backup copy's name.
            string nomeArquivoEnvio = tipNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            // The signed request is backed up once, before any attempt, so the copy exists even
            // when every attempt fails.
            GeraXmlPrefeitura(this.XmlEnvio, nomeArquivoEnvio);            
            // Tentativas is parsed again on each pass. With Tentativas 3 and Intervalo 5, attempts
            // 1 and 2 fail and each waits 5000 ms, then a failure on attempt 3 logs, records a
            // pending item and throws.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // A missing connection is raised as an exception so it goes through the same
                    // retry path. Its fixed text is what the catch block later checks to pick the
                    // pending type.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // InvokeMember wraps anything the remote method throws in a
                    // TargetInvocationException, which is why the catch block prefers
                    // InnerException's message.
                    arqRetorno = (string)serv.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlEnvio });
                    tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });
                    conectado = true;
                }
                catch (Exception ex)
                {
                    conectado = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // The text check tells the connectivity failure thrown above apart from
                        // every other error, so the two are queued through different pending
                        // methods of servicoNFe.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // The rethrown exception carries only a message, so the original stack
                        // trace and exception type are lost to the caller.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    // Only failed attempts wait before retrying; a successful attempt leaves the
                    // loop at once through the check below.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (conectado)
                {
                    break;
                }
            }
            return conectado;
        }

        /// <summary>
        /// Reads the protocol from the lot-submission reply file at arqRetorno, then polls
        /// ConsultarSituacaoLoteRps with it. Status 1 or 2 waits and polls again, status 3 or 4
        /// sets consultaLote, and any other value stores the parsed reply in XMLNFeRetorno. If
        /// every attempt returns 1 or 2, the loop simply ends with no exception and consultaLote
        /// unchanged.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            System.Xml.XmlDocument xDoc = new XmlDocument();
            // XmlDocument.Load treats arqRetorno as a file path or URI, not as XML text.
            xDoc.Load(arqRetorno);

            string protocolo = string.Empty;
            string dhRecbto = string.Empty;
            RetornoXMLGovernancaBrasil retornoGovernanca = new RetornoXMLGovernancaBrasil();
            // Only the protocol is used from this parse; dhRecbto is discarded.
            retornoGovernanca.EnviarLoteRpsResposta(xDoc.OuterXml, out dhRecbto, out protocolo);

            MontaXMLGovernancaBrasil montaXMLGovernanca = new MontaXMLGovernancaBrasil(docto);
            this.XmlEnvio = montaXMLGovernanca.ConsultarSituacaoLoteRpsEnvio(protocolo);
            Object servico = null;
            Object oRetorno = null;
            OperacoesWSNFSeFact wsFact = new OperacoesWSNFSeFact();
            wsFact.SituacaoLote(ref servico, ref oRetorno);
            Type serv = servico.GetType();
            Type tipNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                serv.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }
            int tmp = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            serv.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tmp });

            string arqRetornoSituacao = string.Empty;
            // Polling for status 1 or 2 and retrying after errors share this counter, so
            // Tentativas caps the total of both together.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {

                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg($"Consultando situação do lote XML: {this.XmlEnvio}");
                    arqRetornoSituacao = (string)serv.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlEnvio });
                    LogApp.WriteMsg($"Retorno da situação do lote XML: {arqRetornoSituacao}");

                    // A null or blank reply is turned into an exception so it counts as a failed
                    // attempt and follows the retry path.
                    if (arqRetornoSituacao == null || arqRetornoSituacao.Trim() == string.Empty)
                        throw new Exception("Lote não processado");

                    string situacaoLote = string.Empty;
                    // The parser returns the reply to store and, through the out argument, the
                    // status code compared below.
                    arqRetornoSituacao = retornoGovernanca.ConsultarSituacaoLoteRpsResposta(arqRetornoSituacao, out situacaoLote);
                    // Status 1 and 2 are handled the same way: wait Intervalo seconds, then use
                    // the next attempt to poll again.
                    if(situacaoLote.Equals("1"))
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    else if (situacaoLote.Equals("2"))
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    else if (situacaoLote.Equals("3"))
                    {
                        // Status 3 and 4 both stop polling without touching XMLNFeRetorno;
                        // ConsultaLote then fetches the lot contents.
                        consultaLote = true;
                        break;
                    }
                    else if (situacaoLote.Equals("4"))
                    {
                        consultaLote = true;
                        break;
                    }
                    else
                        tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetornoSituacao });
                    // Reached only for statuses other than 1 to 4, after their reply has been
                    // stored.
                    break;
                }
                catch (Exception ex)
                {
                    // A failure, including a blank reply or a lost connection, records the pending
                    // item only on the last attempt; earlier failures just wait and retry.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        tipNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Queries an NFS-e by its RPS and stores the raw reply in XMLNFeRetorno, returning true on
        /// the first attempt that gets a reply. Unlike the send and cancel operations, a final
        /// failure is only logged and rethrown, with no pending item recorded on servicoNFe.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLGovernancaBrasil montaXMLGovernanca = new MontaXMLGovernancaBrasil(docto);
            this.XmlEnvio = montaXMLGovernanca.ConsultarNfseRpsEnvio();

            Boolean conectado = false;
            Object servico = null;
            Object oRetorno = null;
            OperacoesWSNFSeFact wsFact = new OperacoesWSNFSeFact();
            wsFact.ConsultaNFSe_RPS(ref servico, ref oRetorno);
            Type serv = servico.GetType();
            Type tipNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                serv.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }
            int tmp = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            serv.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tmp });

            string arqRetorno = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    // The request is logged on every attempt, so a run with several retries writes
                    // it several times.
                    LogApp.WriteMsg($"Enviando XML: {this.XmlEnvio}");
                    arqRetorno = (string)serv.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlEnvio });
                    tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });
                    conectado = true;
                }
                catch (Exception ex)
                {
                    conectado = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg($"Erro ao enviar solicitação para Web-Service: {ex.Message}");
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (conectado)
                {
                    break;
                }
            }
            return conectado;
        }

        /// <summary>
        /// Stands in for the member of the operations contract that this class does not provide;
        /// any call throws.
        /// </summary>
        public void ConsultaNFSe()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs the status poll first; the lot query is sent only if the poll set consultaLote.
        /// Exceptions thrown by SituacaoLote propagate, so no lot query is attempted after its
        /// final failure.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

            if (!consultaLote)
                return;

            System.Xml.XmlDocument xDoc = new XmlDocument();
            // The same reply file that SituacaoLote read is parsed again to get the protocol for
            // the lot query.
            xDoc.Load(arqRetorno);

            string protocolo = string.Empty;
            string dhRecbto = string.Empty;
            RetornoXMLGovernancaBrasil retornoGovernanca = new RetornoXMLGovernancaBrasil();
            retornoGovernanca.EnviarLoteRpsResposta(xDoc.OuterXml, out dhRecbto, out protocolo);
            MontaXMLGovernancaBrasil montaXMLGovernanca = new MontaXMLGovernancaBrasil(docto);
            this.XmlEnvio = montaXMLGovernanca.ConsultarLoteRps(protocolo);

            Object servico = null;
            Object oRetorno = null;
            OperacoesWSNFSeFact wsFact = new OperacoesWSNFSeFact();
            // The service object comes from the factory's SituacaoLote method, yet
            // ConsultarLoteRps is invoked on it below, so that object must expose that method too.
            wsFact.SituacaoLote(ref servico, ref oRetorno);
            Type serv = servico.GetType();
            Type tipNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                serv.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }
            int tmp = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            serv.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tmp });

            string arqRetornoSituacao = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {

                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    // The raw reply is stored without parsing; LeReciboConsultaLote is what
                    // extracts the NFS-e from it.
                    arqRetornoSituacao = (string)serv.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlEnvio });
                    tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetornoSituacao });
                    // Any reply, even an empty one, ends the loop, because this query has no
                    // status check.
                    break;
                }
                catch (Exception ex)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        tipNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Builds the cancellation request, signs it through a temporary file the same way
        /// RecepcaoLote does, and sends it with the same retry and pending rules. It returns true
        /// once a reply has been stored in XMLNFeRetorno.
        /// </summary>
        public bool CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLGovernancaBrasil montaXMLGovernanca = new MontaXMLGovernancaBrasil(docto);
            this.XmlEnvio = montaXMLGovernanca.CancelarNfseEnvio();
            Random rndGera = new Random(DateTime.Now.Millisecond);
            string arquivoEntradaSchema = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rndGera.Next();
            OperacoesArquivo.CriaArquivo(arquivoEntradaSchema, this.XmlEnvio);

            Assinatura.AssinaXml(arquivoEntradaSchema, false);

            System.IO.StreamReader sr = new System.IO.StreamReader(arquivoEntradaSchema);
            this.XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arquivoEntradaSchema);

            Boolean conectado = false;
            Object servico = null;
            Object oRetorno = null;
            OperacoesWSNFSeFact wsFact = new OperacoesWSNFSeFact();
            // The factory's CancelaNFSe supplies the service object on which CancelarNfse is
            // invoked below.
            wsFact.CancelaNFSe(ref servico, ref oRetorno);
            Type serv = servico.GetType();
            Type tipNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                serv.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }
            int tmp = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            serv.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tmp });

            string arqRetorno = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    arqRetorno = (string)serv.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlEnvio });
                    tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });
                    conectado = true;
                }
                catch (Exception ex)
                {
                    conectado = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // As in RecepcaoLote, the connectivity text picks
                        // XmlPendenciaInternetNFSe, and every other error picks
                        // XmlPendenciaEnvioNFSe.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (conectado)
                {
                    break;
                }
            }
            return conectado;
        }

        /// <summary>
        /// Parses a lot-submission reply given as XML text. The parsed result is both kept in
        /// XmlRetorno and returned, while the protocol and receipt time are discarded.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string dhRecbto = string.Empty;
            RetornoXMLGovernancaBrasil retornoGovernanca = new RetornoXMLGovernancaBrasil();
            XmlRetorno = retornoGovernanca.EnviarLoteRpsResposta(retorno, out dhRecbto, out protocolo);
            return XmlRetorno;
        }

        /// <summary>
        /// No status reply is parsed here; callers always get an empty string.
        /// </summary>
        public string LeReciboSituacao(string retorno)
        {
            return string.Empty;
        }

        /// <summary>
        /// Parses a lot-query reply and stores the extracted NFS-e in XMLNFeRetorno when there is
        /// one, or otherwise the parsed reply.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type servicoRetorno = servicoNFe.GetType();
            try
            {
                string arqNFSe = string.Empty;
                RetornoXMLGovernancaBrasil retornoGovernanca = new RetornoXMLGovernancaBrasil();
                XmlRetorno = retornoGovernanca.ConsultaLoteRpsResposta(retorno, out arqNFSe);
                // An empty arqNFSe means no NFS-e was found in the reply, so the parsed reply text
                // is stored in its place.
                if (!String.IsNullOrEmpty(arqNFSe))
                {
                    servicoRetorno.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqNFSe });
                }
                else
                {
                    servicoRetorno.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
                LogApp.WriteMsg($"LeReciboConsultaLote(object servicoNFe, string retorno) {XmlRetorno}");
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg($"LeReciboConsultaLote(object servicoNFe, string retorno). Erro: {ex.Message}");
                // Parse failures become a fixed error fragment, stored and returned like a normal
                // result, so callers see an error reply instead of an exception.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                servicoRetorno.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        } 

        /// <summary>
        /// Parses a cancellation reply, storing the auxiliary out value in XMLNFeRetorno and
        /// returning the main parse result.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string auxRetorno = string.Empty;
                RetornoXMLGovernancaBrasil retornoGovernanca = new RetornoXMLGovernancaBrasil();
                // The returned value and the out value differ: the first goes to XmlRetorno and
                // the caller, the second to servicoNFe.
                XmlRetorno = retornoGovernanca.CancelarNfseResposta(retorno, out auxRetorno);
                Type tipNFe = servicoNFe.GetType();
                tipNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { auxRetorno });
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg($"LeRetornoCancelamento(object servicoNFe, string retorno). Erro: {ex.Message}");
                // Unlike LeReciboConsultaLote, the error fragment is only returned and not written
                // to XMLNFeRetorno, and it embeds the exception message.
                XmlRetorno = $"<Erro>200</Erro><DescErro>{ex.Message}</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Case-insensitive test of a reply text for either marker; a null retorno throws a
        /// NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            // ">E10<" matches only an element whose entire text is E10, because both angle
            // brackets must be present.
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

        /// <summary>
        /// Writes the outgoing XML to a work file, copies it to backup, removes the work file and
        /// logs the XML.
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, string nomeArquivoEnvio)
        {
            string xmlGOV = xml.ToString();
            // The name is PastaEnviadoProcessamento, a backslash, the part ExtraiNomeArq takes
            // from nomeArquivoEnvio using the NFC-e send extension plus ".XML", and then
            // "-NFCE-ENV-TRANSF.XML".
            string arqEnv = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnv, xmlGOV);
            // The backup must be taken before Deleta, which removes the only copy in the
            // processing folder.
            OperacoesArquivo.GravaBackup(arqEnv, "");
            OperacoesArquivo.Deleta(arqEnv);
            LogApp.WriteMsg($"Enviando XML: {xml}");
        }
        #endregion
    }
}
