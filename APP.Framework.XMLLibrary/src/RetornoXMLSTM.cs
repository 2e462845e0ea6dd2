using System;
using System.Security;
using System.Text;
using System.Xml;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Leitura das respostas do ISS DSF de São Luís (STM): RetornoEnvioLoteRPS, RetornoConsultaNFSeRPS
    /// (NotasConsultadas/Nota: NumeroNota, CodigoVerificacao) e RetornoCancelamentoNFSe; os erros vêm
    /// em Erros/Erro (Codigo, Descricao). O envio e o cancelamento são lidos como os de Campinas
    /// (<see cref="RetornoXMLDSFNet"/>), que usam o mesmo leiaute.
    /// </summary>
    public class RetornoXMLSTM
    {
        private MDoctoNFSe docto;
        private AuxiliarNFSe auxNFSe;

        /// <summary>
        /// Without a docto no RPS filter applies, so every Nota in a consultation reply is taken.
        /// </summary>
        public RetornoXMLSTM()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public RetornoXMLSTM(MDoctoNFSe docto)
            : this()
        {
            this.docto = docto;
        }

        /// <summary>Resposta do envio do lote: "103|" quando o lote foi aceito, senão os erros.</summary>
        public string RetornoEnvioLoteRPS(string retorno)
        {
            string numeroLote = string.Empty;
            string protocolo = string.Empty;
            // The lot number and protocol read by Enviar are discarded, and only its status string
            // is returned.
            return new RetornoXMLDSFNet().Enviar(retorno, ref numeroLote, ref protocolo);
        }

        /// <summary>
        /// Resposta da consulta de NFS-e por RPS: "100" e a nota em <paramref name="notaAutorizada"/>;
        /// senão os erros (e notaAutorizada vazia).
        /// </summary>
        public string RetornoConsultaLote(string retorno, ref string notaAutorizada)
        {
            XmlDocument doc = Carrega(retorno);
            StringBuilder notas = new StringBuilder();
            foreach (XmlElement nota in doc.GetElementsByTagName("Nota"))
            {
                // Keeps notes whose NumeroRPS is absent or matches. The match is on text, so "012"
                // does not equal a Numero of 12.
                if (docto != null && Texto(nota, "NumeroRPS") != string.Empty && Texto(nota, "NumeroRPS") != docto.Numero.ToString())
                    continue;
                notas.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Texto(nota, "NumeroNota"), Texto(nota, "CodigoVerificacao"));
            }

            if (notas.Length > 0)
            {
                // Replaces the caller's value, which stays unchanged when no note matches.
                notaAutorizada = notas.ToString();
                return "100";
            }

            string erros = Erros(doc);
            // Notes take precedence over errors. With neither, code 200 means the NFS-e was not
            // found.
            return erros != string.Empty ? erros : Erro("200", "NFS-E NÃO ENCONTRADA PARA O RPS");
        }

        /// <summary>
        /// Resposta do cancelamento: "100" e a data do cancelamento em <paramref name="cancelamento"/>; senão os erros.
        /// </summary>
        public string ReqCancelamentoNFSe(string retorno, ref string cancelamento)
        {
            string cancelada = string.Empty;
            string erros = new RetornoXMLDSFNet().Cancelar(retorno, ref cancelada);
            // Success needs a cancellation date and no error text.
            if (!string.IsNullOrEmpty(cancelada) && string.IsNullOrEmpty(erros))
            {
                cancelamento = cancelada;
                return "100";
            }

            // A bare "100" from Cancelar without a date is still reported as not confirmed.
            return string.IsNullOrEmpty(erros) || erros == "100" ? Erro("200", "CANCELAMENTO NÃO CONFIRMADO") : erros;
        }

        private XmlDocument Carrega(string retorno)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(auxNFSe.RemoveTipos(retorno));
            return doc;
        }

        private static string Erros(XmlDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            // Every Erro element anywhere in the document is read, and Codigo or Descricao may
            // come out empty.
            foreach (XmlElement erro in doc.GetElementsByTagName("Erro"))
            {
                sb.Append(Erro(Texto(erro, "Codigo"), Texto(erro, "Descricao")));
            }
            return sb.ToString();
        }

        private static string Texto(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            return lista.Count > 0 ? lista[0].InnerText.Trim() : string.Empty;
        }

        private static string Erro(string codigo, string descricao)
        {
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", codigo, SecurityElement.Escape(descricao));
        }
    }
}
