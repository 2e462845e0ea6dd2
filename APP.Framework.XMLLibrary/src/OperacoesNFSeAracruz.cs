/*
 * Sends municipal service invoice (NFS-e) documents to the municipality's upload endpoint as an
 * HTTP multipart POST and hands the parsed replies back to a caller-supplied service object.
 * RecepcaoLote and CancelaNFSe build XML with MontaXMLIPM, write it to a temporary file, and post
 * it with retries; the answer is an HTML page whose title or list items are reduced to a short
 * text. Results always travel back by reflection through the service object's XMLNFeRetorno
 * property. The constructor fixes the endpoint, credentials, certificate and proxy once, and every
 * later call reuses them.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloNFSe;

using System.IO;

using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using System.Web.Services.Description;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeAracruz:OperacoesNFSe
    {
        /// <summary>
        /// XmlEnvio holds the last XML built for sending and XmlRetorno the last parsed reply; both
        /// are shared across calls on the same instance.
        /// </summary>
        string XmlEnvio = string.Empty;
        string XmlRetorno = string.Empty;

        ConectorPOST post;
        string url;
        /// <summary>
        /// Form fields sent with every upload; they are filled once in the constructor.
        /// </summary>
        NameValueCollection postData = new NameValueCollection();
        X509CertificateCollection certificado;
        IWebProxy proxy;

        public OperacoesNFSeAracruz()
        {
            // The endpoint depends only on the configured city name, compared in upper case, so
            // "Aracruz" and "ARACRUZ" both select the first URL.
            if (ConfiguracaoEmpresa.Cidade.ToUpper().Equals("ARACRUZ"))
                url = "https://www.atende.net/datacenter/include/nfw/importa_nfw/nfw_import_upload.php";
            else
                url = "https://sync.nfs-e.net/datacenter/include/nfw/importa_nfw/nfw_import_upload.php";

            // The login field is the company CNPJ, not a separate user name.
            postData.Add("login", Empresa.Cnpj);
            postData.Add("senha", ConfiguracaoEmpresa.SenhaPrefeitura);

            postData.Add("cidade", ConfiguracaoEmpresa.CodPrefeitura);

            certificado = new X509CertificateCollection();
            certificado.Add(Empresa.X509Certificado);

            // A proxy is set only when the setting is exactly "SIM"; otherwise proxy stays null
            // and ConectorPOST receives null.
            if (ConfiguracaoEmpresa.UtilizaProxy == "SIM")
                proxy = Proxy.DefinirProxy();
        }

        /// <summary>
        /// Returns true once one attempt uploads and parses a reply; on the last failed attempt it
        /// records a pending item on servicoNFe and throws instead of returning false.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLIPM monta = new MontaXMLIPM(docto);
            XmlEnvio = monta.nfse();

            // The random suffix keeps the temporary file name distinct between calls.
            Random rdn = new Random(DateTime.Now.Millisecond);

            string arqNFeAssinado = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe" + rdn.Next() + ".XML";

            bool retorno = false;

            OperacoesArquivo.CriaArquivo(arqNFeAssinado, XmlEnvio);

            Type oType = servicoNFe.GetType();

            string retornoXml = string.Empty;

            // The service object must expose an XMLNFeDados property; its value names the
            // prefecture copy written by GeraXmlPrefeitura.
            string nomeArquivoEnvio = oType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[0]).ToString();

            //gerarXmlPrefeitura
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            post = new ConectorPOST(url, null, certificado, proxy);

            // Tentativas sets the number of attempts; with a value of zero or less the loop never
            // runs, nothing is posted and false is returned.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The file is uploaded under the form field "f1" together with postData.
                    retornoXml = post.PostUpload(url, arqNFeAssinado, "f1", postData);

                    string[] itensResposta = retornoXml.Split(new string[] { "<li style='padding:5px;color:#000000'>" }, StringSplitOptions.None);
                    string resultado = string.Empty;

                    // A successful reply carries the number in the page title. The substring skips
                    // the two characters of "Nº" and one more, so "<title>Nota Nº 123</title>"
                    // yields "123".
                    if (retornoXml.IndexOf("<title>") != -1 && retornoXml.IndexOf("Nº") != -1)
                        resultado += retornoXml.Substring(retornoXml.IndexOf("Nº") + 3, retornoXml.IndexOf("</title>") - (retornoXml.IndexOf("Nº") + 3));
                    else
                        if (itensResposta != null)
                        {
                            // Otherwise each list item after the first split piece is one message;
                            // Skip(1) drops the text before the first item.
                            foreach (string item in itensResposta.Skip(1))
                            {
                                string[] msgs = item.Split(new string[] { "-" }, StringSplitOptions.None);
                                // Only the parts before the first and second hyphen are kept: "E01
                                // - Falha" becomes "E01 | Falha^", and text after a second hyphen
                                // is dropped.
                                resultado += msgs[0] + "|" + (msgs.Length > 1 ? msgs[1] : string.Empty) + "^";
                            }
                        }

                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { resultado });
                    retorno = true;
                }
                catch (Exception exe)
                {
                    retorno = false;
                    // Only the last attempt records a pending item and rethrows; earlier failures
                    // wait Intervalo seconds and try again.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exe.Message);

                        // The message test separates the offline case, raised above, from every
                        // other failure so the service object files it as an internet pendency.
                        if (exe.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            oType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            oType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // The rethrown exception carries only a message, taken from the inner
                        // exception when there is one.
                        if (exe.InnerException == null)
                            throw new Exception(exe.Message);
                        else
                            throw new Exception(exe.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (retorno)
                    break;
            }

            // Reached only when the loop ends without throwing, so after a final failed attempt
            // the temporary file remains.
            OperacoesArquivo.Deleta(arqNFeAssinado);

            return retorno;
        }

        /// <summary>
        /// Querying by RPS is not offered for this municipality.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads an already saved reply file and passes its whole trimmed text to XMLNFeRetorno
        /// without parsing.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            TextReader reader = new StreamReader(arqRetorno);

            try
            {
                string resultado = reader.ReadToEnd();
             
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { resultado.Trim() });
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The reader is closed in finally so the file is released even when setting the
                // property fails.
                reader.Close();
                reader.Dispose();
                reader = null; 
            }
        }

        /// <summary>
        /// Follows the same upload and retry sequence as RecepcaoLote, but with the cancellation
        /// XML and without writing a prefecture copy.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLIPM monta = new MontaXMLIPM(docto);
            XmlEnvio = monta.nfseCan();

            Random rdn = new Random(DateTime.Now.Millisecond);

            string arqNFeAssinado = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe" + rdn.Next() + ".XML";

            bool retorno = false;

            OperacoesArquivo.CriaArquivo(arqNFeAssinado, XmlEnvio);

            Type oType = servicoNFe.GetType();

            string retornoXml = string.Empty;

            post = new ConectorPOST(url, null, certificado, proxy);

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The cancellation XML is logged on every attempt, before the upload.
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);

                    retornoXml = post.PostUpload(url, arqNFeAssinado, "f1", postData);

                    string[] itensResposta = retornoXml.Split(new string[] { "<li style='padding:5px;color:#000000'>" }, StringSplitOptions.None);
                    string resultado = string.Empty;

                    if (retornoXml.IndexOf("<title>") != -1 && retornoXml.IndexOf("Nº") != -1)
                        resultado += retornoXml.Substring(retornoXml.IndexOf("Nº") + 3, retornoXml.IndexOf("</title>") - (retornoXml.IndexOf("Nº") + 3));
                    else
                        if (itensResposta != null)
                        {
                            // Unlike reception, each list item is kept whole, becoming "|" + item
                            // + "^" with no hyphen split.
                            foreach (string item in itensResposta.Skip(1))
                                resultado += "|" + item + "^";
                        }

                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { resultado });
                    retorno = true;
                }
                catch (Exception exe)
                {
                    retorno = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exe.Message);

                        if (exe.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            oType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            oType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exe.InnerException == null)
                            throw new Exception(exe.Message);
                        else
                            throw new Exception(exe.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (retorno)
                    break;
            }

            OperacoesArquivo.Deleta(arqNFeAssinado);

            return retorno;
        }

        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLIPM mRetorno = new RetornoXMLIPM();
            return mRetorno.LeReciboEnvio(retorno);
        }

        /// <summary>
        /// Returns the parsed text and also stores it in XMLNFeRetorno; when the parser fills
        /// retornoNota, that text goes to the property while the return value stays the parser's
        /// result.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {

            Type oType = servicoNFe.GetType();
            string retornoNota = string.Empty;

            try
            {
                RetornoXMLIPM mRet = new RetornoXMLIPM();
                XmlRetorno = mRet.ConsultaReciboResposta(retorno, ref retornoNota);

                if (!string.IsNullOrEmpty(retornoNota))                
                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retornoNota });
                else
                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { this.XmlRetorno });

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + this.XmlRetorno);
            }
            catch (Exception exe)
            {
                // On any parse failure, a fixed error fragment with code 200 is both returned and
                // set on the service object.
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + exe.Message);
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Returns "100" when the parser yields a note text, otherwise the parser's own result.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string retornoNota = string.Empty;
                RetornoXMLIPM mretorno = new RetornoXMLIPM();
                XmlRetorno = mretorno.LeReciboCancelamento(retorno, ref retornoNota);

                Type oType = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(retornoNota))
                {
                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retornoNota });
                    XmlRetorno = "100";
                }
                else
                    oType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }
            catch (Exception exe)
            {
                // In the failure path XMLNFeRetorno is not updated; only the returned fragment
                // carries the message.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + exe.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Always false, so a repeated RPS is never detected here.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        /// <summary>
        /// Writes the outgoing XML under a name derived from nomeArquivoEnvio, copies it to backup
        /// with GravaBackup, then deletes the working file so only the backup remains.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string conteudo = xml.ToString();

            // The extension EXT_NFCE_ENV + ".XML" is passed to ExtraiNomeArq, and
            // "-NFCE-ENV-TRANSF.XML" is added to the name it returns.
            string path = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(path, conteudo);

            OperacoesArquivo.GravaBackup(path, "");
            OperacoesArquivo.Deleta(path);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }


    }
}
