/*
 * Turns ABRASF 1.00 web-service replies into the status strings the caller keeps, using the XML
 * helpers of LeituraRetornoNFSe. Each method loads the reply and looks for its expected response
 * element anywhere in the document by local name. When that element is absent, it reads from the
 * document root. Results are "103|" for a received lote, "100" for authorized or cancelled notes,
 * the chained Erro/DescErro pairs, or "200"/"200|" when the reply holds nothing recognized; the
 * out parameters carry the extracted data.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas do leiaute ABRASF 1.00 (GovernancaBrasil, WebISS, Ábaco), com os códigos que o
    /// monitor espera: "103|" lote recebido (número, data e protocolo), "100" NFS-e autorizada ou cancelada,
    /// ou as mensagens de retorno.
    /// </summary>
    public abstract class LeituraAbrasf10 : LeituraRetornoNFSe
    {
        /// <summary>
        /// All three out values are read before the outcome is chosen, so each is set, possibly
        /// empty, on every normal return; an unparsable reply throws from Carrega first.
        /// </summary>
        protected string LeEnvioLote(string xmlRetorno, out string numeroLote, out string dataRecebimento, out string protocolo)
        {
            XmlDocument documento = Carrega(xmlRetorno);
            XmlElement resposta = Resposta(documento, "EnviarLoteRpsResposta") ?? documento.DocumentElement;
            protocolo = Texto(resposta, "Protocolo");
            numeroLote = Texto(resposta, "NumeroLote");
            dataRecebimento = Texto(resposta, "DataRecebimento");
            // A protocol decides success on its own: any MensagemRetorno present alongside it is
            // not returned.
            if (protocolo.Length > 0)
            {
                return "103|";
            }
            string mensagens = Mensagens(resposta);
            return mensagens.Length > 0 ? mensagens : "200|";
        }

        protected string LeConsultaLote(string xmlRetorno, out string notaAutorizada)
        {
            XmlDocument documento = Carrega(xmlRetorno);
            // Names are tried in the order given, so a ConsultarLoteRpsResposta anywhere wins over
            // the other two even if one of them comes first in the document.
            XmlElement resposta = Resposta(documento, "ConsultarLoteRpsResposta", "ConsultarNfseRpsResposta", "ConsultarNfseResposta") ?? documento.DocumentElement;
            notaAutorizada = NotasAutorizadas(resposta);
            if (notaAutorizada.Length > 0)
            {
                return "100";
            }
            string mensagens = Mensagens(resposta);
            if (mensagens.Length > 0)
            {
                return mensagens;
            }
            // Nem NFS-e nem mensagens: o lote ainda não foi processado (como nos demais leitores ABRASF).
            throw new Exception("Situação: 2");
        }

        protected string LeSituacaoLote(string xmlRetorno, out string situacao)
        {
            situacao = string.Empty;
            if (string.IsNullOrWhiteSpace(xmlRetorno))
            {
                return SemResposta();
            }
            XmlDocument documento = Carrega(xmlRetorno);
            XmlElement resposta = Resposta(documento, "ConsultarSituacaoLoteRpsResposta") ?? documento.DocumentElement;
            situacao = Texto(resposta, "Situacao");
            // Situação: 1 não recebido, 2 não processado, 3 processado com erro, 4 processado com sucesso.
            string mensagens = Mensagens(resposta);
            // Example: situação "1" with one message E10 gives the E00 pair followed by the E10
            // pair; any other situação returns only the messages, which may be empty.
            return situacao == "1" ? Erro("E00", "Lote não recebido") + mensagens : mensagens;
        }

        protected string LeCancelamento(string xmlRetorno, out string cancelamento)
        {
            cancelamento = string.Empty;
            XmlDocument documento = Carrega(xmlRetorno);
            XmlElement resposta = Resposta(documento, "CancelarNfseResposta") ?? documento.DocumentElement;
            XmlElement confirmacao = Elementos(resposta, "Confirmacao").FirstOrDefault();
            // A Confirmacao without a Sucesso element reads as empty, which is not "false", so it
            // counts as a confirmed cancellation.
            if (confirmacao != null && !Texto(confirmacao, "Sucesso").Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                string dataHora = Texto(confirmacao, "DataHora");
                if (dataHora.Length == 0)
                {
                    // When the reply has no DataHora, the local clock at reading time is used.
                    dataHora = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                }
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", dataHora, Texto(confirmacao, "Numero"));
                return "100";
            }
            string mensagens = Mensagens(resposta);
            return mensagens.Length > 0 ? mensagens : "200";
        }
    }
}
