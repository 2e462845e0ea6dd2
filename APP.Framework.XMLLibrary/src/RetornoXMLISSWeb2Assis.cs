/*
 * Turns the web service's XML answers into short status strings and tag fragments. Each public
 * method passes the raw XML through the shared AuxiliarNFSe's RemoveTipos, loads it into an
 * XmlDocument and walks the expected response elements by tag name. Last, it calls
 * TrataErroRetorno, which swaps the status built so far for error tags whenever a
 * ListaMensagemRetorno is present. Invalid XML makes LoadXml throw before any status is produced.
 */
using System;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSWeb2Assis
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSWeb2Assis()
        {
            this.auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Yields "103|" unless a message list is present, including when the document has no
        /// GerarNfseResposta element at all.
        /// </summary>
        public string GerarNfseResposta(string xmlRetorno) 
        {           
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "103|";

            XmlDocument xmlRetornoPai = new XmlDocument();
            xmlRetornoPai.LoadXml(xmlRetorno);
            foreach (XmlElement gerarNfseResposta in xmlRetornoPai.GetElementsByTagName("GerarNfseResposta"))
            {
                retorno = this.TrataErroRetorno(retorno, gerarNfseResposta);
            }
            
            return retorno;
        }

        /// <summary>
        /// Starts at "200" and becomes "100" once an InfNfse is read. Each InfNfse appends its
        /// Numero and CodigoVerificacao to notaAutorizada, so two CompNfse entries add two
        /// nfse/autorizacao pairs after whatever text the caller already held.
        /// </summary>
        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {            
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var sb = new StringBuilder();
            string retorno = "200";

            XmlDocument xmlRetornoPai = new XmlDocument();
            xmlRetornoPai.LoadXml(xmlRetorno);
            var elementos = xmlRetornoPai.GetElementsByTagName("GerarNfseResposta");
            // Query answers use ConsultarNfseRpsResposta as their root, so that tag is tried when
            // no GerarNfseResposta exists.
            if(elementos.Count == 0)
            {
                elementos = xmlRetornoPai.GetElementsByTagName("ConsultarNfseRpsResposta");
            }
            foreach (XmlElement gerarNfseResposta in elementos)
            {
                var listasNfse = gerarNfseResposta.GetElementsByTagName("ListaNfse");
                if (listasNfse.Count == 0)
                {
                    listasNfse = xmlRetornoPai.GetElementsByTagName("ConsultarNfseRpsResposta");
                }
                foreach (XmlElement listaNFSE in listasNfse)
                {
                    foreach (XmlElement comp in listaNFSE.GetElementsByTagName("CompNfse"))
                    {
                        foreach (XmlElement nfse in comp.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement infNfse in nfse.GetElementsByTagName("InfNfse"))
                            {
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                    (infNfse.GetElementsByTagName("Numero")[0]).InnerText,
                                    (infNfse.GetElementsByTagName("CodigoVerificacao")[0]).InnerText);

                                retorno = "100";
                                // Leaves only the InfNfse loop, so at most one InfNfse is read per
                                // Nfse, while the remaining Nfse and CompNfse elements are still
                                // visited.
                                break;
                            }
                        }
                    }
                }

                // Runs after the notes are appended, so a message list returns error tags even
                // though notaAutorizada already holds the notes.
                retorno = this.TrataErroRetorno(retorno, gerarNfseResposta);      
            }

            return retorno;
        }

        /// <summary>
        /// cancelamento is overwritten rather than appended, so the last Confirmacao wins and its
        /// autorizacao tag is always empty. The status moves from "200" to "100" when any
        /// Confirmacao exists.
        /// </summary>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string retorno = "200";

            XmlDocument xmlRetornoPai = new XmlDocument();
            xmlRetornoPai.LoadXml(xmlRetorno);
            foreach (XmlElement cancelarNfseResposta in xmlRetornoPai.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement retCancelamento in cancelarNfseResposta.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement nfseCancelamento in retCancelamento.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement confirmacao in nfseCancelamento.GetElementsByTagName("Confirmacao"))
                        {
                            // A DataHora shorter than 19 characters makes Substring throw
                            // ArgumentOutOfRangeException.
                            var dataCancelamento = (confirmacao.GetElementsByTagName("DataHora")[0]).InnerText.Substring(0, 19);
                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", dataCancelamento, "");
                            retorno = "100";
                        }
                    }
                }

                retorno = this.TrataErroRetorno(retorno, cancelarNfseResposta);
            }

            return retorno;
        }

        /// <summary>
        /// Each ListaMensagemRetorno, nested ones included, clears retorno first, so with several
        /// lists only the last list's messages remain and a list with no MensagemRetorno gives an
        /// empty string. Each message adds
        /// "&lt;Erro&gt;999&lt;/Erro&gt;&lt;DescErro&gt;text&lt;/DescErro&gt;". With no list, the
        /// incoming status passes through unchanged.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement listaMensagemRetorno in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                var list = listaMensagemRetorno.GetElementsByTagName("MensagemRetorno");
                retorno = string.Empty;
                foreach (XmlElement mensagemRetorno in list)
                {
                    retorno += "<Erro>999</Erro>" + "<DescErro>" + mensagemRetorno.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }

            return retorno;
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (var erro in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(erro))
                {
                    var x = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", x[0], x[1]);
                }
            }
        }
    }
}
