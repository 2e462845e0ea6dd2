using System;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Classe para tratar retorno de comunicação com web services gisonline 
    /// </summary>
    public class RetornoXMLGisOnline
    {
        private readonly AuxiliarNFSe _auxNfSe;

        /// <summary>
        /// Construtor default da classe RetornoXMLGisOnline
        /// </summary>
        public RetornoXMLGisOnline()
        {
            _auxNfSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Trata o retorno do webservice do método EnviarLoteRps
        /// </summary>
        /// <param name="xmlRetorno">Retorno do web services</param>
        /// <param name="numeroLote">Número do lote retornado na tag NumeroLote</param>
        /// <param name="protocolo">Protocolo número</param>
        /// <returns>Retorna o código de status, a exemplo 103|, ou as mensagens de erro do retorno</returns>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = _auxNfSe.RemoveTipos(xmlRetorno);
            string retorno = "200|";
            // aqui começa o parse no XML de retorno
            var oXml = new XmlDocument { XmlResolver = null };
            oXml.LoadXml(xmlRetorno);
            XmlNodeList xms = oXml.GetElementsByTagName("EnviarLoteRpsResposta");
         
            // The send response may arrive under the ConsultarLoteRpsResposta root, so that name
            // is the fallback.
            if (xms.Count == 0)
                xms = oXml.GetElementsByTagName("ConsultarLoteRpsResposta");

            foreach (XmlElement xm in xms)
            {

                // NumeroLote marks the lot as accepted. Protocolo must then exist too; its first
                // match is taken.
                if (xm.GetElementsByTagName("NumeroLote").Count > 0)
                {
                    numeroLote = xm.GetElementsByTagName("NumeroLote")[0].InnerText;
                    protocolo = xm.GetElementsByTagName("Protocolo")[0].InnerText;
                    retorno = "103|";  //Significa que deu certo e nao tem erro!
                }

                // Messages are read after the success check, so any MensagemRetorno replaces
                // "103|" with the error list.
                retorno = TrataErroRetorno(retorno, xm);

            }
            return retorno;
        }

        /// <summary>
        /// Trata o retorno do webservice do método ConsultaLote
        /// </summary>
        /// <param name="xmlRetorno">Retorno do web services</param>
        /// <param name="notaAutorizada"></param>
        /// <returns>Retorna o código de status, a exemplo 100, ou as mensagens de erro do retorno</returns>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = _auxNfSe.RemoveTipos(xmlRetorno);

            // The status stays "200" unless at least one InfNfse is read.
            string retorno = "200";
            // aqui começa o parse do XML de retorno
            XmlDocument oXml = new XmlDocument { XmlResolver = null };
            oXml.LoadXml(xmlRetorno);
            // Three root names are accepted, tried in this order; the first one found is used.
            XmlNodeList xms = oXml.GetElementsByTagName("ConsultarLoteRpsResposta");
            if (xms.Count == 0)
                xms = oXml.GetElementsByTagName("ConsultarNfseRpsResposta");                
            if (xms.Count == 0)
                xms = oXml.GetElementsByTagName("ConsultarNfseResposta");                

            foreach (XmlElement xm in xms)
            {
                XmlNodeList listasNfse = xm.GetElementsByTagName("ListaNfse");
                // When there is no ListaNfse wrapper, each CompNfse is treated as its own list.
                if(listasNfse.Count == 0)
                    listasNfse = xm.GetElementsByTagName("CompNfse");

                foreach (XmlElement listaNfse in listasNfse)
                {
                    XmlNodeList listaCompNfse = listaNfse.GetElementsByTagName("CompNfse");
                    if(listaCompNfse.Count == 0)
                        listaCompNfse = listaNfse.SelectNodes(".");
                    
                    foreach (XmlElement compNfse in listaCompNfse)
                    { 
                        foreach (XmlNode nfse in compNfse.GetElementsByTagName("Nfse"))
                        { 
                            foreach (XmlNode infNfse in ((XmlElement)nfse).GetElementsByTagName("InfNfse"))
                            {
                                var edInf = (XmlElement) infNfse;
                                // Notes are concatenated. For example, two notes give
                                // "<nfse>1</nfse><autorizacao>A</autorizacao><nfse>2</nfse><autorizacao>B</autorizacao>".
                                // Each InfNfse needs Numero and CodigoVerificacao.
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                    edInf.GetElementsByTagName("Numero")[0].InnerText,
                                    edInf.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                            
                                retorno = "100";
                            }
                        }
                    }
                }
            

            // Any MensagemRetorno overrides "100", even after notes were read.
            retorno = TrataErroRetorno(retorno, xm);

            }

            return retorno;

            
        }

        /// <summary>
        /// Trata o retorno do webservice do método ConsultarSituacaoLoteRpsResposta
        /// </summary>
        /// <param name="xmlRetorno">Retorno do web services</param>
        /// <param name="situacao">Situacao do lote 2º tag no retorno</param>
        /// <returns>Retorna as mensagens de erro do retorno, ou vazio quando não há erro</returns>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            xmlRetorno = _auxNfSe.RemoveTipos(xmlRetorno);

            StringBuilder erros = new StringBuilder();
            string retorno = string.Empty;
            // An empty response is not parsed, because LoadXml rejects an empty string. It is
            // reported as code 888 with a "200|" prefix.
            if (xmlRetorno.Trim() == string.Empty)
            {
                erros.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", erros);
                retorno = erros.ToString();
            }
            else
            {
                
                XmlDocument oXml = new XmlDocument { XmlResolver = null };
                oXml.LoadXml(xmlRetorno);
                foreach (var xm in oXml.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta"))
                {
                    var resposta = (XmlElement)xm;
                    if (resposta.GetElementsByTagName("Situacao").Count > 0)
                    {
                        // Without a Situacao element, situacao keeps the caller's value.
                        situacao = resposta.GetElementsByTagName("Situacao")[0].InnerText;
                    }
                    // Situation "1" ends the loop with the fixed E00 message and no
                    // MensagemRetorno is read.
                    if (situacao == "1")
                    {
                        retorno += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                        break;
                    }

                    retorno = TrataErroRetorno(retorno, resposta);

                }
            }
            return retorno;
        }

        /// <summary>
        /// Trata o retorno do webservice do método CancelarNfse
        /// </summary>
        /// <param name="xmlRetorno">Retorno do web services</param>
        /// <param name="cancelamento"></param>
        /// <returns>Retorna o código de status, a exemplo 100, ou as mensagens de erro do retorno</returns>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = _auxNfSe.RemoveTipos(xmlRetorno);

            string retorno = "200";

            XmlDocument oXml = new XmlDocument { XmlResolver = null };
            oXml.LoadXml(xmlRetorno);
            foreach (var xm in oXml.GetElementsByTagName("CancelarNfseResposta"))
            {
                var resposta = (XmlElement)xm;
                // Sucesso is compared to TRUE ignoring case. A missing Sucesso or any other value
                // goes to the message path, where the status stays "200" if no messages come.
                if (resposta.GetElementsByTagName("Sucesso").Count > 0 && resposta.GetElementsByTagName("Sucesso")[0].InnerText.ToUpper().Equals("TRUE"))
                {
                    // The date is the local clock at read time, and the autorizacao is empty.
                    cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");
                    retorno = "100";
                }
                else
                {
                    retorno = TrataErroRetorno(retorno, resposta);
                }

            }
            return retorno;
        }

        /// <summary>
        /// Método privado para tratar retorno de erro no elemento de retorno
        /// </summary>
        /// <param name="retorno"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            XmlNodeList mensagens = element.GetElementsByTagName("MensagemRetorno");
            // The status is reset only when messages exist, so the caller's status survives
            // otherwise. Each message needs Codigo and Mensagem.
            if (mensagens.Count > 0)
                retorno = string.Empty;
            foreach (XmlNode mensagem in mensagens)
            {
                var xe = (XmlElement)mensagem;
                retorno += "<Erro>" + xe.GetElementsByTagName("Codigo")[0].InnerText + "</Erro>" +
                           "<DescErro>" + xe.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
            }
            return retorno;
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            // For example, "888|TEXTO^" yields one Erro/DescErro pair; the empty entry after '^'
            // is skipped.
            foreach (string item in retorno.Split(new char[] { '^' }))
            {
                if (string.IsNullOrEmpty(item)) continue;
                string[] dividir = item.Split(new char[] { '|' });
                sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", dividir[0], dividir[1]);
            }
        }        
    }
}
