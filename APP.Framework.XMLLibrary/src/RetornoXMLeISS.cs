/*
 * Turns pipe-delimited eISS result strings into Erro/DescErro XML fragments, and recognizes a
 * successful cancellation by the "100|" marker that XMLeISS.TrataCancelamentoRps produces.
 */
using System;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLeISS
    {
        public RetornoXMLeISS()
        {

        }

        public string RetornoCancelamentoNota(string retorno, ref string cancelamento)
        {
            cancelamento = string.Empty;

            StringBuilder sb = new StringBuilder();

            // On success the result is just "100"; otherwise retorno gets code 99, e.g. "Nota
            // inexistente" becomes <Erro>99</Erro><DescErro>Nota inexistente</DescErro>.
            if (retorno.IndexOf("100|") != -1)
            {
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
                sb.Append("100");
            }
            else
            {
                GeraErro("99|" + retorno, sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Entries are separated by '^' and each one is "code|text"; each entry needs a '|' or
        /// str[1] throws IndexOutOfRangeException. The returned string is the builder's whole
        /// content, including anything appended earlier.
        /// </summary>
        public string GeraErro(string retorno, StringBuilder sb)
        {
            string[] erro = retorno.Split(new char[] { '^' });

            foreach (string x in erro)
            {
                if (!string.IsNullOrEmpty(x))
                {
                    string[] str = x.Split(new char[] { '|' });
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", str[0], str[1]);
                }
            }

            return sb.ToString();
        }
    }
}
