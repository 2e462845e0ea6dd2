namespace APP.Framework.XMLLibrary
{
    using System.Security;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas do e-Receita (ABRASF 2.02): EnviarLoteRpsResposta e ConsultarLoteRpsResposta.
    /// As outras respostas (consulta por RPS, cancelamento) são lidas por RetornoXMLAbrasf001.
    /// </summary>
    public class RetornoXMLEReceita
    {
        private AuxiliarNFSe auxNFSe;

        public RetornoXMLEReceita()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Resposta do envio do lote: "103|protocolo" quando aceito, senão os erros. <paramref name="raiz"/>
        /// recebe o nome do elemento raiz e <paramref name="log_txt"/> o texto das mensagens, para o log.
        /// </summary>
        public string RecepcionarLoteRpsResponse(string xmlRetorno, ref string raiz, ref string log_txt)
        {
            // XmlResolver is null so the parser never fetches external DTDs or entities that the
            // response refers to.
            XmlDocument doc = Carrega(xmlRetorno);
            raiz = doc.DocumentElement.LocalName;

            string erros = Mensagens(doc, ref log_txt);
            string protocolo = Texto(doc.DocumentElement, "Protocolo");
            if (erros == string.Empty && protocolo != string.Empty)
            {
                return "103|" + protocolo;
            }

            // Errors win even when a protocol also came back. With neither, a fixed 999 code is
            // returned.
            return erros != string.Empty ? erros : "<Erro>999</Erro><DescErro>LOTE NÃO RECEBIDO</DescErro>";
        }

        /// <summary>
        /// Resposta da consulta do lote: <paramref name="situacao"/> recebe a situação do lote
        /// (1 não recebido, 2 não processado, 3 processado com erro, 4 processado com sucesso);
        /// devolve as mensagens de erro, se houver.
        /// </summary>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            XmlDocument doc = Carrega(xmlRetorno);
            string log = string.Empty;
            string erros = Mensagens(doc, ref log);

            situacao = Texto(doc.DocumentElement, "Situacao");
            if (situacao == string.Empty)
            {
                // Without a Situacao element the state is inferred: any CompNfse gives "4",
                // otherwise messages give "3", otherwise "2". This path never yields "1".
                situacao = doc.GetElementsByTagName("CompNfse").Count > 0 ? "4" : (erros != string.Empty ? "3" : "2");
            }
            return erros;
        }

        private XmlDocument Carrega(string xmlRetorno)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(auxNFSe.RemoveTipos(xmlRetorno));
            return doc;
        }

        private static string Mensagens(XmlDocument doc, ref string log_txt)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlElement mensagem in doc.GetElementsByTagName("MensagemRetorno"))
            {
                string codigo = Texto(mensagem, "Codigo");
                string descricao = Texto(mensagem, "Mensagem");
                // The description is escaped because it goes inside Erro/DescErro markup. The log
                // keeps the raw text.
                sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", codigo, SecurityElement.Escape(descricao));
                log_txt += codigo + " - " + descricao + "; ";
            }
            return sb.ToString();
        }

        private static string Texto(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            // Only the first descendant with that name counts, trimmed. A missing element gives an
            // empty string, which callers treat as absent.
            return lista.Count > 0 ? lista[0].InnerText.Trim() : string.Empty;
        }
    }
}
