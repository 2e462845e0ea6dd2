namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Leitura das respostas da Governança Brasil (Contagem), leiaute ABRASF 1.00. A cidade passa os
    /// parâmetros com out; o envio devolve a data de recebimento e o protocolo do lote.
    /// </summary>
    public class RetornoXMLGovernancaBrasil : LeituraAbrasf10
    {
        /// <summary>
        /// The parameters are out, so the caller always gets them assigned, empty or not.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, out string dataRecebimento, out string protocolo)
        {
            // The base reads the lot number, but this city's signature exposes only the receipt
            // date and the protocol.
            string numeroLote;
            return LeEnvioLote(xmlRetorno, out numeroLote, out dataRecebimento, out protocolo);
        }

        public string ConsultaLoteRpsResposta(string xmlRetorno, out string notaAutorizada)
        {
            return LeConsultaLote(xmlRetorno, out notaAutorizada);
        }

        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, out string situacao)
        {
            return LeSituacaoLote(xmlRetorno, out situacao);
        }

        public string CancelarNfseResposta(string xmlRetorno, out string cancelamento)
        {
            return LeCancelamento(xmlRetorno, out cancelamento);
        }
    }
}
