/*
 * Reads the XML replies of an ABRASF-style service and turns each into a status string for the
 * caller. Every public method first strips type markers through the shared AuxiliarNFSe, loads the
 * text into an XmlDocument and looks up the response element by tag name, trying fallbacks in a
 * fixed order. It copies the extracted values into ref parameters and then passes each response
 * element to TrataErroRetorno. When the reply holds MensagemRetorno entries, TrataErroRetorno
 * replaces the status code with Erro/DescErro pairs. The configured city picks prefixed tag names
 * for CUIABA and a special already-cancelled path for RECIFE.
 */
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Classe que gerencia os arquivos de retorno do padrão ABRASF.
    /// </summary>
    public class RetornoXMLAbrasf001
    {
        #region Atributos
        /// <summary>
        /// Created in the constructor and reused by every method to clean the reply before parsing.
        /// </summary>
        private AuxiliarNFSe auxNFSe;
        #endregion

        #region Construtor
        public RetornoXMLAbrasf001()
        {
            this.auxNFSe = new AuxiliarNFSe();
        }
        #endregion

        /// <summary>
        /// Método que lê o xml E retorna o número do lote e o protocolo de entrega gerado pelo governo.
        /// </summary>
        ///
        /// <param name="xmlRetorno">XML de retorno</param>
        /// <param name="numeroLote">Referência para o número de lote</param>
        /// <param name="protocolo">Referência para o protocolo de entrega</param>
        ///
        /// <returns>Somente o erros</returns>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            // Starts as "200|". Because TrataErroRetorno throws only on the exact text "200", this
            // method never throws from it, and it returns "200|" when no response element is
            // found.
            string erros = "200|";

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRetorno);

            // A batch reply is looked for first; a lot-query reply is accepted when none exists.
            XmlNodeList nodeListEnv = doc.GetElementsByTagName("EnviarLoteRpsResposta");
            if (nodeListEnv.Count == 0)
            {
                nodeListEnv = doc.GetElementsByTagName("ConsultarLoteRpsResposta");
            }

            foreach (XmlElement item in nodeListEnv)
            {
                // When a NumeroLote is present, a Protocolo is also required: a missing one makes
                // the indexer return null and InnerText throw. The status becomes "103|".
                if (item.GetElementsByTagName("NumeroLote").Count > 0)
                {
                    numeroLote = item.GetElementsByTagName("NumeroLote")[0].InnerText;
                    protocolo = item.GetElementsByTagName("Protocolo")[0].InnerText;
                    erros = "103|";
                }
                // Any MensagemRetorno inside this response replaces the "103|" or "200|" status
                // with the error pairs.
                erros = TrataErroRetorno(erros, item);
            }
            return erros;
        }

        /// <summary>
        /// Método que lê o retorno da consulta de lote E retorna o XML da nota autorizada.
        /// </summary>
        ///
        /// <param name="xmlRetorno">XML de retorno</param>
        /// <param name="notaAutorizada">XML referência da nota autorizada pelo governo</param>
        ///
        /// <returns>Somente o erros</returns>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            // Stays "200" unless a note is found. If neither a note nor a message exists,
            // TrataErroRetorno throws.
            string erros = "200";

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRetorno);

            // Three reply element names are tried in this order, and only the first one that
            // matches is used.
            XmlNodeList nodeListCons = doc.GetElementsByTagName("ConsultarLoteRpsResposta");
            if (nodeListCons.Count == 0)
            {
                nodeListCons = doc.GetElementsByTagName("ConsultarNfseRpsResposta");
            }

            if (nodeListCons.Count == 0)
            {
                nodeListCons = doc.GetElementsByTagName("ConsultarNfseResposta");
            }

            foreach (XmlElement resposta in nodeListCons)
            {
                XmlNodeList nodeListNFSe = resposta.GetElementsByTagName("ListaNfse");
                if (nodeListNFSe.Count == 0)
                {
                    // Without a ListaNfse wrapper, the response element itself becomes the single
                    // node to search.
                    nodeListNFSe = resposta.SelectNodes(".");
                }
                foreach (XmlElement itemNFSe in nodeListNFSe)
                {
                    XmlNodeList nodeListCompNFSe = itemNFSe.GetElementsByTagName("CompNfse");
                    if (nodeListCompNFSe.Count == 0)
                    {
                        // The fallback searches the whole response, so CompNfse elements outside
                        // the current list are also picked up.
                        nodeListCompNFSe = resposta.GetElementsByTagName("CompNfse");
                    }

                    // For CUIABA the tags carry the tc: prefix, and GetElementsByTagName matches
                    // the qualified name, so both spellings can't share one path.
                    if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade != "CUIABA")
                    {
                        foreach (XmlElement itemCompNfse in nodeListCompNFSe)
                        {
                            XmlNodeList nodeListNFS = itemCompNfse.GetElementsByTagName("Nfse");
                            foreach (XmlElement itemNfse in nodeListNFS)
                            {
                                XmlNodeList nodeListInfNfse = itemNfse.GetElementsByTagName("InfNfse");
                                foreach (XmlElement itemInfNfse in nodeListInfNfse)
                                {
                                    // Appends rather than assigns, so several notes are joined in
                                    // document order after whatever text the caller passed in.
                                    // Numero and CodigoVerificacao are the first such descendants
                                    // of each InfNfse, and a missing one throws.
                                    notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", itemInfNfse.GetElementsByTagName("Numero")[0].InnerText, itemInfNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                                    erros = "100";
                                }
                            }
                        }

                    }
                    else
                    {
                        foreach (XmlElement itemCompNfse in nodeListCompNFSe)
                        {
                            XmlNodeList nodeListNFS = itemCompNfse.GetElementsByTagName("tc:Nfse");
                            foreach (XmlElement itemNfse in nodeListNFS)
                            {
                                XmlNodeList nodeListInfNfse = itemNfse.GetElementsByTagName("tc:InfNfse");
                                foreach (XmlElement itemInfNfse in nodeListInfNfse)
                                {
                                    notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", itemInfNfse.GetElementsByTagName("tc:Numero")[0].InnerText, itemInfNfse.GetElementsByTagName("tc:CodigoVerificacao")[0].InnerText);
                                    erros = "100";
                                }
                            }
                        }
                    }
                }

                // Messages found in the response overwrite any "100" and the appended note data
                // stays in notaAutorizada.
                erros = TrataErroRetorno(erros, resposta);
            }
            return erros;
        }

        /// <summary>
        /// Método que lê o retorno da consulta de situação do lote
        /// </summary>
        /// <param name="xmlRetorno">XML de retorno</param>
        /// <param name="situacao">Referência para a situação do lote</param>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);
            StringBuilder sb = new StringBuilder();
            string erros = string.Empty;
            // Checked after RemoveTipos. A blank reply yields "200|" followed by the 888 error
            // pair, and the situation is left unchanged.
            if (xmlRetorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                this.GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
                erros = sb.ToString();
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlRetorno);

                XmlNodeList nodeListCons = doc.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta");
                foreach (XmlElement resposta in nodeListCons)
                {
                    // Without a Situacao element, the ref parameter keeps the caller's value, and
                    // that value is what the check below tests.
                    if (resposta.GetElementsByTagName("Situacao").Count > 0)
                    {
                        situacao = resposta.GetElementsByTagName("Situacao")[0].InnerText;
                    }
                    // Situation 1 adds error E00 and stops at once, so TrataErroRetorno is not
                    // called for that reply.
                    if (situacao == "1")
                    {
                        erros += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                        break;
                    }
                    // erros starts empty here, so TrataErroRetorno never throws and returns empty
                    // text when there are no messages.
                    erros = TrataErroRetorno(erros, resposta);
                }
            }
            return erros;
        }

        /// <summary>
        /// Método que lê o retorno do cancelamento de lote E retorna o XML da nota autorizada.
        /// </summary>
        ///
        /// <param name="xmlRetorno">XML de retorno</param>
        /// <param name="cancelamento">XML referência da nota autorizada pelo governo</param>
        ///
        /// <returns>Somente o erros</returns>
        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = this.auxNFSe.RemoveTipos(xmlRetorno);

            // Becomes "100" once a confirmation is read. If it is still "200" and no message
            // exists, TrataErroRetorno throws.
            string erros = "200";

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRetorno);

            XmlNodeList respostas = doc.GetElementsByTagName("CancelarNfseResposta");
            
            foreach (XmlElement resposta in respostas)
            {
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade != "CUIABA")
                {
                    XmlNodeList lConfirmCanc = resposta.GetElementsByTagName("RetCancelamento");
                    // For RECIFE, a reply without RetCancelamento is checked for a message saying
                    // the NFSe is already cancelled, and that message is treated as a successful
                    // cancellation.
                    if (lConfirmCanc.Count == 0 && APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "RECIFE")
                    {
                        XmlNodeList lmensagem = resposta.GetElementsByTagName("ListaMensagemRetorno");
                        foreach (XmlElement listaMensagem in lmensagem)
                        {
                            XmlNodeList mensagem = listaMensagem.GetElementsByTagName("MensagemRetorno");
                            foreach (XmlElement item in mensagem)
                            {
                                if (item.InnerText.Contains("Essa NFSe já está cancelada"))
                                {
                                    string codigoVerificacao = string.Empty;
                                    if (item.Attributes["Id"] != null)
                                    {
                                        // The verification code is the Id attribute with its
                                        // cancelamento_ prefix removed. It is empty when there is
                                        // no Id.
                                        codigoVerificacao = item.Attributes["Id"].Value.Replace("cancelamento_", "");
                                    }
                                    // The cancellation date is the local clock at parse time, not
                                    // a value from the reply.
                                    cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), codigoVerificacao);
                                    erros = "100";
                                }
                                else
                                {
                                    // Any other message runs the error handling over the whole
                                    // response. Its MensagemRetorno entries then replace erros,
                                    // including a "100" set by an earlier matching message.
                                    erros = TrataErroRetorno(erros, resposta);
                                }
                            }
                        }
                        // Skips the final TrataErroRetorno for this response, so a reply with only
                        // the already-cancelled message keeps "100".
                        continue;
                    }

                    foreach (XmlElement itemRetCanc in lConfirmCanc)
                    {
                        XmlNodeList lNfseCanc = itemRetCanc.GetElementsByTagName("NfseCancelamento");
                        foreach (XmlElement itemNfseCanc in lNfseCanc)
                        {
                            XmlNodeList lConf = itemNfseCanc.GetElementsByTagName("Confirmacao");
                            foreach (XmlElement item in lConf)
                            {
                                string codigoVerificacao = string.Empty;
                                if (item.Attributes["Id"] != null)
                                {
                                    codigoVerificacao = item.Attributes["Id"].Value.Replace("cancelamento_", "");
                                }
                                // Assigns rather than appends, so when there are several
                                // confirmations the last one sets cancelamento.
                                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), codigoVerificacao);
                                erros = "100";
                            }
                        }
                    }

                    erros = TrataErroRetorno(erros, resposta);
                }
                else
                {
                    XmlNodeList lConfirmCanc = resposta.GetElementsByTagName("Cancelamento");
                    foreach (XmlElement itemRetCanc in lConfirmCanc)
                    {
                        XmlNodeList lNfseCanc = itemRetCanc.GetElementsByTagName("Confirmacao");
                        foreach (XmlElement itemNfseCanc in lNfseCanc)
                        {
                            XmlNodeList lConf = itemNfseCanc.GetElementsByTagName("InfConfirmacaoCancelamento");
                            foreach (XmlElement item in lConf)
                            {
                                // In this layout the Sucesso text takes the place of the
                                // verification code. A missing Sucesso throws.
                                string valor = item.GetElementsByTagName("Sucesso")[0].InnerText;
                                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), valor);
                                erros = "100";
                                // Only the first InfConfirmacaoCancelamento of each Confirmacao is
                                // used.
                                break;
                            }
                        }
                    }

                    erros = TrataErroRetorno(erros, resposta);
                }
            }
            return erros;
        }

        /// <summary>
        /// Método que faz o tratamento de erro do retorno
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            // Searches all descendants, so messages nested anywhere under the response are
            // counted.
            XmlNodeList msgRetorno = element.GetElementsByTagName("MensagemRetorno");
            // An untouched "200" status with no messages is treated as a failed query and raised
            // as an exception instead of being returned.
            if (retorno == "200" && msgRetorno.Count == 0)
            {
                throw new Exception("Situação: 2");
            }

            // Any message discards the incoming status, such as "100" or "103|", so error pairs
            // alone are returned.
            if (msgRetorno.Count > 0)
                retorno = string.Empty;

            foreach (XmlNode msg in msgRetorno)
            {
                XmlElement itemMsg = (XmlElement)msg;
                // Each message adds one pair. Codes E1 and E2 give
                // "<Erro>E1</Erro><DescErro>..</DescErro><Erro>E2</Erro><DescErro>..</DescErro>".
                // The "(<" and ">)" sequences are removed from the text, and a missing Codigo or
                // Mensagem throws.
                retorno += "<Erro>" + itemMsg.GetElementsByTagName("Codigo")[0].InnerText + "</Erro><DescErro>" + itemMsg.GetElementsByTagName("Mensagem")[0].InnerText.Replace("(<", "").Replace(">)", "") + "</DescErro>";
            }
            return retorno;
        }

        #region Métodos privados

        /// <summary>
        /// Turns "code|text^code|text^" into Erro/DescErro pairs. Empty entries, such as the one
        /// after a trailing ^, are skipped.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (string item in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Only the first two fields are used. An entry without a | leaves erros[1] out
                    // of range and throws.
                    string[] erros = item.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", erros[0], erros[1]);
                }
            }
        } 
        #endregion
    }
}
