/*
 * Sends NFS-e issue and cancellation requests to one municipal provider. It writes the generated
 * XML to a temporary file and uploads it as a form post carrying login, password and city code,
 * then turns the HTML reply into a delimited message string. Results reach the caller only through
 * reflection on the untyped service object: its XMLNFeRetorno property receives the parsed reply,
 * and one of its pending methods is invoked when the last retry fails. The constructor fixes the
 * endpoint, credentials, certificate and optional proxy once, and RecepcaoLote and CancelaNFSe
 * share the same retry pattern. The reply readers delegate parsing to RetornoXMLIPM and keep their
 * result in the shared XmlRetorno field.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSeIPM : OperacoesNFSe
    {
        /// <summary>
        /// Rebuilt by each upload method, so no connection state carries over between calls.
        /// </summary>
        private ConectorPOST post;
        private String url;
        private X509CertificateCollection certificado;
        private IWebProxy proxy;
        /// <summary>
        /// Overwritten by every issue or cancellation with the XML just built.
        /// </summary>
        private String XmlEnvio = String.Empty;
        /// <summary>
        /// Holds the last reply read by LeReciboConsultaLote or LeRetornoCancelamento, which both
        /// return it.
        /// </summary>
        private String XmlRetorno = String.Empty;
        /// <summary>
        /// Form fields filled once in the constructor and sent unchanged with every upload.
        /// </summary>
        private NameValueCollection postData = new NameValueCollection();

        public OperacoesNFSeIPM()
        {
            // ToUpper makes the city match case-insensitive; every other city falls through to the
            // second endpoint.
            if (ConfiguracaoEmpresa.Cidade.ToUpper().Equals("ARACRUZ"))
            {
                url = "https://www.atende.net/datacenter/include/nfw/importa_nfw/nfw_import_upload.php";
            }
            else
            {
                url = "https://sync.nfs-e.net/datacenter/include/nfw/importa_nfw/nfw_import_upload.php";
            }

            // The login field carries the company CNPJ, not a separate user name.
            postData.Add("login", Empresa.Cnpj);
            postData.Add("senha", ConfiguracaoEmpresa.SenhaPrefeitura);
            postData.Add("cidade", ConfiguracaoEmpresa.CodPrefeitura);

            // A one-certificate collection, handed to every connector this instance creates.
            certificado = new X509CertificateCollection();
            certificado.Add(Empresa.X509Certificado);

            // The proxy is set only when the setting is exactly "SIM"; otherwise it stays null.
            if (ConfiguracaoEmpresa.UtilizaProxy == "SIM")
            {
                proxy = Proxy.DefinirProxy();
            }
        }

        /// <summary>
        /// Builds the issue XML, writes it to a temporary file, stores a backup copy, uploads it
        /// with retries, and on success sets the parsed messages on the service and returns true.
        /// </summary>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            MontaXMLIPM xml = new MontaXMLIPM(docto);
            XmlEnvio = xml.nfse();

            // The temporary file name gets a random number from a generator seeded with the
            // current millisecond.
            Random random = new Random(DateTime.Now.Millisecond);
            String arquivoEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe" + random.Next() + ".XML";
            OperacoesArquivo.CriaArquivo(arquivoEnvio, XmlEnvio);

            Boolean Retorno = false;

            Type servico = servicoNFe.GetType();

            String Resposta = String.Empty;

            post = new ConectorPOST(url, null, certificado, proxy);
            // The service's XMLNFeDados property supplies the file name from which
            // GeraXmlPrefeitura derives the backup name.
            String nomeArquivoEnvio = servico.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // Runs up to Tentativas attempts; if that setting is zero or negative, nothing is sent
            // and false is returned.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The offline case is thrown so that it goes through the same catch, where
                    // this message text selects the internet-pending path.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    Resposta = post.PostUpload(url, arquivoEnvio, "f1", postData);
                    // Each message in the reply follows this list-item tag, so element 0 is the
                    // page text before the first message.
                    String[] retorno = Resposta.Split(new String[] { "<li style='padding:5px;color:#000000'>" }, StringSplitOptions.None);
                    String mensagensRetorno = String.Empty;
                    // A title containing "Nº" is treated as a single result and takes precedence
                    // over any list items.
                    if (Resposta.IndexOf("<title>") != -1 && Resposta.IndexOf("Nº") != -1)
                    {
                        // The start skips the two characters of "Nº" plus one more, so
                        // "<title>Nota Nº 123</title>" yields "123".
                        mensagensRetorno += Resposta.Substring(Resposta.IndexOf("Nº") + 3, Resposta.IndexOf("</title>") - (Resposta.IndexOf("Nº") + 3));
                    }
                    else if (retorno != null)
                    {
                        // Starts at 1 to skip the text before the first tag.
                        for (int k = 1; k < retorno.Length; k++)
                        {
                            // Splits on every hyphen but keeps only the first two parts, so "E10 -
                            // Texto" becomes "E10 | Texto^" and anything after a second hyphen is
                            // dropped.
                            String[] msgs = retorno[k].Split(new String[] { "-" }, StringSplitOptions.None);
                            mensagensRetorno = mensagensRetorno + msgs[0] + "|" + (msgs.Length > 1 ? msgs[1] : String.Empty) + "^";
                        }
                    }

                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { mensagensRetorno });
                    Retorno = true;
                }
                catch (Exception e)
                {
                    Retorno = false;

                    // Earlier failures are only followed by a pause; the final one records a
                    // pending item and rethrows.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // The XML file names passed to the pending methods are the given
                            // suffixes with ".XML" appended.
                            servico.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servico.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The exception is rethrown with only its innermost available message, so
                        // the caller sees plain text and loses the original exception type.
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }

                    // Intervalo is in seconds; for example, 5 gives a 5000 ms pause before the
                    // next attempt.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (Retorno)
                {
                    break;
                }
            }

            // Reached only when no exception escapes, that is, after a success or after a count of
            // zero attempts.
            OperacoesArquivo.Deleta(arquivoEnvio);

            return Retorno;
        }

        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the whole reply file and sets its trimmed text as the service's XMLNFeRetorno.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, String arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            StreamReader sr;

            sr = new StreamReader(arqRetorno);
            try
            {
                String Retorno = sr.ReadToEnd();
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { Retorno.Trim() });
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The finally block closes the reader whether or not setting the property through
                // reflection throws.
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }

        /// <summary>
        /// Same flow as RecepcaoLote, but with the cancellation XML and no backup copy of the
        /// request.
        /// </summary>
        public Boolean CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            MontaXMLIPM xml = new MontaXMLIPM(docto);
            XmlEnvio = xml.nfseCan();

            Random random = new Random(DateTime.Now.Millisecond);
            String arquivoEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe" + random.Next() + ".XML";
            OperacoesArquivo.CriaArquivo(arquivoEnvio, XmlEnvio);

            Boolean Retorno = false;

            Type servico = servicoNFe.GetType();

            String Resposta = String.Empty;

            post = new ConectorPOST(url, null, certificado, proxy);

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request XML is logged on every attempt.
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    Resposta = post.PostUpload(url, arquivoEnvio, "f1", postData);
                    String[] retorno = Resposta.Split(new String[] { "<li style='padding:5px;color:#000000'>" }, StringSplitOptions.None);
                    String mensagensRetorno = String.Empty;
                    if (Resposta.IndexOf("<title>") != -1 && Resposta.IndexOf("Nº") != -1)
                    {
                        mensagensRetorno += Resposta.Substring(Resposta.IndexOf("Nº") + 3, Resposta.IndexOf("</title>") - (Resposta.IndexOf("Nº") + 3));
                    }
                    else if (retorno != null)
                    {
                        for (int k = 1; k < retorno.Length; k++)
                        {
                            // Unlike issue, each list item is kept whole with a leading "|"; for
                            // example, "E10 - Texto" becomes "|E10 - Texto^".
                            mensagensRetorno = mensagensRetorno + "|" + retorno[k] + "^";
                        }
                    }

                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { mensagensRetorno });
                    Retorno = true;
                }
                catch (Exception e)
                {
                    Retorno = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servico.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servico.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (Retorno)
                {
                    break;
                }
            }

            OperacoesArquivo.Deleta(arquivoEnvio);

            return Retorno;
        }

        public String LeReciboEnvio(String retorno)
        {
            RetornoXMLIPM resp = new RetornoXMLIPM();
            return resp.LeReciboEnvio(retorno);
        }

        /// <summary>
        /// Parses a lot-query reply and passes a result to the service even on failure, so the
        /// caller always gets some reply text.
        /// </summary>
        public String LeReciboConsultaLote(Object servicoNFe, String retorno)
        {
            Type servico = servicoNFe.GetType();
            String xmlRetorno = String.Empty;
            try
            {
                RetornoXMLIPM resp = new RetornoXMLIPM();
                // The parser returns one text and may also fill xmlRetorno through the ref
                // parameter.
                XmlRetorno = resp.ConsultaReciboResposta(retorno, ref xmlRetorno);

                // The ref output wins whenever it is non-empty; otherwise the returned text is set
                // on the service.
                if (!String.IsNullOrEmpty(xmlRetorno))
                {
                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno });
                }
                else
                {
                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch(Exception e)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + e.Message);
                // A parsing failure becomes a fixed error 200 reply that warns the NFS-e may not
                // have been made effective.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Follows the same choice between the ref output and the returned text as
        /// LeReciboConsultaLote.
        /// </summary>
        public String LeRetornoCancelamento(Object servicoNFe, String retorno)
        {
            try
            {
                String xmlRetorno = String.Empty;
                RetornoXMLIPM resp = new RetornoXMLIPM();
                XmlRetorno = resp.LeReciboCancelamento(retorno, ref xmlRetorno);

                Type servico = servicoNFe.GetType();
                if (!String.IsNullOrEmpty(xmlRetorno))
                {
                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno });
                }
                else
                {
                    servico.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch (Exception e)
            {
                // On error, the message is returned to the caller but is not set on the service.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Always answers false, so no reply is ever treated as a duplicate RPS.
        /// </summary>
        public Boolean VerificaRPSJaInformado(String retorno)
        {
            return false;
        }

        /// <summary>
        /// Writes the request XML under a name derived from the service file name, hands it to
        /// GravaBackup and then deletes the working copy, leaving only the backup.
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, String nomeArquivoEnvio)
        {
            String conteudo = xml.ToString();

            // The NFC-e send extension plus ".XML" is passed to ExtraiNomeArq together with the
            // file name, and the result gets a fixed "-NFCE-ENV-TRANSF.XML" suffix.
            String NomeArq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(NomeArq, conteudo);
            OperacoesArquivo.GravaBackup(NomeArq, "");
            OperacoesArquivo.Deleta(NomeArq);

            LogApp.WriteMsg("Enviando XML: " + xml);
        }

    }
}
