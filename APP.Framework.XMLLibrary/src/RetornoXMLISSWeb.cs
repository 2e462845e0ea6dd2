/*
 * Reads the XML answers of the service and turns them into result strings: a fixed code when no
 * messages came back, or a run of Erro and DescErro pairs built from the response's messages. Each
 * public method first passes the text through RemoveTipos and then searches tags by plain names,
 * loads it with external resolution off, and walks the response elements. Issued note numbers and
 * cancellation data are handed back through ref strings.
 */
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSWeb
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSWeb()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public string GerarNfseResposta(string xmlRetorno)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            // Stays 103| unless the response carries messages, in which case TrataErroRetorno
            // replaces it.
            var retorno = "103|";
            var doc = new XmlDocument();
            // With no resolver the parser does not fetch external DTDs or entities referenced by
            // the response.
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);
            foreach (XmlElement elemento in doc.GetElementsByTagName("GerarNfseResposta"))
            {
                retorno = this.TrataErroRetorno(retorno, elemento);
            }

            return retorno;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var retorno = "100";
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);
            // Answers to issuing and to query-by-RPS are both accepted: GerarNfseResposta is
            // searched first and ConsultarNfseRpsResposta only when none is found.
            var respostas = doc.GetElementsByTagName("GerarNfseResposta");
            if (respostas.Count == 0)
            {
                respostas = doc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }

            foreach (XmlElement elemento in respostas)
            {
                var listasNfse = elemento.GetElementsByTagName("ListaNfse");
                if (listasNfse.Count == 0)
                {
                    listasNfse = doc.GetElementsByTagName("ConsultarNfseRpsResposta");
                }

                foreach (XmlElement listaNfse in listasNfse)
                {
                    var CompNfse = listaNfse.GetElementsByTagName("CompNfse");
                    foreach (XmlElement compNfse in CompNfse)
                    {
                        var nfse = compNfse.GetElementsByTagName("Nfse");
                        foreach (XmlElement nfseElement in nfse)
                        {
                            var infNfse = nfseElement.GetElementsByTagName("InfNfse");
                            foreach (XmlElement infNfseElement in infNfse)
                            {
                                // Appends, so text already in notaAutorizada is kept and each
                                // InfNfse adds one pair; Numero and CodigoVerificacao are the
                                // first descendants with those names, and a missing one makes [0]
                                // return null and InnerText throw.
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", infNfseElement.GetElementsByTagName("Numero")[0].InnerText, infNfseElement.GetElementsByTagName("CodigoVerificacao")[0].InnerText); //numnota
                            }
                        }
                    }
                }

                retorno = this.TrataErroRetorno(retorno, elemento);
            }

            return retorno;
        }
          
        

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var retorno = "100";
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);
            foreach (XmlElement elemento in doc.GetElementsByTagName("CancelarNfseResposta"))
            {
                var retCancelamento = elemento.GetElementsByTagName("RetCancelamento");
                foreach (XmlElement retCanc in retCancelamento)
                {
                    var nfseCancelamento = retCanc.GetElementsByTagName("NfseCancelamento");
                    foreach (XmlElement nfseCanc in nfseCancelamento)
                    {
                        var confirmacao = nfseCanc.GetElementsByTagName("Confirmacao");
                        foreach (XmlElement confirm in confirmacao)
                        {
                            // Keeps the first 19 characters of DataHora, the length of
                            // yyyy-MM-ddTHH:mm:ss, so any fraction or offset is dropped; a shorter
                            // value makes Substring throw.
                            var strDataCanc = confirm.GetElementsByTagName("DataHora")[0].InnerText.Substring(0, 19);
                            // Assigned, not appended: with several confirmations the last one
                            // wins, and autorizacao is always empty.
                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", strDataCanc, "");
                        }
                    }
                }

                retorno = this.TrataErroRetorno(retorno, elemento);
            }

            return retorno;
        }

        /// <summary>
        /// Each ListaMensagemRetorno clears the incoming code and adds one Erro 999 pair per
        /// MensagemRetorno, so with two lists only the second list's messages remain; without any
        /// list the code passes through unchanged. Message text is inserted as read, without
        /// escaping.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement mensagemRetorno in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                var msg = mensagemRetorno.GetElementsByTagName("MensagemRetorno");
                retorno = string.Empty;
                foreach (XmlElement tg in msg)
                {
                    retorno += "<Erro>999</Erro><DescErro>" + tg.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }

            return retorno;
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            var erros = retorno.Split('^');
            foreach (var erro in erros)
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    var desErro = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", desErro[0], desErro[1]);
                }
            }
        }
    }
}
