/*
 * Reads dash-separated plain-text replies. A leading 0 becomes an Erro/DescErro pair, a leading 1
 * becomes the "103|" status, and the first field of a query reply is taken as the note number.
 */
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLComunix
    {

        public string EnviarLoteRpsResposta(string retorno)
        {
            StringBuilder sb = new StringBuilder();
            // Any other leading field gives an empty string. Only the text up to the next dash
            // becomes the description.
            string[] notas = retorno.Split('-');
            if (notas[0] == "0")
            {
                sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", notas[0], notas[1]);
            }
            else if (notas[0] == "1")
            {
                sb.Append("103|");
            }
            return sb.ToString();
        }

        public string LeReciboConsultaLote(string retorno)
        {
            string[] notas = retorno.Split('-');

            StringBuilder sb = new StringBuilder();
            // The autorizacao element is always written empty.
            sb.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", notas[0], string.Empty);
            return sb.ToString();
        }

    }
}
