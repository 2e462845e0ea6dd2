/*
 * Reads XML replies from an NFS-e web service, after AuxiliarNFSe.RemoveTipos, and reduces each to
 * a status string. The status is a success code such as "100" or "103|", a default "200" or
 * "200|", or a run of <Erro>code</Erro><DescErro>text</DescErro> fragments. Data found in the
 * reply goes back through ref parameters: lote number and protocol, authorized notes, situation,
 * or cancellation. Each public method finds its root elements by tag name and passes each one to
 * TrataErroRetorno, which replaces the status with error fragments whenever MensagemRetorno
 * elements exist.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLISSOnline20
    {
        AuxiliarNFSe auxNFSe = null;

        public RetornoXMLISSOnline20()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// The start value "200|" never equals "200", so TrataErroRetorno cannot throw here. A
        /// reply with neither NumeroLote nor MensagemRetorno returns "200|". When NumeroLote is
        /// present, Protocolo must be too, or the [0] index throws.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string pRetorno = "200|";

            System.Xml.XmlDocument xe = new System.Xml.XmlDocument();
            xe.LoadXml(xmlRetorno);

            System.Xml.XmlNodeList nodeReturn = xe.GetElementsByTagName("EnviarLoteRpsResposta");

            // Falls back to ConsultarLoteRpsResposta when the send-response root is missing.
            if (nodeReturn.Count == 0)
            {
                nodeReturn = xe.GetElementsByTagName("ConsultarLoteRpsResposta");
            }

            foreach (XmlElement element in nodeReturn)
            {
                if (element.GetElementsByTagName("NumeroLote").Count > 0)
                {
                    numeroLote = element.GetElementsByTagName("NumeroLote")[0].InnerText;
                    protocolo = element.GetElementsByTagName("Protocolo")[0].InnerText;
                    pRetorno = "103|";
                }

                pRetorno = TrataErroRetorno(pRetorno, element);
            }

            return pRetorno;
        }

        /// <summary>
        /// Tries three root names in order. notaAutorizada is appended to, not reset, so a caller
        /// that reuses the variable keeps earlier notes. Each InfNfse adds
        /// &lt;nfse&gt;number&lt;/nfse&gt;&lt;autorizacao&gt;code&lt;/autorizacao&gt;.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            LogApp.WriteMsg(string.Format("1.01 xml de retorno {0}", xmlRetorno));
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            
            string pRetorno = "200";
            System.Xml.XmlDocument xe = new System.Xml.XmlDocument();
            xe.LoadXml(xmlRetorno);

            System.Xml.XmlNodeList nodeReturn = xe.GetElementsByTagName("ConsultarLoteRpsResposta");

            if (nodeReturn.Count == 0)
            {
                nodeReturn = xe.GetElementsByTagName("ConsultarNfseRpsResposta");
            }

            if (nodeReturn.Count == 0)
            {
                nodeReturn = xe.GetElementsByTagName("ConsultarNfseResposta");
            }

            foreach (XmlElement element in nodeReturn)
            {
                System.Xml.XmlNodeList lista = element.GetElementsByTagName("ListaNfse");

                // Without a ListaNfse, the root element itself is used as the list.
                if (lista.Count == 0)
                {
                    lista = element.SelectNodes(".");
                }

                foreach (XmlElement e in lista)
                {
                    System.Xml.XmlNodeList listaCompNfse = e.GetElementsByTagName("CompNfse");

                    // When no CompNfse sits under the list, it is searched for anywhere in the
                    // root.
                    if (listaCompNfse.Count == 0)
                    {
                        listaCompNfse = element.GetElementsByTagName("CompNfse");
                    }

                    foreach (XmlElement nota in listaCompNfse)
                    {
                        foreach (XmlElement n in nota.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement info in n.GetElementsByTagName("InfNfse"))
                            {
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                                                info.GetElementsByTagName("Numero")[0].InnerText, //numero da nota
                                                                info.GetElementsByTagName("CodigoVerificacao")[0].InnerText); //codigo de autorizacao

                                pRetorno = "100";
                            }
                        }
                    }
                }

                // With no CompNfse and no MensagemRetorno the status is still "200", and
                // TrataErroRetorno throws "Situação: 2".
                pRetorno = TrataErroRetorno(pRetorno, element);
            }
            return pRetorno;
        }

        /// <summary>
        /// An empty reply returns
        /// "200|&lt;Erro&gt;888&lt;/Erro&gt;&lt;DescErro&gt;...&lt;/DescErro&gt;" without parsing.
        /// situacao keeps the caller's value when no Situacao element is found.
        /// </summary>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            StringBuilder mensagem = new StringBuilder();
            string pRetorno = string.Empty;

            if (xmlRetorno.Trim() == string.Empty)
            {
                mensagem.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", mensagem);
                return mensagem.ToString();
            }

            System.Xml.XmlDocument xe = new System.Xml.XmlDocument();
            xe.LoadXml(xmlRetorno);

            System.Xml.XmlNodeList nodeReturn = xe.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta");

            foreach (XmlElement element in nodeReturn)
            {
                if (element.GetElementsByTagName("Situacao").Count > 0)
                {
                    situacao = element.GetElementsByTagName("Situacao")[0].InnerText;
                }

                // Situation "1" appends the E00 fragment and stops without checking
                // MensagemRetorno. pRetorno starts empty, so TrataErroRetorno never throws here.
                if (situacao == "1")
                {
                    pRetorno += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                    break;
                }

                pRetorno = TrataErroRetorno(pRetorno, element);
            }

            return pRetorno;
        }

        /// <summary>
        /// cancelamento holds the last Confirmacao found.
        /// </summary>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string pRetorno = "200";
            System.Xml.XmlDocument xe = new System.Xml.XmlDocument();
            xe.LoadXml(xmlRetorno);

            System.Xml.XmlNodeList nodeReturn = xe.GetElementsByTagName("CancelarNfseResposta");

            foreach (XmlElement element in nodeReturn)
            {
                foreach (XmlElement e in element.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement nota in e.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement confimacao in nota.GetElementsByTagName("Confirmacao"))
                        {
                            string id = string.Empty;

                            // An Id of cancelamento_123 gives 123, and without the attribute the
                            // code is empty. DataCanc is the local clock at parse time, not a
                            // value from the reply.
                            if (confimacao.Attributes["Id"] != null)
                                id = confimacao.Attributes["Id"].Value.Replace("cancelamento_", "");

                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>",
                                                            //data da cancelamento
                                                            //codigo de autorizacao da n.f.e (id tag cancelamento_)
                                                            DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), id);

                            pRetorno = "100";
                        }
                    }
                }

                pRetorno = TrataErroRetorno(pRetorno, element);
            }

            return pRetorno;
        }

        /// <summary>
        /// Throws only when the status is exactly "200" and no messages exist. Any message clears
        /// the previous status, so a success code is lost when errors come with it. Each message
        /// needs Codigo and Mensagem children, and "(&lt;" and "&gt;)" are removed from the text.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            System.Xml.XmlNodeList nErros = element.GetElementsByTagName("MensagemRetorno");

            if (retorno == "200" && nErros.Count == 0)
            {
                throw new Exception("Situação: 2");
            }

            if (nErros.Count > 0)
                retorno = string.Empty;

            foreach (XmlNode nodeError in nErros)
            {
                XmlElement mensagem = (XmlElement)nodeError;

                retorno += "<Erro>" + mensagem.GetElementsByTagName("Codigo")[0].InnerText +
                    "</Erro><DescErro>" + mensagem.GetElementsByTagName("Mensagem")[0].InnerText.Replace("(<", "").Replace(">)", "") + "</DescErro>";
            }

            return retorno;
        }

        /// <summary>
        /// Splits on ^ into entries, skipping empty ones such as the one after a trailing ^. Each
        /// entry is then split on | into code and text, and an entry without | makes err[1] throw.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            string[] linhasErro = retorno.Split('^');
            foreach (string erro in linhasErro)
            {
                if (string.IsNullOrEmpty(erro)) { continue; }
                string[] err = erro.Split('|');
                sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", err[0], err[1]);
            }
        }
    }
}
