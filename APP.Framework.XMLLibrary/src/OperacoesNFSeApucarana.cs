/*
 * Sends NFS-e lots, queries and cancellations to a city web service that offers a single Execute
 * call, chosen by an operation code, and reads its replies. Each sending method builds its XML
 * with MontaXMLISSOnline and gets a client object from OperacoesWSNFSeFact. It then sets that
 * client's proxy and timeout by reflection and calls Execute up to the configured number of
 * attempts, sleeping between failures. The caller's service object is also reached only by
 * reflection: its XMLNFeDados names the backup file, the raw reply is written to its
 * XMLNFeRetorno, and some methods call one of its XmlPendencia methods on the final failure before
 * the error is rethrown. LeReciboConsultaLote and LeRetornoCancelamento parse a reply with
 * RetornoXMLISSOnline and write the chosen result back to XMLNFeRetorno.
 */
using System;
using System.Linq;
using System.Reflection;


using APP.Database.XMLDatabase;
using APP.Framework.NfceWebServices;
using APP.Framework.ModeloNFSe;







using System.Threading;



namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Keeps the credentials and the last XML built or parsed in instance fields that every
    /// operation overwrites, so an instance holds only the state of its most recent call.
    /// </summary>
    public class OperacoesNFSeApucarana : OperacoesNFSe
    {
        /// <summary>
        /// Replaced by each sending method with the XML it built, and reused unchanged for every
        /// retry of that call.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Set by the Le* methods and returned by them; it stays in place between calls.
        /// </summary>
        private string XmlRetorno = string.Empty;
        /// <summary>
        /// Computed once from the configured city password when the instance is created and sent
        /// instead of the plain password on every Execute, so a later change to SenhaPrefeitura is
        /// not seen by an existing instance.
        /// </summary>
        private string Senha = MD5Apucarana.GetMD5Hash(ConfiguracaoEmpresa.SenhaPrefeitura);
        /// <summary>
        /// Sent as the user argument of every Execute call; read once at construction.
        /// </summary>
        private string Usuario = ConfiguracaoEmpresa.CodPrefeitura;

        //envia DPS
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The request is built once, before the loop, so every attempt sends identical
            // content.
            MontaXMLISSOnline montaXML = new MontaXMLISSOnline(docto);
            XmlEnvio = montaXML.EnvioLoteRPS();

            // Operation code passed as the first argument of Execute: this class uses 1 here, 2
            // for cancellation and 3 for both queries, all on the same Execute call.
            sbyte metodo = 1;
            // Stays false until an attempt completes and is also the return value, so false comes
            // back if the configured attempt count is zero or less and the loop never runs.
            bool saida = false;


            object oWebService = null;
            object param = null;

            // The factory fills oWebService by reference; every later call on it goes through
            // reflection, so a client without Proxy, Timeout or Execute fails at runtime at the
            // first such call.
            OperacoesWSNFSeFact opWSFac = new OperacoesWSNFSeFact();
            opWSFac.RecepcaoLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            // The comparison is exact and case-sensitive, so only the value "SIM" turns the proxy
            // on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is in seconds; for example 30 becomes 30000 ms, the Timeout used for
            // every attempt.
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });

            string retorno = string.Empty;

            // The caller's object must expose a readable XMLNFeDados; its string form names the
            // backup file built by GeraXmlPrefeitura.
            string nomenotaenvio = Tipo_ServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            // Runs once, before any attempt, so a copy of the request is kept even when every
            // attempt fails.
            GeraXmlPrefeitura(XmlEnvio, nomenotaenvio);

            // Example: with Tentativas 3 and Intervalo 5, a failed attempt 1 or 2 waits 5 seconds;
            // a failed third attempt records the pending state and throws without waiting.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {

                    // A missing connection is turned into an exception so it takes the same retry
                    // path as a service error; its message text is what the last-attempt handler
                    // matches below.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML para Prefeitura(RecepcaoLote): " + XmlEnvio);
                    // The reply is cast to string, so a non-string result from Execute makes the
                    // cast throw, which counts as a failed attempt.
                    retorno = (string)Tipo_WebService.InvokeMember("Execute", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { metodo, Usuario, Senha, XmlEnvio });

                    LogApp.WriteMsg("Retorno da prefeitura ref. Enviando(RecepcaoLote): " + retorno);
                    // The raw, unparsed reply is handed to the caller's object; parsing is done
                    // separately by the Le* methods.
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    saida = true;
                }
                catch (Exception ex)
                {
                    saida = false;
                    LogApp.WriteMsg("OCORREU UM ERRO (RecepcaoLote): " + ex.Message + " - " + ex.InnerException);
                    // Only the final failed attempt leaves the loop by exception; earlier ones are
                    // logged and retried.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // The connectivity message thrown above is already upper case, so it
                        // matches here and goes to XmlPendenciaInternetNFSe; any other failure
                        // goes to XmlPendenciaEnvioNFSe. Both receive the two file names with
                        // ".xml" appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        else
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        // The new exception carries only a message, taken from the inner exception
                        // when there is one; the original type and stack trace are not kept.
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                // Leaves the loop on the first successful attempt.
                if (saida)
                {
                    break;
                }
            }
            return saida;
        }

        //Consulta NFSE
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Returns nothing: success shows only in the caller's XMLNFeRetorno, and failure as an
            // exception after the last attempt.
            MontaXMLISSOnline montaXML = new MontaXMLISSOnline(docto);
            XmlEnvio = montaXML.ConsultarLoteRps();

            sbyte metodo = 3;

            object oWebService = null;
            object param = null;

            OperacoesWSNFSeFact opWSFac = new OperacoesWSNFSeFact();
            opWSFac.ConsultaLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });

            string retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    
                    LogApp.WriteMsg("ENVIANDO O XML(ConsultaLote): " + XmlEnvio);
                    retorno = (string)Tipo_WebService.InvokeMember("Execute", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { metodo, Usuario, Senha, XmlEnvio });
                    LogApp.WriteMsg("RECEBENDO O XML(ConsultaLote): " + retorno);

                    // A reply saying the lot was not found is treated as the lot still being
                    // processed; throwing sends control to the catch, which waits and asks again.
                    // The phrase is checked in two spellings of its accented character, and the
                    // reply is upper-cased before each comparison.
                    if ((retorno.ToUpper().IndexOf("LOTE NÃO ENCONTRADO") > 0) || (retorno.ToUpper().IndexOf("Lote nÃ£o Encontrado".ToUpper()) > 0))
                    {
                        throw new System.Exception("Lote em processamento");
                    }



                    // Only replies that pass the not-found check reach the caller's object, so
                    // XMLNFeRetorno keeps its earlier value while the lot is still pending.
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    
                }
                catch (Exception ex)
                {
                    LogApp.WriteMsg("OCORREU UM ERRO (ConsultaLote): " + ex.Message + " - " + ex.InnerException);
                    // On the last attempt, including a last "Lote em processamento", the pending
                    // state is recorded through XmlPendenciaRetornoNFSe before the error is
                    // rethrown.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        Tipo_ServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    // Skips the break below so that the next attempt runs; an attempt without an
                    // exception falls through to the break.
                    continue;
                }
                break;
            }
        }

        //Consulta NFSE por RPS: operação 3 (consulta) com o lote e a sequência do RPS
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLISSOnline montaXML = new MontaXMLISSOnline(docto);
            // Builds the same lot query XML as ConsultaLote and sends it with the same operation
            // code 3 on Execute; the client comes from the factory's ConsultaNFSe_RPS instead.
            XmlEnvio = montaXML.ConsultarLoteRps();

            sbyte metodo = 3;
            bool saida = false;

            object oWebService = null;
            object param = null;

            OperacoesWSNFSeFact opWSFac = new OperacoesWSNFSeFact();
            opWSFac.ConsultaNFSe_RPS(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });

            string retorno = string.Empty;

            // Unlike ConsultaLote, any reply is accepted and stored without a not-found check, and
            // the final failure is rethrown without calling any pending method.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("ENVIANDO O XML(ConsultaNFSe_RPS): " + XmlEnvio);
                    retorno = (string)Tipo_WebService.InvokeMember("Execute", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { metodo, Usuario, Senha, XmlEnvio });
                    LogApp.WriteMsg("RECEBENDO O XML(ConsultaNFSe_RPS): " + retorno);

                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    saida = true;
                }
                catch (Exception ex)
                {
                    saida = false;
                    LogApp.WriteMsg("OCORREU UM ERRO (ConsultaNFSe_RPS): " + ex.Message + " - " + ex.InnerException);
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (saida)
                {
                    break;
                }
            }
            return saida;
        }

        //Solicitar Cancelamento
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLISSOnline montaXML = new MontaXMLISSOnline(docto);
            // The cancellation request is sent with operation code 2 through a client taken from
            // the factory's RecepcaoLote, the same one used for sending.
            XmlEnvio = montaXML.CancelarNfseEnvio();

            sbyte metodo = 2;
            bool saida = false;

            object oWebService = null;
            object param = null;



            OperacoesWSNFSeFact opWSFac = new OperacoesWSNFSeFact();
            opWSFac.RecepcaoLote(ref oWebService, ref param);

            Type Tipo_WebService = oWebService.GetType();
            Type Tipo_ServicoNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                Tipo_WebService.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, oWebService, new Object[] { Proxy.DefinirProxy() });
            }
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            Tipo_WebService.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, oWebService, new object[] { milissegundos });

            string retorno = string.Empty;

            // Retry, pending and rethrow handling matches RecepcaoLote, except that no backup copy
            // of the request is written first.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new System.Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("ENVIANDO O XML (CancelaNFSe): " + XmlEnvio);
                    retorno = (string)Tipo_WebService.InvokeMember("Execute", System.Reflection.BindingFlags.InvokeMethod, null, oWebService, new Object[] { metodo, Usuario, Senha, XmlEnvio });

                    LogApp.WriteMsg("RETORNO DO XML (CancelaNFSe): " + retorno);
                    // Stores the raw cancellation reply; LeRetornoCancelamento parses it.
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    saida = true;
                }
                catch (Exception ex)
                {
                    saida = false;
                    LogApp.WriteMsg("OCORREU UM ERRO (CancelaNFSe): " + ex.Message + " - " + ex.InnerException);
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        else
                        {
                            Tipo_ServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        }
                        if (ex.InnerException == null)
                        {
                            throw new System.Exception(ex.Message);
                        }
                        throw new System.Exception(ex.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (saida)
                {
                    break;
                }
            }
            return saida;


        }

        //Ler Retorno Envio Lote
        public string LeReciboEnvio(string retorno)
        {
            string pretorno = string.Empty;

            RetornoXMLISSOnline retornoXml = new RetornoXMLISSOnline();
            // The parser also fills pretorno by reference; here only its return value is cached in
            // XmlRetorno and returned, and the caller's object is not touched.
            XmlRetorno = retornoXml.EnviarLoteRpsResposta(retorno, ref pretorno);
            
            LogApp.WriteMsg("RETORNO DO XML (LeReciboEnvio): " + XmlRetorno);

            return XmlRetorno;
        }

        //Ler Retorno Consulta Lote
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type Tipo_ServicoNFe = servicoNFe.GetType();
            try
            {
                string pretorno = string.Empty;

                RetornoXMLISSOnline retornoXml = new RetornoXMLISSOnline();
                
                // The parser returns a result and may fill pretorno by reference; when pretorno
                // has text it becomes XMLNFeRetorno instead, but the method still returns the
                // parsed result.
                XmlRetorno = retornoXml.ConsultaLoteRpsResposta(retorno, ref pretorno);

                if (!string.IsNullOrEmpty(pretorno))
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { pretorno });
                }
                else
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
               
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception e)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + e.Message);
                // Any failure is swallowed: a fixed error fragment with code 200 is both stored in
                // XMLNFeRetorno and returned, so callers get a string rather than an exception.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            





            return XmlRetorno;
        }

        //Ler retorno cancelamento lote
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            string pretorno = string.Empty;

            try
            {
                RetornoXMLISSOnline retornoXml = new RetornoXMLISSOnline();

                // When the parser fills pretorno, that text takes precedence over the parsed
                // result as XMLNFeRetorno, as in LeReciboConsultaLote.
                XmlRetorno = retornoXml.CancelarNfseResposta(retorno, ref pretorno);

                Type Tipo_ServicoNFe = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(pretorno))
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { pretorno });
                }
                else
                {
                    Tipo_ServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("RETORNO DO XML(LeRetornoCancelamento): " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("OCORREU UM ERRO (LeRetornoCancelamento): " + ex.Message + " - " + ex.InnerException);
                // On failure the fragment carries the exception message and is only returned;
                // XMLNFeRetorno keeps whatever it held.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            
            return XmlRetorno;
        }

        /// <summary>
        /// Returns false for every input; the reply is not examined.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        /// <summary>
        /// Writes the request to a temporary file in PastaEnviadoProcessamento, named from the
        /// document's file name plus "-NFCE-ENV-TRANSF.XML", passes it to GravaBackup and then
        /// deletes it. The file exists only between creation and deletion, so GravaBackup has to
        /// run in between.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string grvStrEnvio = xml.ToString();

            string arquivoTmpNota = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arquivoTmpNota, grvStrEnvio);

            OperacoesArquivo.GravaBackup(arquivoTmpNota, string.Empty);

            OperacoesArquivo.Deleta(arquivoTmpNota);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
