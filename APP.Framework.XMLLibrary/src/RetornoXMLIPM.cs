/*
 * Turns the raw text answers of the invoice web service into status strings for the caller. Each
 * public method picks one of three cases. Text containing "^" is treated as a list of errors,
 * empty or blank text as an unavailable service under code 888, and anything else as success.
 * GeraErro renders errors as Erro/DescErro pairs appended to the same builder.
 */
using System;
using System.Linq;
using System.Text;
using APP.Framework.WSHomologacaoNFSe;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLIPM
    {

        private AuxiliarNFSe auxNFSe;
        public RetornoXMLIPM()
        {
            auxNFSe = new AuxiliarNFSe();
        }


        public string LeReciboEnvio(string retorno)
        {
            StringBuilder sb = new StringBuilder();

            // retorno must not be null, because Trim and Contains are called on it directly. Blank
            // text gives "200|" followed by the 888 error pair.
            if (retorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else
            {
                if (retorno.Contains("^"))
                    GeraErro(retorno, sb);
                else
                {
                    sb.Append("103|");

                    // Success gives "103|" plus each non-empty pipe-separated piece with a
                    // trailing pipe: "123|ABC|" gives "103|123|ABC|".
                    foreach (string rt in retorno.Split('|'))
                    {
                        if (!string.IsNullOrEmpty(rt))
                        {
                            sb.AppendFormat("{0}|", rt);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        public string ConsultaReciboResposta(string retorno, ref string  notaAutorizada)
        {
            StringBuilder sb = new StringBuilder();

            if (retorno.Contains("^"))
                GeraErro(retorno, sb);
            else if (retorno.Trim() == string.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else
            {
                sb.Append("100");
                // Appends to whatever notaAutorizada already holds, wrapping the raw answer as is,
                // with an empty autorizacao.
                notaAutorizada = notaAutorizada + string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", retorno, "");
            }

            return sb.ToString();
        }


         public string LeReciboCancelamento(string retorno, ref string cancelamento)
        {
            StringBuilder sb = new StringBuilder();

            if (retorno.Contains("^"))
            {
                // Here the "200" prefix has no pipe after it.
                sb.Append("200");
                GeraErro(retorno, sb);
            }
            else if (retorno.Trim() == string.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else
            {
                sb.Append("100");
                // Overwrites cancelamento, using the local clock time as the cancellation date.
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
            }
            return sb.ToString();
        }




        private void GeraErro(string retorno, StringBuilder sb)
        {
            // Each non-empty chunk must contain a '|', or _erro[1] throws, and pieces after the
            // second are dropped. The 888 text has no separator, so it stays one chunk: Erro is
            // 888 and DescErro is the message with its trailing "^".
            foreach (string erro in retorno.Split(new string[] { "</li></fieldset>^" }, StringSplitOptions.None))
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    string[] _erro = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", _erro[0], _erro[1]);
                }
            }
        }
    }
}
