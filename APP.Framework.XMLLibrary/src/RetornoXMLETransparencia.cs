/*
 * Converts the delimited response strings into "<Erro>…</Erro><DescErro>…</DescErro>" text or into
 * success values. TratarErro, RetornoConsultaNotaProtocolo and RetornoCancelamentoNota each decide
 * success by searching the string for a marker. Any text without that marker goes to GeraErro,
 * which splits '^'-separated 'id|description' segments into tag pairs.
 */
using System;
using System.Text;
using System.Reflection;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Retorno do webservice da Prefeitura
    /// </summary>
    public class RetornoXMLETransparencia
    {
        #region TratarErro
        /// <summary>
        /// Tratar o Retrono da ETransparenciaSoapClient
        /// </summary>
        /// <param name="retorno">Retorno da Prefeitura</param>
        public string TratarErro(string retorno)
        {
            StringBuilder sbRetorno = new StringBuilder();

            // A '^' marks a message list; any other text is returned with "103|" in front, so
            // "123" becomes "103|123".
            if (retorno.Contains("^"))
            {                
                GeraErro(retorno, sbRetorno);            
            }
            else
            {
                sbRetorno.Append("103|" + retorno);
            }

            return sbRetorno.ToString();
        }
        #endregion

        #region GeraErro
        /// <summary>
        /// Gerar retorno de erro para ser exibido para o usuario
        /// </summary>
        /// <param name="retorno"></param>
        private string GeraErro(string retorno, StringBuilder sb)
        {            
            // Empty segments, such as the one after a trailing '^', are skipped, and every other
            // segment must contain a '|' so that lErro[1] exists. "E10|Invalid- Ln:3^" becomes
            // "<Erro>E10</Erro><DescErro>Invalid- Ln:3</DescErro>", and text after a second '|' is
            // dropped.
            string[] listaErros = retorno.Split('^');

            foreach (string erro in listaErros)
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    var lErro = erro.Split('|');

                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", lErro[0], lErro[1]);
                }
            }

            return sb.ToString();
        }
        #endregion

        #region RetornoProtocolo
        /// <summary>
        /// Retorno do ConsultaProtocolo
        /// </summary>
        /// <param name="retorno">Retorno do WebService</param>
        /// <param name="_nfAutorizada">Retorna o retorno da consulta em xml nfse: autorizacao</param>
        /// <returns></returns>
        public string RetornoConsultaNotaProtocolo(string retorno, ref string _nfAutorizada)
        {
            // The search ignores case, so any text containing an autorizacao tag is copied to
            // _nfAutorizada and returned unchanged; otherwise the GeraErro rendering is returned
            // and _nfAutorizada stays empty.
            _nfAutorizada = string.Empty;
            StringBuilder sb = new StringBuilder();

            if(retorno.ToUpper().IndexOf("AUTORIZACAO") != -1)
            {
                _nfAutorizada = retorno;
            }
            else
            {
                GeraErro(retorno, sb);
                retorno = sb.ToString();
            }

            return retorno;
        }
        #endregion

        #region RetornoCancelamentoNota
        /// <summary>
        /// Retorno do cancelamento da nota
        /// </summary>
        /// <param name="retorno">Retorno do WebService</param>
        /// <param name="cancelamento">Retorna a data do cancelamento em xml DataCanc: autorizacao</param>
        /// <returns></returns>
        public string RetornoCancelamentoNota(string retorno, ref string cancelamento)
        {
            // Any "100|" in the text counts as a successful cancellation: cancelamento gets the
            // current local time as yyyy-MM-ddTHH:mm:ss with an empty autorizacao, and the method
            // returns "100".
            cancelamento = string.Empty;
            StringBuilder sbRetorno = new StringBuilder();

            if(retorno.IndexOf("100|") != -1)
            {
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
                sbRetorno.Append("100");
            }
            else
            {
                GeraErro(retorno, sbRetorno);
            }

            return sbRetorno.ToString();
        }
        #endregion

        #region ObterListaMessageRetorno
        /// <summary>
        /// Same layout as ObterListaMessage in MontaXMLETransparencia, except that LinErr is
        /// required here: a message without it goes to the catch, which appends a "99|" entry and
        /// ends the loop.
        /// </summary>
        private string ObterListaMessageRetorno(object retorno)
        {
            string retorna = "";

            Object[] Messages = (Object[])retorno.GetType().InvokeMember("Messages", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

            if (Messages != null)
            {
                foreach (Object oMessage in Messages)
                {
                    Type tipomessage = oMessage.GetType();

                    try
                    {
                        string id = (string)tipomessage.InvokeMember("Id", //Dados
                                                BindingFlags.GetProperty,
                                                null,
                                                oMessage,
                                                new Object[] { });

                        int linErr = (int)tipomessage.InvokeMember("LinErr", //Dados
                                                                        BindingFlags.GetProperty,
                                                                        null,
                                                                        oMessage,
                                                                        new Object[] { });



                        retorna = retorna + id + "|" + (string)tipomessage.InvokeMember("Description", //Dados
                                                BindingFlags.GetProperty,
                                                null,
                                                oMessage,
                                                new Object[] { }) + "- Ln:" + linErr + "^";
                    }
                    catch
                    {
                        retorna += "99|Erro ao tentar obter a lista de mensagem.";
                        break;
                    }
                }
            }

            return retorna;
        }
        #endregion
    }
}
