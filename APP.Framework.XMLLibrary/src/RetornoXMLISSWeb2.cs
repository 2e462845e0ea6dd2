/*
 * Turns a municipal NFS-e web-service XML response into the status strings the caller expects.
 * Each public method runs the text through AuxiliarNFSe.RemoveTipos, loads it into an XmlDocument,
 * looks for its own response element and sets a code: "100" when a note or cancellation
 * confirmation is found, otherwise its starting value. TrataErroRetorno runs last for each
 * response element, so any ListaMensagemRetorno it finds replaces that code with Erro/DescErro
 * pairs. Extra data goes back through ref parameters.
 */
using System;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSWeb2
    {
        /// <summary>
        /// Created in the constructor. Every public method needs it before parsing, because
        /// RemoveTipos runs before LoadXml.
        /// </summary>
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSWeb2() 
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// The result stays "103|" unless a GerarNfseResposta element holds a ListaMensagemRetorno.
        /// In that case the result is only the Erro/DescErro pairs, with the prefix dropped.
        /// </summary>
        public string GerarNfseResposta(string xmlRetorno)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "103|";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(xmlRetorno);

            foreach (XmlElement element in xmldoc.GetElementsByTagName("GerarNfseResposta"))
            {
                retorno = TrataErroRetorno(retorno, element);
            }
            
            return retorno;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            StringBuilder sb = new StringBuilder();
            string retorno = "200";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(xmlRetorno);

            // When there are no GerarNfseResposta elements, ConsultarNfseRpsResposta elements are
            // read the same way. If neither exists, the loop never runs and "200" is returned.
            XmlNodeList listGerarNfseResposta = xmldoc.GetElementsByTagName("GerarNfseResposta");
            if (listGerarNfseResposta.Count == 0)
            {
                listGerarNfseResposta = xmldoc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }
            foreach (XmlElement element in listGerarNfseResposta)
            {
                XmlNodeList listanfse = element.GetElementsByTagName("ListaNfse");
                if (listanfse.Count == 0)
                {
                    // The lookup here is document-wide rather than under element, so CompNfse is
                    // then searched directly beneath each ConsultarNfseRpsResposta.
                    listanfse = xmldoc.GetElementsByTagName("ConsultarNfseRpsResposta");
                }
                foreach (XmlElement elementListaNfse in listanfse)
                {
                    foreach (XmlElement elementCompNfse in elementListaNfse.GetElementsByTagName("CompNfse"))
                    {
                        foreach (XmlElement elementNfse in elementCompNfse.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement elementInfNfse in elementNfse.GetElementsByTagName("InfNfse"))
                            {
                                // Appends rather than assigns, so the caller's earlier text is
                                // kept and several notes are concatenated. Numero and
                                // CodigoVerificacao are the first descendants with those names,
                                // and a missing one throws.
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                      elementInfNfse.GetElementsByTagName("Numero")[0].InnerText, elementInfNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                retorno = "100";
                                // This break leaves only the InfNfse loop, so at most one InfNfse
                                // is read per Nfse while the outer loops go on.
                                break;
                            }
                        }
                    }
                }
                // Runs after the note search, so error messages override an earlier "100".
                retorno = TrataErroRetorno(retorno, element);
            }
            return retorno;
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "200";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(xmlRetorno);

            foreach (XmlElement element in xmldoc.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement elementRetCancelamento in element.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement elementNfseCancelamento in elementRetCancelamento.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement elementConfirmacao in elementNfseCancelamento.GetElementsByTagName("Confirmacao"))
                        {
                            // Keeps the first 19 characters, which is the date and time to the
                            // second in an ISO 8601 value. Shorter text throws
                            // ArgumentOutOfRangeException.
                            string dataCancelamento = elementConfirmacao.GetElementsByTagName("DataHora")[0].InnerText.Substring(0, 19);

                            // Assigns rather than appends, so only the last Confirmacao found is
                            // kept, and autorizacao is always empty.
                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", 
                                dataCancelamento, "");
                            retorno = "100";

                        }
                    }
                }

                retorno = TrataErroRetorno(retorno, element);
            }
            return retorno;
        }

        /// <summary>
        /// Returns retorno unchanged when element has no ListaMensagemRetorno. Each list found
        /// clears the result and adds
        /// "&lt;Erro&gt;999&lt;/Erro&gt;&lt;DescErro&gt;text&lt;/DescErro&gt;" for every
        /// MensagemRetorno, so with two lists only the last one's messages remain.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement list in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                XmlNodeList mensagemRetorno = list.GetElementsByTagName("MensagemRetorno");
                retorno = string.Empty;
                foreach (XmlElement item in mensagemRetorno)
                {
                    retorno += "<Erro>999</Erro><DescErro>" + item.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }

            return retorno;
        }

        /// <summary>
        /// Takes "code|text" entries separated by '^' and skips empty ones, so "E1|bad^" appends a
        /// single pair. A non-empty entry without '|' throws IndexOutOfRangeException.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (string item in retorno.Split('^'))
            {
                if (!String.IsNullOrEmpty(item))
                {
                    string[] erro = item.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", erro[0], erro[1]);
                }
            }
        }
    }
}
