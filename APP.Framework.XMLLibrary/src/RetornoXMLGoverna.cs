using System;
using System.Security;
using System.Text;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Leitura das respostas do Governa (e-Siat): tcRetornoLoteRps (RecepcionarLoteRps),
    /// tcRetornoConsultaRPS e tcRetornoLoteCancelamento. Cada nota vem em tcInfRetRps /
    /// tcInfRetConsultaRPS / tcInfRetNotCan com tsNumRps, tsNumNot, tsCodVer, tsFlgRet ("V" = válido)
    /// e tsDesOco; os erros de validação do arquivo vêm em tcValida* (tsFlgEtt, tsDesOco).
    /// </summary>
    public class RetornoXMLGoverna
    {
        /// <summary>
        /// Resposta do envio do lote: "103|número da nota" quando o RPS virou NFS-e, senão os erros.
        /// O retorno do Governa não traz a série do RPS: <paramref name="serieRPS"/> fica vazia.
        /// </summary>
        public string RecepcionarConsultaRPS(string retorno, out string serieRPS, out string numeroRPS)
        {
            serieRPS = string.Empty;
            numeroRPS = string.Empty;

            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                return Erro("999", retorno);
            }

            StringBuilder erros = new StringBuilder(Validacao(doc));
            string numeroNota = string.Empty;
            // numeroRPS ends as the last note's RPS number, and numeroNota as the last valid
            // note's number.
            foreach (XmlElement inf in Notas(doc, "tcInfRetRps", "tcInfRetConsultaRPS"))
            {
                numeroRPS = Texto(inf, "tsNumRps");
                if (Texto(inf, "tsFlgRet") == "V")
                    numeroNota = Texto(inf, "tsNumNot");
                else
                    erros.Append(Erro(Texto(inf, "tsFlgRet"), Texto(inf, "tsDesOco")));
            }

            // Any error, including the tcValida ones, blocks "103|" even when a note was
            // generated.
            if (erros.Length == 0 && numeroNota != string.Empty)
            {
                return "103|" + numeroNota;
            }

            return erros.Length > 0 ? erros.ToString() : Erro("999", "RETORNO SEM NFS-E");
        }

        /// <summary>
        /// Lê a nota gerada (resposta do envio guardada ou da consulta de RPS): "100" e
        /// <paramref name="dadosAdicionais_nfse"/> com número e código de verificação; senão os erros.
        /// </summary>
        public string tcRetornoNFSe(string retorno, out string dadosAdicionais_nfse)
        {
            dadosAdicionais_nfse = string.Empty;

            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                return Erro("999", retorno);
            }

            StringBuilder erros = new StringBuilder(Validacao(doc));
            foreach (XmlElement inf in Notas(doc, "tcInfRetRps", "tcInfRetConsultaRPS"))
            {
                if (Texto(inf, "tsFlgRet") == "V")
                    dadosAdicionais_nfse += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Texto(inf, "tsNumNot"), Texto(inf, "tsCodVer"));
                else
                    erros.Append(Erro(Texto(inf, "tsFlgRet"), Texto(inf, "tsDesOco")));
            }

            // Unlike the send, any valid note gives "100" even when other notes or validations
            // failed. Those errors are then not returned.
            if (dadosAdicionais_nfse != string.Empty)
            {
                return "100";
            }

            return erros.Length > 0 ? erros.ToString() : Erro("999", "RETORNO SEM NFS-E");
        }

        /// <summary>
        /// Resposta do cancelamento: "100" e a data do cancelamento em <paramref name="dadosAdicionais_nfse"/>;
        /// senão os erros (também em dadosAdicionais_nfse, que o chamador grava no retorno).
        /// </summary>
        public string RecepcionarLoteNotasCanceladas(string retorno, out string dadosAdicionais_nfse)
        {
            dadosAdicionais_nfse = string.Empty;

            XmlDocument doc = Carrega(retorno);
            if (doc == null)
            {
                dadosAdicionais_nfse = Erro("999", retorno);
                return dadosAdicionais_nfse;
            }

            StringBuilder erros = new StringBuilder(Validacao(doc));
            string cancelada = string.Empty;
            // Both names are the same, so only tcInfRetNotCan is searched.
            foreach (XmlElement inf in Notas(doc, "tcInfRetNotCan", "tcInfRetNotCan"))
            {
                if (Texto(inf, "tsFlgRet") == "V")
                    cancelada = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), Texto(inf, "tsCodVer"));
                else
                    erros.Append(Erro(Texto(inf, "tsFlgRet"), Texto(inf, "tsDesOco")));
            }

            if (erros.Length == 0 && cancelada != string.Empty)
            {
                dadosAdicionais_nfse = cancelada;
                return "100";
            }

            // On failure the errors go both to the return value and to the out parameter.
            dadosAdicionais_nfse = erros.Length > 0 ? erros.ToString() : Erro("999", "CANCELAMENTO NÃO CONFIRMADO");
            return dadosAdicionais_nfse;
        }

        private static XmlDocument Carrega(string retorno)
        {
            // Text that does not start with '<', such as a plain error message, is not parsed.
            // Callers report it as 999 with the raw text as the description.
            if (string.IsNullOrEmpty(retorno) || !retorno.TrimStart().StartsWith("<"))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(retorno);
            return doc;
        }

        private static string Validacao(XmlDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            // "*" visits every element in document order. A tcValida* block counts only when its
            // flag is not "V" and it has a description.
            foreach (XmlElement el in doc.GetElementsByTagName("*"))
            {
                if (el.LocalName.StartsWith("tcValida") && Texto(el, "tsFlgEtt") != "V" && Texto(el, "tsDesOco") != string.Empty)
                {
                    sb.Append(Erro(Texto(el, "tsFlgEtt"), Texto(el, "tsDesOco")));
                }
            }
            return sb.ToString();
        }

        private static XmlElement[] Notas(XmlDocument doc, string nome, string outroNome)
        {
            // If the first name has no matches, the second name is searched.
            XmlNodeList lista = doc.GetElementsByTagName(nome);
            if (lista.Count == 0)
            {
                lista = doc.GetElementsByTagName(outroNome);
            }
            XmlElement[] notas = new XmlElement[lista.Count];
            for (int i = 0; i < lista.Count; i++)
            {
                notas[i] = (XmlElement)lista[i];
            }
            return notas;
        }

        private static string Texto(XmlElement elemento, string nome)
        {
            XmlNodeList lista = elemento.GetElementsByTagName(nome);
            return lista.Count > 0 ? lista[0].InnerText.Trim() : string.Empty;
        }

        private static string Erro(string codigo, string descricao)
        {
            // Escaping is needed because the description may be raw non-XML text containing '<' or
            // '&'.
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", codigo, SecurityElement.Escape(descricao));
        }
    }
}
