/*
 * Builds NFS-e requests for generating, cancelling and querying by RPS, sends them to a
 * web-service object driven entirely through reflection, and reads the answers back. Each send
 * method gets its body from MontaXMLGovernoDigital; the generate and cancel bodies are first
 * signed through a temporary file. The method then asks OperacoesWSNFSeFact for a service object,
 * gives it the certificate, proxy and timeout, and calls the named remote method with the fixed
 * header in a retry loop configured by ConfiguracaoEmpresa. Results go onto the caller's
 * servicoNFe object through its XMLNFeRetorno property, and the Le* methods parse responses with
 * RetornoXMLGovernoDigital. XmlEnvio and XmlRetorno are instance fields that each call overwrites.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Net;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeParacatu : XMLLibrary.OperacoesNFSe
    {
        /// <summary>
        /// Body of the most recent request. After signing it holds the signed text, which is what
        /// gets sent.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Parsed result of the most recent Le* call, and also its return value.
        /// </summary>
        private string XmlRetorno = string.Empty;
        /// <summary>
        /// Set once in the constructor and passed as the first argument of every remote call.
        /// </summary>
        private string XmlCabec = string.Empty;

        public OperacoesNFSeParacatu()
        {
            XmlCabec = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"2.01\"><versaoDados>2.01</versaoDados></cabecalho>";
        }

        /// <summary>
        /// Builds and signs the generate request, then sends it with GerarNfse. Returns true once
        /// an attempt succeeds. If the last attempt fails, it logs the error, has servicoNFe record
        /// a pending file, and throws.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {

            MontaXMLGovernoDigital xml = new MontaXMLGovernoDigital(docto);
            XmlEnvio = xml.GerarNfseEnvio();

            // The temp file suffix comes from a Random seeded with the current millisecond
            // (0–999), so the same seed, and the same name, recurs within the same millisecond.
            Random numAleatorio = new Random(System.DateTime.Now.Millisecond);
            string arqEntradaAss = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + numAleatorio.Next();
            OperacoesArquivo.CriaArquivo(arqEntradaAss, XmlEnvio);

            // The file is read back from the same path after this call, so the signed XML must end
            // up in that file. The file is deleted once it has been read.
            Assinatura.AssinaXml(arqEntradaAss, false);

            StreamReader sr = new StreamReader(arqEntradaAss);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arqEntradaAss);

            Boolean enviado = false;
            Object servicoWS = null;
            Object mensagemWS = null;

            OperacoesWSNFSeFact conexaoWebService = new OperacoesWSNFSeFact();
            // The factory fills servicoWS through the ref argument. If it stays null, the GetType
            // call below throws NullReferenceException.
            conexaoWebService.RecepcaoLote(ref servicoWS, ref mensagemWS);

            if (ConfiguracaoEmpresa.Ambiente == "Produção")
            {
                // ServicePointManager.SecurityProtocol is process-wide, so in production this also
                // changes every other HTTPS connection in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            }

            Type tipoServicoWS = servicoWS.GetType();
            Type tipoServicoNF = servicoNFe.GetType();

            //Certificado
            Certificado.RelacionarCertObj(servicoWS);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Equals is case-sensitive, so the proxy is set only when the setting is exactly
                // "SIM".
                tipoServicoWS.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new Object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and converted to milliseconds, e.g. "30" gives 30000
            // for the Timeout property.
            int aguarda = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServicoWS.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS, new Object[] { aguarda });

            String arqRetorno = String.Empty;
            // This name is used only to build the file name of the copy saved by
            // GeraXmlPrefeitura.
            String nomeArqWS = tipoServicoNF.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // The signed request is copied and backed up once, before any attempt is made.
            GeraXmlPrefeitura(XmlEnvio, nomeArqWS);
            // Tentativas is re-read on every pass. With Tentativas "3" and Intervalo "5", failed
            // attempts 1 and 2 each sleep 5 s, and a failed attempt 3 records a pending file and
            // throws. A value of 0 or less skips the loop, so nothing is sent and the method
            // returns false.
            for (int tentativas = 1; tentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        // The catch block finds this exception by its leading text and routes it
                        // to the internet-pending handler.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    arqRetorno = (String)tipoServicoWS.InvokeMember("GerarNfse", BindingFlags.InvokeMethod, null, servicoWS, new Object[] { XmlCabec, XmlEnvio });
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { arqRetorno });
                    enviado = true;

                }
                catch (Exception ex)
                {
                    enviado = false;

                    if (tentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // ToUpper matches the upper-case marker whatever case the message uses.
                        // Any other failure goes to XmlPendenciaEnvioNFSe. Both handlers get the
                        // final names with ".XML" appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNF.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNF.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // Failures inside a reflected call arrive wrapped, and the real message is
                        // on InnerException. Only the message is carried into the new exception,
                        // so the inner stack trace is lost.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }

                    // The sleep runs only after a failed attempt that is not the last one.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                // enviado is true only when both the remote call and the XMLNFeRetorno assignment
                // succeeded.
                if (enviado == true)
                {
                    break;
                }
            }
            return enviado;

        }

        /// <summary>
        /// Does not call any service. It reads the whole file at arqRetorno and stores its trimmed
        /// text in servicoNFe.XMLNFeRetorno. The reader is opened outside the try, so a missing
        /// file throws before the finally block runs.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            System.IO.StreamReader Reader = new System.IO.StreamReader(arqRetorno);

            try
            {
                string result = Reader.ReadToEnd();

                Type tipoServicoNF = servicoNFe.GetType();
                tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { result.Trim() });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Reader.Close();
                Reader.Dispose();
                Reader = null;
            }
        }

        /// <summary>
        /// Works the same way as RecepcaoLote: it builds and signs a cancel body and calls
        /// CancelarNfse in the same retry loop with the same pending-file handling. It does not
        /// save a copy through GeraXmlPrefeitura.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {

            MontaXMLGovernoDigital xml = new MontaXMLGovernoDigital(docto);
            XmlEnvio = xml.CancelarNfseEnvio();

            Random numAleatorio = new Random(System.DateTime.Now.Millisecond);
            string arqEntradaAss = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + numAleatorio.Next();
            OperacoesArquivo.CriaArquivo(arqEntradaAss, XmlEnvio);

            Assinatura.AssinaXml(arqEntradaAss, false);

            StreamReader sr = new StreamReader(arqEntradaAss);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arqEntradaAss);

            Boolean enviado = false;
            Object servicoWS = null;
            Object mensagemWS = null;

            OperacoesWSNFSeFact conexaoWebService = new OperacoesWSNFSeFact();
            // The service object comes from the factory's RecepcaoLote, so that same object must
            // also expose CancelarNfse.
            conexaoWebService.RecepcaoLote(ref servicoWS, ref mensagemWS);

            if (ConfiguracaoEmpresa.Ambiente == "Produção")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            }

            Type tipoServicoWS = servicoWS.GetType();
            Type tipoServicoNF = servicoNFe.GetType();

            //Certificado
            Certificado.RelacionarCertObj(servicoWS);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServicoWS.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new Object[] { Proxy.DefinirProxy() });
            }

            int aguarda = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServicoWS.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS, new Object[] { aguarda });

            String arqRetorno = String.Empty;
            for (int tentativas = 1; tentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // XMLNFeRetorno receives the raw response. LeRetornoCancelamento parses it
                    // afterwards.
                    arqRetorno = (String)tipoServicoWS.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servicoWS, new Object[] { XmlCabec, XmlEnvio });
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { arqRetorno });
                    enviado = true;

                }
                catch (Exception ex)
                {
                    enviado = false;

                    if (tentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNF.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNF.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                if (enviado == true)
                {
                    break;
                }
            }
            return enviado;
        }

        /// <summary>
        /// Parses a synchronous send response with EnviarLoteRpsSincronoResposta and keeps the
        /// result in XmlRetorno before returning it.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLGovernoDigital oRetorno = new RetornoXMLGovernoDigital();
            XmlRetorno = oRetorno.EnviarLoteRpsSincronoResposta(retorno);
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot-query response. If the parser fills listaNfse, that text goes onto
        /// servicoNFe; otherwise the parsed result does. GetType runs before the try, so a null
        /// servicoNFe throws to the caller instead of producing the error fragment.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoServicoNF = servicoNFe.GetType();
            try
            {
                string listaNfse = string.Empty;
                RetornoXMLGovernoDigital oRetorno = new RetornoXMLGovernoDigital();
                XmlRetorno = oRetorno.ConsultaLoteRpsResposta(retorno, ref listaNfse);
                if (!string.IsNullOrEmpty(listaNfse))
                {
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { listaNfse });
                }
                else
                {
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // Any failure in parsing or in setting the property becomes this fixed code-200
                // fragment. It is both stored on servicoNFe and returned. It is two sibling
                // elements with no root.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Same listaNfse choice as LeReciboConsultaLote, for cancel responses. On failure it
        /// returns a code-200 fragment carrying the exception message and does not touch
        /// servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string listaNfse = string.Empty;
                RetornoXMLGovernoDigital oRetorno = new RetornoXMLGovernoDigital();
                XmlRetorno = oRetorno.CancelarNfseResposta(retorno, ref listaNfse);

                Type tipoServicoNF = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(listaNfse))
                {
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { listaNfse });
                }
                else
                {
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Writes xml.ToString() into the processing folder under a name that ExtraiNomeArq builds
        /// from nomeArquivoEnvio and the EXT_NFCE_ENV extension, plus a fixed suffix. It then backs
        /// the file up and deletes it, so only the backup remains. It also logs the full XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string strXMLTransform = xml.ToString();
            string nomeArqEnvioPre = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(nomeArqEnvioPre, strXMLTransform);
            OperacoesArquivo.GravaBackup(nomeArqEnvioPre, "");
            OperacoesArquivo.Deleta(nomeArqEnvioPre);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        /// <summary>
        /// Sends an RPS query body without any signing step. The service object comes from the
        /// factory's ConsultaNFSe_RPS and is called through ConsultarNfsePorRps. The retry rules
        /// are the same as in RecepcaoLote.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {

            MontaXMLGovernoDigital xml = new MontaXMLGovernoDigital(docto);
            XmlEnvio = xml.ConsultarNfseRpsEnvio();

            Boolean consultado = false;
            Object servicoWS = null;
            Object mensagemWS = null;

            OperacoesWSNFSeFact conexaoWebService = new OperacoesWSNFSeFact();
            conexaoWebService.ConsultaNFSe_RPS(ref servicoWS, ref mensagemWS);

            if (ConfiguracaoEmpresa.Ambiente == "Produção")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            }

            Type tipoServicoWS = servicoWS.GetType();
            Type tipoServicoNF = servicoNFe.GetType();

            //Certificado
            Certificado.RelacionarCertObj(servicoWS);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServicoWS.InvokeMember("Proxy", BindingFlags.SetProperty, null, servicoWS, new Object[] { Proxy.DefinirProxy() });
            }

            int aguarda = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServicoWS.InvokeMember("Timeout", BindingFlags.SetProperty, null, servicoWS, new Object[] { aguarda });

            String arqRetorno = String.Empty;
            for (int tentativas = 1; tentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request is logged before every attempt, not only the first one.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    arqRetorno = (String)tipoServicoWS.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servicoWS, new Object[] { XmlCabec, XmlEnvio });
                    tipoServicoNF.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { arqRetorno });
                    consultado = true;

                }
                catch (Exception ex)
                {
                    consultado = false;

                    if (tentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // Unlike the send methods, every final failure goes to
                        // XmlPendenciaRetornoNFSe, whatever its cause, including lost internet.
                        tipoServicoNF.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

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
                if (consultado == true)
                {
                    break;
                }
            }
            return consultado;
        }

        /// <summary>
        /// Upper-cases the response so the match ignores case. "&gt;E10&lt;" needs the code to fill
        /// an element exactly, so "&lt;Codigo&gt;E10&lt;/Codigo&gt;" matches and
        /// "&lt;Codigo&gt;E100&lt;/Codigo&gt;" does not. A null retorno throws
        /// NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }
    }
}
