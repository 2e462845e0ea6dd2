namespace APP.Framework.XMLLibrary
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Base comum da leitura das respostas de NFS-e (ABRASF e ISS Online): acha os elementos pelo nome local
    /// (com ou sem prefixo e namespace) e devolve as mensagens de retorno no formato que o monitor grava,
    /// &lt;Erro&gt;código&lt;/Erro&gt;&lt;DescErro&gt;mensagem&lt;/DescErro&gt;, uma após a outra.
    /// </summary>
    public abstract class LeituraRetornoNFSe
    {
        protected static XmlDocument Carrega(string xml)
        {
            // With no resolver, DTDs and external entities referenced by the response are not
            // fetched.
            XmlDocument documento = new XmlDocument { XmlResolver = null };
            documento.LoadXml(xml);
            return documento;
        }

        /// <summary>Elementos descendentes (ou o próprio nó) com o nome local dado, em ordem do documento.</summary>
        protected static IEnumerable<XmlElement> Elementos(XmlNode raiz, string nome)
        {
            // Walks the tree depth-first in document order, yielding the start node itself when it
            // matches. Evaluation is lazy, and the recursion goes as deep as the XML. An
            // XmlDocument never matches itself, only its descendants.
            XmlElement elemento = raiz as XmlElement;
            if (elemento != null && elemento.LocalName == nome)
            {
                yield return elemento;
            }
            foreach (XmlNode filho in raiz.ChildNodes)
            {
                foreach (XmlElement achado in Elementos(filho, nome))
                {
                    yield return achado;
                }
            }
        }

        /// <summary>Primeira resposta com um dos nomes dados, ou null.</summary>
        protected static XmlElement Resposta(XmlDocument documento, params string[] nomes)
        {
            // All matches of the first name come before any match of the next name.
            return nomes.SelectMany(nome => Elementos(documento, nome)).FirstOrDefault();
        }

        /// <summary>Texto do filho direto com o nome local dado, ou vazio.</summary>
        protected static string Filho(XmlElement elemento, string nome)
        {
            // Looks only at direct children, unlike Texto, which searches at any depth and returns
            // the first match.
            XmlElement filho = elemento.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == nome);
            return filho == null ? string.Empty : filho.InnerText.Trim();
        }

        /// <summary>Texto do primeiro descendente com o nome local dado, ou vazio.</summary>
        protected static string Texto(XmlNode raiz, string nome)
        {
            XmlElement elemento = Elementos(raiz, nome).FirstOrDefault();
            return elemento == null ? string.Empty : elemento.InnerText.Trim();
        }

        protected static string Erro(string codigo, string mensagem)
        {
            // Escaping keeps &, < and > in the texts from breaking the surrounding tags.
            return "<Erro>" + SecurityElement.Escape(codigo) + "</Erro><DescErro>" + SecurityElement.Escape(mensagem) + "</DescErro>";
        }

        /// <summary>Todas as MensagemRetorno (código e mensagem) sob o elemento, ou vazio.</summary>
        protected static string Mensagens(XmlNode raiz)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement mensagem in Elementos(raiz, "MensagemRetorno"))
            {
                // A missing Codigo or Mensagem yields an empty Erro or DescErro, not a skipped
                // entry.
                sb.Append(Erro(Filho(mensagem, "Codigo"), Filho(mensagem, "Mensagem")));
            }
            return sb.ToString();
        }

        /// <summary>Números e códigos de verificação das NFS-e (CompNfse/Nfse/InfNfse) sob o elemento.</summary>
        protected static string NotasAutorizadas(XmlNode raiz)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement infNfse in Elementos(raiz, "InfNfse"))
            {
                // Writes one nfse/autorizacao pair per InfNfse, in document order. A missing child
                // becomes an empty element.
                sb.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Filho(infNfse, "Numero"), Filho(infNfse, "CodigoVerificacao"));
            }
            return sb.ToString();
        }

        /// <summary>Resposta vazia da consulta de situação: o web service não respondeu.</summary>
        protected static string SemResposta()
        {
            // The "200|" status prefix comes before error 888.
            return "200|" + Erro("888", "RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE");
        }
    }
}
