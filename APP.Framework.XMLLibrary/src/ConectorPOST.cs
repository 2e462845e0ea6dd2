/*
 * Sends a local XML file to an HTTP endpoint as a multipart/form-data upload with plain form
 * fields, and returns the response body as text. The constructor stores the default URL, cookie
 * container, client certificates and proxy, and PostUpload applies them to each request. The
 * target URL goes through ServicoWeb.Destino. MontaCorpo builds the whole body in memory so
 * ContentLength is known before writing. Codificacao chooses how the reply is decoded from its
 * declared charset.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using APP.Framework.WebServices;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Conector HTTP do provedor IPM: envia o arquivo XML como upload (multipart/form-data)
    /// para o endereço que o chamador informa, com os campos do formulário (login, senha, cidade).
    /// A configuração EnderecoWebServices vale também aqui (ServicoWeb.Destino).
    /// </summary>
    public class ConectorPOST
    {
        private string url;
        private CookieContainer cookies;
        private X509CertificateCollection certificados;
        private IWebProxy proxy;

        public ConectorPOST(string url, CookieContainer cookies, X509CertificateCollection certificados, IWebProxy proxy)
        {
            this.url = url;
            // A new container is created when none is given, so cookies received on one call are
            // sent again on later calls of this instance.
            this.cookies = cookies ?? new CookieContainer();
            this.certificados = certificados;
            this.proxy = proxy;
        }

        /// <summary>
        /// Envia o arquivo <paramref name="arquivo"/> no campo <paramref name="campoArquivo"/> e os
        /// campos de <paramref name="campos"/>; devolve o texto da resposta.
        /// </summary>
        public string PostUpload(string endereco, string arquivo, string campoArquivo, NameValueCollection campos)
        {
            // The boundary is sixteen dashes plus the current tick count in hex, so a tick count
            // of 255 would give "----------------ff"; it must not appear inside the file content.
            string limite = "----------------" + DateTime.Now.Ticks.ToString("x");
            // An empty endereco falls back to the constructor URL, and either one is redirected
            // when EnderecoWebServices is configured.
            HttpWebRequest requisicao = (HttpWebRequest)WebRequest.Create(ServicoWeb.Destino(new Uri(string.IsNullOrEmpty(endereco) ? this.url : endereco)));
            requisicao.Method = "POST";
            requisicao.ContentType = "multipart/form-data; boundary=" + limite;
            requisicao.KeepAlive = false;
            requisicao.CookieContainer = this.cookies;
            if (this.proxy != null)
                requisicao.Proxy = this.proxy;
            if (this.certificados != null)
            {
                foreach (X509Certificate certificado in this.certificados)
                {
                    // Null entries in the collection are skipped instead of being added to the
                    // request.
                    if (certificado != null)
                        requisicao.ClientCertificates.Add(certificado);
                }
            }

            byte[] corpo = MontaCorpo(limite, arquivo, campoArquivo, campos);
            // ContentLength has to be set before GetRequestStream is called, which is why the body
            // is built completely first.
            requisicao.ContentLength = corpo.Length;
            using (Stream saida = requisicao.GetRequestStream())
            {
                saida.Write(corpo, 0, corpo.Length);
            }

            using (HttpWebResponse resposta = (HttpWebResponse)requisicao.GetResponse())
            using (StreamReader leitor = new StreamReader(resposta.GetResponseStream(), Codificacao(resposta.CharacterSet)))
            {
                return leitor.ReadToEnd();
            }
        }

        /// <summary>
        /// The body has one part per form field, then the file part's headers, the raw file bytes,
        /// and the closing boundary ending in "--". All text parts, including field values, are
        /// encoded as ISO-8859-1.
        /// </summary>
        private static byte[] MontaCorpo(string limite, string arquivo, string campoArquivo, NameValueCollection campos)
        {
            Encoding latin = Encoding.GetEncoding("ISO-8859-1");
            using (MemoryStream corpo = new MemoryStream())
            {
                StringBuilder sb = new StringBuilder();
                if (campos != null)
                {
                    foreach (string chave in campos.AllKeys)
                    {
                        sb.AppendFormat("--{0}\r\n", limite);
                        sb.AppendFormat("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n", chave, campos[chave]);
                    }
                }
                sb.AppendFormat("--{0}\r\n", limite);
                // Backslashes become slashes before Path.GetFileName, so "C:\nfse\lote.xml" yields
                // "lote.xml" even where backslash is not a path separator.
                sb.AppendFormat("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n", campoArquivo, Path.GetFileName(arquivo.Replace('\\', '/')));
                sb.Append("Content-Type: text/xml\r\n\r\n");
                byte[] cabecalho = latin.GetBytes(sb.ToString());
                corpo.Write(cabecalho, 0, cabecalho.Length);

                // The file bytes are copied unchanged, so the XML keeps its own encoding
                // regardless of the Latin-1 headers.
                byte[] conteudo = File.ReadAllBytes(arquivo);
                corpo.Write(conteudo, 0, conteudo.Length);

                byte[] fim = latin.GetBytes("\r\n--" + limite + "--\r\n");
                corpo.Write(fim, 0, fim.Length);
                return corpo.ToArray();
            }
        }

        /// <summary>
        /// A missing charset gives UTF-8. An unknown name makes GetEncoding throw
        /// ArgumentException, which is also caught and answered with UTF-8.
        /// </summary>
        private static Encoding Codificacao(string nome)
        {
            try
            {
                return string.IsNullOrEmpty(nome) ? Encoding.UTF8 : Encoding.GetEncoding(nome);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }
    }
}
