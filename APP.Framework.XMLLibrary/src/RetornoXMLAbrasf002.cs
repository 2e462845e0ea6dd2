/*
 * Turns XML replies from an NFS-e web service into short status strings. Each public method cleans
 * the reply through AuxiliarNFSe, parses it, finds the expected response elements and returns data
 * through ref parameters. The returned string starts as a default code and becomes a success code
 * when the expected data is found. It is then passed to TrataErroRetorno, which replaces it with
 * <Erro>/<DescErro> pairs whenever the response holds MensagemRetorno elements. GeraErro builds
 * the same pair format from a delimited string.
 */
using System;
using System.Xml;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLAbrasf002
    {
        /// <summary>
        /// Shared helper whose RemoveTipos is applied to every reply before parsing.
        /// </summary>
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLAbrasf002()
        {
            this.auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Returns "103|" when a NumeroLote is found and sets numeroLote and protocolo from the
        /// same response. With no lot number and no messages it returns "200|". Because "200|" is
        /// not exactly "200", TrataErroRetorno never throws here.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200|";

            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities named in the
            // reply.
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);

            XmlNodeList listaResposta = doc.GetElementsByTagName("EnviarLoteRpsResposta");

            // This fallback lets a lot-query reply go through the same loop.
            if (listaResposta.Count == 0)
                listaResposta = doc.GetElementsByTagName("ConsultarLoteRpsResposta");

            foreach (XmlElement resposta in listaResposta)
            {
                if (resposta.GetElementsByTagName("NumeroLote").Count > 0)
                {
                    numeroLote = resposta.GetElementsByTagName("NumeroLote")[0].InnerText;
                    // This line expects a Protocolo element next to NumeroLote and throws without
                    // one.
                    protocolo = resposta.GetElementsByTagName("Protocolo")[0].InnerText;
                    retorno = "103|";
                }

                // This runs for every response, so any MensagemRetorno replaces "103|" even after
                // a lot number was read.
                retorno = this.TrataErroRetorno(retorno, resposta);
            }

            return retorno;
        }

        /// <summary>
        /// Appends one &lt;nfse&gt;/&lt;autorizacao&gt; pair per InfNfse to notaAutorizada and
        /// keeps whatever the caller passed in. If neither a note nor a message is found, retorno
        /// is still "200" and TrataErroRetorno throws.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);

            XmlNodeList listaResposta = doc.GetElementsByTagName("ConsultarLoteRpsResposta");

            // The three root names are tried in order, and only the first one present is used.
            if (listaResposta.Count == 0)
                listaResposta = doc.GetElementsByTagName("ConsultarNfseRpsResposta");

            if (listaResposta.Count == 0)
                listaResposta = doc.GetElementsByTagName("ConsultarNfseResposta");

            foreach (XmlElement resposta in listaResposta)
            {
                XmlNodeList listaNfse = resposta.GetElementsByTagName("ListaNfse");

                // Without a ListaNfse wrapper, CompNfse elements are taken directly and each
                // becomes an item below.
                if (listaNfse.Count == 0)
                    listaNfse = resposta.GetElementsByTagName("CompNfse");

                foreach (XmlElement itemLista in listaNfse)
                {
                    XmlNodeList listaCompNfse = itemLista.GetElementsByTagName("CompNfse");

                    if (listaCompNfse.Count == 0)
                        listaCompNfse = itemLista.SelectNodes(".");

                    foreach (XmlElement compNfse in listaCompNfse)
                    {
                        foreach (XmlElement nfse in compNfse.GetElementsByTagName("Nfse"))
                        {
                            foreach (XmlElement infNfse in nfse.GetElementsByTagName("InfNfse"))
                            {
                                notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", infNfse.GetElementsByTagName("Numero")[0].InnerText, infNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                retorno = "100";
                            }
                        }
                    }
                }

                // Error pairs replace "100" when the response also holds MensagemRetorno.
                retorno = this.TrataErroRetorno(retorno, resposta);
            }

            return retorno;
        }

        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            StringBuilder sb = new StringBuilder();
            string retorno = String.Empty;

            // An empty reply returns "200|<Erro>888</Erro><DescErro>RETORNO
            // ABORTADO...</DescErro>" without being parsed.
            if (xmlRetorno.Trim() == String.Empty)
            {
                sb.Append("200|");
                this.GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
                retorno = sb.ToString();
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlRetorno);

                foreach (XmlElement resposta in doc.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta"))
                {
                    // situacao keeps the caller's value when the response has no Situacao element.
                    if (resposta.GetElementsByTagName("Situacao").Count > 0)
                        situacao = resposta.GetElementsByTagName("Situacao")[0].InnerText;

                    // Situation "1" appends a fixed error and stops at once, so further responses
                    // and message handling are skipped.
                    if (situacao == "1")
                    {
                        retorno += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                        break;
                    }

                    // retorno starts empty here, not "200", so TrataErroRetorno cannot throw. With
                    // no messages the result stays empty.
                    retorno = this.TrataErroRetorno(retorno, resposta);
                }
            }

            return retorno;
        }

        /// <summary>
        /// cancelamento is overwritten for each Confirmacao, so the last one wins. Its date comes
        /// from the local clock at parse time, not from the reply.
        /// </summary>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            string retorno = "200";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);

            foreach (XmlElement resposta in doc.GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement retCancelamento in resposta.GetElementsByTagName("RetCancelamento"))
                {
                    foreach (XmlElement nfseCancelamento in retCancelamento.GetElementsByTagName("NfseCancelamento"))
                    {
                        foreach (XmlElement confirmacao in nfseCancelamento.GetElementsByTagName("Confirmacao"))
                        {
                            string idCancelamento = String.Empty;

                            if (confirmacao.Attributes["Id"] != null)
                                idCancelamento = confirmacao.Attributes["Id"].Value.Replace("cancelamento_", "");

                            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), idCancelamento);
                            retorno = "100";
                        }
                    }
                }

                retorno = this.TrataErroRetorno(retorno, resposta);
            }

            return retorno;
        }

        /// <summary>
        /// Throws only when retorno is exactly "200" and there are no messages. Otherwise any
        /// MensagemRetorno discards the incoming code and concatenates one pair per message, with
        /// "(&lt;" and "&gt;)" removed from the text.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            XmlNodeList listaMensagem = element.GetElementsByTagName("MensagemRetorno");

            if (retorno == "200" && listaMensagem.Count == 0)
                throw new Exception("Situação: 2");

            if (listaMensagem.Count > 0)
                retorno = String.Empty;

            foreach (XmlNode node in listaMensagem)
            {
                XmlElement mensagem = (XmlElement)node;

                // A message that lacks Codigo or Mensagem makes this line fail.
                retorno += "<Erro>" + mensagem.GetElementsByTagName("Codigo")[0].InnerText + "</Erro><DescErro>" + mensagem.GetElementsByTagName("Mensagem")[0].InnerText.Replace("(<", "").Replace(">)", "") + "</DescErro>";
            }

            return retorno;
        }

        /// <summary>
        /// Input is '^'-separated items, each "code|description". For example, "888|X^" appends one
        /// pair, since the empty piece after the trailing caret is skipped. An item with no '|'
        /// makes partes[1] throw.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (string item in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    string[] partes = item.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", partes[0], partes[1]);
                }
            }
        }
    }
}
