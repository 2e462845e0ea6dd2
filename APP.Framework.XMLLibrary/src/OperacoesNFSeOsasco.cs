/*
 * Runs the Osasco NFS-e operations: issuing and cancelling notes, querying by RPS, and reading the
 * service's replies into status strings and XML fragments. Requests are built by MontaXMLEissnfe,
 * sent through a service object supplied by OperacoesWSNFSeFact, and parsed by RetornoXMLEissnfe.
 * Results reach the caller by setting XMLNFeRetorno on its servicoNFe object through reflection.
 * Failures are recorded by calling that object's XmlPendencia* methods with the send and return
 * file names plus ".XML". Each network operation sets the certificate, the optional proxy and the
 * timeout, then retries up to Tentativas times.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Security;
using System.Reflection;
using System.Windows.Forms;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Osasco;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{    
    public class OperacoesNFSeOsasco : OperacoesNFSe
    {
        #region Base
        #region Classes
        /// <summary>
        /// Its Encoding reports UTF-8, so an XML writer over it declares utf-8 instead of
        /// StringWriter's default UTF-16.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding =>Encoding.UTF8; 
        }
        #endregion
        #region Variáveis/Propriedades
        private bool consultaLote = false;
        private string XmlEnvio = string.Empty;
        private string XmlRetorno = string.Empty;
        #endregion
        /// <summary>
        /// Envio NFS
        /// </summary>
        /// <param name="docto"></param>
        /// <returns></returns>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The request is built once, before the loop, so every attempt sends the same object.
            MontaXMLEissnfe xmlEissnfe = new MontaXMLEissnfe(docto);    
            EmissaoNotaFiscalRequest emissaoNFS = xmlEissnfe.EmissaoNotaFiscalRequest();

            bool notaAutorizada = false;
            object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            // The factory fills servico by reference. Its members and those of servicoNFe are
            // reached by name through reflection, so renaming Proxy, Timeout, Emitir,
            // XMLNFeRetorno or the XmlPendencia* methods breaks only at run time.
            factory.RecepcaoLote(ref servico , ref cabecMsg );
            Type TSvc = servico.GetType();
            Type TSvcNfe = servicoNFe.GetType();

            // The certificate is attached before any call.
            Certificado.RelacionarCertObj(servico);
            // The proxy is set only when UtilizaProxy is exactly "SIM", compared case-sensitively.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TSvc.InvokeMember("Proxy", BindingFlags.SetProperty,
                     null, servico, new object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is in seconds and Timeout takes milliseconds, so 30 becomes 30000.
            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            TSvc.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });
            string xmlarq = TSvcNfe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            
            // Example with Tentativas = 3 and Intervalo = 5: failures on attempts 1 and 2 each
            // wait 5 seconds, and a failure on attempt 3 records a pending file and throws. The
            // first success breaks out. If Tentativas is 0 or less, the loop never runs and false
            // is returned.
            for (var i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The offline case throws inside the try so it follows the same retry path.
                    // Its message text is what later selects the internet-pending routine.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }                    

                    // The access key is masked in the logged request. The logged response is
                    // written as received.
                    LogApp.WriteMsg("-------------------Enviando XML: " + OcultaChave(AuxiliarNFSe.SerializeXml(emissaoNFS).OuterXml));
                    // InvokeMember wraps anything Emitir throws in a TargetInvocationException,
                    // which is why the final rethrow prefers InnerException's message.
                    string emissaoRetorno = AuxiliarNFSe.SerializeXml(
                                (EmissaoNotaFiscalResponse)TSvc.InvokeMember("Emitir", BindingFlags.InvokeMethod, null, servico, new object[] { emissaoNFS })).OuterXml;
                    LogApp.WriteMsg("Retorno do Enviando XML: " + emissaoRetorno);

                    // The serialized reply stored in XMLNFeRetorno is how the caller receives the
                    // result. The true returned below only means the call completed, not that the
                    // note was accepted.
                    TSvcNfe.InvokeMember("XMLNFeRetorno"
                                        , BindingFlags.SetProperty
                                        , null
                                        , servicoNFe
                                        , new object[] { emissaoRetorno });                        
                    notaAutorizada = true;
                }
                catch (Exception ex)
                {
                    notaAutorizada = false;
                    // Only the last attempt logs and escalates. Earlier failures fall through to
                    // the sleep and retry.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.Message);
                        }
                        if (ex.InnerException != null && ex.InnerException.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.InnerException.Message);
                        }

                        // The message is upper-cased and searched for the text thrown above. A
                        // lost connection goes to XmlPendenciaInternetNFSe and any other error to
                        // XmlPendenciaEnvioNFSe.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            TSvcNfe.InvokeMember("XmlPendenciaInternetNFSe",
                                        BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            TSvcNfe.InvokeMember("XmlPendenciaEnvioNFSe",
                                        BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The new exception carries only a message, the inner one when present, so
                        // callers see the service's own error text rather than the reflection
                        // wrapper.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }

                    }

                    // Intervalo is in seconds, and the sleep blocks the calling thread between
                    // attempts.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (notaAutorizada)
                {
                    break;
                }
            }

            return notaAutorizada;
        }
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Sends an issue request built from the document through the object the factory
            // returns for RPS queries. The reply is serialized as a one-element list into
            // XMLNFeRetorno.
            MontaXMLEissnfe xmlEissnfe = new MontaXMLEissnfe(docto);    
                EmissaoNotaFiscalRequest nfsa = xmlEissnfe.EmissaoNotaFiscalRequest();
                            
                object servico = null, cabecMsg = null;

                OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
                factory.ConsultaNFSe_RPS(ref servico, ref cabecMsg);
                Type TSvc = servico.GetType();
                Type TSvcNfe = servicoNFe.GetType();


                Certificado.RelacionarCertObj(servico);
                if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                {
                    TSvc.InvokeMember("Proxy", BindingFlags.SetProperty,
                         null, servico, new object[] { Proxy.DefinirProxy() });
                }
                int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
                TSvc.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });

                for (var i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
                {
                    try
                    {
                        if (!InternetCs.IsConnectedToInternet())
                        {
                            throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                        }
                        EmissaoNotaFiscalResponse emissaoRetorno = (EmissaoNotaFiscalResponse)TSvc.InvokeMember("EmissaoNotaFiscalResponse", BindingFlags.InvokeMethod, null, servico, new object[] { nfsa });
                        

                        TSvcNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { AuxiliarNFSe.SerializeXml<EmissaoNotaFiscalResponse>(new List<EmissaoNotaFiscalResponse>() { emissaoRetorno }).OuterXml });
                        // Success leaves the loop directly; this method keeps no status flag.
                        break;
                       
                    }
                    catch (Exception ex)
                    {
                        if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                            if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            {
                               TSvcNfe.InvokeMember("XmlPendenciaInternetNFSe",
                                            BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }); 
                            }
                            else
                            {
                                // Non-connection failures here are recorded with
                                // XmlPendenciaRetornoNFSe rather than the send-pending routine
                                // used by issue and cancel.
                                TSvcNfe.InvokeMember("XmlPendenciaRetornoNFSe",
                                            BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                    
                }
                                
            // Reached whenever no exception escaped, including when Tentativas is 0 and nothing
            // was sent.
            return true;
        }        
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Makes no web-service call. It loads the return file and passes its XML text
            // unchanged to XMLNFeRetorno; Load throws if the file is absent or not well-formed.
            XmlDocument XML = new XmlDocument();
            XML.Load(arqRetorno);
            Type TSvcNfe = servicoNFe.GetType();
            TSvcNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XML.OuterXml });
        }
        /// <summary>
        /// Cancela NFSe
        /// </summary>
        /// <param name="docto"></param>
        /// <returns></returns>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Follows the same retry, logging and pending-file flow as RecepcaoLote, but sends a
            // CancelamentoNotaFiscalRequest through Cancelar.
            MontaXMLEissnfe xmlEissnfe = new MontaXMLEissnfe(docto);            
            CancelamentoNotaFiscalRequest cancelamentoNFSe = xmlEissnfe.CancelamentoNotaFiscalRequest();
            bool cancelaAutorizada = false;
            object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact factory = new OperacoesWSNFSeFact();
            factory.RecepcaoLote(ref servico, ref cabecMsg);
            Type TSvc = servico.GetType();
            Type TSvcNfe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TSvc.InvokeMember("Proxy", BindingFlags.SetProperty,
                     null, servico, new object[] { Proxy.DefinirProxy() });
            }
            int aguardaConexao = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            TSvc.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });
            for (var i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg("-------------------Enviando XML: " + OcultaChave(AuxiliarNFSe.SerializeXml(cancelamentoNFSe).OuterXml));
                    string cancelaRetorno = AuxiliarNFSe.SerializeXml(
                                (CancelamentoNotaFiscalResponse)TSvc.InvokeMember("Cancelar", BindingFlags.InvokeMethod, null, servico, new object[] { cancelamentoNFSe })).OuterXml;
                    LogApp.WriteMsg("Retorno do Enviando XML: " + cancelaRetorno);

                    TSvcNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { cancelaRetorno });

                    // True only means Cancelar returned. Whether the cancellation was accepted is
                    // decided when LeRetornoCancelamento parses the reply.
                    cancelaAutorizada = true;
                }
                catch (Exception ex)
                {
                    cancelaAutorizada = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            TSvcNfe.InvokeMember("XmlPendenciaInternetNFSe",
                                        BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            TSvcNfe.InvokeMember("XmlPendenciaEnvioNFSe",
                                        BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                if (cancelaAutorizada)
                {
                    break;
                }
            }

            return cancelaAutorizada;
        }
        #endregion
        #region Métodos
        /// <summary>
        /// Método Lê Resposta do WebService de Recepção do Lote
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeReciboEnvio(string retorno)
        {
            var sAviso = string.Empty;
            var retEnvioLote = new RetornoXMLEissnfe();
           // Returns "103|" plus nfse and autorizacao tags when the reply's Erro is false,
           // otherwise "200|" plus an error fragment. Parse errors reach the caller.
           return retEnvioLote.GerarNfseResposta(retorno);
        }
        /// <summary>
        /// Método Lê Resposta do WebService de Consulta do Lote
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type TSvcNfe = servicoNFe.GetType();
            try
            {
                // ConsultaLoteResposta returns the status ("100" or "200|") and fills
                // notaAutorizada with the fragment. That fragment goes to XMLNFeRetorno, and the
                // status goes there only if the fragment is empty.
                string notaAutorizada = string.Empty;
                 var retConsultaLote = new RetornoXMLEissnfe();
                XmlRetorno = retConsultaLote.ConsultaLoteResposta(retorno, ref notaAutorizada);
                if (!string.IsNullOrEmpty(notaAutorizada))
                {
                    TSvcNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { notaAutorizada });
                }
                else
                {
                    TSvcNfe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // Any failure, in parsing or in the reflection call, turns the result into a plain
                // "200".
                XmlRetorno = "200";
            }
            return XmlRetorno;
        }
        /// <summary>
        /// Método Lê Resposta do WebService de Cancelamento da NFSe
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string cancelamento = string.Empty;
                RetornoXMLEissnfe retCancelar = new RetornoXMLEissnfe();
                // cancelamento receives either a DataCanc/autorizacao fragment or an error
                // fragment, and that fragment is what goes to XMLNFeRetorno. The returned status
                // is "100" or "200".
                XmlRetorno = retCancelar.CancelarNfseResposta(retorno, ref cancelamento);
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { cancelamento });
            }
            catch (Exception ex)
            {
                // On an exception the return value itself carries the error as an Erro/DescErro
                // fragment, with no leading status.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return XmlRetorno;
        }
        #endregion
        public bool VerificaRPSJaInformado(string retorno)
        {
           // Upper-casing the reply lets any casing of the phrase match. retorno must not be null.
           return retorno.ToUpper().Contains("RPS JÁ INFORMADO");         
        }
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            
            // xml must be an EmissaoNotaFiscalRequest; the cast throws for any other type.
            var xmlStr = AuxiliarNFSe.SerializeXml((EmissaoNotaFiscalRequest)xml).OuterXml;

            // The name comes from ExtraiNomeArq with the EXT_NFCE_ENV suffix, plus
            // "-NFCE-ENV-TRANSF.XML". The file is written, passed to GravaBackup and then deleted,
            // so only the backup and the masked log line remain.
            string arqEnvServicos = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnvServicos, xmlStr);
            OperacoesArquivo.GravaBackup(arqEnvServicos);
            OperacoesArquivo.Deleta(arqEnvServicos);
            LogApp.WriteMsg("Enviando XML: " + OcultaChave(xmlStr));
        }

        private static string OcultaChave(string xml)
        {
            // Replaces every occurrence of the company access key with eight asterisks. A null or
            // empty xml or key returns the input unchanged.
            string chave = ConfiguracaoEmpresa.CodChaveAcesso;
            if (string.IsNullOrEmpty(xml) || string.IsNullOrEmpty(chave))
            {
                return xml;
            }
            return xml.Replace(chave, "********");
        }


    }
}
