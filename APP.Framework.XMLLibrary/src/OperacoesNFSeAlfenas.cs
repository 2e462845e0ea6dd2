/*
 * Talks to the Alfenas NFS-e web service to send an RPS batch, poll the batch status, query a note
 * by RPS and cancel a note, and reads the replies back into the calling service object. Each
 * remote operation builds a typed request with MontaXMLFlyNotas and gets a client from
 * OperacoesWSNFSeFact. It attaches the certificate, an optional proxy and a timeout, then calls
 * the client by reflection inside a retry loop driven by ConfiguracaoEmpresa.Tentativas and
 * Intervalo. Replies go to servicoNFe through its XMLNFeRetorno property, and failures that end
 * all attempts are recorded through its XmlPendencia methods. ConsultaLote reads the protocol from
 * the reply file saved after RecepcaoLote, so it needs that file. The Le methods parse replies
 * with RetornoXMLAbrasf001 and keep the last result in XmlRetorno.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using APP.Database.XMLDatabase;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloDistribuicao;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.MG_P_Alfenas;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Holds state only in consultaLote and XmlRetorno, and calls on the same instance overwrite
    /// both.
    /// </summary>
    public class OperacoesNFSeAlfenas : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by ConsultaLote when the batch situation is "3" or "4"; nothing in this
        /// class sets it back to false.
        /// </summary>
        bool consultaLote;
        /// <summary>
        /// Last reply text produced by LeReciboEnvio, LeReciboConsultaLote or
        /// LeRetornoCancelamento, overwritten on each call before being returned.
        /// </summary>
        string XmlRetorno;

        /// <summary>
        /// Envia XML de nota para prefeitura
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The reader and the builder are both bound to docto, and the request object is built
            // once here and reused unchanged on every attempt.
            RetornoXMLFlyNotas retorno = new RetornoXMLFlyNotas(docto);
            MontaXMLFlyNotas objNfse = new MontaXMLFlyNotas(docto);
            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.RecepcionarLoteRps objXML = objNfse.EnviarLoteRpsEnvio();
            bool execWEBServive = false;
            object oServiceClient = null;
            object oServiceNS = null;

            // The factory fills oServiceClient by ref with the client that every later reflective
            // call in this method targets.
            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            FactWS.RecepcaoLote(ref oServiceClient, ref oServiceNS);

            // Members are reached through these Type objects, so the client and servicoNFe only
            // need members with the expected names, and a missing or mistyped member fails at run
            // time rather than at compile time.
            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            //Adicionando certificado
            Certificado.RelacionarCertObj(oServiceClient);

            // Only the exact value "SIM" turns the proxy on, because the comparison is
            // case-sensitive.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            // AguardaConexao is in seconds and the client's Timeout takes milliseconds, so a
            // setting of 30 becomes 30000; a non-numeric setting makes Convert.ToInt32 throw
            // before any call is made.
            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            // The XMLNFeDados value is used only to name the log copy that GeraXmlPrefeitura
            // writes.
            string xmlNFeDados = tipoService.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            // The request is logged once before the retry loop, so retries do not write more
            // copies.
            GeraXmlPrefeitura(objXML, xmlNFeDados);

            // Tentativas is re-read on each test. With 3, a failure on attempt 1 or 2 sleeps
            // Intervalo seconds and tries again, and a failure on attempt 3 records a pending item
            // and rethrows. A value of 0 or less skips the loop, and the method returns false
            // without calling the service.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The connectivity check throws with a fixed text, and the catch block later
                    // searches for that text to choose which pending kind to record.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
                    object o = tipoServiceClient.InvokeMember("RecepcionarLoteRps", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { objXML });

                    // RecepcionarLoteRpsResponse turns the raw reply into an object, and that
                    // object's ToString text is what servicoNFe receives.
                    o = retorno.RecepcionarLoteRpsResponse(o);

                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { o.ToString() });

                    execWEBServive = true;
                }
                catch (Exception ex)
                {
                    execWEBServive = false;

                    // Failures before the last attempt are swallowed, so only the last attempt's
                    // exception reaches the caller.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // An internet failure is recorded through XmlPendenciaInternetNFSe and any
                        // other error through XmlPendenciaEnvioNFSe. Both receive the envio and
                        // retorno names with ".XML" appended, so "abc" becomes "abc.XML".
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))  //Nao pode consultar
                        {
                            tipoService.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoService.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // InvokeMember wraps an exception thrown by the called method in
                        // TargetInvocationException, so the inner message is usually the service's
                        // own error. The rethrow keeps only that message, or the outer one when
                        // there is no inner exception; the original type and stack trace are not
                        // carried.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                }

                // A success ends the loop at once; a failed attempt reaches this point with false
                // and the loop tries again.
                if (execWEBServive)
                    break;
            }

            return execWEBServive;
        }

        /// <summary>
        /// Queries a note by its RPS with the same client setup and retry rules as RecepcaoLote. On
        /// the last failure it only logs and rethrows, recording no pending item.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLFlyNotas retorno = new RetornoXMLFlyNotas(docto);
            MontaXMLFlyNotas objNfse = new MontaXMLFlyNotas(docto);
            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.ConsultarNfsePorRps objXML = objNfse.ConsultarNfseRpsEnvio();

            bool execWEBServive = false;
            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            FactWS.ConsultaNFSe_RPS(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            //Adicionando certificado
            Certificado.RelacionarCertObj(oServiceClient);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The request payload is logged on every attempt, so a retried query appears
                    // once per try.
                    LogApp.WriteMsg("Enviando XML: " + objXML.nfseDadosMsg);
                    //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
                    object o = tipoServiceClient.InvokeMember("ConsultarNfsePorRps", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { objXML });

                    // Unlike the other operations, the parsed reply object is passed to the
                    // XMLNFeRetorno setter directly, without ToString, so its type must match the
                    // property's type.
                    o = retorno.ConsultarNfseRpsResponse(o);
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { o });

                    execWEBServive = true;
                }
                catch (Exception ex)
                {
                    execWEBServive = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);

                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                }

                if (execWEBServive)
                    break;
            }

            return execWEBServive;

        }

        /// <summary>
        /// Método responsável por consultar a situação do Lote RPS
        /// </summary>
        /// <param name="servicoNFe">serviço que deseja-se chamar</param>
        /// <param name="arqRetorno">XML, retorno a ser analisado.</param>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // arqRetorno is a path to the reply file saved after sending. XmlResolver is set to
            // null so no external DTD or entity is fetched while that file is parsed.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            // The protocol number is read from the send reply by ref. numeroLote is filled as
            // well, but only protocolo goes into the status request.
            RetornoXMLAbrasf001 ret = new RetornoXMLAbrasf001();
            ret.EnviarLoteRpsResposta(doc.OuterXml, ref numeroLote, ref protocolo);

            RetornoXMLFlyNotas retorno = new RetornoXMLFlyNotas(docto);
            MontaXMLFlyNotas objNfse = new MontaXMLFlyNotas(docto);
            // The status request is built from protocolo even when it is still empty because the
            // reply file had none.
            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.ConsultarLoteRps objXML = objNfse.ConsultarLoteRps(protocolo);

            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            // SituacaoLote supplies the client for the batch-status operation.
            FactWS.SituacaoLote(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            //Adicionando certificado
            Certificado.RelacionarCertObj(oServiceClient);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            // Each status "2" uses up one attempt and sleeps Intervalo seconds, so with Tentativas
            // 5 and Intervalo 10 polling waits about 50 seconds plus call time before giving up.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
                    object o = tipoServiceClient.InvokeMember("ConsultarLoteRps", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { objXML });

                    string situacao = string.Empty;
                    // ConsultarLoteRpsResponse gives the reply as text, and
                    // ConsultarSituacaoLoteRpsResposta extracts the situation code from that text
                    // into situacao.
                    string ret2 = retorno.ConsultarLoteRpsResponse(o);
                    //Consulta situacao lote de Alfenas
                    o = retorno.ConsultarSituacaoLoteRpsResposta(ret2, out situacao);
                    // The raw reply is stored before the situation is checked, so servicoNFe holds
                    // the latest reply even while the batch is still being processed.
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { ret2 });

                    // Situation "2" sleeps and polls again, "3" sets consultaLote and returns, and
                    // "4" sets consultaLote and then leaves the switch. "4" and any other code
                    // reach the break below. If every attempt returns "2", the loop ends with no
                    // exception and consultaLote unchanged.
                    switch (situacao)
                    {
                        case "2":
                            System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                            continue;
                        case "3":
                            consultaLote = true;
                            return;
                        case "4":
                            consultaLote = true;
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Only a failure on the last attempt records XmlPendenciaRetornoNFSe and
                    // rethrows; an exception never changes consultaLote.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        tipoService.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));

                    // continue skips the break below so that the failed attempt is retried.
                    continue;
                }

                // Reached after a successful call with a situation other than "2" or "3", and it
                // ends the polling.
                break;
            }
        }

        /// <summary>
        /// Sends the cancellation request built from docto, with the same retry, pending and
        /// rethrow handling as RecepcaoLote. The client comes from the factory's RecepcaoLote
        /// method.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            RetornoXMLFlyNotas retorno = new RetornoXMLFlyNotas(docto);
            MontaXMLFlyNotas objNfse = new MontaXMLFlyNotas(docto);
            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.CancelarNfse objXML = objNfse.CancelarNfse();

            bool execWEBServive = false;
            object oServiceClient = null;
            object oServiceNS = null;

            OperacoesWSNFSeFact FactWS = new OperacoesWSNFSeFact();
            FactWS.RecepcaoLote(ref oServiceClient, ref oServiceNS);

            Type tipoServiceClient = oServiceClient.GetType();
            Type tipoService = servicoNFe.GetType();

            //Adicionando certificado
            Certificado.RelacionarCertObj(oServiceClient);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                tipoServiceClient.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { Proxy.DefinirProxy() });

            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            tipoServiceClient.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oServiceClient, new object[] { aguardaConexao });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    //Objetivo chamar o método dessa forma é tornar possível a inclusão de parâmetros sem precisar alterar compilação.
                    object o = tipoServiceClient.InvokeMember("CancelarNfse", System.Reflection.BindingFlags.InvokeMethod, null, oServiceClient, new object[] { objXML });

                    // The cancellation reply is parsed by CancelarNfseResponse and stored as text
                    // in XMLNFeRetorno.
                    o = retorno.CancelarNfseResponse(o);

                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { o.ToString() });

                    execWEBServive = true;
                }
                catch (Exception ex)
                {
                    execWEBServive = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))  //Nao pode consultar
                        {
                            tipoService.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoService.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe,
                                                    new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000));
                }

                if (execWEBServive)
                    break;
            }

            return execWEBServive;
        }

        /// <summary>
        /// Parses a send reply given as XML text and returns what EnviarLoteRpsResposta returns,
        /// also keeping it in XmlRetorno. The protocol and batch number read by ref are dropped.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 ret = new RetornoXMLAbrasf001();
            XmlRetorno = ret.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Leitura do protocolo retornado.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // tipoService is taken outside the try so the catch can still report to servicoNFe. As
            // a result, a null servicoNFe throws to the caller instead of being caught.
            Type tipoService = servicoNFe.GetType();
            try
            {

                string arquivo = string.Empty;

                RetornoXMLAbrasf001 ret = new RetornoXMLAbrasf001();
                // ConsultaLoteRpsResposta may fill arquivo. When it does, that text goes to
                // XMLNFeRetorno in place of the returned value, while the method still returns
                // XmlRetorno.
                XmlRetorno = ret.ConsultaLoteRpsResposta(retorno, ref arquivo);

                if (!string.IsNullOrEmpty(arquivo))
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { arquivo });
                else
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);

                // Any parse or reflection failure is reported as this fixed error fragment, both
                // to servicoNFe and to the caller.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }


        /// <summary>
        /// Parses a cancellation reply the same way. Here tipoService is taken inside the try, so a
        /// null servicoNFe or any other failure becomes an error fragment carrying the exception
        /// message, and servicoNFe is not updated.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {

                string arquivo = string.Empty;

                RetornoXMLAbrasf001 ret = new RetornoXMLAbrasf001();
                XmlRetorno = ret.CancelarNfseResposta(retorno, ref arquivo);
                Type tipoService = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(arquivo))
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { arquivo });
                else
                    tipoService.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });

            }
            catch (Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// The reply is upper-cased before the search, so lower-case forms such as
        /// "&lt;Codigo&gt;e10&lt;/Codigo&gt;" also match; a null retorno throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

        /// <summary>
        /// Método responsável por preencher a pasta Log/Envio Prefeitura
        /// com os arquivos XML que foi enviados para Prefeitura.
        /// <param name="xml">XML, um documento XML</param>
        /// <param name="nomeArquivoEnvio">Arquivo de nota</param>
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast means only a RecepcionarLoteRps request can be passed; any other object
            // throws InvalidCastException.
            string strEnvio = APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml((RecepcionarLoteRps)xml).OuterXml;

            // The log name is made by passing nomeArquivoEnvio and EXT_NFCE_ENV + ".XML" to
            // ExtraiNomeArq, then appending "-NFCE-ENV-TRANSF.XML", inside
            // PastaEnviadoProcessamento.
            string arqLogPrefeitura = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\"
                                    + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            // The file is created, passed to GravaBackup and deleted right away, so it does not
            // stay in PastaEnviadoProcessamento.
            OperacoesArquivo.CriaArquivo(arqLogPrefeitura, strEnvio);
            OperacoesArquivo.GravaBackup(arqLogPrefeitura, "");
            OperacoesArquivo.Deleta(arqLogPrefeitura);

            LogApp.WriteMsg("Enviando XML: " + strEnvio);
        }
    }
}
