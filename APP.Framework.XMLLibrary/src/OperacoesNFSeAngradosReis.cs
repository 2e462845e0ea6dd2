/*
 * Sends NFS-e requests in the ABRASF 003 layout to a municipal web service and reads back its
 * replies. MontaXMLAbrasf003 builds each request, OperacoesWSNFSeFact supplies the SOAP client,
 * and RetornoXMLAbrasf003 parses the replies. Every call runs through reflection on two untyped
 * objects: the SOAP client, which receives Proxy, Timeout and the operation, and the caller's
 * servicoNFe, which supplies the file name and receives XMLNFeRetorno and the pending-file calls.
 * Lot submission and cancellation sign their XML through a temporary file before sending.
 * SituacaoLote sets the consultaLote flag that ConsultaLote reads right after calling it, so the
 * two share one instance. Retry count, wait interval, timeout and proxy use come from
 * ConfiguracaoEmpresa.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using XMLDatabase = APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;
    using APP.Framework.XMLLibrary.NFS_e;
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class OperacoesNFSeAngradosReis : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote when the lot status is 3 or 4; ConsultaLote queries the lot
        /// only when it is true.
        /// </summary>
        private bool consultaLote = false;
        /// <summary>
        /// Request XML of the current operation; each sending operation overwrites it before the
        /// call.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply produced by the LeRecibo and LeRetorno methods; an error fragment
        /// replaces it when parsing fails.
        /// </summary>
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Sends the signed lot of RPS and puts the raw receipt into servicoNFe's XMLNFeRetorno. It
        /// returns true on the first successful attempt and false only when Tentativas is zero or
        /// less, because a failing last attempt throws instead of returning.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLAbrasf003 abrasf = new MontaXMLAbrasf003(docto);
            this.XmlEnvio = abrasf.EnviarLoteRpsEnvio();
           
            // Seeds from the current millisecond (0 to 999); Next() gives a non-negative int that
            // is appended after .tmp, e.g. AssinandoNFSe.tmp123456789.
            var rand1 = new Random(DateTime.Now.Millisecond);
            var fileSigned = string.Concat(XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento, @"\", "AssinandoNFSe.tmp", rand1.Next());
            OperacoesArquivo.CriaArquivo(fileSigned, this.XmlEnvio);
            // AssinaXml works on the file at this path, so the signed text is read back from the
            // same path, and the file is deleted once its content is in XmlEnvio.
            Assinatura.AssinaXml(fileSigned, false);
            StreamReader sReader = new StreamReader(fileSigned);
            this.XmlEnvio = sReader.ReadToEnd();
            sReader.Close();
            sReader.Dispose();
            sReader = null;
            OperacoesArquivo.Deleta(fileSigned);

            bool Enviado = false;
            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsfact = new OperacoesWSNFSeFact();
            wsfact.RecepcaoLote(ref servico, ref cabecMsg);
            // ServicePointManager is process-wide, so allowing TLS 1.2, 1.1 and 1.0 here also
            // applies to later connections made in the same process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            // Attaches the configured certificate to the SOAP client before any call is made on
            // it.
            Certificado.RelacionarCertObj(servico);
            // Equals is case-sensitive, so only the exact value SIM turns the proxy on.
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1]
                {
                Proxy.DefinirProxy()
                });
            // AguardaConexao is in seconds: 30 gives a 30000 ms timeout. A non-numeric value makes
            // Convert.ToInt32 throw here, before the retry handling.
            int timeout = Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1]
            {
        timeout
            });
            string Receipt = string.Empty;
            // The outgoing file name comes from servicoNFe and names the copy written by
            // GeraXmlPrefeitura.
            string nomeArquivoEnvio = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[0]).ToString();
            // The signed request is copied once, before the retries, so it is written even when
            // every attempt fails.
            this.GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);
            // Tries up to Tentativas times. With Tentativas 3 and Intervalo 5, the first two
            // failures each wait 5 seconds, and the third records a pending file and throws.
            for (int num = 1; num <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); ++num)
            {
                try
                {
                    // The connectivity check throws a marked message so that the catch can tell a
                    // lost connection from a service error by its text.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    // InvokeMember wraps an exception thrown by the web method in a
                    // TargetInvocationException, which is why the final rethrow prefers
                    // InnerException's message.
                    Receipt = (string)tipoServico.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[1]
                    {
                  XmlEnvio
                    });
                    // The raw receipt goes back to the caller through servicoNFe; LeReciboEnvio is
                    // the method that parses such a receipt.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
                   Receipt
                    });
                    Enviado = true;
                }
                catch (Exception ex)
                {
                    Enviado = false;
                    if (num == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // A message with the connectivity marker goes to the internet-pending
                        // store, and any other failure goes to the send-pending store. Both are
                        // named by the given prefixes plus .XML.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                            {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                            });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                            {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                            });
                        // Rethrows a plain Exception that carries only the message text, so the
                        // original exception type and stack trace are not kept.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (Enviado)
                    break;
            }
            return Enviado;
        }

        /// <summary>
        /// Polls the status of a lot, using the protocol number read from the submission reply
        /// saved in arqRetorno. Status 3 or 4 flags the lot for ConsultaLote, and any other status
        /// except 2 puts the parsed reply into XMLNFeRetorno.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver set, loading the reply file fetches no external DTDs or entities.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf003 retornoAbrasf = new RetornoXMLAbrasf003();
            // Only protocolo is used here; the lot number read with it is discarded.
            retornoAbrasf.EnviarLoteRpsResposta(xmlDocument.OuterXml, ref numeroLote, ref protocolo);
            this.XmlEnvio = new MontaXMLAbrasf003(docto).ConsultarSituacaoLoteRpsEnvio(protocolo);
            object servico = null;
            object cabecMsg = null;
            // Takes the status-query client from the factory, not the submission client that
            // RecepcaoLote uses.
            new OperacoesWSNFSeFact().SituacaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1]
                {
                Proxy.DefinirProxy()
                });
            int timeout = Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1]
            {
         timeout
            });
            string retornoWS = string.Empty;
            // Each poll uses up one of the Tentativas attempts. A lot still in status 2 at the
            // last attempt leaves the loop with nothing written to servicoNFe and consultaLote
            // unchanged.
            for (int index = 1; index <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); ++index)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    retornoWS = (string)tipoServico.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod, null, servico, new object[1]
                    {
                  this.XmlEnvio
                    });
                    string s_Situacao = string.Empty;
                    retornoWS = retornoAbrasf.ConsultarSituacaoLoteRpsResposta(retornoWS, ref s_Situacao);
                    // ConsultarSituacaoLoteRpsResposta fills s_Situacao with the status code and
                    // returns the text that the default case hands to servicoNFe.
                    switch (s_Situacao)
                    {
                        // Status 2 keeps polling: wait Intervalo seconds, then move to the next
                        // attempt.
                        case "2":
                            Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                            continue;
                        // Statuses 3 and 4 return without setting XMLNFeRetorno; ConsultaLote then
                        // queries the lot itself.
                        case "3":
                            this.consultaLote = true;
                            return;
                        case "4":
                            this.consultaLote = true;
                            return;
                        // Any other status, including an empty one, ends polling and hands the
                        // parsed reply to servicoNFe.
                        default:
                            tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                            {
                    retornoWS
                            });
                            return;
                    }
                }
                catch (Exception ex)
                {
                    if (index == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Every final failure here, connectivity or not, goes to the
                        // return-pending store.
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                        {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                        });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Queries an NFS-e by its RPS and puts the raw reply into XMLNFeRetorno. Unlike submission
        /// and cancellation, the request goes unsigned, and a final failure throws without
        /// recording any pending file.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool Enviado = false;
            MontaXMLAbrasf003 abrasf = new MontaXMLAbrasf003(docto);
            this.XmlEnvio = abrasf.ConsultarNfseRpsEnvio();

            object servico = null;
            object cabecMsg = null;
            // Takes the submission client from the factory; the query goes through that client's
            // ConsultarNfsePorRps method.
            new OperacoesWSNFSeFact().RecepcaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1]
                {
                Proxy.DefinirProxy()
                });
            int timeout = Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1]
            {
         timeout
            });
            string retornoWS = string.Empty;
            for (int index = 1; index <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); ++index)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    // Logs the full request on every attempt, before the call.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    retornoWS = (string)tipoServico.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[1]
                    {
                   XmlEnvio
                    });
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
                    retornoWS                        
                    });
                    Enviado = true;
                }
                catch (Exception ex)
                {
                    Enviado = false;
                    if (index == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (Enviado)
                    break;
            }
            return Enviado;
        }

        /// <summary>
        /// Runs SituacaoLote first and queries the lot only when that call set consultaLote.
        /// Otherwise whatever SituacaoLote left in servicoNFe stands.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            this.SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if (!this.consultaLote)
                return;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            // The submission reply is read again because SituacaoLote keeps the protocol number
            // only in a local variable.
            xmlDocument.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            new RetornoXMLAbrasf003().EnviarLoteRpsResposta(xmlDocument.OuterXml, ref numeroLote, ref protocolo);
            this.XmlEnvio = new MontaXMLAbrasf003(docto).ConsultarLoteRps(protocolo);
            object servico = null;
            object cabecMsg = null;
            new OperacoesWSNFSeFact().SituacaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1]
                {
                Proxy.DefinirProxy()
                });
            int timeout = Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1]
            {
         timeout
            });
            string retornoWS = string.Empty;
            // A successful call reaches the break at the end of the body. A failed attempt that is
            // not the last sleeps and continues, so the loop stops after the first success.
            for (int index = 1; index <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); ++index)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    retornoWS = (string)tipoServico.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[1]
                    {
                  this.XmlEnvio
                    });
                    // The lot reply goes to servicoNFe unparsed; LeReciboConsultaLote is the
                    // method that extracts NFS-e XML from such a reply.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
                   retornoWS
                    });
                }
                catch (Exception ex)
                {
                    if (index == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                        {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                        });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Builds, signs and sends an NFS-e cancellation and puts the raw reply into XMLNFeRetorno.
        /// Its retry, pending-file and return rules match RecepcaoLote.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLAbrasf003 abrasf = new MontaXMLAbrasf003(docto);
            this.XmlEnvio = abrasf.CancelarNfseEnvio();
            // The unsigned request, the signed request and the reply are each logged, so a
            // cancellation can be traced in the log.
            LogApp.WriteMsg("XmlEnvio " + XmlEnvio);
            var rand1 = new Random(DateTime.Now.Millisecond);
            var fileSigned = string.Concat(XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento, @"\", "AssinandoNFSe.tmp", rand1.Next());
            OperacoesArquivo.CriaArquivo(fileSigned, this.XmlEnvio);
            Assinatura.AssinaXml(fileSigned, false);
            StreamReader sReader = new StreamReader(fileSigned);
            this.XmlEnvio = sReader.ReadToEnd();
            sReader.Close();
            sReader.Dispose();
            sReader = null;
            OperacoesArquivo.Deleta(fileSigned);

            bool Enviado = false;
            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact wsfact = new OperacoesWSNFSeFact();
            // Cancellation calls CancelarNfse on the same client that the factory gives for
            // submission.
            wsfact.RecepcaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1]
                {
                Proxy.DefinirProxy()
                });
            int timeout = Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1]
            {
         timeout
            });
            string Cancel = string.Empty;
            for (int num = 1; num <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); ++num)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    LogApp.WriteMsg("XmlEnvio Assinado " + XmlEnvio);
                    Cancel = (string)tipoServico.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[1]
                    {
                  XmlEnvio
                    });
                    LogApp.WriteMsg("Xml Retorno" + Cancel);
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
                   Cancel
                    });
                    Enviado = true;
                }
                catch (Exception ex)
                {
                    Enviado = false;
                    if (num == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                            {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                            });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[2]
                            {
                  finalArqEnvio + ".XML",
                  finalArqRetorno + ".XML"
                            });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (Enviado)
                    break;
            }
            return Enviado;
        }

        /// <summary>
        /// Parses a submission reply and keeps what EnviarLoteRpsResposta returns; the lot and
        /// protocol numbers it extracts are dropped.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            this.XmlRetorno = new RetornoXMLAbrasf003().EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);
            return this.XmlRetorno;
        }

        /// <summary>
        /// Parses a lot query reply. When the parse yields NFS-e XML, that XML goes to servicoNFe;
        /// otherwise the parsed reply itself goes there.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // The type is read before the try, so a null servicoNFe throws to the caller instead
            // of producing the error fragment.
            Type type = servicoNFe.GetType();
            try
            {
                string s_XmlNFSes = string.Empty;
                this.XmlRetorno = new RetornoXMLAbrasf003().ConsultaLoteRpsResposta(retorno, ref s_XmlNFSes);
                if (!string.IsNullOrEmpty(s_XmlNFSes))
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
          s_XmlNFSes
                    });
                else
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
           this.XmlRetorno
                    });

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // On any parse failure the caller still gets a reply: a fixed fragment with error
                // code 200, which is also set on XMLNFeRetorno.
                this.XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                {
         this.XmlRetorno
                });
            }
            return this.XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply. When setting XMLNFeRetorno, it prefers the NFS-e XML found
        /// in the reply over the parsed reply.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                var xmlNFSe = string.Empty;
                this.XmlRetorno = new RetornoXMLAbrasf003().CancelarNfseResposta(retorno, ref xmlNFSe);
                LogApp.WriteMsg("LeRetornoCancelamento: " + XmlRetorno);
                Type type = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(xmlNFSe))
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
            xmlNFSe
                    });
                else
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[1]
                    {
           this.XmlRetorno
                    });
            }
            catch (Exception ex)
            {
                // Unlike LeReciboConsultaLote, a failure here only builds the error fragment with
                // the exception text and leaves servicoNFe unchanged.
                this.XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return this.XmlRetorno;
        }

        /// <summary>
        /// True when the reply has an element whose whole text is E10, e.g.
        /// &lt;Codigo&gt;E10&lt;/Codigo&gt;, or contains the phrase RPS JÁ INFORMADO. ToUpper makes
        /// both checks case-insensitive, and a null reply throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        /// <summary>
        /// Writes the request into the processing folder, passes that file to GravaBackup, then
        /// deletes the working copy. The file name is ExtraiNomeArq applied to nomeArquivoEnvio
        /// with EXT_NFCE_ENV plus .XML, followed by -NFCE-ENV-TRANSF.XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string str = xml.ToString();
            string path = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(path, str);
            OperacoesArquivo.GravaBackup(path, "");
            OperacoesArquivo.Deleta(path);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
