/*
 * Parses NFS-e web-service responses passed in as XML strings and reduces each one to a status
 * string. Through ref parameters it also returns the authorised note data or the cancellation
 * data. Each public method first passes the text through AuxiliarNFSe.RemoveTipos, loads it with
 * external resolution switched off, and then looks for known response elements by name.
 * TrataErroRetorno is shared by all three methods: when a response holds a ListaMensagemRetorno,
 * it replaces the default status with Erro/DescErro pairs.
 */
using System;
using System.Xml;
using System.Text;

namespace APP.Framework.XMLLibrary {
    public class RetornoXMLGovernoDigital {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLGovernoDigital() {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Returns "103|" unless a GerarNfseResposta contains a message list, in which case the
        /// error pairs replace it. No note data is extracted here.
        /// </summary>
        public string EnviarLoteRpsSincronoResposta(string xmlRetorno) {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "103|";
            XmlDocument xml = new XmlDocument();
            // With no resolver set, LoadXml does not fetch DTDs or other external resources that
            // the response references.
            xml.XmlResolver = null;
            xml.LoadXml(xmlRetorno);
            foreach (XmlElement rsp in xml.GetElementsByTagName("GerarNfseResposta")) {
                foreach (XmlElement listaNfse in rsp.GetElementsByTagName("ListaNfse")) {
                    foreach (XmlElement compNfse in listaNfse.GetElementsByTagName("CompNfse")) {
                        foreach (XmlElement nFSe in compNfse.GetElementsByTagName("Nfse")) {
                            nFSe.GetElementsByTagName("InfNfse");
                        }
                    }
                }
                retorno = TrataErroRetorno(retorno, rsp);
            }

            return retorno;
        }
        /// <summary>
        /// Accepts either a GerarNfseResposta or a ConsultarNfseRpsResposta. For each InfNfse it
        /// appends (does not assign) a pair built from the first Numero and first CodigoVerificacao
        /// descendants, so 15 and AB12 add
        /// &lt;nfse&gt;15&lt;/nfse&gt;&lt;autorizacao&gt;AB12&lt;/autorizacao&gt;. An InfNfse
        /// missing either element throws NullReferenceException.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada) {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "100";
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(xmlRetorno);
            foreach (XmlElement rsp in xml.GetElementsByTagName("GerarNfseResposta")) {
                foreach (XmlElement listaNfse in rsp.GetElementsByTagName("ListaNfse")) {
                    foreach (XmlElement compNfse in listaNfse.GetElementsByTagName("CompNfse")) {
                        foreach (XmlElement nFSe in compNfse.GetElementsByTagName("Nfse")) {
                            foreach (XmlElement infNfse in nFSe.GetElementsByTagName("InfNfse")) {
                                notaAutorizada += String.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>"
                                                , infNfse.GetElementsByTagName("Numero")[0].InnerText
                                                , infNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                            }
                        }
                    }                    
                }
                retorno = TrataErroRetorno(retorno, rsp);
            }
            foreach (XmlElement rsp in xml.GetElementsByTagName("ConsultarNfseRpsResposta")) {
                foreach (XmlElement infNfse in rsp.GetElementsByTagName("InfNfse")) {
                    notaAutorizada += String.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>"
                                    , infNfse.GetElementsByTagName("Numero")[0].InnerText
                                    , infNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                }
                retorno = TrataErroRetorno(retorno, rsp);
            }
            return retorno;
        }
        /// <summary>
        /// When the first Sucesso element reads "true" in any letter case, cancelamento gets the
        /// local current time and an empty autorizacao, and the status stays "100". Otherwise a
        /// message list, if present, sets the status; without one, "100" is still returned.
        /// </summary>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento) {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "100";
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(xmlRetorno);
            foreach (XmlElement rsp in xml.GetElementsByTagName("CancelarNfseResposta")) {
                if (rsp.GetElementsByTagName("Sucesso").Count > 0 && rsp.GetElementsByTagName("Sucesso")[0].InnerText.ToUpper().Equals("TRUE")) {
                    cancelamento = String.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>"
                        , DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                        , "");
                } else {
                    retorno = TrataErroRetorno(retorno, rsp);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Each ListaMensagemRetorno found anywhere under the element resets the result before its
        /// messages are appended, so with several lists only the last list's pairs remain. With no
        /// list, the incoming status is returned unchanged. For example, Codigo E10 and Mensagem X
        /// give &lt;Erro&gt;E10&lt;/Erro&gt;&lt;DescErro&gt;X&lt;/DescErro&gt;.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element) {
            foreach (XmlNode lsMsgRet in element.GetElementsByTagName("ListaMensagemRetorno")) {
                retorno = "";
                foreach (XmlElement msgRet in ((XmlElement)lsMsgRet).GetElementsByTagName("MensagemRetorno")) {
                    retorno += "<Erro>" + msgRet.GetElementsByTagName("Codigo")[0].InnerText + "</Erro><DescErro>" + msgRet.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Splits the text into entries on '^' and each entry on '|' into code and description, so
        /// "E1|Falha^E2|Outra^" yields two Erro/DescErro pairs. Empty entries, such as the trailing
        /// one, are skipped. A non-empty entry without '|' throws IndexOutOfRangeException.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb) {
            foreach (String tmp in retorno.Split('^')) {
                if (!string.IsNullOrEmpty(tmp)) {
                    string[] erroDesErro = tmp.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", erroDesErro[0], erroDesErro[1]);
                }
            }
        }
    }
}
