/*
 * Turns the plain texts taken from SimplISS replies into the pipe-and-tag strings the callers
 * read. Each public method checks the same three cases in order: blank text, text holding a caret
 * (an error list), and anything else (a success). The shared GeraErro turns each "code|message^"
 * piece into Erro and DescErro tags.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Text;

    /// <summary>
    /// Leitura dos textos que MontaXMLSimplISS tira das respostas do SimplISS ("a|b|c" quando deu certo,
    /// "código|mensagem^..." quando houve erro), no formato que OperacoesNFSePresidentePrudente e
    /// OperacoesNFe esperam.
    /// </summary>
    public class RetornoXMLSimplISS
    {
        /// <summary>
        /// Used when the reply is blank. It ends with a caret, so GeraErro reads it as a single
        /// error with code 888.
        /// </summary>
        private const string Indisponivel = "888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^";

        /// <summary>Envio do lote: "103|dataRecebimento|lote|protocolo" quando aceito, senão os erros.</summary>
        public string EnviarLoteRpsResposta(string retorno)
        {
            StringBuilder sb = new StringBuilder();
            if (retorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                GeraErro(Indisponivel, sb);
            }
            else if (retorno.Contains("^"))
            {
                // Unlike the two readers below, no "200|" is written before the errors here.
                GeraErro(retorno, sb);
            }
            else
            {
                // The trimmed reply is kept whole after the code, so "a|b|c" gives "103|a|b|c".
                sb.Append("103|" + retorno.Trim());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Consulta da NFS-e: "100|&lt;nfse&gt;número&lt;/nfse&gt;&lt;autorizacao&gt;código&lt;/autorizacao&gt;";
        /// senão "200|" seguido dos erros.
        /// </summary>
        public string LeReciboConsultaLote(string retorno)
        {
            StringBuilder sb = new StringBuilder();
            if (retorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                GeraErro(Indisponivel, sb);
            }
            else if (retorno.Contains("^"))
            {
                sb.Append("200|");
                GeraErro(retorno, sb);
            }
            else
            {
                string[] partes = retorno.Trim().Split('|');
                // Only the first two pipe fields are used, so "123|ABC|x" gives number 123 and
                // code ABC. With a single field the code is left empty.
                sb.AppendFormat("100|<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", partes[0].Trim(), partes.Length > 1 ? partes[1].Trim() : "");
            }
            return sb.ToString();
        }

        /// <summary>Cancelamento: "100|&lt;DataCanc&gt;...&lt;/DataCanc&gt;&lt;autorizacao/&gt;"; senão "200|" seguido dos erros.</summary>
        public string LeReciboCancelamento(string retorno)
        {
            StringBuilder sb = new StringBuilder();
            if (retorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                GeraErro(Indisponivel, sb);
            }
            else if (retorno.Contains("^"))
            {
                sb.Append("200|");
                GeraErro(retorno, sb);
            }
            else
            {
                string dataHora = retorno.Trim();
                // Keeps the first 19 characters, the length of the yyyy-MM-ddTHH:mm:ss form; a
                // shorter text is kept whole.
                sb.AppendFormat("100|<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", dataHora.Length > 19 ? dataHora.Substring(0, 19) : dataHora, "");
            }
            return sb.ToString();
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            // Empty pieces, such as the one after a trailing caret, are skipped. A piece without a
            // pipe gives its whole text as the code and an empty description, and only the
            // description is escaped.
            foreach (string erro in retorno.Split('^'))
            {
                if (!String.IsNullOrEmpty(erro.Trim()))
                {
                    string[] partes = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", partes[0].Trim(), partes.Length > 1 ? System.Security.SecurityElement.Escape(partes[1].Trim()) : "");
                }
            }
        }
    }
}
