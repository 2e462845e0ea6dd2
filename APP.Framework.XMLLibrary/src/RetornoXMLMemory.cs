/*
 * Reads RespostaLoteRps replies from the Memory provider into "103|protocolo", "100" with
 * nfse/autorizacao pairs, or Erro/DescErro pairs. Both public methods go through Resposta, which
 * returns null for empty or non-XML text, and then the raw reply itself becomes a 999 error.
 * Otherwise the RespostaLoteRps element, or the document root when none exists, is searched by tag
 * name at any depth, so nested notas/nota/xml/CompNfse content is reached.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas do provedor Memory / NFSe Brasil (RespostaLoteRps: status, protocolo,
    /// erros/erro e notas/nota/xml/CompNfse com a NFS-e gerada).
    /// </summary>
    public class RetornoXMLMemory
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLMemory()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Resposta de testarLoteRPS/importarLoteRPS: "103|protocolo" quando o lote foi aceito, senão os erros.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, out string situacaoLote)
        {
            // Set before any return so the out value is empty on the null path.
            situacaoLote = string.Empty;
            XmlElement resposta = Resposta(xmlRetorno);
            if (resposta == null)
            {
                return Erro("999", xmlRetorno);
            }

            situacaoLote = Texto(resposta, "status");
            string erros = Erros(resposta);
            string protocolo = Texto(resposta, "protocolo");
            // sem lote aceito o protocolo vem como texto ("Não foi gerado número de protocolo ...")
            if (erros == string.Empty && protocolo.Any(char.IsDigit))
            {
                return "103|" + protocolo;
            }

            // With no erro and no digit in the protocol, the provider's own protocol text is kept
            // after "LOTE NÃO RECEBIDO: " so the reason reaches the caller.
            return erros == string.Empty ? Erro("999", "LOTE NÃO RECEBIDO: " + protocolo) : erros;
        }

        /// <summary>
        /// Resposta de consultarRPS: "100" com a nota em <paramref name="arquivo"/> quando a NFS-e existe, senão os erros.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, out string arquivo)
        {
            arquivo = string.Empty;
            XmlElement resposta = Resposta(xmlRetorno);
            if (resposta == null)
            {
                return Erro("999", xmlRetorno);
            }

            // Each InfNfse adds one pair, so two notes give two pairs; notes are checked before
            // errors and win over them.
            foreach (XmlElement infNfse in resposta.GetElementsByTagName("InfNfse"))
            {
                arquivo += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Texto(infNfse, "Numero"), Texto(infNfse, "CodigoVerificacao"));
            }
            if (arquivo != string.Empty)
            {
                return "100";
            }

            string erros = Erros(resposta);
            // Neither a note nor an error yields a code 200 not-found message.
            return erros == string.Empty ? Erro("200", "NFS-E NÃO ENCONTRADA PARA O RPS") : erros;
        }

        private XmlElement Resposta(string xmlRetorno)
        {
            // Checked before LoadXml so a plain-text reply becomes an error string instead of an
            // XmlException.
            if (string.IsNullOrEmpty(xmlRetorno) || !xmlRetorno.TrimStart().StartsWith("<"))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(auxNFSe.RemoveTipos(xmlRetorno));
            XmlNodeList lista = doc.GetElementsByTagName("RespostaLoteRps");
            return lista.Count > 0 ? (XmlElement)lista[0] : doc.DocumentElement;
        }

        private static string Erros(XmlElement resposta)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement erro in resposta.GetElementsByTagName("erro"))
            {
                // Empty erro elements such as <erro/> add nothing, so they do not block an
                // accepted lot.
                if (erro.InnerText.Trim() != string.Empty)
                {
                    sb.Append(Erro("999", erro.InnerText.Trim()));
                }
            }
            return sb.ToString();
        }

        private static string Texto(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            return lista.Count > 0 ? lista[0].InnerText.Trim() : string.Empty;
        }

        private static string Erro(string codigo, string descricao)
        {
            // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities, so a raw
            // XML reply placed in DescErro cannot break the surrounding markup.
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", codigo, System.Security.SecurityElement.Escape(descricao));
        }
    }
}
