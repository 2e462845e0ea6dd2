namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Leitura das respostas do WebISS (Uberaba), leiaute ABRASF 1.00: número do lote e protocolo do envio,
    /// NFS-e autorizadas, situação do lote e confirmação do cancelamento, ou as mensagens de retorno.
    /// </summary>
    public class RetornoXMLWebISS : LeituraAbrasf10
    {
        /// <summary>
        /// LeEnvioLote also reads the receipt date, but this wrapper drops it and callers receive
        /// only the lot number and protocol.
        /// </summary>
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string numeroLote, ref string protocolo)
        {
            string dataRecebimento;
            // The out arguments overwrite whatever the caller passed in the ref parameters, even
            // on failure.
            return LeEnvioLote(xmlRetorno, out numeroLote, out dataRecebimento, out protocolo);
        }

        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            return LeConsultaLote(xmlRetorno, out notaAutorizada);
        }

        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            return LeSituacaoLote(xmlRetorno, out situacao);
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            return LeCancelamento(xmlRetorno, out cancelamento);
        }
    }
}
