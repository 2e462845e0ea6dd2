/*
 * Sends NFS-e requests (submit a signed RPS batch, query batch status, query by RPS, fetch a
 * batch, cancel) to the municipal web service and reads the replies back. Each operation builds
 * its request XML with MontaXMLAbrasf002, gets a client object from OperacoesWSNFSeFact, and sets
 * certificate, proxy and timeout on it. It then calls the remote method by name through reflection
 * inside a retry loop and hands the reply to the caller's service object through its XMLNFeRetorno
 * property. ConsultaLote depends on SituacaoLote running first, since the consultaLote field it
 * sets decides whether the batch is fetched.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Operations class for the Recife service; every remote call and every write to the caller's
    /// service object goes through Type.InvokeMember, so member names are checked only at run time.
    /// </summary>
    public class OperacoesNFSeRecife : OperacoesNFSe
    {
        /// <summary>
        /// Request XML of the last operation; each operation overwrites it, and it is then reused
        /// as the argument of every retry attempt.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply, set by the Le* readers and returned by them.
        /// </summary>
        private string XmlRetorno = string.Empty;
        /// <summary>
        /// Set to true by SituacaoLote when the status reply carries situation "3" or "4", and read
        /// by ConsultaLote to decide whether to fetch the batch; no shown code sets it back to
        /// false.
        /// </summary>
        private bool consultaLote = false;

        #region OPERAÇÕES NFSe - RECEPCAO LOTE RPS
        /// <summary>
        /// Informa server para envio Autorização NF-e
        /// </summary>
        /// <param name="servicoNFe"></param>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Montagem do XML
            MontaXMLAbrasf002 enviaNota = new MontaXMLAbrasf002(docto);
            // Builds the unsigned EnviarLoteRpsEnvio document; it is signed below, and the signed
            // text replaces it.
            XmlEnvio = enviaNota.EnviarLoteRpsEnvio();

            //salva o xml
            Random rnd = new Random(System.DateTime.Now.Millisecond);
            // The random suffix keeps concurrent signings in the same folder from sharing a file,
            // e.g. "AssinandoNFSe.tmp" + 1804289383.
            string path = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(path, XmlEnvio);
            // Signing works on a file, so the XML is written out, signed in place, read back into
            // XmlEnvio and the temporary file deleted.
            Assinatura.AssinaXml(path, false);
            StreamReader sr = new StreamReader(path);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            // Any exception before this point (writing, signing, reading) leaves the temporary
            // file behind and escapes without the retry or pending-file handling below.
            OperacoesArquivo.Deleta(path);
            
            // Stays false if the loop never runs, e.g. when Tentativas is "0".
            bool retorno = false;

            //Chamando metodo do webservice
            object server = null;
            object wsheader = null;
            OperacoesWSNFSeFact wSfactory = new OperacoesWSNFSeFact();
            // The factory fills both ref arguments; only server is used afterwards, and a null
            // server would fail at GetType on the next line.
            wSfactory.RecepcaoLote(ref server, ref wsheader);

            Type tipo = server.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            // Applies the certificate to the client before any call is made on it.
            Certificado.RelacionarCertObj(server);

            // Exact, case-sensitive comparison: "sim" or " SIM" leaves the proxy unset.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipo.InvokeMember("Proxy", BindingFlags.SetProperty, null, server, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao holds seconds; the client's Timeout is set in milliseconds, so "30"
            // gives 30000.
            int timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipo.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, server, new object[] { timeout });

            string XmlDados = string.Empty;
            string retorno2 = string.Empty;
            // Reads XMLNFeDados from the caller's object; it is passed to GeraXmlPrefeitura as the
            // name from which the copy's file name is derived.
            XmlDados = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            //Gera o arquivo para a prefeitura ao enviar a NF-e
            GeraXmlPrefeitura(XmlEnvio, XmlDados);

            // Tries up to Tentativas times. With "3", attempts 1 and 2 sleep Intervalo seconds
            // after a failure, and attempt 3 logs, records a pending file and rethrows.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The thrown message starts with the text that the catch block looks for, so a
                    // lost connection is routed to XmlPendenciaInternetNFSe rather than
                    // XmlPendenciaEnvioNFSe.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    // Passes the signed XML as the single argument of the remote method and
                    // expects a string reply; a non-string reply fails the cast and counts as a
                    // failed attempt.
                    retorno2 = (string)tipo.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, server, new object[] { XmlEnvio });

                    // The raw reply goes to the caller's object unparsed; LeReciboEnvio does the
                    // parsing later.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno2 });

                    //Retorna para o metodo
                    retorno = true;
                   
                }
                catch (Exception e)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        #region Gera importação da Nota para Expurgar o Erro

                        // ToUpper makes the match case-insensitive; any other failure, including
                        // faults raised by the service, is recorded as a send pending item.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Both file-name arguments get ".XML" appended here, so callers pass
                            // names without that extension.
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // InvokeMember wraps exceptions thrown inside the target in
                        // TargetInvocationException, so the inner message is the one that carries
                        // the real cause; only the message survives, not the type or stack.
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                        #endregion
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Leaves the loop on the first successful attempt; after a failed attempt that was
                // not the last, the loop continues.
                if (retorno == true)
                    break;
            }

            return retorno;
        } 
        #endregion

        #region OPERAÇÕES NFSe - OBTER SITUAÇÃO LOTE RPS

        /// <summary>
        /// Informa server para enviar Solicitação de Consulta Situação do Lote RPS
        /// </summary>
        /// <param name="servicoNFe"></param>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Leitura XML de Retorno da nota enviada recentemente
            XmlDocument xml = new XmlDocument();
            // arqRetorno must be the stored reply of the batch submission, since the protocol is
            // taken from it.
            xml.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 retornoNfse = new RetornoXMLAbrasf001();
            // Only protocolo is used; numeroLote and the parsed return value are discarded.
            retornoNfse.EnviarLoteRpsResposta(xml.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf002 enviaNota = new MontaXMLAbrasf002(docto);
            XmlEnvio = enviaNota.ConsultarSituacaoLoteRpsEnvio(protocolo);

            //Chamando metodo do WebService
            object server = null;
            object wsheader = null;
            OperacoesWSNFSeFact wsFactory = new OperacoesWSNFSeFact();
            // Uses the factory's SituacaoLote client, as ConsultaLote does, while ConsultaNFSe_RPS
            // and CancelaNFSe use its RecepcaoLote client.
            wsFactory.SituacaoLote(ref server, ref wsheader);

            Type tipo = server.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(server);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipo.InvokeMember("Proxy", BindingFlags.SetProperty, null, server, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipo.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, server, new object[] { timeout });
            string retorno2 = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    retorno2 = (string)tipo.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod,
                        null, server, new object[] { XmlEnvio });

                    #region VALIDA FLAG DE RETORNO
                    string situacao = string.Empty;
                    // The parser returns the reply text to store and reports the batch situation
                    // code through the ref argument.
                    retorno2 = retornoNfse.ConsultarSituacaoLoteRpsResposta(retorno2, ref situacao);
                    // Situation "2" waits and consumes an attempt; "3" and "4" mark the batch for
                    // ConsultaLote and return without touching XMLNFeRetorno; any other code
                    // stores the reply and returns. If every attempt sees "2", the loop ends with
                    // nothing stored and consultaLote left unchanged.
                    switch (situacao)
                    {
                        case "2":
                            // Waits Intervalo seconds before polling again; continue moves on to
                            // the next attempt.
                            System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                            continue;
                        case "3":
                            consultaLote = true;
                            return;
                        case "4":
                            consultaLote = true;
                            return;
                        default:
                            tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno2 });
                            return;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        #region Gera importação da Nota para Expurgar o Erro

                        // Any failure on the last attempt, connection or otherwise, is recorded as
                        // a return pending item.
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                        #endregion
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Informa server para verificar situação do Lote
        /// </summary>
        /// <param name="servicoNFe"></param>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Stays false if the loop never runs.
            bool retorno = false;

            //Montagem do XML
            MontaXMLAbrasf002 enviaNota = new MontaXMLAbrasf002(docto);
            // The RPS query is built from the document alone and, unlike the batch and
            // cancellation requests, is sent unsigned.
            XmlEnvio = enviaNota.ConsultarNfseRpsEnvio();

            //Chamando metodo do WebService
            object server = null;
            object wsheader = null;
            OperacoesWSNFSeFact wsFactory = new OperacoesWSNFSeFact();
            wsFactory.RecepcaoLote(ref server, ref wsheader);

            Type tipo = server.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(server);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipo.InvokeMember("Proxy", BindingFlags.SetProperty, null, server, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipo.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, server, new object[] { timeout });
            //executa o envio
            string retorno2 = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // Logs the full request XML on every attempt.
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);

                    // Sends the query to ConsultarNfsePorRps; the reply goes unparsed to the
                    // caller's object.
                    retorno2 = (string)tipo.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, 
                                                                                server, new object[] { XmlEnvio });

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno2 });
                    retorno = true;
                }
                catch (Exception e)
                {
                    retorno = false;
                    // Unlike the other operations, the last failed attempt here writes no pending
                    // file before rethrowing.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (retorno == true)
                    break;
            }

            return retorno;
        } 
        #endregion

        #region CONSULTA LOTE RPS - PREFEITURA
        /// <summary>
        /// Fetches the processed batch, but only when SituacaoLote reports situation "3" or "4";
        /// otherwise it returns quietly, keeping whatever SituacaoLote stored.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Must run first: it sets consultaLote and may throw after recording a return pending
            // item.
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if (consultaLote == false)
                return;

            //Leitura XML de Retorno da nota enviada recentemente
            XmlDocument xml = new XmlDocument();
            // Reads the submission reply again to get the protocol, the same way SituacaoLote
            // does.
            xml.Load(arqRetorno);
            
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 retornoNfse = new RetornoXMLAbrasf001();
            retornoNfse.EnviarLoteRpsResposta(xml.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf002 enviaNota = new MontaXMLAbrasf002(docto);
            // Builds the batch fetch request from the protocol; it is sent unsigned.
            XmlEnvio = enviaNota.ConsultarLoteRps(protocolo);

            //Chamando metodo do WebService
            object server = null;
            object wsheader = null;
            OperacoesWSNFSeFact wsFactory = new OperacoesWSNFSeFact();
            wsFactory.SituacaoLote(ref server, ref wsheader);

            Type tipo = server.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();
            Certificado.RelacionarCertObj(server);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipo.InvokeMember("Proxy", BindingFlags.SetProperty, null, server, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipo.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, server, new object[] { timeout });
            //executa o envio
            
            string retorno2 = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    retorno2 = (string)tipo.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod,
                        null, server, new object[] { XmlEnvio });
                    // Stores the raw batch reply; LeReciboConsultaLote can then extract the NFS-e
                    // list from it.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno2 });
                }
                catch (Exception e)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        #region Gera importação da Nota para Expurgar o Erro

                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                        #endregion
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        // Retries only after a failure; a successful attempt falls through to the
                        // break below.
                        continue;
                    }
                }
                // Reached only when the attempt succeeded, so a single successful call ends the
                // loop.
                break;
            }
        } 
        #endregion

        #region OPERAÇÕES NFSe - CANCELAMENTO NFSe
        /// <summary>
        /// Informa server para envio Cancelamento NF-e
        /// </summary>
        /// <param name="servicoNFe"></param>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //Montagem do XML
            MontaXMLAbrasf002 enviaNota = new MontaXMLAbrasf002(docto);
            // The cancellation document is signed through a temporary file, the same way as the
            // batch.
            XmlEnvio = enviaNota.CancelarNfseEnvio();

            //salva o xml
            Random rnd = new Random(System.DateTime.Now.Millisecond);
            string path = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(path, XmlEnvio);
            Assinatura.AssinaXml(path, false);
            StreamReader sr = new StreamReader(path);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(path);

            bool retorno = false;

            //Chamando metodo do webservice
            object server = null;
            object wsheader = null;
            OperacoesWSNFSeFact wSfactory = new OperacoesWSNFSeFact();
            // Takes its client from the factory's RecepcaoLote, the same one used for batch
            // submission.
            wSfactory.RecepcaoLote(ref server, ref wsheader);

            Type tipo = server.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(server);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipo.InvokeMember("Proxy", BindingFlags.SetProperty, null, server, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipo.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, server, new object[] { timeout });

            string retorno2 = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    // Calls CancelarNfse with the signed XML; the reply is stored raw and parsed
                    // by LeRetornoCancelamento.
                    retorno2 = (string)tipo.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, server, new object[] { XmlEnvio });

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno2 });
                    retorno = true;
                }
                catch (Exception e)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        #region Gera importação da Nota para Expurgar o Erro

                        // As in RecepcaoLote, a lost connection is recorded as an internet pending
                        // item and anything else as a send pending item.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                        #endregion
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Stops after the first successful cancellation attempt.
                if (retorno == true)
                    break;
            }

            return retorno;
        } 
        #endregion

        #region OPERAÇÕES NFSe - LÊ RETORNOS E RETORNA STRING
        /// <summary>
        /// Faz a leitura do Recibo de Envio e guarda em uma string
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 retornoNfse = new RetornoXMLAbrasf001();
            // Parses a batch submission reply into the string that is returned; the lot number and
            // protocol it extracts are discarded.
            XmlRetorno = retornoNfse.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Faz a leitura da consulta e guarda em uma string
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // Resolved before the try so that the catch block can still write the fixed error
            // reply to the caller's object.
            Type tipoServicoNFe = servicoNFe.GetType();

            try {
                string listanfse = string.Empty;
                RetornoXMLAbrasf001 retornoNfse = new RetornoXMLAbrasf001();
                // The parser returns the reply to log and return, and reports the issued NFS-e
                // list through listanfse.
                XmlRetorno = retornoNfse.ConsultaLoteRpsResposta(retorno, ref listanfse);

                // The caller's object gets the NFS-e list when one was found, and otherwise the
                // parsed reply (for example an error message).
                if (!string.IsNullOrEmpty(listanfse))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { listanfse });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

            }
            catch(Exception e) {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + e.Message);
                // Any parsing failure is turned into a fixed error fragment with code 200 instead
                // of an exception, so callers always get a string.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Faz a leitura do Recibo Cancelamento e verifica se foi com sucesso, retorna o retorno inteiro ou gera uma mensagem de erro.
        /// </summary>
        /// <returns></returns>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string xmlNota = string.Empty;
                RetornoXMLAbrasf001 retornoNfse = new RetornoXMLAbrasf001();
                // Parses the cancellation reply; xmlNota comes back filled when the reply carries
                // the cancelled note.
                XmlRetorno = retornoNfse.CancelarNfseResposta(retorno, ref xmlNota);

                // Looked up inside the try, so a null servicoNFe ends in the catch below.
                Type tipoServicoNFe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(xmlNota))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlNota });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            
            }
            catch (Exception e)
            {
                // On failure the exception message is wrapped in the same Erro/DescErro fragment,
                // and XMLNFeRetorno is not updated.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }

            return XmlRetorno;
        } 
        #endregion

        #region GERAL
        /// <summary>
        /// Returns true when the reply contains an element whose whole content is E10, e.g.
        /// "&lt;Codigo&gt;E10&lt;/Codigo&gt;", or the text "RPS JÁ INFORMADO" in any letter case; a
        /// null reply throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

        /// <summary>
        /// Writes the XML under a name derived from nomeArquivoEnvio, keeps a backup copy and
        /// deletes the working file, so only the backup remains.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            #region Gera XML para a prefeitura

            string strNFe = xml.ToString();
            // ExtraiNomeArq gets the name and the extension EXT_NFCE_ENV + ".XML"; the result ends
            // with "-NFCE-ENV-TRANSF.XML" in PastaEnviadoProcessamento.
            string arquivoNome_prefeitura = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" +
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
                "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arquivoNome_prefeitura, strNFe);
            // The backup is taken before the delete that follows, so reversing these two calls
            // would lose the copy.
            OperacoesArquivo.GravaBackup(arquivoNome_prefeitura, "");

            OperacoesArquivo.Deleta(arquivoNome_prefeitura);

            // Logs the full request text, which includes the signature when called from
            // RecepcaoLote.
            LogApp.WriteMsg("Enviando XML: " + xml);
            #endregion Gera XML para a prefeitura
        }
        #endregion
    }
}
