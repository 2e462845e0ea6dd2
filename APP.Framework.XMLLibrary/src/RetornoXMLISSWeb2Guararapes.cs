/*
 * Parses XML responses from an NFS-e web service and reduces each one to a status string: "100" on
 * success, a starting default otherwise, or a chain of error blocks when the response carries
 * messages. Each public method first passes the text through auxNFSe.RemoveTipos and loads it with
 * no resolver. It then walks the expected element path and hands each response element to
 * TrataErroRetorno, which can overwrite the success code. Data beyond the status is passed back
 * through ref parameters.
 */
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSWeb2Guararapes
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSWeb2Guararapes()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public string GerarNfseResposta(string xmlRetorno)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            // This default is returned unchanged when there is no GerarNfseResposta element, or
            // when that element has no ListaMensagemRetorno.
            string retorno = "103|";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlRetorno);

            foreach (XmlElement item in xDoc.GetElementsByTagName("GerarNfseResposta"))
            {
                retorno = TrataErroRetorno(retorno, item);
            }

            return retorno;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlRetorno);
            XmlNodeList gerarNfseResposta = xDoc.GetElementsByTagName("GerarNfseResposta");

            // Consultation replies may use ConsultarNfseRpsResposta as their root, so that name is
            // tried when the generation root is absent.
            if (gerarNfseResposta.Count == 0)
            {
                gerarNfseResposta = xDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }
        

            foreach (XmlElement resposta in gerarNfseResposta)
            {
                XmlNodeList listasNfse = resposta.GetElementsByTagName("ListaNfse");
                
                if (listasNfse.Count == 0)
                {
                    // With no ListaNfse, the document's ConsultarNfseRpsResposta elements act as
                    // the list. GetElementsByTagName searches all descendants, so CompNfse is
                    // found at any depth beneath them.
                    listasNfse = xDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
                }

                foreach (XmlElement listaNfse in listasNfse)
                {
                    foreach (XmlElement compNfse in listaNfse.GetElementsByTagName("CompNfse"))
                    {
                        foreach (XmlElement nfse in compNfse.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement infNfse in nfse.GetElementsByTagName("InfNfse"))
                            {
                                // Appends to whatever the caller passed in, so each InfNfse adds
                                // one nfse/autorizacao pair; the break below leaves only the
                                // innermost loop.
                                notaAutorizada = notaAutorizada + string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", infNfse.GetElementsByTagName("Numero")[0].InnerText, infNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                retorno = "100";
                                break;
                            }
                        }
                    }
                }

                // A message list replaces "100" even though note data has already been appended.
                retorno = TrataErroRetorno(retorno, resposta);
            }

            return retorno;
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {  
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlRetorno);
 
            foreach (XmlElement resposta in xDoc.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement retCancelamento in resposta.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement nfseCancelamento in retCancelamento.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement confirmacao in nfseCancelamento.GetElementsByTagName("Confirmacao")) 
                        {
                            // Keeps the first 19 characters, which is the date and time to the
                            // second; shorter text throws ArgumentOutOfRangeException. Assignment
                            // rather than append means the last Confirmacao wins.
                            string data = confirmacao.GetElementsByTagName("DataHora")[0].InnerText.Substring(0, 19);
                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", data, "");
                            retorno = "100";
                        }
                    }
                }      
                retorno = TrataErroRetorno(retorno, resposta);
            }

            return retorno;
        }

        /// <summary>
        /// If no ListaMensagemRetorno exists, retorno comes back as given. Each list resets the
        /// result, so only the last list's messages remain, and an empty list yields "". For
        /// example, messages A and B give
        /// "&lt;Erro&gt;999&lt;/Erro&gt;&lt;DescErro&gt;A&lt;/DescErro&gt;&lt;Erro&gt;999&lt;/Erro&gt;&lt;DescErro&gt;B&lt;/DescErro&gt;".
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement item in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                XmlNodeList mensagemRetorno = item.GetElementsByTagName("MensagemRetorno");

                retorno = string.Empty;
                foreach (XmlElement mensagem in mensagemRetorno)
                {
                    retorno = retorno + "<Erro>999</Erro><DescErro>" + mensagem.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }

            return retorno;
        }
    }
}
