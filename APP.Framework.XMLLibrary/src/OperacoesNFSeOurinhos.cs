/*
 * Sends, queries and cancels service invoices through a web-service proxy built by
 * OperacoesWSNFSeFact and driven entirely by reflection. Sending and cancelling build XML with
 * MontaXMLSil, sign it through a temporary file, save a copy with GeraXmlPrefeitura, then call the
 * remote method in a retry loop set by ConfiguracaoEmpresa.Tentativas and Intervalo. The query
 * instead re-sends the content of an existing return file. Each remote response is written into
 * the caller's servicoNFe object through its XMLNFeRetorno property. After the final failed
 * attempt, a pending-file method on that object is invoked and an exception is rethrown. The Le*
 * methods parse responses with RetornoXMLSil and keep the result in the XmlRetorno field, so
 * instance fields carry state from one call to the next.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;
using APP.Framework.WebServices;
using APP.Framework.HomologaWebServices;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeOurinhos : OperacoesNFSe
    {
        /// <summary>
        /// Holds the outgoing payload of the most recent operation: the signed XML in RecepcaoLote
        /// and CancelaNFSe, or the raw content of the return file in ConsultaLote. Each of those
        /// methods overwrites it.
        /// </summary>
        private string XmlEnvio = string.Empty; 
        /// <summary>
        /// Holds the last result produced by a Le* method. LeReciboConsultaLote and
        /// LeRetornoCancelamento replace it with an error value when parsing fails.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;
        /// <summary>
        /// Set when the instance is created, so ConfiguracaoEmpresa must already hold the municipal
        /// password by then. Every remote call sends this SHA-1 hash of the password, not the plain
        /// value.
        /// </summary>
        private string Senha = HashSHA1.GeraHashSHA1(ConfiguracaoEmpresa.SenhaPrefeitura);
        /// <summary>
        /// Sent as the first argument of nfdEntrada, nfdSaida and nfdEntradaCancelar.
        /// </summary>
        private string CpfUsuario = ConfiguracaoEmpresa.CodPrefeitura;
        /// <summary>
        /// Passed only to nfdEntrada, as its third argument. nfdSaida takes the prestador's
        /// municipal registration in that position, and nfdEntradaCancelar has no such argument.
        /// </summary>
        private int CodCidade = 3;

        /// <summary>
        /// Returns true as soon as one nfdEntrada call completes without an exception. The response
        /// content is not inspected here; it is only stored in servicoNFe's XMLNFeRetorno.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLSil doc = new MontaXMLSil(docto);
            XmlEnvio = doc.tbnfd();

            // The temporary name is the processing folder, a fixed prefix and a random
            // non-negative int, e.g. AssinandoNFSe.tmp1804289383. The seed is the current
            // millisecond, from 0 to 999.
            Random rdm = new Random(DateTime.Now.Millisecond);

            string tmpArq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                                  "AssinandoNFSe.tmp" + rdm.Next();

            OperacoesArquivo.CriaArquivo(tmpArq, XmlEnvio);

            // Signing works on the file in place, so the file has to be read back to obtain the
            // signed XML before it is deleted.
            Assinatura.AssinaXml(tmpArq, false);

            System.IO.StreamReader sr = new System.IO.StreamReader(tmpArq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(tmpArq);

            bool sucesso = false;

            object servico = null;
            object cabecMsg = null;

            OperacoesWSNFSeFact rec = new OperacoesWSNFSeFact();
            // Fills servico with the web-service proxy; cabecMsg is not used afterwards. Every
            // later call on servico goes through reflection, so a renamed remote member fails only
            // at run time.
            rec.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type typeservicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servico,
                              new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds, so "30" gives a Timeout of 30000 ms. A non-numeric
            // value throws FormatException before any attempt is made.
            int tempoEspera = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servico,
                                  new object[] { tempoEspera });

            string resposta = string.Empty;
            // XMLNFeDados is read only to name the copy saved by GeraXmlPrefeitura. The signed
            // XmlEnvio is what goes into that copy.
            string xml = typeservicoNFe.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, 
                null, servicoNFe, new object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, xml);

            // With Tentativas = 3, attempts 1 and 2 sleep for Intervalo seconds after a failure.
            // Attempt 3 logs the error, records a pending file and rethrows. A value of zero or
            // less skips the loop, and the method returns false.
            for (int tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    // The catch block matches this message by its text to choose the kind of
                    // pending file. The two strings must therefore stay identical.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    resposta = (string)tipoServico.InvokeMember("nfdEntrada", System.Reflection.BindingFlags.InvokeMethod, null, 
                        servico, new object[] { CpfUsuario, Senha, CodCidade, XmlEnvio });

                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, 
                        servicoNFe, new object[] { resposta });
                    sucesso = true;
                }
                catch (Exception ex)
                {
                    sucesso = false;

                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // Connectivity failures go to XmlPendenciaInternetNFSe and all other
                        // failures go to XmlPendenciaEnvioNFSe. Both receive the two base names
                        // with .XML appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeservicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod,
                                null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeservicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod,
                                null, servicoNFe, new object[] { finalArqEnvio + ".XML" , finalArqRetorno + ".XML" });
                        }

                        // Only the message is carried into the new exception, taken from the inner
                        // exception when one exists. The original exception type and stack trace
                        // are not passed on.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);    
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Intervalo is in seconds, so "5" pauses this thread for 5000 ms before
                        // the next attempt.
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }
                if (sucesso)
                {
                    break;
                }
            }

            return sucesso;
        }

        /// <summary>
        /// Re-sends the content of arqRetorno through nfdSaida and stores each response in
        /// XMLNFeRetorno. The method returns nothing, so callers learn the outcome only from
        /// servicoNFe or from an exception.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(arqRetorno);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            string inscricaoMunicipal = docto.Prestador.InscricaoMunicipal;

            object servico = null;
            object cabecMsg = null;

            OperacoesWSNFSeFact con = new OperacoesWSNFSeFact();
            con.ConsultaLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type typeservicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servico,
                              new object[] { Proxy.DefinirProxy() });
            }

            int tempoEspera = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servico,
                                  new object[] { tempoEspera });
        
            string resposta = string.Empty;
            for (int tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    resposta = (string)tipoServico.InvokeMember("nfdSaida", System.Reflection.BindingFlags.InvokeMethod, null,
                          servico, new object[] { CpfUsuario, Senha, inscricaoMunicipal, XmlEnvio });

                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe,
                      new object[] { resposta });

                    // A blank response is treated as not ready yet, so the method sleeps and tries
                    // again. If every attempt comes back blank, the loop ends without throwing and
                    // without a pending file, and the blank response stays stored.
                    if (resposta.Trim() == string.Empty)
                    {

                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Unlike RecepcaoLote, a final failure here always records
                        // XmlPendenciaRetornoNFSe, whatever the cause, including connectivity.
                        typeservicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null,
                            servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                    }

                    // Reached only after a failure that is not the last one, because the last one
                    // throws. A non-blank response instead falls through to the break.
                    continue;
                }

                break;
            }        
        }

        /// <summary>
        /// Passes the send response to RetornoXMLSil for parsing and caches the result in
        /// XmlRetorno.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLSil retXML = new RetornoXMLSil();

            XmlRetorno = retXML.LeReciboEnvio(retorno);

            return XmlRetorno;
        }

        /// <summary>
        /// If ConsultaResposta fills its ref argument, that XML becomes servicoNFe's XMLNFeRetorno;
        /// otherwise the parsed return value does. Any exception, whether from parsing or from the
        /// reflective set, makes the method return "200".
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type typeservicoNFe = servicoNFe.GetType();
            try
            {
                string xmlRetorno = string.Empty;
                RetornoXMLSil retXML = new RetornoXMLSil();
                XmlRetorno = retXML.ConsultaResposta(retorno, ref xmlRetorno);
                if (!string.IsNullOrEmpty(xmlRetorno))
                {
                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe,
                        new object[] { xmlRetorno});
                }
                else
                {
                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe,
                        new object[] { XmlRetorno });
                }
            }
            catch
            {
                XmlRetorno = "200";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Returns false for every input, so no response is ever treated as an RPS that was already
        /// informed.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        /// <summary>
        /// Writes Msg to the processing folder under a name derived from nomeArquivoEnvio.
        /// OperacoesArquivo.ExtraiNomeArq builds it using the EXT_NFCE_ENV plus .XML suffix, and
        /// -NFCE-ENV-TRANSF.XML is appended. GravaBackup keeps a backup, then the working copy is
        /// deleted and the full XML is logged.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string Msg = xml.ToString();

            string arq = (ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + 
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML")) +
                "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arq, Msg);

            OperacoesArquivo.GravaBackup(arq, string.Empty);

            OperacoesArquivo.Deleta(arq);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        /// <summary>
        /// Any call throws NotSupportedException, so no RPS query is made through this class.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotSupportedException();
        }

        // O cancelamento (nfdEntradaCancelar) é do WSEntrada, o serviço do envio, como em Birigui.
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Follows the same steps as RecepcaoLote, with nfdCancelamento as the payload and
            // nfdEntradaCancelar as the remote method, which receives no city code.
            MontaXMLSil doc = new MontaXMLSil(docto);
            XmlEnvio = doc.nfdCancelamento();

            Random rdm = new Random(DateTime.Now.Millisecond);

            string tmpArq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                                  "AssinandoNFSe.tmp" + rdm.Next();

            OperacoesArquivo.CriaArquivo(tmpArq, XmlEnvio);

            Assinatura.AssinaXml(tmpArq, false);

            System.IO.StreamReader sr = new System.IO.StreamReader(tmpArq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            OperacoesArquivo.Deleta(tmpArq);

            bool sucesso = false;

            object servico = null;
            object cabecMsg = null;

            OperacoesWSNFSeFact canc = new OperacoesWSNFSeFact();
            canc.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type typeservicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, servico,
                              new object[] { Proxy.DefinirProxy() });
            }

            int tempoEspera = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoServico.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, servico,
                                  new object[] { tempoEspera });

            string resposta = string.Empty;
            string xml = typeservicoNFe.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty,
                null, servicoNFe, new object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, xml);

            for (int tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    resposta = (string)tipoServico.InvokeMember("nfdEntradaCancelar", System.Reflection.BindingFlags.InvokeMethod, null,
                        servico, new object[] { CpfUsuario, Senha, XmlEnvio });

                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null,
                        servicoNFe, new object[] { resposta });
                    sucesso = true;
                }
                catch (Exception ex)
                {
                    sucesso = false;

                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeservicoNFe.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod,
                                null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeservicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod,
                                null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                    else
                    {
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }
                if (sucesso)
                {
                    break;
                }
            }

            return sucesso;
        }

        /// <summary>
        /// On success, returns the parsed cancellation result. It stores either the XML from the
        /// ref argument or that result in XMLNFeRetorno. On any exception, it returns an error
        /// fragment holding 200 and the exception message.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string xmlCancelamento = string.Empty;
                RetornoXMLSil retXML = new RetornoXMLSil();
                XmlRetorno = retXML.LeReciboCancelamento(retorno, ref xmlCancelamento);

                Type typeservicoNFe = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(xmlCancelamento))
                {
                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe,
                        new object[] { xmlCancelamento });
                }
                else
                {
                    typeservicoNFe.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe,
                        new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }
    }
}
