/*
 * Sends service invoices (NFS-e) to the Birigui municipal web service, polls for the processed
 * result, cancels invoices, and reads the replies back into the caller's service object.
 * RecepcaoLote and CancelaNFSe build XML from an MDoctoNFSe, sign it through a temporary file, and
 * keep a backup copy through GeraXmlPrefeitura. ConsultaLote reads its request from a file
 * instead. All three then call the web service by reflection inside a retry loop that is driven by
 * ConfiguracaoEmpresa settings. The Le* methods parse the returned XML and write the chosen result
 * to the service object's XMLNFeRetorno property.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Security.Cryptography;
using System.Net;
using System.Windows.Forms;
using APP.Framework.ModeloDistribuicao;
using APP.Framework.NfceWebServices;
using APP.Framework.HomologaWebServices;
using APP.Framework.WebServices;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every web service and service-object member is reached through InvokeMember, so a renamed
    /// member fails only at run time, as a MissingMethodException caught inside the retry loops.
    /// </summary>
    public class OperacoesNFSeBirigui : OperacoesNFSe
    {
        /// <summary>
        /// XmlEnvio and XmlRetorno are shared by all methods and overwritten by each call, so one
        /// instance must not run two operations at the same time.
        /// </summary>
        string XmlEnvio = string.Empty;
        string XmlRetorno = string.Empty;
        string XmlCabec = string.Empty;

        /// <summary>
        /// These values are computed once, when the instance is created, so a change to the
        /// prefecture password or code in the configuration affects only instances created after
        /// it.
        /// </summary>
        string Senha = HashSHA1.GeraHashSHA1(ConfiguracaoEmpresa.SenhaPrefeitura);
        string CpfUsuario = ConfiguracaoEmpresa.CodPrefeitura;
        /// <summary>
        /// Passed as the third argument of nfdEntrada in RecepcaoLote; the query and cancel calls
        /// do not send it.
        /// </summary>
        int CodCidade = 3;

        #region envio
        public Boolean RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            // The global Expect100Continue value is saved and turned off so request bodies go out
            // without a 100-Continue handshake; it is put back just before the return.
            bool expect100ContinueOriginal = ServicePointManager.Expect100Continue;
            ServicePointManager.Expect100Continue = false;

            #region recupera xml

            MontaXMLSil montaXML = new MontaXMLSil(docto);

            // tbnfd builds the unsigned XML for the invoice from docto.
            XmlEnvio = montaXML.tbnfd();

            // The seed is the current millisecond (0 to 999), and the random number only makes the
            // temporary file name unique within the processing folder.
            Random random = new Random(DateTime.Now.Millisecond);

            string arq = (ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + random.Next().ToString());
            OperacoesArquivo.CriaArquivo(arq, XmlEnvio);
            // AssinaXml signs the file in place, which is why the XML makes a round trip through
            // disk and is read back into XmlEnvio before the file is deleted.
            Assinatura.AssinaXml(arq, false);

            StreamReader sr = new StreamReader(arq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arq);

            #endregion
            
            Boolean retorno = false;

            Object objWSNFe = null;
            Object objNFe = null;
            OperacoesWSNFSeFact objClasseFabrica = new OperacoesWSNFSeFact();
            // The factory fills objWSNFe by reference with the web service client, which the rest
            // of the method handles only through reflection.
            objClasseFabrica.RecepcaoLote(ref objWSNFe, ref objNFe);

            Type tipoWSNFe = objWSNFe.GetType();
            Type tipoNFe = servicoNFe.GetType();

            #region acerta certificado a ser enviado

            // The certificate must be attached to the client before the first call, or the request
            // goes out without it.
            Certificado.RelacionarCertObj(objWSNFe);

            #endregion

            #region proxy

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao holds seconds and Timeout expects milliseconds, so a setting of "30"
            // becomes 30000.
            int timeout = ((Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000));
            tipoWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { timeout });

            #endregion
            
            #region comunica com o servidor

            String arqSaidaString = string.Empty;

            // XMLNFeDados supplies the file name from which the backup copy is named.
            String iXmlNFeDados = tipoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // A backup copy of the signed XML is stored before any sending is attempted, so it
            // exists even when every attempt fails.
            GeraXmlPrefeitura(XmlEnvio, iXmlNFeDados);

            /*** Envio *********/

            int qtdTentativas = 1;
            // Attempts run from 1 up to Tentativas; a setting of 0 or less skips the loop and the
            // method returns false without sending.
            while (qtdTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
            {
                try
                {
                    // The exact message text thrown here is matched in the catch block to record
                    // an internet-connection pending item instead of a send failure.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    // The service answer is copied to XMLNFeRetorno at once, so LeReciboEnvio can
                    // parse it later.
                    arqSaidaString = (string)tipoWSNFe.InvokeMember("nfdEntrada", BindingFlags.InvokeMethod, null, objWSNFe, new object[] { CpfUsuario, Senha, CodCidade, XmlEnvio });
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqSaidaString });


                    retorno = true;
                    break;
                }
                catch (Exception ex)
                {
                    retorno = false;
                    // Only the last attempt logs, records a pending item and throws; for example,
                    // with Tentativas 3 and Intervalo 5, the first two failures each wait 5
                    // seconds and the third throws.
                    if (qtdTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // The pending-item method receives the send and reply file names with
                        // ".xml" appended, matching names used elsewhere by the service object.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        else
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });

                        // The rethrown exception keeps only the message, preferring the inner
                        // exception's message, which is usually the SOAP or HTTP cause when the
                        // call went through reflection.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    // Intervalo is given in seconds and converted to milliseconds for Sleep.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                qtdTentativas += 1;
            }
            #endregion

            ServicePointManager.Expect100Continue = expect100ContinueOriginal;
            return retorno;
        }
        #endregion

        #region Consulta lote processado

        /// <summary>
        /// Sends the contents of the file arqRetorno to nfdSaida and stores the reply on
        /// servicoNFe; it returns nothing, so callers read the result from XMLNFeRetorno.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, string arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            bool expect100ContinueOriginal = ServicePointManager.Expect100Continue;
            ServicePointManager.Expect100Continue = false;

            // The request body is read from disk as it stands, with no signing, and placed in the
            // shared XmlEnvio field.
            StreamReader sr = new StreamReader(arqRetorno);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;

            // The query identifies the provider by its municipal registration instead of the city
            // code used when sending.
            string inscMunicipal = docto.Prestador.InscricaoMunicipal;

            Object objWSNFe = null;
            Object objNFe = null;
            OperacoesWSNFSeFact objClasseFabrica = new OperacoesWSNFSeFact();
            objClasseFabrica.ConsultaLote(ref objWSNFe, ref objNFe);

            Type tipoWSNFe = objWSNFe.GetType();
            Type tipoNFe = servicoNFe.GetType();

            #region acerta o certificado a ser utilizado

            Certificado.RelacionarCertObj(objWSNFe);
            #endregion

            #region proxy

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = ((Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000));
            tipoWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { timeout });

            #endregion

            #region Recibo do Lote

            string arqSaidaString = string.Empty;

            /*** Envio *********/

            int qtdTentativas = 1;
            while (qtdTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    // The call uses nfdSaida with the provider registration as its third argument.
                    arqSaidaString = (string)tipoWSNFe.InvokeMember("nfdSaida", BindingFlags.InvokeMethod, null, objWSNFe, new object[] { CpfUsuario, Senha, inscMunicipal, XmlEnvio });
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqSaidaString });


                    // An empty or blank reply counts as "not processed yet": it waits Intervalo
                    // seconds, spends one attempt and tries again. If every reply is blank, the
                    // loop ends without an exception and XMLNFeRetorno holds the empty reply.
                    if (arqSaidaString.Trim() == string.Empty)
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        qtdTentativas += 1;
                        // Continue skips the increment at the bottom of the loop, so each blank
                        // reply uses exactly one attempt.
                        continue;
                    }

                    break;
                }
                catch (Exception ex)
                {
                    if (qtdTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // On the last failed attempt, a query failure is recorded as a reply
                        // pending item rather than as a send or internet pending item.
                        tipoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                qtdTentativas += 1;
            }

            #endregion

            ServicePointManager.Expect100Continue = expect100ContinueOriginal;
        }
        #endregion


        #region Cancelamento
        /// <summary>
        /// Follows the same path as RecepcaoLote but builds the cancellation XML and calls
        /// nfdEntradaCancelar; it returns true once the service answers, whatever that answer says.
        /// </summary>
        public Boolean CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool expect100ContinueOriginal = ServicePointManager.Expect100Continue;
            ServicePointManager.Expect100Continue = false;

            #region recupera xml

            MontaXMLSil montaXML = new MontaXMLSil(docto);

            // nfdCancelamento builds the cancellation request for docto, which is then signed
            // through a temporary file in the same way as when sending.
            XmlEnvio = montaXML.nfdCancelamento();

            Random random = new Random(DateTime.Now.Millisecond);

            string arq = (ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + random.Next().ToString());
            OperacoesArquivo.CriaArquivo(arq, XmlEnvio);
            Assinatura.AssinaXml(arq, false);

            StreamReader sr = new StreamReader(arq);
            XmlEnvio = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            sr = null;
            OperacoesArquivo.Deleta(arq);

            #endregion


            Boolean retorno = false;

            Object objWSNFe = null;
            Object objNFe = null;
            OperacoesWSNFSeFact objClasseFabrica = new OperacoesWSNFSeFact();
            // Cancellation uses the same factory method as sending, so it gets the same web
            // service client type.
            objClasseFabrica.RecepcaoLote(ref objWSNFe, ref objNFe);

            Type tipoWSNFe = objWSNFe.GetType();
            Type tipoNFe = servicoNFe.GetType();

            #region acerta certificado a ser enviado

            Certificado.RelacionarCertObj(objWSNFe);

            #endregion

            #region proxy

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            int timeout = ((Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000));
            tipoWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { timeout });

            #endregion

            #region comunica com o servidor

            String arqSaidaString = string.Empty;

            String iXmlNFeDados = tipoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // The cancellation XML is backed up under the name taken from XMLNFeDados, just like a
            // normal send.
            GeraXmlPrefeitura(XmlEnvio, iXmlNFeDados);

            /*** Envio *********/

            int qtdTentativas = 1;
            while (qtdTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    // The cancellation call takes only the user code, the hashed password and the
                    // signed XML.
                    arqSaidaString = (string)tipoWSNFe.InvokeMember("nfdEntradaCancelar", BindingFlags.InvokeMethod, null, objWSNFe, new object[] { CpfUsuario, Senha, XmlEnvio });
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqSaidaString });

                    retorno = true;
                    break;
                }
                catch (Exception ex)
                {
                    retorno = false;
                    if (qtdTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        else
                            tipoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                qtdTentativas += 1;
            }
            #endregion

            ServicePointManager.Expect100Continue = expect100ContinueOriginal;

            return retorno;
        }
        #endregion

        // funções para tratar o retorno
        public string LeReciboEnvio(string retorno)
        {
            // Parsing is delegated to RetornoXMLSil, and the result is also kept in XmlRetorno.
            RetornoXMLSil rxmlSil = new RetornoXMLSil();
            XmlRetorno = rxmlSil.LeReciboEnvio(retorno);
            return XmlRetorno;
        }
        /// <summary>
        /// Returns the parsed reply. The service object receives the receipt XML when
        /// ConsultaResposta finds one, otherwise the parsed reply itself. Any parsing failure
        /// returns "200".
        /// </summary>
        public string LeReciboConsultaLote(Object servicoNFe, string retorno)
        {
            // GetType is called outside the try, so a null servicoNFe throws here instead of
            // producing "200".
            Type tipoNFe = servicoNFe.GetType();
            try
            {
                string xmlRecibo = string.Empty;
                RetornoXMLSil reciSil = new RetornoXMLSil();

                // ConsultaResposta returns the reply text and fills xmlRecibo by reference when a
                // receipt is present.
                XmlRetorno = reciSil.ConsultaResposta(retorno, ref xmlRecibo);
                if (!string.IsNullOrEmpty(xmlRecibo))
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlRecibo });
                }
                else
                {
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // Only the code "200" is returned here, and XMLNFeRetorno keeps whatever value it
                // had before.
                XmlRetorno = "200";
            }
            return XmlRetorno;
        }

        //Caso esta nota tenha sido cancelada retorna o XML de cancelamento
        public string LeRetornoCancelamento(Object servicoNFe, string retorno)
        {
            try
            {
                string xmlCancelamento = string.Empty;
                RetornoXMLSil cancSil = new RetornoXMLSil();

                // LeReciboCancelamento returns the parsed reply and fills xmlCancelamento by
                // reference when the reply contains a cancellation document.
                XmlRetorno = cancSil.LeReciboCancelamento(retorno, ref xmlCancelamento);
                Type tipoNFe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(xmlCancelamento))
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlCancelamento });
                else
                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            catch (Exception e)
            {
                // The error text is built as two sibling elements with no root, so it is an XML
                // fragment rather than a full document.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Always returns false, whatever the reply says.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        #region metodo responsavel por criar xml para enviar para prefeitura.
        /// <summary>
        /// Writes the XML to the processing folder, hands that file to GravaBackup, then deletes
        /// the working copy, leaving only the backup.
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, string nomeArquivoEnvio)
        {
            string nt = xml.ToString();

            // The name is whatever ExtraiNomeArq returns for nomeArquivoEnvio and the EXT_NFCE_ENV
            // + ".XML" suffix, followed by "-NFCE-ENV-TRANSF.XML".
            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arq, nt);
            OperacoesArquivo.GravaBackup(arq, "");
            OperacoesArquivo.Deleta(arq);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }
        #endregion

        /// <summary>
        /// Querying an invoice by RPS is not offered for this city: the method always throws
        /// NotSupportedException.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            throw new NotSupportedException();
        }
    }
}
