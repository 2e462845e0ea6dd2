/*
 * Reads the Varitus replies to generating, querying and cancelling an NFS-e and turns them into
 * the code-plus-tags strings the callers expect. Each public method first loads the reply through
 * Carrega; a reply that is not XML becomes one 999 error that carries the raw text. A loaded reply
 * is searched for InfNfse notes through Notas. When no note is found, or a cancellation is not
 * confirmed, Erros collects the error messages and falls back to a 999 error built from the whole
 * document text.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Security;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas do Varitus: NFS-e gerada (InfNfse: Numero, CodigoVerificacao), confirmação
    /// de cancelamento, mensagens de erro (MensagemRetorno: Codigo, Mensagem) e as respostas que o
    /// próprio programa monta a partir da mensagem de exceção do serviço
    /// (&lt;generationResponse|consultRpsResponse|cancelResponse&gt;&lt;mensagem&gt;).
    /// </summary>
    public class RetornoXMLVaritus
    {
        /// <summary>
        /// Its RemoveTipos is applied to each reply before it is parsed.
        /// </summary>
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLVaritus()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Resposta de serviceGenerateNFSe: "103|número" quando a NFS-e foi gerada (número em
        /// <paramref name="nSerieNFe"/>, nota em <paramref name="xmlString"/>), senão os erros.
        /// </summary>
        public string serviceGenerateNFSe(string retorno, ref string nSerieNFe, ref string xmlString)
        {
            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                return Erro("999", retorno);
            }

            // nSerieNFe ends up holding the number of the last InfNfse found, so with several
            // notes "103|" carries only that one.
            string nota = Notas(doc, ref nSerieNFe);
            if (nota != string.Empty)
            {
                xmlString = nota;
                return "103|" + nSerieNFe;
            }

            return Erros(doc);
        }

        /// <summary>
        /// Resposta de serviceConsultRps: "100" com a nota em <paramref name="xmlString"/>; senão os erros (também em xmlString).
        /// </summary>
        public string ConsultarSituacaoLoteRpsResposta(string retorno, ref string xmlString)
        {
            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                // The error goes into both xmlString and the return value, so a caller reading
                // either one sees it.
                xmlString = Erro("999", retorno);
                return xmlString;
            }

            string numero = string.Empty;
            string nota = Notas(doc, ref numero);
            if (nota != string.Empty)
            {
                xmlString = nota;
                return "100";
            }

            xmlString = Erros(doc);
            return xmlString;
        }

        /// <summary>
        /// Resposta de serviceCancelNFSe: "100" com a data do cancelamento em <paramref name="xmlString"/>; senão os erros.
        /// </summary>
        public string CancelarNfseResposta(string retorno, ref string xmlString)
        {
            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                xmlString = Erro("999", retorno);
                return xmlString;
            }

            string confirmacao = Texto(doc.DocumentElement, "DataHora");
            string mensagem = Texto(doc.DocumentElement, "mensagem").ToLower();
            // A message containing "não" or "nao" counts as a refusal even if it also says
            // "cancelada", as in "nota não cancelada".
            bool negada = mensagem.Contains("não") || mensagem.Contains("nao");
            // A Confirmacao element is enough on its own. Without one, the lower-cased message
            // must say "cancelada" or "sucesso".
            if (doc.GetElementsByTagName("Confirmacao").Count > 0 || (!negada && (mensagem.Contains("cancelada") || mensagem.Contains("sucesso"))))
            {
                // Takes the first 19 characters of DataHora (yyyy-MM-ddTHH:mm:ss). If DataHora is
                // missing or shorter, the current local time in that form is used instead.
                string data = confirmacao.Length >= 19 ? confirmacao.Substring(0, 19) : DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                xmlString = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", data, "");
                return "100";
            }

            xmlString = Erros(doc);
            return xmlString;
        }

        private XmlDocument Carrega(string retorno)
        {
            // Returns null for empty text, or for text that does not start with "<" after leading
            // whitespace; the callers turn null into a 999 error. Text that does start with "<" is
            // handed to LoadXml as it is.
            if (string.IsNullOrEmpty(retorno) || !retorno.TrimStart().StartsWith("<"))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources named in the reply.
            doc.XmlResolver = null;
            doc.LoadXml(auxNFSe.RemoveTipos(retorno));
            return doc;
        }

        private static string Notas(XmlDocument doc, ref string numero)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement infNfse in doc.GetElementsByTagName("InfNfse"))
            {
                // numero is overwritten on each pass, which leaves it holding the last note's
                // number.
                numero = Texto(infNfse, "Numero");
                sb.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", numero, Texto(infNfse, "CodigoVerificacao"));
            }
            return sb.ToString();
        }

        private static string Erros(XmlDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement mensagem in doc.GetElementsByTagName("MensagemRetorno"))
            {
                sb.Append(Erro(Texto(mensagem, "Codigo"), Texto(mensagem, "Mensagem")));
            }
            foreach (XmlElement mensagem in doc.GetElementsByTagName("mensagem"))
            {
                // Matching is case-sensitive, so these lower-case elements (the ones built from
                // the service's exception text) are read separately from the "Mensagem" child of
                // MensagemRetorno.
                sb.Append(Erro("999", mensagem.InnerText.Trim()));
            }
            // When no message of either kind exists, the document's own text becomes the
            // description, so the result is never empty.
            return sb.Length > 0 ? sb.ToString() : Erro("999", "RETORNO SEM NFS-E: " + doc.DocumentElement.InnerText.Trim());
        }

        /// <summary>
        /// Searches all descendants rather than just the direct children, and takes the first match
        /// trimmed. A missing element gives an empty string.
        /// </summary>
        private static string Texto(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            return lista.Count > 0 ? lista[0].InnerText.Trim() : string.Empty;
        }

        private static string Erro(string codigo, string descricao)
        {
            // Escaping keeps &, < and > inside messages from breaking the surrounding tags.
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", codigo, SecurityElement.Escape(descricao));
        }
    }
}
