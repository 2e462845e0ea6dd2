/*
 * Turns raw replies from the web service, made of fields split by '|' and errors ended by '^',
 * into the strings the caller expects: a status prefix with fields, or pairs of <Erro>/<DescErro>
 * tags. Each of the three reply methods tests for a blank reply and for '^' markers. In a blank or
 * error case it sends the text to GeraErro, which writes one tag pair per '^'-ended entry. A
 * successful query or cancellation also writes an XML fragment into the caller's ref string. A
 * null reply makes Trim or Contains throw.
 */
using System.Text;

// classe responsável por receber e retornar uma string formatada com as informações do retorno do web service

namespace APP.Framework.XMLLibrary.NFS_e
{
    public class RetornoXMLFGMAISS
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLFGMAISS()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public string EnviarLoteRpsResposta(string retorno)
        {
            StringBuilder sb = new StringBuilder();

            // verifica se o retorno está null - indisponibilidade servidor
            if (retorno.Trim() == string.Empty)
            {
                // In a blank reply, "200|" comes before the error tags, e.g.
                // "200|<Erro>999</Erro><DescErro>RETORNO ABORTADO: …</DescErro>".
                sb.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE" + '^', sb);
            }
            else if (retorno.Contains("^") && !retorno.Contains("OK^"))
            {
                // se retornou algum erro - {numero|descricao^}
                GeraErro(retorno, sb);
            }
            else
            {
                // nfse autorizada
                sb.Append("103|");
                // On success, empty fields are dropped, e.g. "123||ABC" becomes "103|123|ABC|".
                foreach (string str in retorno.Split('|'))
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        sb.AppendFormat("{0}|", str);
                    }
                }
            }

            return sb.ToString();
        }

        public string ConsultaReciboResposta(string retorno, ref string notaAutorizada)
        {
            StringBuilder sb = new StringBuilder();
            string nota = string.Empty;
            string autenticidade = string.Empty;

            // verifica se o retorno está null - indisponibilidade servidor
            if (retorno.Trim() == string.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE" + '^', sb);
            }
            else if (retorno.Contains("^") && !retorno.Contains("OK^"))
            {
                // se retornou algum erro - {numero|descricao^}
                GeraErro(retorno, sb);
            }
            else
            {
                sb.Append("100");

                string[] aux = retorno.Split('|');
                nota = aux[0].Trim();
                // Needs at least three '|' fields and throws otherwise, e.g. " 55 | X | Y " gives
                // nota "55" and autenticidade "X|Y".
                autenticidade = aux[1].Trim() + "|" + aux[2].Trim();

                // Appends to the ref string instead of replacing it, so repeated calls add up.
                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", nota, autenticidade);
            }
            return sb.ToString();
        }

        public string LeReciboCancelamento(string retorno, ref string cancelamento)
        {
            StringBuilder sb = new StringBuilder();

            // The caret is tested before the blank case here, so any '^', even in "OK^", is
            // treated as an error.
            if (retorno.Contains("^"))
            {
                GeraErro(retorno, sb);
            }
            else if (retorno.Trim() == string.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE" + '^', sb);
            }
            else
            {
                sb.Append("100");

                // The cancellation date is the local current time; autorizacao is left empty.
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
            }
            return sb.ToString();
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            // The empty piece after the last '^' is skipped.
            foreach (var item in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    string[] split = item.Split('|');
                    // The error code is always "999" whatever the reply's number; the description
                    // is the second field, and an entry with no '|' throws. For example,
                    // "12|Falha^" becomes "<Erro>999</Erro><DescErro>Falha</DescErro>".
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", "999", split[1]);
                }
            }
        }
    }
}
