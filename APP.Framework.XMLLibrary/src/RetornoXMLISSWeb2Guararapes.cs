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
            string protocolo = "103|";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlRetorno);

            foreach (XmlElement item in xDoc.GetElementsByTagName("GerarNfseResposta"))
            {
                protocolo = TrataErroRetorno(protocolo, item);
            }

            return protocolo;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlRetorno);
            XmlNodeList gerarNfseResposta = xDoc.GetElementsByTagName("GerarNfseResposta");

            if (gerarNfseResposta.Count == 0)
            {
                gerarNfseResposta = xDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }
        

            foreach (XmlElement item1 in gerarNfseResposta)
            {
                XmlNodeList structure = item1.GetElementsByTagName("ListaNfse");
                
                if (structure.Count == 0)
                {
                    structure = xDoc.GetElementsByTagName("ConsultarNfseRpsResposta");
                }

                foreach (XmlElement item2 in structure)
                {
                    foreach (XmlElement item3 in item2.GetElementsByTagName("CompNfse"))
                    {
                        foreach (XmlElement item4 in item3.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement item5 in item4.GetElementsByTagName("InfNfse"))
                            {
                                notaAutorizada = notaAutorizada + string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", item5.GetElementsByTagName("Numero")[0].InnerText, item5.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                retorno = "100";
                                break;
                            }
                        }
                    }
                }

                retorno = TrataErroRetorno(retorno, item1);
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
 
            foreach (XmlElement item1 in xDoc.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement item in item1.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement item2 in item.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement item3 in item2.GetElementsByTagName("Confirmacao")) 
                        {
                            string data = item3.GetElementsByTagName("DataHora")[0].InnerText.Substring(0, 19);
                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", data, "");
                            retorno = "100";
                        }
                    }
                }      
                retorno = TrataErroRetorno(retorno, item1);
            }

            return retorno;
        }

        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement item in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                XmlNodeList mensagemRetorno = item.GetElementsByTagName("MensagemRetorno");

                retorno = string.Empty;
                foreach (XmlElement item2 in mensagemRetorno)
                {
                    retorno = retorno + "<Erro>999</Erro><DescErro>" + item2.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
            }

            return retorno;
        }
    }
}
