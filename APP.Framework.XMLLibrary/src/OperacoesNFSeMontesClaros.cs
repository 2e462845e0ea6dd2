/*
 * Sends NFS-e requests for lot reception, query by RPS, lot status query and cancellation to a
 * municipal web service, and reads its replies. Each sending method builds its body with
 * MontaXMLEReceita from the document and gets a client object from OperacoesWSNFSeFact. It sets
 * the certificate, the optional proxy and the timeout on that client, then calls the web method by
 * name with the fixed header and the body. Attempts repeat up to the configured count, with a
 * pause after each failure. Replies go back to the caller's servicoNFe object through its
 * XMLNFeRetorno property. The Le* methods parse stored replies into the shared XmlRetorno field
 * and return it.
 */
using APP.Framework.ModeloNFSe;
using APP.Framework.NfceWebServices;
using APP.Framework.WebServices;
using APP.Database.XMLDatabase;
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloSat;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using System.Web.Services;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeMontesClaros : OperacoesNFSe
    {
        /// <summary>
        /// Set to false by ConsultaLote when the lot status is "3" or "4".
        /// </summary>
        private Boolean consultaLote;
        /// <summary>
        /// Header XML for version 2.02, passed as the first argument to every web method this class
        /// invokes: RecepcionarLoteRps, ConsultarNfsePorRps, ConsultarLoteRps and CancelarNfse.
        /// </summary>
        private string _cabecStr = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<cabecalho versao=\"2.02\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<versaoDados>2.02</versaoDados></cabecalho>";
        /// <summary>
        /// Instance field holding the last parsed reply; LeReciboEnvio, LeReciboConsultaLote and
        /// LeRetornoCancelamento each overwrite and return it, so values do not survive from one
        /// call to the next.
        /// </summary>
        private string XmlRetorno;

        /// <summary>
        /// Returns true as soon as one attempt succeeds; the last failed attempt throws instead, so
        /// false comes back only when the configured Tentativas is zero or less and the loop never
        /// runs.
        /// </summary>
        public Boolean RecepcaoLote(Object servicoNFe,
            MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            Boolean ok = false;
            RetornoXMLEReceita retornoOp = new RetornoXMLEReceita();
            MontaXMLEReceita listaDados = new MontaXMLEReceita(docto);
            string dadosEnvioXML = listaDados.EnviarLoteRpsEnvio();
            Object obj = null;
            Object result = null;
            // The factory fills obj by reference with the client object; every later call on it is
            // made by name through its Type.
            OperacoesWSNFSeFact fact = new OperacoesWSNFSeFact();
            fact.RecepcaoLote(ref obj, ref result);
            Type type = obj.GetType();
            Type typeGetXML = servicoNFe.GetType();
            // The certificate is attached before proxy, timeout or any web call.
            Certificado.RelacionarCertObj(obj);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                type.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and the Timeout property takes milliseconds, e.g. 30
            // becomes 30000.
            int tempo = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            type.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { tempo });

            // The outgoing file name is read from the caller's XMLNFeDados property, and a copy of
            // the request is written once, before and outside the retry loop.
            string nomeArquivoEnvio = typeGetXML.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            GeraXmlPrefeitura(dadosEnvioXML, nomeArquivoEnvio);
            // Retry loop: with Tentativas 3, failures on attempts 1 and 2 sleep for Intervalo
            // seconds, and a failure on attempt 3 records a pending file and rethrows.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The connectivity check throws a message that starts with the fixed text,
                    // which the catch block later matches to choose the kind of pending file.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero + "");
                    }
                    string reciboStr = type.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod,
                        null, obj, new object[] { _cabecStr, dadosEnvioXML }).ToString();
                    string log_txt = string.Empty;
                    string raiz = string.Empty;
                    // The reply is parsed before it is stored, so if parsing throws, the attempt
                    // counts as failed and XMLNFeRetorno is not set.
                    retornoOp.RecepcionarLoteRpsResponse(reciboStr, ref raiz, ref log_txt);
                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                                    null, servicoNFe, new object[] { reciboStr });
                    ok = true;
                }
                catch (Exception err)
                {
                    ok = false;
                    // Logged on every failed attempt, including the last.
                    LogApp.WriteMsg("Consultando Status do Processamento do Lote. Tetativa " + i + " de " +
                            Convert.ToInt32(ConfiguracaoEmpresa.Tentativas));
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        // The message is upper-cased before matching; the text thrown above is
                        // already upper case, so a connectivity failure selects the
                        // internet-pending record, and any other error selects the send-pending
                        // one. Both receive the two file names with ".XML" appended.
                        if (err.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeGetXML.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeGetXML.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        
                        // The rethrown exception carries only a message, the inner exception's
                        // message when there is one, so the original type and stack trace do not
                        // reach the caller.
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }

                        throw new Exception(err.InnerException.Message);
                    }

                    // The pause runs only between attempts, because the final attempt has already
                    // thrown.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                // Leaves the loop after the first success.
                if (ok)
                {
                    break;
                }
            }

            return ok;
        }

        /// <summary>
        /// Same flow as RecepcaoLote with ConsultarNfsePorRps. No copy of the request is written,
        /// and no pending file is recorded on final failure. Returns false only when Tentativas is
        /// zero or less.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(object servicoNFe,
            MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLEReceita retornoOp = new RetornoXMLEReceita();
            MontaXMLEReceita listaDados = new MontaXMLEReceita(docto);
            string dadosEnvioXML = listaDados.ConsultarNfseRpsEnvio();
            Boolean ok = false;

            Object obj = null;
            Object result = null;
            OperacoesWSNFSeFact fact = new OperacoesWSNFSeFact();
            fact.ConsultaNFSe_RPS(ref obj, ref result);
            Type type = obj.GetType();
            Type typeGetXML = servicoNFe.GetType();
            Certificado.RelacionarCertObj(obj);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                type.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            int tempo = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            type.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { tempo });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero + "");
                    }

                    // The request body is logged on each attempt, not once.
                    LogApp.WriteMsg("Enviando XML: " + dadosEnvioXML);

                    string xmlRetorno = type.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod,
                        null, obj, new object[] { _cabecStr, dadosEnvioXML }).ToString();

                    // The raw reply is stored unparsed; reading it is left to the caller.
                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                                    null, servicoNFe, new object[] { xmlRetorno });
                    ok = true;

                }
                catch (Exception err)
                {
                    ok = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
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

                if (ok)
                {
                    break;
                }
            }

            return ok;
        }

        /// <summary>
        /// Loads the reply previously saved at arqRetorno and extracts the protocol from it. It
        /// then polls ConsultarLoteRps with that protocol, storing each reply in XMLNFeRetorno.
        /// Status "2" uses up attempts; if it is still "2" on the last attempt, the method sleeps
        /// once more and ends without an exception.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto,
            string finalArqEnvio, string finalArqRetorno)
        {

            string numeroLote = string.Empty;
            XmlDocument xmlRetornoEnvio = new XmlDocument();
            // Load throws for a missing or invalid file, and this happens before the retry loop,
            // so that error reaches the caller directly.
            xmlRetornoEnvio.Load(arqRetorno);

            string protocolo = string.Empty;

            RetornoXMLAbrasf001 retorno = new RetornoXMLAbrasf001();
            // Only the protocol output is used to build the status request below.
            String retornoEnvio = retorno.EnviarLoteRpsResposta(xmlRetornoEnvio.OuterXml, ref numeroLote, ref protocolo);
            RetornoXMLEReceita reciboOp = new RetornoXMLEReceita();

            MontaXMLEReceita listaDados = new MontaXMLEReceita(docto);
            string _ConsultarLoteRpsEnvio = listaDados.ConsultarLoteRps(protocolo);

            Object obj = null;
            Object result = null;
            OperacoesWSNFSeFact fact = new OperacoesWSNFSeFact();
            // The client here comes from SituacaoLote, unlike the other methods.
            fact.SituacaoLote(ref obj, ref result);
            Type type = obj.GetType();
            Type typeGetXML = servicoNFe.GetType();
            Certificado.RelacionarCertObj(obj);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                type.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            int tempo = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            type.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { tempo });

            for (int j = 1; j <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); j++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero + "");
                    }
                    string reciboStr = type.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod,
                        null, obj, new object[] { _cabecStr, _ConsultarLoteRpsEnvio }).ToString();
                    string status = string.Empty;
                    // The reply is stored before its status is read, so servicoNFe holds the
                    // latest reply even while the lot is still pending.
                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                                        null, servicoNFe, new object[] { reciboStr });
                    
                    reciboOp.ConsultarSituacaoLoteRpsResposta(reciboStr, ref status);
                    // Status "2" waits and tries again. "3" clears the flag and leaves the method.
                    // "4" clears the flag, and any other value, including an empty one, falls
                    // through to the break after the try.
                    switch (status)
                    {
                        case "2":
                            Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                            continue;
                        case "3":
                            consultaLote = false;
                            return;
                        case "4":
                            consultaLote = false;
                            // This break leaves only the switch; the break after the try block
                            // then ends the loop.
                            break;
                    }
                }
                catch (Exception err)
                {
                    // On the last failed attempt a return-pending record is made and the error is
                    // rethrown with only a message. Earlier failures sleep and retry.
                    if (j == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        typeGetXML.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }

                        throw new Exception(err.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }

                // Reached after status "4" or any unmatched status, ending polling after one
                // reply.
                break;
            }
        }

        /// <summary>
        /// Same retry and pending-file handling as RecepcaoLote, but it sends the CancelarNfse
        /// body. The client is obtained through the same factory call as RecepcaoLote and
        /// CancelarNfse is invoked on it. Returns false only when Tentativas is zero or less.
        /// </summary>
        public Boolean CancelaNFSe(object servicoNFe,
            MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLEReceita retornoOp = new RetornoXMLEReceita();
            MontaXMLEReceita listaDados = new MontaXMLEReceita(docto);
            string dadosEnvioXML = listaDados.CancelarNfse();
            Boolean ok = false;

            Object obj = null;
            Object result = null;
            OperacoesWSNFSeFact fact = new OperacoesWSNFSeFact();
            fact.RecepcaoLote(ref obj, ref result);
            Type type = obj.GetType();
            Type typeGetXML = servicoNFe.GetType();
            Certificado.RelacionarCertObj(obj);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                type.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            int tempo = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            type.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { tempo });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero + "");
                    }

                    string xmlRetorno = type.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod,
                        null, obj, new object[] { _cabecStr, dadosEnvioXML }).ToString();
                    

                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                                    null, servicoNFe, new object[] { xmlRetorno });
                    ok = true;


                }
                catch (Exception err)
                {
                    ok = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + err.Message);
                        if (err.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeGetXML.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeGetXML.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        
                        if (err.InnerException == null)
                        {
                            throw new Exception(err.Message);
                        }

                        throw new Exception(err.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (ok)
                {
                    break;
                }
            }

            return ok;

        }

        /// <summary>
        /// Parses a lot-reception reply into XmlRetorno and returns it without touching any
        /// servicoNFe object.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string log_txt = string.Empty;
            string raiz = string.Empty;
            RetornoXMLEReceita xml = new RetornoXMLEReceita();
            XmlRetorno = xml.RecepcionarLoteRpsResponse(retorno, ref raiz, ref log_txt);

            return XmlRetorno;
        }

        /// <summary>
        /// A null servicoNFe throws from GetType here, outside the try block, so that case is not
        /// turned into the fixed error text below.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type typeGetXML = servicoNFe.GetType();

                try
                {
                    string notaAutorizada = string.Empty;
                    RetornoXMLAbrasf001 consulta = new RetornoXMLAbrasf001();
                    // When the parse also yields authorized note content, that content is stored
                    // in XMLNFeRetorno. The method still returns the parsed XmlRetorno.
                    XmlRetorno = consulta.ConsultaLoteRpsResposta(retorno, ref notaAutorizada);

                    if(!string.IsNullOrEmpty( notaAutorizada))
                    {
                        typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                null, servicoNFe, new object[] { notaAutorizada });
                    }
                    else
                    {
                        typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                null, servicoNFe, new object[] { XmlRetorno });
                    }
                    
                    LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

                    
                }
                catch (Exception error)
                {
                    LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + error.Message);

                    // Fixed error text made of two sibling elements without a root. It is both
                    // stored on servicoNFe and returned, so callers see the same value either way.
                    XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";

                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                         null, servicoNFe, new object[] { XmlRetorno });
                }

            return XmlRetorno;
        }

        /// <summary>
        /// Like LeReciboConsultaLote, but here the GetType call sits inside the try block. On an
        /// error servicoNFe is not updated, and only the returned text carries the exception
        /// message.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string retornoRecibo = string.Empty;
                RetornoXMLAbrasf001 consulta = new RetornoXMLAbrasf001();
                XmlRetorno = consulta.CancelarNfseResposta(retorno, ref retornoRecibo);

                Type typeGetXML = servicoNFe.GetType();

                // A non-empty receipt from the parse takes precedence over the parsed text for
                // XMLNFeRetorno.
                if (!string.IsNullOrEmpty(retornoRecibo))
                {
                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                            null, servicoNFe, new object[] { retornoRecibo });
                }
                else
                {
                    typeGetXML.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty,
                            null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception error)
            {
                // The exception message is inserted as-is between the tags.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + error.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Case-insensitive check, done by upper-casing the reply, for either the code E10 written
        /// between tag brackets or the phrase about an RPS already being informed; a null reply
        /// throws.
        /// </summary>
        public Boolean VerificaRPSJaInformado(string retorno)
        {
            if(retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
            {
                return true;
            }            
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Builds a path in PastaEnviadoProcessamento from the sent file name, with the
        /// EXT_NFCE_ENV plus ".XML" suffix handled by ExtraiNomeArq, and appends
        /// "-NFCE-ENV-TRANSF.XML".
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, string nomeArquivoEnvio)
        {
            String XML = xml.ToString();
            string nomeArquivoCompleto = ConfiguracaoEmpresa.PastaEnviadoProcessamento +
                Path.DirectorySeparatorChar +
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
                "-NFCE-ENV-TRANSF.XML";
            // The file exists in the processing folder only between creation and deletion;
            // GravaBackup receives its path in between, with an empty second argument.
            OperacoesArquivo.CriaArquivo(nomeArquivoCompleto, XML);
            OperacoesArquivo.GravaBackup(
                nomeArquivoCompleto, "");
            OperacoesArquivo.Deleta(nomeArquivoCompleto);
            // Logs the full request body after the file work.
            LogApp.WriteMsg("Enviando XML: " + XML);
        }

        
    }
}
