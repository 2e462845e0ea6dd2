/*
 * Converts the plain-text responses of a municipal NFS-e web service into the status codes and XML
 * fragments the caller reads. In these responses, '^' ends each error entry and '|' separates
 * fields. Any '^' marks a response as an error list, which GeraErro renders as Erro/DescErro
 * pairs. A blank response becomes an error whose description reports the service as unavailable,
 * and any other response is formatted as success.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Text;

    public class TrataRetornoSigIss002
    {
        public string EnviarLoteRpsResposta(string retorno)
        {
            StringBuilder builder = new StringBuilder();
            // Here the blank check comes first, so a blank response produces "200|" followed by
            // the error pair, and any response without '^' is returned as "103|" plus the raw
            // text.
            if (retorno.Trim() == string.Empty)
            {
                builder.Append("200|");
                this.GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", builder);
            }
            else if (retorno.Contains("^"))
            {
                this.GeraErro(retorno, builder);
            }
            else
            {
                builder.Append("103|" + retorno);
            }

            return builder.ToString();
        }

        public string ConsultaReciboResposta(string retorno)
        {
            StringBuilder builder = new StringBuilder();
            if (retorno.Contains("^"))
            {
                this.GeraErro(retorno, builder);
            }
            else if (retorno.Trim() == string.Empty)
            {
                this.GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", builder);
            }
            else
            {
                // Success is expected as "nfse|autorizacao"; for example, "123|ABC" gives
                // <nfse>123</nfse><autorizacao>ABC</autorizacao>. A response with no '|' makes
                // partes[1] throw.
                string[] partes = retorno.Split('|');
                builder.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", partes[0], partes[1]);
            }

            return builder.ToString();
        }

        public string LeReciboCancelamento(string retorno, ref string cancelamento)
        {
            StringBuilder builder = new StringBuilder();
            if (retorno.Contains("^"))
            {
                this.GeraErro(retorno, builder);
            }
            else if (retorno.Trim() == string.Empty)
            {
                this.GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", builder);
            }
            else
            {
                builder.Append("100");
                // cancelamento is assigned only on success and otherwise keeps the caller's value;
                // it records the local time of this call with an empty autorizacao.
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), string.Empty);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Every non-empty '^' entry must contain a '|', and its code is always reported as 999.
        /// For example, "E1|Falha^" splits into "E1|Falha" and an empty entry, and the empty one is
        /// skipped, giving &lt;Erro&gt;999&lt;/Erro&gt;&lt;DescErro&gt;Falha&lt;/DescErro&gt;.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (string erro in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    string[] partes = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", "999", partes[1]);
                }
            }
        }
    }
}
