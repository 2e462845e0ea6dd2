/*
 * Turns XML replies from an NFS-e web service into status strings: "100" on success, the method's
 * default code otherwise, or concatenated Erro/DescErro tags when the reply holds error messages.
 * Each public method first runs the raw text through RemoveTipos on the shared AuxiliarNFSe
 * helper. It then loads the XML, walks a fixed element path and passes each matched reply element
 * to TrataErroRetorno. Data found along the way goes back through a ref string.
 */
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSWeb2Fiorilli
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSWeb2Fiorilli()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public string GerarNfseResposta(string xmlRetorno)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            
            // Stays "103|" unless TrataErroRetorno finds messages; this method never sets "100".
            var retorno = "103|";

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlRetorno);

            foreach (XmlElement element in xmlDoc.GetElementsByTagName("GerarNfseResposta"))
            {
                retorno = this.TrataErroRetorno(retorno, element);
            }
            return retorno;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            var retorno = "200";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlRetorno);
            
            var ltRetorno = xmlDoc.GetElementsByTagName("GerarNfseResposta");

            // Replies that are not GerarNfseResposta are read as ConsultarNfseRpsResposta.
            if (ltRetorno.Count == 0)
            {
                ltRetorno = xmlDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }

            foreach (XmlElement element in ltRetorno)
            {
                var listNfse = element.GetElementsByTagName("ListaNfse");

                if (listNfse.Count == 0)
                {
                    // Without a ListaNfse, the search restarts from the document's
                    // ConsultarNfseRpsResposta elements, so CompNfse is looked for directly
                    // beneath them.
                    listNfse = xmlDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
                }

                foreach (XmlElement item in listNfse)
                {
                    foreach (XmlElement compNfse in item.GetElementsByTagName("CompNfse"))
                    {
                        foreach (XmlElement nFse in compNfse.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement infNFSE in nFse.GetElementsByTagName("InfNfse"))
                            {
                                // Appends rather than assigns, so each InfNfse found adds one
                                // nfse/autorizacao pair; two notes give two pairs. A missing
                                // Numero or CodigoVerificacao makes the indexer return null, and
                                // InnerText then throws.
                                notaAutorizada =
                                    notaAutorizada +
                                    string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                        infNFSE.GetElementsByTagName("Numero")[0].InnerText,
                                        infNFSE.GetElementsByTagName("CodigoVerificacao")[0].InnerText);

                                retorno = "100";
                                // Leaves only the InfNfse loop; the Nfse and CompNfse loops keep
                                // going.
                                break;
                            }
                        }

                    }
                }

                // Runs after the search, so any error messages replace "100".
                retorno = this.TrataErroRetorno(retorno, element);
            }

            return retorno;
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var retorno = "200";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlRetorno);

            foreach (XmlElement element in xmlDoc.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement retCancelamento in element.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement nfseCancelamento in retCancelamento.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement confirmacao in nfseCancelamento.GetElementsByTagName("Confirmacao"))
                        {
                            // Keeps the first 19 characters of DataHora; a shorter value makes
                            // Substring throw.
                            string data = confirmacao.GetElementsByTagName("DataHora")[0].InnerText.Substring(0, 19);

                            // Assigned, not appended, so the last Confirmacao wins; autorizacao is
                            // always empty here.
                            cancelamento =
                                string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", data, "");
                            retorno = "100";
                        }
                    }
                }
                retorno = this.TrataErroRetorno(retorno, element);
            }

            return retorno;
        }

        /// <summary>
        /// Every ListaMensagemRetorno clears retorno and builds one code-999 pair per
        /// MensagemRetorno, so only the last list survives, and a list without messages yields an
        /// empty string. With no list, the incoming code comes back unchanged.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement listaMensagem in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                XmlNodeList mensagens = listaMensagem.GetElementsByTagName("MensagemRetorno");
                retorno = string.Empty;

                foreach (XmlElement mensagem in mensagens)
                {
                    retorno = retorno + 
                        "<Erro>999</Erro><DescErro>" + 
                        mensagem.GetElementsByTagName("Mensagem")[0].InnerText +
                        "</DescErro>";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Expects entries of the form code|description separated by '^'; "1|A^2|B" yields two
        /// pairs, empty entries are skipped, and an entry without '|' makes err[1] throw.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (var erro in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    var err = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", err[0], err[1]);
                }
            }
        }
    }
}
