/*
 * Turns the delimited text replies of the SigIss service into status strings. Accepted sends give
 * 100 or 103, and GeraErro renders error lists whenever the reply contains '^' or is blank.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;

namespace APP.Framework.XMLLibrary
{
    public class TrataRetornoSigIss
    {
        public string EnviarLoteRpsResposta(string retorno, bool cancelamento)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // A blank reply gives "200|" followed by the 888 message, rendered as code 999. Any
            // '^' marks the reply as an error list. Otherwise a cancellation returns "100" and a
            // send returns "103|" plus the raw reply.
            if (retorno.Trim() == String.Empty)
            {
                sb.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else if (retorno.Contains("^"))
            {
                GeraErro(retorno, sb);
            }
            else
            {
                if(cancelamento)
                    sb.Append("100");
                else
                    sb.Append("103|" + retorno);
            }

            return sb.ToString();
        }

        public string ConsultaReciboResposta(string retorno, ref string notaAutorizada)
        {
            StringBuilder sb;
            sb = new StringBuilder();
            // The '^' test runs before the blank test. On success the return value is empty and
            // only notaAutorizada is set: "123|ABC" gives
            // <nfse>123</nfse><autorizacao>ABC</autorizacao>, and a reply without '|' throws.
            if (retorno.Contains("^"))
            {
                GeraErro(retorno, sb);
            }
            else if (retorno.Trim() == String.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);    
            }
            else
            {
                string[] retornoNota = retorno.Split('|');

                notaAutorizada = string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", retornoNota[0], retornoNota[1]);
            }
            return sb.ToString();
        }

        private void GeraErro(string retorno, System.Text.StringBuilder sb)
        {
            // Each entry's own code is replaced by 999, and only the text between the first and
            // second '|' is kept, so "888|MSG^" becomes <Erro>999</Erro><DescErro>MSG</DescErro>.
            string[] erros = retorno.Split('^');

            foreach (string erro in erros)
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    string[] e = erro.Split('|');

                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", "999", e[1]);
                }
            }
        }
    }
}
