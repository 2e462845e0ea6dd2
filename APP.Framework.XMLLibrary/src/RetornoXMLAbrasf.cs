namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas ABRASF (1.00 e 2.0x), comum a RetornoXMLAbrasf003/004/00201 e RetornoXMLISSOnline20B,
    /// com as convenções de RetornoXMLAbrasf001/002: "103|" lote recebido (número e protocolo nos ref), "100" NFS-e
    /// autorizada ou cancelada (&lt;nfse&gt;/&lt;autorizacao&gt; ou &lt;DataCanc&gt;/&lt;autorizacao&gt; no ref), senão a lista
    /// das mensagens (&lt;Erro&gt;código&lt;/Erro&gt;&lt;DescErro&gt;mensagem&lt;/DescErro&gt; de cada uma). Uma consulta sem
    /// nota nem mensagem lança "Situação: 2" (lote ainda não processado), que quem chama trata.
    /// </summary>
    public abstract class RetornoXMLAbrasf
    {
        private AuxiliarNFSe auxNFSe = new AuxiliarNFSe();

        /// <summary>Respostas que trazem o número do lote e o protocolo.</summary>
        protected virtual string[] RespostasEnvio
        {
            // ConsultarLoteRpsResposta is listed so that a lote query reply also yields the number
            // and protocol; only the first name found in the document is read.
            get { return new string[] { "EnviarLoteRpsResposta", "ConsultarLoteRpsResposta" }; }
        }

        /// <summary>Respostas que trazem as NFS-e (CompNfse).</summary>
        protected virtual string[] RespostasConsulta
        {
            // The order matters: the lote reply is preferred, then the RPS query, then the NFS-e
            // query.
            get { return new string[] { "ConsultarLoteRpsResposta", "ConsultarNfseRpsResposta", "ConsultarNfseResposta" }; }
        }

        /// <summary>Carrega a resposta, sem os prefixos de tipos (AuxiliarNFSe.RemoveTipos).</summary>
        protected virtual XmlDocument Carrega(string xmlRetorno)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the parser from fetching external DTDs or entities named in
            // the reply.
            doc.XmlResolver = null;
            doc.LoadXml(this.auxNFSe.RemoveTipos(xmlRetorno));
            return doc;
        }

        /// <summary>Data do cancelamento: a da leitura, como nos demais leitores.</summary>
        protected virtual string DataCancelamento(XmlElement confirmacao)
        {
            // Uses the time of reading, not a date from the confirmation; the invariant culture
            // keeps the format independent of the thread culture.
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            // "200|" never equals "200", so Mensagens does not throw here: a reply with neither
            // protocol nor messages returns "200|".
            string retorno = "200|";
            foreach (XmlElement resposta in Respostas(this.Carrega(xmlRetorno), this.RespostasEnvio))
            {
                // Both tags are required; with only one of them the result stays "200|".
                if (resposta.GetElementsByTagName("NumeroLote").Count > 0 && resposta.GetElementsByTagName("Protocolo").Count > 0)
                {
                    numeroLote = resposta.GetElementsByTagName("NumeroLote")[0].InnerText;
                    protocolo = resposta.GetElementsByTagName("Protocolo")[0].InnerText;
                    retorno = "103|";
                }
                // Messages replace "103|", but numeroLote and protocolo stay set.
                retorno = Mensagens(retorno, resposta);
            }
            return retorno;
        }

        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            // The bare "200" makes Mensagens throw "Situação: 2" when the reply has no note and no
            // message.
            string retorno = "200";
            foreach (XmlElement resposta in Respostas(this.Carrega(xmlRetorno), this.RespostasConsulta))
            {
                foreach (XmlElement compNfse in resposta.GetElementsByTagName("CompNfse"))
                {
                    foreach (XmlElement infNfse in compNfse.GetElementsByTagName("InfNfse"))
                    {
                        // Appends, so several InfNfse give
                        // "<nfse>1</nfse><autorizacao>A</autorizacao><nfse>2</nfse><autorizacao>B</autorizacao>"
                        // after any text the caller passed in.
                        notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                            Filho(infNfse, "Numero"), Filho(infNfse, "CodigoVerificacao"));
                        retorno = "100";
                    }
                }
                retorno = Mensagens(retorno, resposta);
            }
            return retorno;
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            string retorno = "200";
            // With no CancelarNfseResposta element the loop never runs and "200" is returned
            // without an exception.
            foreach (XmlElement resposta in this.Carrega(xmlRetorno).GetElementsByTagName("CancelarNfseResposta"))
            {
                foreach (XmlElement confirmacao in resposta.GetElementsByTagName("Confirmacao"))
                {
                    // An Id of "cancelamento_X" gives "X"; without an Id the authorization is
                    // empty.
                    string autorizacao = confirmacao.HasAttribute("Id") ? confirmacao.GetAttribute("Id").Replace("cancelamento_", "") : string.Empty;
                    // Assigned, not appended: only the last confirmation is kept.
                    cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", this.DataCancelamento(confirmacao), autorizacao);
                    retorno = "100";
                }
                retorno = Mensagens(retorno, resposta);
            }
            return retorno;
        }

        /// <summary>Situação do lote (1 não recebido, 2 não processado, 3 processado com erro, 4 processado com sucesso).</summary>
        protected string LeSituacaoLote(string xmlRetorno, ref string situacao)
        {
            // An empty or whitespace reply is not parsed and yields the fixed 888 message.
            if (xmlRetorno.Trim() == string.Empty)
            {
                return "200|<Erro>888</Erro><DescErro>RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE</DescErro>";
            }

            // Starting empty means Mensagens never throws here; without messages the result is "".
            string retorno = string.Empty;
            foreach (XmlElement resposta in this.Carrega(xmlRetorno).GetElementsByTagName("ConsultarSituacaoLoteRpsResposta"))
            {
                if (resposta.GetElementsByTagName("Situacao").Count > 0)
                    situacao = resposta.GetElementsByTagName("Situacao")[0].InnerText;
                // If the reply has no Situacao, the caller's incoming value is what gets tested.
                if (situacao == "1")
                {
                    retorno += "<Erro>E00</Erro><DescErro>Lote não recebido</DescErro>";
                    break;
                }
                retorno = Mensagens(retorno, resposta);
            }
            return retorno;
        }

        /// <summary>A primeira das respostas esperadas que o documento traz.</summary>
        private static XmlNodeList Respostas(XmlDocument doc, string[] nomes)
        {
            // nomes needs at least one entry; if no name is present, the empty list makes the
            // callers keep their initial result.
            XmlNodeList lista = doc.GetElementsByTagName(nomes[0]);
            for (int i = 1; lista.Count == 0 && i < nomes.Length; i++)
                lista = doc.GetElementsByTagName(nomes[i]);
            return lista;
        }

        private static string Filho(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            // A missing child gives an empty string instead of an exception.
            return lista.Count > 0 ? lista[0].InnerText : string.Empty;
        }

        /// <summary>As mensagens de retorno, todas, no lugar do retorno; sem mensagem, o retorno fica.</summary>
        private static string Mensagens(string retorno, XmlElement resposta)
        {
            XmlNodeList mensagens = resposta.GetElementsByTagName("MensagemRetorno");
            // Only the untouched "200" throws; "200|", "100", "103|" or "" pass.
            if (retorno == "200" && mensagens.Count == 0)
                throw new Exception("Situação: 2");
            if (mensagens.Count == 0)
                return retorno;

            StringBuilder sb = new StringBuilder();
            foreach (XmlElement mensagem in mensagens)
            {
                // Removes the "(<" and ">)" pairs: "Campo (<Numero>) inválido" becomes "Campo
                // Numero inválido".
                sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", Filho(mensagem, "Codigo"),
                    Filho(mensagem, "Mensagem").Replace("(<", "").Replace(">)", ""));
            }
            // Any earlier result, including "100" or "103|", is dropped in favour of the messages.
            return sb.ToString();
        }
    }
}
