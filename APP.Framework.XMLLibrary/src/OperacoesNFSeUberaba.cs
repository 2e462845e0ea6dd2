/*
 * Submits service-invoice (NFS-e) RPS batches to a web service, polls the batch status, fetches
 * the processed batch, queries an invoice by RPS and cancels invoices. Each operation has the same
 * path. MontaXMLWebISS builds the request XML from an MDoctoNFSe, and OperacoesWSNFSeFact supplies
 * a service object. That object is given a certificate, an optional proxy and a timeout, all by
 * reflection. The operation is then called with the fixed header and the request, retrying up to
 * ConfiguracaoEmpresa.Tentativas times, and each reply is written into the caller's servicoNFe
 * through its XMLNFeRetorno property. ConsultaLote depends on SituacaoLote running first and
 * setting the shared consultaLote field, and every call overwrites the XmlEnvio and XmlRetorno
 * fields. The Le* methods parse stored replies through RetornoXMLWebISS.
 */
#region using.

using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.HomologaWebServices;
using APP.Framework.ModeloNFSe;
using APP.Framework.WebServices;
using Microsoft.Win32;
#endregion

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Holds one request and one reply at a time in instance fields, so each public method replaces
    /// what the previous call left in XmlEnvio and XmlRetorno.
    /// </summary>
    public class OperacoesNFSeUberaba : OperacoesNFSe
    {
        #region Declaração de Variaveis

        /// <summary>
        /// Starts false and is set to true only by SituacaoLote, when the batch status is "3" or
        /// "4"; ConsultaLote reads it to decide whether the processed batch can be fetched.
        /// </summary>
        private bool consultaLote;

        // Armazena o xml que é enviado ao Web Service.
        private string XmlEnvio = string.Empty;

        // Armazena o xml que é recebido do Web Service.
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Header XML passed as the first argument of every web-service call in this class; it is
        /// built once, in the constructor.
        /// </summary>
        private string XmlCabec = string.Empty;

        #endregion Declaração de Variaveis

        /// <summary>
        /// Only prepares the shared header; the service objects are created separately by each
        /// operation.
        /// </summary>
        public OperacoesNFSeUberaba()
        {
            // The header declares the ABRASF NFS-e namespace and version 1.00 both as an attribute
            // and in versaoDados, so every request carries the same version.
            XmlCabec = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse\" versao=\"1.00\">"
                            + "<versaoDados>1.00</versaoDados>"
                            + "</cabecalho>";
        }

        #region  método RecepcaoLote

        /// <summary>
        /// Returns true as soon as one attempt succeeds and the reply has been stored in
        /// servicoNFe.XMLNFeRetorno. After the last failed attempt it records a pending file and
        /// throws instead of returning false. It returns false without calling the service if
        /// Tentativas is zero or negative, because the loop body never runs.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The unsigned batch XML comes from the document; it is replaced by the signed version
            // before sending.
            MontaXMLWebISS montaXMLWeb = new MontaXMLWebISS(docto);
            XmlEnvio = montaXMLWeb.EnviarLoteRpsEnvio();

            // A clock-seeded random suffix gives each temporary file its own name, e.g.
            // "AssinandoNFSe.tmp" followed by a number such as 184467, so runs that overlap do not
            // write the same file.
            Random randomiza = new Random(DateTime.Now.Millisecond);
            string arqAssinar = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + randomiza.Next();
            OperacoesArquivo.CriaArquivo(arqAssinar, XmlEnvio);
            // Signing works on the file on disk, which is why the XML goes through a temporary
            // file instead of being signed in memory.
            Assinatura.AssinaXml(arqAssinar, false);

            // The signed text is read back into XmlEnvio, and the temporary file is deleted; from
            // here on, the signed content is what gets sent.
            StreamReader sr = new StreamReader(arqAssinar);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arqAssinar);

            bool enviado = false;

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesWSNFSeFact = new OperacoesWSNFSeFact();

            // The factory fills servico by reference with the web-service client object for batch
            // reception.
            operacoesWSNFSeFact.RecepcaoLote(ref servico, ref cabecMsg);

            // The client and servicoNFe types are known only at run time, so all their properties
            // and methods below are reached by reflection.
            Type tipoobj = servico.GetType();
            Type tipoobjNFe = servicoNFe.GetType();

            // The certificate is attached before any call, because the service call below uses
            // this same object.
            Certificado.RelacionarCertObj(servico);

            // The proxy is applied only when the setting is exactly "SIM"; Equals is
            // case-sensitive, so "sim" leaves the default connection.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoobj.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds, and the Timeout property takes milliseconds: a setting
            // of 30 becomes 30000.
            int aguardarConexaoMilisegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoobj.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardarConexaoMilisegundos });

            string _xmlRetorno = string.Empty;
            // Reads servicoNFe's XMLNFeDados property by reflection; a null property value would
            // make ToString throw before any attempt is made.
            var _xmlRetornoObj = tipoobjNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();            

            // Attempts are numbered from 1, so i equal to Tentativas marks the last one. Example:
            // with Tentativas 3 and Intervalo 5, failures on attempts 1 and 2 each wait 5 seconds,
            // and a failure on attempt 3 throws.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // A connectivity failure is raised as an ordinary exception with a fixed
                    // message, so the catch block can tell it apart from service errors by text.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero));
                    }

                    // The service method RecepcionarLoteRps receives the header and the signed
                    // batch and returns the reply XML as a string.
                    _xmlRetorno = (string)tipoobj.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });
                    // Line breaks are removed before the reply is stored, so later string checks
                    // see it as one line.
                    _xmlRetorno = _xmlRetorno.Replace(System.Environment.NewLine, "");
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetorno });
                    enviado = true;
                }
                catch (Exception e)
                {
                    enviado = false;

                    // Only the last attempt logs, records a pending file and rethrows; earlier
                    // failures just wait and loop.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        // The upper-cased message is matched against the text thrown above, so a
                        // connectivity failure is recorded through XmlPendenciaInternetNFSe and
                        // any other failure through XmlPendenciaEnvioNFSe, both named from the
                        // given base names plus ".XML".
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoobjNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoobjNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // InvokeMember wraps an exception thrown by the invoked method in a
                        // TargetInvocationException, so the inner message, when there is one,
                        // carries the service's own error text.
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
                        // Intervalo is in seconds; the pause happens only between attempts, never
                        // after the last one.
                        Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                    }
                }

                // A successful attempt ends the loop at once, so later attempts never resend the
                // batch.
                if (enviado) break;
            }
            return enviado;
        }

        #endregion

        #region método SituacaoLote

        /// <summary>
        /// Polls the batch status until the service reports status "3" or "4", a reply fails to
        /// parse into anything, or the attempts run out. Status "1" or "2" uses up an attempt: with
        /// Tentativas 3 and status "1" every time, it queries three times, sleeps three times and
        /// returns normally with consultaLote unchanged.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Numero do lote informado está no XML de Retorda do RecepcaoLote.
            XmlDocument xmlDoc = new XmlDocument();
            // arqRetorno must be the path of the stored reception reply, because the protocol to
            // query is read from that file.
            xmlDoc.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLWebISS retornoWeb = new RetornoXMLWebISS();
            // The parser fills numeroLote and protocolo by reference; only the protocol is used to
            // build the status request.
            retornoWeb.EnviarLoteRpsResposta(xmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLWebISS montaXMLWeb = new MontaXMLWebISS(docto);
            XmlEnvio = montaXMLWeb.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesWSNFSeFact = new OperacoesWSNFSeFact();

            operacoesWSNFSeFact.SituacaoLote(ref servico, ref cabecMsg);

            Type tipoobj = servico.GetType();
            Type tipoobjNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoobj.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int aguardarConexaoMilisegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoobj.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardarConexaoMilisegundos });

            string _xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero));
                    }

                    // The request is logged on every attempt, so repeated polls leave one log
                    // entry each.
                    LogApp.WriteMsg("Enviando ConsultarSituacaoLoteRps: " + XmlEnvio);

                    _xmlRetorno = (string)tipoobj.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });
                    _xmlRetorno = _xmlRetorno.Replace(System.Environment.NewLine, "");
                    LogApp.WriteMsg("Retorno ConsultarSituacaoLoteRps: " + _xmlRetorno);

                    var situacao = string.Empty;
                    var _xmlRetornoArm = _xmlRetorno;

                    // The parser returns the interpreted reply and sets situacao by reference;
                    // situacao stays empty when the reply holds no status.
                    _xmlRetorno = retornoWeb.ConsultarSituacaoLoteRpsResposta(_xmlRetorno, ref situacao);

                    // When parsing yields blank text, the raw reply kept in _xmlRetornoArm is
                    // stored instead, so servicoNFe always gets some reply.
                    if (_xmlRetorno.Trim().Length == 0)
                    {
                        LogApp.WriteMsg("_xmlRetornoArm: " + _xmlRetornoArm);
                        tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetornoArm });
                    }
                    else
                    {
                        LogApp.WriteMsg("_xmlRetorno: " + _xmlRetorno);
                        tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetorno });
                    }

                    // Statuses "1" and "2" wait and poll again, using up an attempt. Statuses "3"
                    // and "4" set consultaLote and leave the method. Any other value waits only
                    // when the parsed reply is empty; otherwise control reaches the break after
                    // the try block and polling stops.
                    switch (situacao)
                    {
                        case "1"://EM PROCESSAMENTO
                            Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                            continue;
                        case "2"://AGUARDANDO PROCESSAMENTO
                            Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                            continue;
                        case "3"://PROCESSAMENTO COM ERRO
                            consultaLote = true;
                            return;
                        case "4"://PROCESSADO COM SUCESSO
                            consultaLote = true;
                            return;
                        default:
                            if (_xmlRetorno == null || string.IsNullOrEmpty(_xmlRetorno))
                            {
                                Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                                continue;
                            }
                            break;
                    }

                }
                catch (Exception e)
                {
                    // On the last attempt every failure is recorded through
                    // XmlPendenciaRetornoNFSe, with no separate connectivity case, then rethrown
                    // using the inner message when there is one.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        tipoobjNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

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
                        Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                        // continue skips the break below, so only a failed attempt that is not the
                        // last one keeps the loop going from here.
                        continue;
                    }
                }

                // Reached only when the status is unknown and the parsed reply is not empty, which
                // ends polling without setting consultaLote.
                break;
            }
        }
        #endregion método SituacaoLote

        #region método ConsultaNFSe_RPS

        /// <summary>
        /// Same retry pattern as RecepcaoLote, calling ConsultarNfsePorRps with an unsigned
        /// request. Unlike the other calls, it records no pending file after the last failure, only
        /// logs and throws. The reply is stored with its line breaks kept.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool enviado = false;

            MontaXMLWebISS montaXMLWeb = new MontaXMLWebISS(docto);
            XmlEnvio = montaXMLWeb.ConsultarNfseRpsEnvio();

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesWSNFSeFact = new OperacoesWSNFSeFact();

            operacoesWSNFSeFact.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            Type tipoobj = servico.GetType();
            Type tipoobjNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoobj.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int aguardarConexaoMilisegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoobj.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardarConexaoMilisegundos });

            string _xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero));
                    }

                    // The request is logged before each attempt, and again on a retry.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);

                    _xmlRetorno = (string)tipoobj.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetorno });
                    enviado = true;
                }
                catch (Exception e)
                {
                    enviado = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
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
                        Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                    }
                }

                if (enviado) break;
            }
            return enviado;
        }

        #endregion 

        #region método ConsultaLote

        /// <summary>
        /// Fetches the processed batch, but only after SituacaoLote has seen status "3" or "4" and
        /// set consultaLote. Otherwise it returns without a second call. arqRetorno is read once by
        /// SituacaoLote and once more here, because the protocol is not returned from that call.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            this.SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

            if (!consultaLote) return;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLWebISS retornoWeb = new RetornoXMLWebISS();
            // Reads the protocol again from the same reception reply; the batch request is keyed
            // on it, just like the status request.
            retornoWeb.EnviarLoteRpsResposta(xmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLWebISS montaXMLWeb = new MontaXMLWebISS(docto);
            XmlEnvio = montaXMLWeb.ConsultarLoteRps(protocolo);

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesWSNFSeFact = new OperacoesWSNFSeFact();

            operacoesWSNFSeFact.ConsultaLote(ref servico, ref cabecMsg);

            Type tipoobj = servico.GetType();
            Type tipoobjNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoobj.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int aguardarConexaoMilisegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoobj.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardarConexaoMilisegundos });

            string _xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero));
                    }

                    LogApp.WriteMsg("Enviando ConsultarLoteRps: " + XmlEnvio);


                    // ConsultarLoteRps receives the header and the protocol-based request; its
                    // reply is stripped of line breaks and stored in servicoNFe.
                    _xmlRetorno = (string)tipoobj.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });
                    _xmlRetorno = _xmlRetorno.Replace(System.Environment.NewLine, "");
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetorno });

                }
                catch (Exception e)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        tipoobjNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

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
                        Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                        // continue skips the break below, so only failed attempts that are not the
                        // last one repeat the call.
                        continue;
                    }
                }

                // Reached only after a successful call, so a batch is never fetched twice.
                break;
            }
        }

        #endregion

        #region método CancelaNFSe

        /// <summary>
        /// Same pattern as RecepcaoLote but calls CancelarNfse with an unsigned request built from
        /// the document. It returns true on the first successful attempt, and after the last
        /// failure records a connectivity or send pending file and throws.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLWebISS montaXMLWeb = new MontaXMLWebISS(docto);
            XmlEnvio = montaXMLWeb.CancelarNfseEnvio();

            bool enviado = false;

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact operacoesWSNFSeFact = new OperacoesWSNFSeFact();

            operacoesWSNFSeFact.CancelaNFSe(ref servico, ref cabecMsg);

            Type tipoobj = servico.GetType();
            Type tipoobjNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoobj.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int aguardarConexaoMilisegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoobj.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardarConexaoMilisegundos });

            string _xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero));
                    }

                    _xmlRetorno = (string)tipoobj.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { this.XmlCabec, XmlEnvio });
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetorno });
                    enviado = true;
                }
                catch (Exception e)
                {
                    enviado = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoobjNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoobjNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                        Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo)) * 1000);
                    }
                }

                if (enviado) break;
            }
            return enviado;
        }

        #endregion

        #region método LeReciboEnvio

        /// <summary>
        /// Parses a reception reply and returns the parser's result, also kept in XmlRetorno; the
        /// batch number and protocol it extracts are discarded.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string numeroLote = string.Empty;
            string protocolo = string.Empty;

            RetornoXMLWebISS retornoWeb = new RetornoXMLWebISS();
            XmlRetorno = retornoWeb.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        #endregion

        #region método LeReciboConsultaLote

        /// <summary>
        /// Parses a batch reply and stores the result in servicoNFe.XMLNFeRetorno. The parser's
        /// second output, _xmlRetornoArm, takes precedence when it is not empty; otherwise the main
        /// result is stored. If anything throws, a fixed error fragment with code 200 replaces the
        /// result, is stored in servicoNFe and is returned, so this method does not throw to its
        /// caller.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoobjNFe = servicoNFe.GetType();

            try
            {
                string _xmlRetornoArm = string.Empty;
                RetornoXMLWebISS retornoWeb = new RetornoXMLWebISS();

                XmlRetorno = retornoWeb.ConsultaLoteRpsResposta(retorno, ref _xmlRetornoArm);

                if (!string.IsNullOrEmpty(_xmlRetornoArm))
                {
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetornoArm });
                }
                else
                {
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception er)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + er.Message);

                // The fallback tells the caller the invoice may not have been issued, instead of
                // reporting the failure as a rejection.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        #endregion

        #region método LeRetornoCancelamento

        /// <summary>
        /// Parses a cancellation reply the same way as LeReciboConsultaLote, preferring
        /// _xmlRetornoArm when it is not empty. On an exception it only returns an error fragment
        /// with code 200 and the exception text, without writing anything into servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string _xmlRetornoArm = string.Empty;
                RetornoXMLWebISS retornoWeb = new RetornoXMLWebISS();

                XmlRetorno = retornoWeb.CancelarNfseResposta(retorno, ref _xmlRetornoArm);

                Type tipoobjNFe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(_xmlRetornoArm))
                {
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _xmlRetornoArm });
                }
                else
                {
                    tipoobjNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        #endregion

        /// <summary>
        /// Matches without regard to case because both checks run on the upper-cased reply:
        /// "&lt;Codigo&gt;E10&lt;/Codigo&gt;" matches through "&gt;E10&lt;", and a message
        /// containing "RPS já informado" matches through the phrase. A null reply throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return ((retorno.ToUpper().Contains(">E10<")) || (retorno.ToUpper().Contains("RPS JÁ INFORMADO")));
        }

        /// <summary>
        /// Writes the given XML to a working file in the processing folder. The file is named from
        /// nomeArquivoEnvio with the EXT_NFCE_ENV + ".XML" ending removed and
        /// "-NFCE-ENV-TRANSF.XML" added. The file is passed to GravaBackup and then deleted, so it
        /// exists only between those steps, and the XML is logged last.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string xmlEnvio = xml.ToString();
            string arqGerar = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqGerar, xmlEnvio);
            OperacoesArquivo.GravaBackup(arqGerar, "");
            OperacoesArquivo.Deleta(arqGerar);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
