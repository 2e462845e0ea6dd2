/*
 * Runs NFS-e operations against a municipal web service: sending an RPS lot, checking lot status,
 * fetching a lot, querying by RPS and cancelling. Each operation follows the same path. It builds
 * request XML with a builder class (signing it through a temporary file when needed), gets a
 * client object from OperacoesWSNFSeFact, and sets certificate, proxy and timeout on it by
 * reflection. It then calls a named service method inside a retry loop driven by
 * ConfiguracaoEmpresa.Tentativas and Intervalo, and stores the response on servicoNFe's
 * XMLNFeRetorno property. The fields XmlEnvio and XmlRetorno are overwritten by every operation.
 * SituacaoLote sets consultaLote, which ConsultaLote reads straight after calling it.
 */
using System;
using System.Linq;
using System.Reflection;
using APP.Framework.ModeloNFSe;
using APP.Database.XMLDatabase;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using APP.Framework.XMLLibrary;
using System.Xml;
using System.IO;
using APP.Framework.ArmazenaXML;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeCascavel : OperacoesNFSe
    {
        /// <summary>
        /// Request XML of the most recent operation; every sending method replaces it before use,
        /// so two operations running at once on one instance would overwrite each other's payload.
        /// </summary>
        string XmlEnvio = String.Empty;
        /// <summary>
        /// Processed response of the most recent read; the Le* methods both store it here and
        /// return it.
        /// </summary>
        string XmlRetorno = String.Empty;
        string XmlCabec = String.Empty;
        
        /// <summary>
        /// Builds the lot envelope with the "tc:" prefix, signs it and sends it through
        /// RecepcionarLoteRps. Returns true once a call completes without an exception. After the
        /// last failed attempt it records a pending state on servicoNFe and throws.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSOnline20 nfse = new XMLISSOnline20(docto, "tc:");
            XmlEnvio = nfse.EnviarLoteRpsEnvio();

            // Signing works on a file, so the envelope is written to a temporary file in the
            // processing folder, signed there, read back and deleted; the random suffix keeps the
            // name apart from other temporary files.
            Random r = new Random(System.DateTime.Now.Millisecond);
            string arquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + r.Next();

            OperacoesArquivo.CriaArquivo(arquivo, XmlEnvio);
            Assinatura.AssinaXml(arquivo, false);

            // The signed content is read back from the same path, and the reader is closed before
            // Deleta so the open handle cannot block the deletion.
            System.IO.StreamReader sr = new System.IO.StreamReader(arquivo);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            // Deleta arquivo temporário
            OperacoesArquivo.Deleta(arquivo);

            bool retorno = false;
            object obj = null;
            object objCabec = null;

            OperacoesWSNFSeFact operWsFact = new OperacoesWSNFSeFact();
            // The factory fills obj by reference with the client object that all later reflection
            // calls target.
            operWsFact.RecepcaoLote(ref obj, ref objCabec);

            // obj is only known as object, so Proxy, Timeout and the service method are reached by
            // name through InvokeMember; a name missing on the concrete type throws
            // MissingMethodException.
            Type classeService = obj.GetType();
            Type classeServicoNFe = servicoNFe.GetType();

            // The certificate is attached before any service call is made.
            Certificado.RelacionarCertObj(obj);

            // Case-sensitive comparison: only the exact string "SIM" turns the proxy on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                classeService.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new Object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and Timeout takes milliseconds, e.g. "30" gives 30000;
            // a non-numeric value makes Convert.ToInt32 throw FormatException before anything is
            // sent.
            int tempoAguardar = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            classeService.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new Object[] { tempoAguardar });

            string xmlRetorno = string.Empty;

            // XMLNFeDados is passed as the file name for GeraXmlPrefeitura. The archive copy is
            // made once before the loop, so it exists even when every attempt fails.
            string xmlDados = classeServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, xmlDados);

            // Attempts run from 1 to Tentativas. Example: with Tentativas=3 and Intervalo=5,
            // failures on attempts 1 and 2 each wait 5 seconds, and a failure on attempt 3 records
            // the pending state and throws. With Tentativas of 0 or less the body never runs and
            // false is returned.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The message thrown here is the marker the catch block later searches for to
                    // tell a connectivity failure from a service failure.
                    if (InternetCs.IsConnectedToInternet() == false) throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("RecepcionarLoteRps XML: " + XmlEnvio);
                    xmlRetorno = (string)classeService.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, obj, new Object[] { XmlEnvio });
                    LogApp.WriteMsg("retorno RecepcionarLoteRps XML: " + xmlRetorno);

                    // The response is stored on servicoNFe before retorno is set, so a true result
                    // always has a stored response.
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno });
                    retorno = true;
                }
                catch (Exception ex)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // Matches the text thrown by the connectivity check; any other error,
                        // including service faults, takes the XmlPendenciaEnvioNFSe branch.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            classeServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            classeServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The new exception carries only the message (the inner one when present),
                        // not the original type or stack trace.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                // Reached only when the try block finished without an exception, ending the
                // retries.
                break;
            }
            return retorno;
        }

        /// <summary>
        /// Set to true by SituacaoLote when the status code is "3" or "4", and read by ConsultaLote
        /// to decide whether to fetch the lot. The shown code only ever assigns true, so once set
        /// it stays set for this instance.
        /// </summary>
        bool consultaLote = false;

        /// <summary>
        /// Reads the protocol from the send response stored at arqRetorno and polls
        /// ConsultarSituacaoLoteRPS with it. The returned status code decides whether to stop,
        /// retry or give up.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument xmlRetornoEnvio = new XmlDocument();
            xmlRetornoEnvio.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLISSOnline20 obj = new RetornoXMLISSOnline20();
            // numeroLote and protocolo are filled through ref; only protocolo goes into the status
            // query.
            XmlRetorno = obj.EnviarLoteRpsResposta(xmlRetornoEnvio.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf002 nfse = new MontaXMLAbrasf002(docto);
            XmlEnvio = nfse.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object obj2 = null;
            object objCabec = null;

            OperacoesWSNFSeFact operWsFact = new OperacoesWSNFSeFact();
            operWsFact.SituacaoLote(ref obj2, ref objCabec);

            Type classeService = obj2.GetType();
            Type classeServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(obj2);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                classeService.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj2, new Object[] { Proxy.DefinirProxy() });
            }

            int tempoAguardar = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            classeService.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj2, new Object[] { tempoAguardar });

            // Declared as object because InvokeMember returns object; it holds first the raw
            // response and then the parsed one.
            object res = string.Empty;

            string codRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (InternetCs.IsConnectedToInternet() == false) throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    res = classeService.InvokeMember("ConsultarSituacaoLoteRPS", BindingFlags.InvokeMethod, null, obj2, new Object[] { XmlEnvio });

                    string codigo = string.Empty;
                    // Keeps the raw response, because res is replaced by the parsed form on the
                    // next line.
                    string ret = (string)res;
                    res = obj.ConsultarSituacaoLoteRpsResposta((string)res, ref codigo);

                    // When parsing yields only whitespace, the raw response is stored instead, so
                    // servicoNFe still receives something.
                    if (((string)res).Trim().Length == 0)
                    {
                        LogApp.WriteMsg("_xmlRetornoArm: " + ret);
                        classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { ret });
                    }
                    else
                    {
                        LogApp.WriteMsg("_xmlRetorno: " + (string)res);
                        classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { (string)res });
                    }

                    codRetorno = codigo;

                    // "3" marks the lot ready and leaves the method at once. "4" marks it and
                    // retries without waiting. "2" waits Intervalo seconds and retries. Any other
                    // code reaches the break below and ends the loop. Example: codes "2","2","2"
                    // with Tentativas=3 wait after each attempt, then the message below replaces
                    // the stored response.
                    switch (codigo)
                    {
                        case "3":
                            consultaLote = true;
                            return;
                        case "4":
                            consultaLote = true;
                            continue;
                        case "2":
                            System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                            continue;
                    }
                }
                catch (Exception ex)
                {
                    // Only the final failed attempt records XmlPendenciaRetornoNFSe and rethrows;
                    // earlier ones sleep and try again.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        classeServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
            // Reached only after the loop ends without a "3", so a lot still processing ("2") or
            // marked "4" leaves this text as the stored response.
            if (codRetorno.Equals("2") || codRetorno.Equals("4"))
            {
                classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { "PREFEITURA NÃO RETORNOU A CONSULTA DAS NOTAS FISCAIS, FAVOR REENVIAR A NOTA MAIS TARDE" });
            }
        }

        /// <summary>
        /// Builds a query by RPS and calls ConsultarNFSePorRPS on the client that the RecepcaoLote
        /// factory method supplies. Unlike the other senders, after the last failed attempt it only
        /// logs and throws, recording no pending state.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool retorno = false;

            MontaXMLAbrasf002 nfse = new MontaXMLAbrasf002(docto);
            XmlEnvio = nfse.ConsultarNfseRpsEnvio();

            object obj = null;
            object objCabec = null;

            OperacoesWSNFSeFact operWsFact = new OperacoesWSNFSeFact();
            operWsFact.RecepcaoLote(ref obj, ref objCabec);

            Type classeService = obj.GetType();
            Type classeServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(obj);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                classeService.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new Object[] { Proxy.DefinirProxy() });
            }

            int tempoAguardar = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            classeService.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new Object[] { tempoAguardar });

            string xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (InternetCs.IsConnectedToInternet() == false) throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);


                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);
                    xmlRetorno = (string)classeService.InvokeMember("ConsultarNFSePorRPS", BindingFlags.InvokeMethod, null, obj, new Object[] { XmlEnvio });
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno });
                    retorno = true;
                }
                catch (Exception ex)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
            return retorno;
        }

        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // For any city other than "CUIABA" the status check runs first, and the lot is fetched
            // only if it set consultaLote; for "CUIABA" the lot is fetched directly.
            if (ConfiguracaoEmpresa.Cidade != "CUIABA")
            {
                SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

                if (!consultaLote)
                    return;
            }

            XmlDocument xmlRetornoEnvio = new XmlDocument();
            xmlRetornoEnvio.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLISSOnline20 obj = new RetornoXMLISSOnline20();
            // The send response is parsed again because SituacaoLote keeps protocolo local.
            XmlRetorno = obj.EnviarLoteRpsResposta(xmlRetornoEnvio.OuterXml , ref numeroLote, ref protocolo);

            MontaXMLAbrasf002 nfse = new MontaXMLAbrasf002(docto);
            XmlEnvio = nfse.ConsultarLoteRps(protocolo);

            object obj2 = null;
            object objCabec = null;

            OperacoesWSNFSeFact operWsFact = new OperacoesWSNFSeFact();
            // The lot query uses the same client object as the status check.
            operWsFact.SituacaoLote(ref obj2, ref objCabec);

            Type classeService = obj2.GetType();
            Type classeServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(obj2);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                classeService.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj2, new Object[] { Proxy.DefinirProxy() });
            }

            int tempoAguardar = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            classeService.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj2, new Object[] { tempoAguardar });

            string res = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (InternetCs.IsConnectedToInternet() == false) throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The raw response is stored unparsed; LeReciboConsultaLote is what interprets
                    // it.
                    res = (string)classeService.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, obj2, new Object[] { XmlEnvio });
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { res });
                }
                catch (Exception ex)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        classeServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Builds the cancellation envelope, signs it through a temporary file as RecepcaoLote
        /// does, and sends it through CancelarNfse on the RecepcaoLote client. The success and
        /// failure handling matches RecepcaoLote.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLAbrasf002 nfse = new MontaXMLAbrasf002(docto);
            XmlEnvio = nfse.CancelarNfseEnvio();

            Random r = new Random(System.DateTime.Now.Millisecond);
            string arquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + r.Next();

            OperacoesArquivo.CriaArquivo(arquivo, XmlEnvio);
            // AssinaXML.prefixo is static and shared; for "CUIABA" it is set to "tc:" only for
            // this signing.
            if (ConfiguracaoEmpresa.Cidade == "CUIABA")
                APP.Framework.XMLLibrary.AssinaXML.prefixo = "tc:";

            Assinatura.AssinaXml(arquivo, false);

            System.IO.StreamReader sr = new System.IO.StreamReader(arquivo);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            // Deleta arquivo temporário
            OperacoesArquivo.Deleta(arquivo);

            // Clears the shared prefix so later signing in other operations does not inherit
            // "tc:".
            APP.Framework.XMLLibrary.AssinaXML.prefixo = "";

            bool retorno = false;
            object obj = null;
            object objCabec = null;

            OperacoesWSNFSeFact operWsFact = new OperacoesWSNFSeFact();
            operWsFact.RecepcaoLote(ref obj, ref objCabec);

            Type classeService = obj.GetType();
            Type classeServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(obj);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                classeService.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new Object[] { Proxy.DefinirProxy() });
            }

            int tempoAguardar = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            classeService.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new Object[] { tempoAguardar });

            string xmlRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Same connectivity marker as in RecepcaoLote, used by the catch block to pick
                    // the internet pending state.
                    if (InternetCs.IsConnectedToInternet() == false) throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    xmlRetorno = (string)classeService.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, obj, new Object[] { XmlEnvio });

                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno });
                    retorno = true;
                }
                catch (Exception ex)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            classeServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            classeServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
            return retorno;
        }

        /// <summary>
        /// Parses a send response with RetornoXMLAbrasf001, which differs from the
        /// RetornoXMLISSOnline20 parser used in SituacaoLote and ConsultaLote. The lot number and
        /// protocol it extracts are discarded, and only the processed XML is kept and returned.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 retornoXML = new RetornoXMLAbrasf001();
            XmlRetorno = retornoXML.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot-query response. Stores the invoice XML on servicoNFe when the parser
        /// extracts one, otherwise the processed response. If parsing throws, it stores the raw
        /// response, or a fixed error with code 200 when that response is blank. It returns
        /// XmlRetorno in every case, even when the invoice was the value stored.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type classeServicoNFe = servicoNFe.GetType();

            try
            {
                string notaFiscal = string.Empty;

                RetornoXMLISSOnline20 retornoXML = new RetornoXMLISSOnline20();
                XmlRetorno = retornoXML.ConsultaLoteRpsResposta(retorno, ref notaFiscal);

                if (!string.IsNullOrEmpty(notaFiscal))
                {
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { notaFiscal });
                }
                else
                {
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception e)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + e.Message);
                if (!retorno.Trim().Equals(""))
                    XmlRetorno = retorno;
                else
                    XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA, FAVOR REENVIAR MAIS TARDE.</DescErro>";

                classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation response and stores the invoice XML when present, otherwise the
        /// processed response. On an exception it only builds an error string with code 200 and the
        /// message, and stores nothing on servicoNFe.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string notaFiscal = string.Empty;
                RetornoXMLAbrasf001 retornoXML = new RetornoXMLAbrasf001();
                XmlRetorno = retornoXML.CancelarNfseResposta(retorno, ref notaFiscal);

                Type classeServicoNFe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(notaFiscal))
                {
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { notaFiscal });
                }
                else
                {
                    classeServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// True when any of four markers appears anywhere in the upper-cased response; the checks
        /// are plain substring matches, so "99999" matches inside any longer run of digits too.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO") || retorno.ToUpper().Contains("99999") || retorno.ToUpper().Contains("NOTA NÃO PROCESSADA, OU ERRO DESCONHECIDO");
        }

        /// <summary>
        /// Writes the sent XML to a file in the processing folder, passes it to GravaBackup and
        /// deletes it. The name comes from ExtraiNomeArq applied to nomeArquivoEnvio with
        /// EXT_NFCE_ENV + ".XML", plus the suffix "-NFCE-ENV-TRANSF.XML". The file therefore exists
        /// in that folder only between the write and the delete.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string xmlEnviado = xml.ToString();

            string nomeArqEnv = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(nomeArqEnv, xmlEnviado);
            OperacoesArquivo.GravaBackup(nomeArqEnv, "");
            OperacoesArquivo.Deleta(nomeArqEnv);
            // Logs the full sent XML, including the signature.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
