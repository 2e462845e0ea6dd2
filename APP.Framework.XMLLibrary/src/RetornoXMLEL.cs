/*
 * Turns web-service response objects for RPS batch submission, RPS query, cancellation and batch
 * query into pipe-delimited text, then turns such text into coded replies. The TrataRetorno
 * methods read properties by name through reflection, so any object exposing those property names
 * is accepted, and they append to the strRetorno passed in rather than replacing it. Messages
 * become "code|text^" entries, and success data becomes fields joined by "|". The reply builders
 * treat any "^" in their input as an error list and expand it through GeraErro into
 * <Erro>/<DescErro> pairs; otherwise they emit a status code and data. RecuperaNumProtocolo reads
 * a file and takes its second and third pipe-separated fields.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Xml.XPath;

using APP.Framework.XMLLibrary;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLEL
    {
        /// <summary>
        /// When "mensagens" is non-null, each non-blank message is split on '-' and appended as
        /// "first|second^", so "E10-RPS invalido" becomes "E10|RPS invalido^". When it is null, the
        /// method appends "date|lot|protocol" instead. A null retorno returns strRetorno unchanged.
        /// </summary>
        public string TrataRetornoEnvioLote(object retorno, string strRetorno)
        {
            if (retorno != null)
            {
                Type returnedType = retorno.GetType();
                String[] mensagens = (String[])returnedType.InvokeMember("mensagens", BindingFlags.GetProperty, null, retorno, null);
                if (mensagens != null)
                {
                    foreach (String msg in mensagens)
                    {
                        if (!msg.Trim().Equals(String.Empty))
                        {
                            String[] it = msg.Split('-');
                            strRetorno += it[0] + "|" + (it.Length > 1 ? it[1] : String.Empty) + "^";
                        }
                    }
                }
                else
                {
                    // dataRecebimento is concatenated using its default ToString, so the date text
                    // follows the current culture's format.
                    DateTime dataRecebimento = (DateTime)returnedType.InvokeMember("dataRecebimento", BindingFlags.GetProperty, null, retorno, null);
                    String numeroLote = (String)returnedType.InvokeMember("numeroLote", BindingFlags.GetProperty, null, retorno, null);
                    String numeroProtocolo = (String)returnedType.InvokeMember("numeroProtocolo", BindingFlags.GetProperty, null, retorno, null);
                    strRetorno += dataRecebimento + "|" + numeroLote + "|" + numeroProtocolo;
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Uses the same message handling as TrataRetornoEnvioLote; otherwise it needs
        /// nfeRpsNotaFiscal and appends "numero|idRps". Convert.ToString turns a null property into
        /// an empty field. A null retorno, or one with neither messages nor a note, throws instead
        /// of returning.
        /// </summary>
        public string TrataRetornoConsultaNFSe_RPS(object retorno, string strRetorno)
        {
            if (retorno != null)
            {
                Type returnedType = retorno.GetType();
                String[] mensagens = (String[])returnedType.InvokeMember("mensagens", BindingFlags.GetProperty, null, retorno, null);
                object nfeRpsNotaFiscal = returnedType.InvokeMember("nfeRpsNotaFiscal", BindingFlags.GetProperty, null, retorno, null);

                if (mensagens != null)
                {
                    foreach (String msg in mensagens)
                    {
                        if (!msg.Trim().Equals(String.Empty))
                        {
                            String[] it = msg.Split('-');
                            strRetorno += it[0] + "|" + (it.Length > 1 ? it[1] : String.Empty) + "^";
                        }
                    }
                }
                else if (nfeRpsNotaFiscal != null)
                {
                    Type nfeRps = nfeRpsNotaFiscal.GetType();
                    object numero = nfeRps.InvokeMember("numero", BindingFlags.GetProperty, null, nfeRpsNotaFiscal, null);
                    object idRps = nfeRps.InvokeMember("idRps", BindingFlags.GetProperty, null, nfeRpsNotaFiscal, null);

                    strRetorno += Convert.ToString(numero) + "|" + Convert.ToString(idRps);
                }
                else
                {
                    throw new Exception("Retorno não obtido.");
                }
            }
            else
            {
                throw new Exception("Retorno não obtido.");
            }

            return strRetorno;
        }

        /// <summary>
        /// Messages are split on "Mensagem:" rather than '-', so "E5 Mensagem: nota ja cancelada"
        /// gives "E5 | nota ja cancelada^". A message without that marker is used for both fields.
        /// Unlike the query methods, a null or empty response returns strRetorno unchanged.
        /// </summary>
        public string TrataRetornoCancelamento(object retorno, string strRetorno)
        {
            if (retorno != null)
            {
                Type returnedType = retorno.GetType();
                String[] mensagens = (String[])returnedType.InvokeMember("mensagens", BindingFlags.GetProperty, null, retorno, null);
                object nfeRpsNotaFiscal = returnedType.InvokeMember("nfeRpsNotaFiscal", BindingFlags.GetProperty, null, retorno, null);

                if (mensagens != null)
                {
                    foreach (String msg in mensagens)
                    {
                        if (!msg.Trim().Equals(String.Empty))
                        {
                            String[] it = msg.Split(new string[] { "Mensagem:" }, StringSplitOptions.None);
                            strRetorno += it[0] + "|" + (it.Length > 1 ? it[1] : it[0]) + "^";
                        }
                    }
                }
                else if (nfeRpsNotaFiscal != null)
                {
                    // The success value is the local current time, not a value read from the
                    // response.
                    String dateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    strRetorno += dateTime;
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Each entry in "notasFiscais" adds "numero|idRps". separador is empty before the first
        /// note, so two notes give "n1|id1|n2|id2" with no leading pipe.
        /// </summary>
        public string TrataRetornoConsultaLote(object retorno, string strRetorno)
        {
            if (retorno != null)
            {
                Type returnedType = retorno.GetType();
                String[] mensagens = (String[])returnedType.InvokeMember("mensagens", BindingFlags.GetProperty, null, retorno, null);
                object[] nfeRpsNotaFiscal = (object[])returnedType.InvokeMember("notasFiscais", BindingFlags.GetProperty, null, retorno, null);

                if (mensagens != null)
                {
                    foreach (String msg in mensagens)
                    {
                        if (!msg.Trim().Equals(String.Empty))
                        {
                            String[] it = msg.Split('-');
                            strRetorno += it[0] + "|" + (it.Length > 1 ? it[1] : String.Empty) + "^";
                        }
                    }
                }
                else if(nfeRpsNotaFiscal != null)
                {
                    String separador = String.Empty;
                    foreach (object notaFiscal in nfeRpsNotaFiscal)
                    {
                        Type nfeRps = notaFiscal.GetType();
                        object numero = nfeRps.InvokeMember("numero", BindingFlags.GetProperty, null, notaFiscal, null);
                        object idRps = nfeRps.InvokeMember("idRps", BindingFlags.GetProperty, null, notaFiscal, null);

                        strRetorno += separador + Convert.ToString(numero) + "|" + Convert.ToString(idRps);
                        separador = "|";
                    }
                }
                else
                {
                    throw new Exception("Retorno não obtido.");
                }
            }
            else
            {
                throw new Exception("Retorno não obtido.");
            }

            // The check runs on the whole accumulated string, including any text passed in, so
            // "EL68" anywhere, such as a message code, turns the result into an exception.
            if (strRetorno.Contains("EL68"))
                throw new Exception("Lote em processamento.");

            return strRetorno;
        }

        /// <summary>
        /// There are three cases. Blank input gives "200|" plus a fixed 888 error. Any "^" gives
        /// the error list with no prefix. Otherwise the result is "103|" followed by each non-empty
        /// field and a "|", so "d|5|P1" becomes "103|d|5|P1|". A null retorno throws on Trim.
        /// </summary>
        public String EnviarLoteRpsResposta(String retorno)
        {
            StringBuilder sb = new StringBuilder();

            // Caso o retorno tenha deixado de ser escrito no arquivo, indica erro no mesmo
            if (retorno.Trim() == String.Empty)
            {
                sb.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else if (retorno.Contains("^"))		// Caso tenha encontrado erro de validação na função anterior, gera erro 
            {
                GeraErro(retorno, sb);
            }
            else
            {
                sb.Append("103|");
                String[] lista = retorno.Split('|');

                foreach (String it in lista)
                {
                    if (!string.IsNullOrEmpty(it))
                        sb.AppendFormat("{0}|", it);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The file must hold at least three "|"-separated fields, or an IndexOutOfRangeException
        /// is rethrown. The reader is closed in finally on every path.
        /// </summary>
        public void RecuperaNumProtocolo(String arqRetorno, ref String _numeroLote, ref String _protocolo)
        {
            StreamReader sr = new StreamReader(arqRetorno);

            try
            {
                String[] res = sr.ReadToEnd().Split('|');

                _numeroLote = res[1].Trim();
                _protocolo = res[2].Trim();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }

        /// <summary>
        /// The "^" check runs before the blank check. On success the result is only "100", and the
        /// first two fields are appended to notaAutorizada as nfse and autorizacao. Input with a
        /// single field throws IndexOutOfRangeException.
        /// </summary>
        public String ConsultaReciboResposta(String retorno, ref string notaAutorizada)
        {
            StringBuilder sb = new StringBuilder();

            if (retorno.Contains("^"))		// Caso tenha encontrado erro de validação na função anterior, gera erro 
                GeraErro(retorno, sb);
            else if (retorno.Trim() == String.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else
            {
                sb.Append("100");
                String[] lista = retorno.Split('|');

                notaAutorizada += String.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", lista[0].Trim(), lista[1].Trim());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Errors here are prefixed with "200|", unlike in ConsultaReciboResposta. On success the
        /// whole input string becomes DataCanc, cancelamento is overwritten rather than appended
        /// to, and autorizacao is left empty.
        /// </summary>
        public String LeReciboCancelamento(String retorno, ref string cancelamento)
        {
            StringBuilder sb = new StringBuilder();

            if (retorno.Contains("^"))		// Caso não tenha conseguido cancelar, mostra mensagens de erro
            {
                sb.Append("200|");
                GeraErro(retorno, sb);
            }
            else if (retorno.Trim() == String.Empty)
            {
                GeraErro("888| NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
            }
            else
            {
                sb.Append("100");
                cancelamento = String.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", retorno, "");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on '^' and skips empty pieces, so a trailing "^" adds nothing, and "E1|x^E2|y^"
        /// yields two Erro/DescErro pairs. Each piece must contain a "|", or cod_desc[1] throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            String[] array;
            array = retorno.Split('^');

            foreach (String erro in array)
            {
                if (!String.IsNullOrEmpty(erro))
                {
                    String[] cod_desc = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", cod_desc[0], cod_desc[1]);
                }
            }

        }
    }
}
