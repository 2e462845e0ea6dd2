/*
 * Reads XML responses from the service and turns them into short status strings and XML fragments
 * for the caller. Each public method first passes the raw text through auxNFSe.RemoveTipos, loads
 * it into an XmlDocument with no resolver, and finds elements by tag name anywhere in the tree.
 * Codes such as 100, 103 and 200 start as defaults that parsing may replace or extend with
 * Erro/DescErro pairs built by the private helpers. Further results go back through ref
 * parameters.
 */
using System;
using System.Text;
using System.Xml;
namespace APP.Framework.XMLLibrary
{
    public class RetornoXMLDSFNet
    {
        /// <summary>
        /// Helper created in the constructor; every public method uses it to preprocess the
        /// response text.
        /// </summary>
        private APP.Framework.XMLLibrary.AuxiliarNFSe auxNFSe;

        public RetornoXMLDSFNet()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        /// <summary>
        /// Handles a lot submission response. The result stays 103| unless a Cabecalho has Sucesso
        /// equal to false, in which case it is replaced by the error pairs.
        /// </summary>
        public string Enviar(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var sb = new StringBuilder();
            var msgErro = string.Empty;
            string retorno = "103|";
            try
            {
                var xmldoc = new XmlDocument();
                // A null XmlResolver keeps LoadXml from fetching external DTDs or entities
                // referenced by the response.
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(xmlRetorno);

                foreach (XmlElement retornoEnvioLoteRPS in xmldoc.GetElementsByTagName("RetornoEnvioLoteRPS"))
                    foreach (XmlElement cabecalho in retornoEnvioLoteRPS.GetElementsByTagName("Cabecalho"))
                    {
                        // A Cabecalho without Sucesso makes the indexer return null and InnerText
                        // throw, which lands in the catch below.
                        var sucesso = cabecalho.GetElementsByTagName("Sucesso")[0].InnerText;
                        if (sucesso == "false")                      
                        {
                            retorno = TrataRetornoErro(xmlRetorno, cabecalho);
                        }
                    }

                return retorno;
            }
            catch
            {
                // Any failure, including malformed XML, returns the raw response text as the
                // description of error 999.
                retorno = TratamentoErro(xmlRetorno);
            }
            return retorno;
        }

        /// <summary>
        /// Parses the same way as Enviar but has no catch, so malformed XML or a missing Sucesso or
        /// NumeroLote element throws to the caller. numeroLote receives the NumeroLote text and is
        /// overwritten for each Cabecalho.
        /// </summary>
        public string RetornoEnvioLoteRPS(string xmlRetorno, ref string numeroLote)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var msgErro = string.Empty;
            string retorno = "103|";

            var xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlRetorno);

            foreach (XmlElement retornoEnvioLoteRPS in xmldoc.GetElementsByTagName("RetornoEnvioLoteRPS"))
            {
                foreach (XmlElement cabecalho in retornoEnvioLoteRPS.GetElementsByTagName("Cabecalho"))
                {
                    var sucesso = cabecalho.GetElementsByTagName("Sucesso")[0].InnerText;
                    numeroLote = retornoEnvioLoteRPS.GetElementsByTagName("NumeroLote")[0].InnerText;

                    if (sucesso == "false")
                    {
                        retorno = TrataRetornoErro(xmlRetorno, cabecalho);
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Accepts either the RetornoConsultaLote/ListaNFSe layout or the NotasConsultadas/Nota
        /// layout. notaAutorizada is reset to null and gains one nfse/autorizacao pair per note
        /// carrying NumeroNFe or NumeroNota, so two such notes give two pairs back to back. The
        /// code is 200 when no note is found and 100 otherwise, with error pairs appended after it.
        /// </summary>
        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            notaAutorizada = null;
            var retorno = "200";

            var xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlRetorno);

            var retornoConsultaLote = xmldoc.GetElementsByTagName("RetornoConsultaLote");
            if (retornoConsultaLote.Count == 0)
                retornoConsultaLote = xmldoc.GetElementsByTagName("NotasConsultadas");

            foreach (XmlElement element in retornoConsultaLote)
            {
                var listaNfse = element.GetElementsByTagName("ListaNFSe");
                if (listaNfse.Count == 0)
                    listaNfse = element.GetElementsByTagName("Nota");

                foreach (XmlElement elementNfse in listaNfse)
                {

                    if (elementNfse.GetElementsByTagName("NumeroNFe").Count > 0)
                    {
                        retorno = "100";
                        // NumeroNFe is checked before NumeroNota, and in either case
                        // CodigoVerificacao must exist or InnerText on the null node throws.
                        notaAutorizada +=
                            string.Format(
                                "<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                elementNfse.GetElementsByTagName("NumeroNFe")[0].InnerText,
                                elementNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                    }
                    else if (elementNfse.GetElementsByTagName("NumeroNota").Count > 0)
                    {
                        retorno = "100";
                        notaAutorizada +=
                            string.Format(
                                "<nfse>{0}</nfse><autorizacao>{1}</autorizacao>",
                                elementNfse.GetElementsByTagName("NumeroNota")[0].InnerText,
                                elementNfse.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                    }
                }

                retorno = TrataErroRetorno(retorno, element);
            }

            return retorno;
        }

        /// <summary>
        /// Empty or whitespace-only text yields 200| plus a fixed error 888 pair. Otherwise
        /// situacao takes the last Sucesso text but becomes true whenever any Erros element holds
        /// an Erro. retornoXml receives the full text only when a ConsultaNFSe element exists. The
        /// return is the preprocessed response, or empty when there is no RetornoConsultaLote.
        /// </summary>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao, ref string retornoXml)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var sb = new StringBuilder();
            var retorno = string.Empty;
            retornoXml = null;
            if (xmlRetorno.Trim() == string.Empty)
            {
                sb.Append("200|");
                GeraErro("888|RETORNO ABORTADO: NOTA RECEBIDA, PORÉM A CONSULTA NÃO FOI REALIZADA POR INDISPONIBILIDADE DO WEBSERVICE^", sb);
                retorno = sb.ToString();
            }
            else
            {
                var xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(xmlRetorno);

                foreach (XmlElement retornoConsultaLote in xmldoc.GetElementsByTagName("RetornoConsultaLote"))
                {
                    foreach (XmlElement sucesso in retornoConsultaLote.GetElementsByTagName("Sucesso"))
                    {
                        situacao = sucesso.InnerText;
                    }

                    foreach (XmlElement Erros in retornoConsultaLote.GetElementsByTagName("Erros"))
                    {
                        if (Erros.GetElementsByTagName("Erro").Count > 0)
                        {
                            situacao = "true";
                        }
                    }

                    foreach (XmlElement consultaNfse in retornoConsultaLote.GetElementsByTagName("ConsultaNFSe"))
                    {
                        retornoXml = xmlRetorno;
                    }

                    retorno = xmlRetorno;
                }
            }
            return retorno;
        }

        /// <summary>
        /// cancelamento receives the current local time and the CodigoVerificacao of the last Nota,
        /// and is left unchanged when there is none. The return is replaced by
        /// TrataRetornoCancelamentoErro's output, which is empty when no Erro is listed, so 100
        /// survives only when there is no RetornoCancelamentoNFSe.
        /// </summary>
        public string Cancelar(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            var retorno = "100";

            var xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlRetorno);

            foreach (XmlElement element in xmldoc.GetElementsByTagName("RetornoCancelamentoNFSe"))
            {
                foreach (XmlElement elementNfse in element.GetElementsByTagName("NotasCanceladas"))
                {
                    foreach (XmlElement itemCancel in elementNfse.GetElementsByTagName("Nota"))
                    {
                        cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), itemCancel.GetElementsByTagName("CodigoVerificacao")[0].InnerText);
                    }
                }

                retorno = TrataRetornoCancelamentoErro(xmlRetorno, element);

            }

            return retorno;

        }

        /// <summary>
        /// Appends one Erro/DescErro pair per Erro under element to the given code, so 200 with one
        /// error becomes 200 followed by that pair.
        /// </summary>
        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            foreach (XmlElement Erros in element.GetElementsByTagName("Erros"))
            {
                foreach (XmlElement Erro in Erros.GetElementsByTagName("Erro"))
                {
                    retorno += "<Erro>" + Erro.GetElementsByTagName("Codigo")[0].InnerText + "</Erro><DescErro>" + Erro.GetElementsByTagName("Descricao")[0].InnerText + "</DescErro>";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Input is a list of code|description entries separated by ^; a trailing ^ gives an empty
        /// entry, which is skipped, and each entry needs a | or itens[1] throws.
        /// </summary>
        private void GeraErro(string retorno, StringBuilder sb)
        {
            foreach (var cod in retorno.Split('^'))
            {
                if (!string.IsNullOrEmpty(cod))
                {
                    var itens = cod.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", itens[0], itens[1]);
                }
            }
        }

        private string TratamentoErro(string retorno)
        {
            return string.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", "999", retorno);
        }

        /// <summary>
        /// Reparses the whole response and collects every Erro under any RetornoEnvioLoteRPS, not
        /// only those under the given element, and reports each with code 999 and its Descricao.
        /// </summary>
        private string TrataRetornoErro(string retorno, XmlElement element)
        {
            string msgErro = string.Empty;
            var xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(retorno);

            foreach (XmlElement retornoEnvioLoteRPS in xmldoc.GetElementsByTagName("RetornoEnvioLoteRPS"))
                foreach (XmlElement erros in retornoEnvioLoteRPS.GetElementsByTagName("Erros"))
                    foreach (XmlElement erro in erros.GetElementsByTagName("Erro"))
                    {
                        msgErro += "<Erro>999</Erro><DescErro>" + erro.GetElementsByTagName("Descricao")[0].InnerText + "</DescErro>";
                    }

            return msgErro;
        }

        /// <summary>
        /// Works like TrataRetornoErro for cancellation responses but keeps each error's own
        /// Codigo, and returns an empty string when there are no errors.
        /// </summary>
        private string TrataRetornoCancelamentoErro(string retorno, XmlElement element)
        {
            var msgErro = string.Empty;
            var xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(retorno);

            foreach (XmlElement retornoCancelamentoNFSe in xmldoc.GetElementsByTagName("RetornoCancelamentoNFSe"))
                foreach (XmlElement erros in retornoCancelamentoNFSe.GetElementsByTagName("Erros"))
                    foreach (XmlElement erro in erros.GetElementsByTagName("Erro"))
                    {
                        msgErro += "<Erro>" + erro.GetElementsByTagName("Codigo")[0].InnerText + "</Erro><DescErro>" + erro.GetElementsByTagName("Descricao")[0].InnerText + "</DescErro>";
                    }

            return msgErro;
        }

    }
}
