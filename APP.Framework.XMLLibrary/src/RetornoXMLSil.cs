/*
 * Reads the SIL service replies and turns each into a status string. Failures become error 999
 * through GeraErro, with the reply text as the description. Sending and query replies pass through
 * auxNFSe.RemoveTipos first; the cancel reader works on the raw text.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLSil
    {
        AuxiliarNFSe auxNFSe; 

        public RetornoXMLSil()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Any reply that loads as XML yields "103|" without its content being read. A reply that
        /// fails to parse becomes error 999 carrying the processed text.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            retorno = auxNFSe.RemoveTipos(retorno);

            string codigo = "103|";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(retorno);
                
            }
            catch
            {
                codigo = GeraErro(retorno);

            }
            return codigo;
        }

        /// <summary>
        /// Returns "100" and appends one nfse/autorizacao pair per NOTA_FISCAL found under
        /// tbnfd/NewDataSet, still "100" when none is found. Because += extends the caller's
        /// string, its prior contents are kept. A note without NumeroNota throws inside the try,
        /// which turns the result into error 999 and keeps any pairs already appended.
        /// </summary>
        public string ConsultaResposta(string retorno, ref string notaAutorizada)
        {
            retorno = auxNFSe.RemoveTipos(retorno);

            StringBuilder sb;
            sb = new StringBuilder();
            string codigo = "100";

            if (retorno.Trim() == String.Empty)
            {
                // A blank reply yields "200|" followed by an Erro/DescErro pair with code 888.
                sb.Append("200|");
                TratamentoErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
                codigo = sb.ToString();
            }
            else
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(retorno);

                    foreach (XmlElement elem in doc.GetElementsByTagName("tbnfd"))
                    {
                        foreach (XmlElement tabela in elem.GetElementsByTagName("NewDataSet"))
                        {
                            foreach (XmlElement nota in tabela.GetElementsByTagName("NOTA_FISCAL"))
                            {                    
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", nota.GetElementsByTagName("NumeroNota")[0].InnerText, "");
                            }
                        }
                    }
                }
                catch
                {
                    codigo = GeraErro(retorno);
                    
                }
            }
            return codigo;
        }

        public string LeReciboCancelamento(string retorno, ref string cancelamento)
        {
            StringBuilder resultado = new StringBuilder();

            // Success is detected only by the substrings "já foi cancelada" or "sucesso", and
            // cancelamento then gets the current local time. Otherwise the result is empty and
            // cancelamento is left unchanged.
            if (retorno.Contains("já foi cancelada") || retorno.Contains("sucesso"))
            {
                resultado.Append("100");

                cancelamento = String.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
            }
            
            return resultado.ToString();
        }

        private string GeraErro(string retorno)
        {
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", "999", retorno);

        }

        private void TratamentoErro(string retorno, StringBuilder sb)
        {
            // Splits on '^' into entries and each entry on '|', keeping its own code; for example,
            // "888|X^" gives <Erro>888</Erro><DescErro>X</DescErro>. Every non-empty entry needs a
            // '|', or reading e[1] throws.
            string[] erros = retorno.Split('^');

            foreach (string erro in erros)
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    string[] e = erro.Split('|');

                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", e[0], e[1]);
                }
            }
        }
    }
}
