/*
 * Parses the XML responses of the NFS-e web service for lot submission, lot and RPS queries, lot
 * status and cancellation, and turns each into a status string. Every public method first passes
 * the raw text through auxNFSe.RemoveTipos, loads it into an XmlDocument, and finds the response
 * element by tag name, trying alternative root names in turn. Lot number, protocol, note numbers,
 * situation or cancellation data go back through ref parameters. MensagemRetorno entries are
 * rendered by TrataErroRetorno as Erro/DescErro pairs that replace the status.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using APP.Framework.ModeloNFSe;

    public class RetornoXMLISSOnlineAeg
    {
        /// <summary>
        /// Created once per instance; only RemoveTipos is used, on every response before it is
        /// parsed.
        /// </summary>
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLISSOnlineAeg()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Starts from "200|" and switches to "103|" when a NumeroLote is present, copying
        /// NumeroLote and Protocolo into the ref parameters. Because "200|" never equals "200",
        /// TrataErroRetorno does not throw here.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200|";
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xmlRetorno);
            // Root names are tried in this order; if none matches, the loop is skipped and "200|"
            // is returned.
            XmlNodeList xnResposta = xd.GetElementsByTagName("EnviarLoteRpsResposta");
            if (xnResposta.Count == 0)
            {
                xnResposta = xd.GetElementsByTagName("ConsultarLoteRpsResposta");
            }
            if (xnResposta.Count == 0)
            {
                xnResposta = xd.GetElementsByTagName("EnviarLoteRpsSincronoResposta");
            }
            foreach (XmlElement resposta in xnResposta)
            {
                if (resposta.GetElementsByTagName("NumeroLote").Count > 0)
                {
                    numeroLote = resposta.GetElementsByTagName("NumeroLote")[0].InnerText;
                    protocolo = resposta.GetElementsByTagName("Protocolo")[0].InnerText;
                    retorno = "103|";
                }
                retorno = this.TrataErroRetorno(retorno, resposta);
            }
            return retorno;
        }

        /// <summary>
        /// Appends
        /// &lt;nfse&gt;Numero&lt;/nfse&gt;&lt;autorizacao&gt;CodigoVerificacao&lt;/autorizacao&gt;
        /// to notaAutorizada for each InfNfse, and sets the status to "100" once any note is read.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xmlRetorno);
            XmlNodeList xnResposta = xd.GetElementsByTagName("ConsultarLoteRpsResposta");
            if (xnResposta.Count == 0)
            {
                xnResposta = xd.GetElementsByTagName("ConsultarNfseRpsResposta");
            }
            if (xnResposta.Count == 0)
            {
                xnResposta = xd.GetElementsByTagName("ConsultarNfseResposta");
            }
            foreach (XmlElement resposta in xnResposta)
            {
                // Notes may sit under ListaNfse or directly in CompNfse elements, and both shapes
                // reach the same inner loop.
                XmlNodeList xnLisNfse = resposta.GetElementsByTagName("ListaNfse");
                if (xnLisNfse.Count == 0)
                {
                    xnLisNfse = resposta.GetElementsByTagName("CompNfse");
                }
                if (xnLisNfse.Count > 0)
                {
                    foreach (XmlElement listaNfse in xnLisNfse)
                    {
                        XmlNodeList xnCompNfse = listaNfse.GetElementsByTagName("CompNfse");
                        if (xnCompNfse.Count == 0)
                        {
                            // When the element has no CompNfse descendants, as when it is itself a
                            // CompNfse, "." selects the element alone so the loop still visits it.
                            xnCompNfse = listaNfse.SelectNodes(".");
                        }
                        foreach (XmlElement compNfse in xnCompNfse)
                        {
                            XmlNodeList xcTag = compNfse.GetElementsByTagName("Nfse");
                            foreach (XmlElement Tag in xcTag)
                            {
                                XmlNodeList xnInfNfse = Tag.GetElementsByTagName("InfNfse");
                                foreach (XmlElement infNfse in xnInfNfse)
                                {
                                    notaAutorizada += String.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", infNfse.GetElementsByTagName("Numero")[0].InnerText, infNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                    retorno = "100";
                                }
                            }
                        }
                    }
                    // If no note was read and there is no MensagemRetorno, the status is still
                    // "200" and this call throws "Situação: 2".
                    retorno = this.TrataErroRetorno(retorno, resposta);
                }
                else
                {
                    // Without a note container, each ListaMensagemRetorno's rendered errors are
                    // appended to the running status.
                    xnLisNfse = resposta.GetElementsByTagName("ListaMensagemRetorno");
                    foreach (XmlElement listaMensagem in xnLisNfse)
                    {
                        retorno += this.TrataErroRetorno(retorno, listaMensagem);
                    }
                }
            }
            return retorno;
        }

        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            StringBuilder sb = new StringBuilder();
            // Starts empty, so TrataErroRetorno never throws in this method, and a response
            // without messages yields an empty string.
            string retorno = string.Empty;
            if (xmlRetorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                // Produces "200|<Erro>888</Erro><DescErro>RETORNO ABORTADO...</DescErro>" when the
                // response is blank.
                this.GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
                retorno = sb.ToString();
            }
            else
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(xmlRetorno);
                XmlNodeList xnResposta = xd.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta");
                foreach (XmlElement resposta in xnResposta)
                {
                    // If Situacao is absent, situacao keeps the caller's value, and that value
                    // still drives the check below.
                    if (resposta.GetElementsByTagName("Situacao").Count > 0)
                    {
                        situacao = resposta.GetElementsByTagName("Situacao")[0].InnerText;
                    }
                    //Situacao 1 - Não Recebido 2 - Não Processado 3 - Processado com Erro 4 - Processado com Sucesso 
                    if (situacao == "1")
                    {
                        retorno += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                        break;
                    }
                    retorno = this.TrataErroRetorno(retorno, resposta);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Each Confirmacao overwrites cancelamento, so the last one wins and sets the status to
        /// "100".
        /// </summary>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";

            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xmlRetorno);
            XmlNodeList cancelaNfseResponse = xd.GetElementsByTagName("CancelarNfseResposta");
            foreach (XmlElement cancelaNfse in cancelaNfseResponse)
            {
                XmlNodeList respCancelamento = cancelaNfse.GetElementsByTagName("RetCancelamento");
                if (respCancelamento.Count > 0)
                {
                    foreach (XmlElement respCancelamentoElement in respCancelamento)
                    {
                        XmlNodeList ltNfseCancelamento = respCancelamentoElement.GetElementsByTagName("NfseCancelamento");
                        foreach (XmlElement itemNfse in ltNfseCancelamento)
                        {
                            XmlNodeList xnConfirmacao = itemNfse.GetElementsByTagName("Confirmacao");
                            foreach (XmlElement confirmacao in xnConfirmacao)
                            {
                                string idCancelamento = string.Empty;
                                if (confirmacao.Attributes["Id"] != null)
                                {
                                    // Example: Id="cancelamento_123" gives "123"; a missing Id
                                    // leaves the authorization empty.
                                    idCancelamento = confirmacao.Attributes["Id"].Value.Replace("cancelamento_", "");
                                }
                                cancelamento = string.Format("<DataCanc>{0}</DataCanc>" +
                                                             "<autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), idCancelamento);
                                retorno = "100";
                            }
                        }
                    }
                    // A response with RetCancelamento skips its ListaMensagemRetorno check.
                    continue;
                }

                XmlNodeList xnListaMensagem = cancelaNfse.GetElementsByTagName("ListaMensagemRetorno");
                foreach (XmlElement listaMensagem in xnListaMensagem)
                {
                    retorno += this.TrataErroRetorno(retorno, listaMensagem);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Renders every MensagemRetorno under element as an Erro/DescErro pair. If any exist, the
        /// incoming status is dropped and only the pairs are returned. If none exist, the status
        /// passes through unchanged, except that exactly "200" throws. Each message needs Codigo
        /// and Mensagem children, or the index throws.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            XmlNodeList xnMensagemRetorno = element.GetElementsByTagName("MensagemRetorno");
            if (retorno == "200" && xnMensagemRetorno.Count == 0)
            {
                throw new Exception("Situação: 2");
            }
            if (xnMensagemRetorno.Count > 0)
                retorno = string.Empty;
            foreach (XmlNode mensRetorno in xnMensagemRetorno)
            {
                XmlElement mensRetornoEl = (XmlElement)mensRetorno;
                // Removes "(<" and ">)", so "Campo (<Numero>) inválido" becomes "Campo Numero
                // inválido".
                retorno += "<Erro>" + mensRetornoEl.GetElementsByTagName("Codigo")[0].InnerText + "</Erro>" +
                           "<DescErro>" + mensRetornoEl.GetElementsByTagName("Mensagem")[0].InnerText.Replace("(<", "").Replace(">)", "") + "</DescErro>";
            }
            return retorno;
        }

        /// <summary>
        /// Splits '^'-separated "code|text" entries into pairs. Empty entries, such as after a
        /// trailing '^', are skipped. An entry without '|' throws on partes[1].
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            string[] erros = retorno.Split('^');
            foreach (string erro in erros)
            {
                if (!String.IsNullOrEmpty(erro))
                {
                    string[] partes = erro.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro>" + "<DescErro>{1}</DescErro>", partes[0], partes[1]);
                }
            }
        }
    }
}
