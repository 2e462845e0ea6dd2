namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Respostas do ISS Online 2.02 síncrono (Itanhaém, Andradina): a resposta do envio (EnviarLoteRpsSincronoResposta)
    /// traz o número do lote e o protocolo e já as NFS-e geradas; a situação do lote vem da consulta por RPS.
    /// </summary>
    public class RetornoXMLISSOnline20B : RetornoXMLAbrasf
    {
        /// <summary>
        /// The synchronous reply is listed for both sending and querying, so one document can
        /// supply the lot, the protocol and the notes.
        /// </summary>
        protected override string[] RespostasEnvio
        {
            get { return new string[] { "EnviarLoteRpsSincronoResposta", "EnviarLoteRpsResposta", "ConsultarLoteRpsResposta" }; }
        }

        protected override string[] RespostasConsulta
        {
            get { return new string[] { "ConsultarNfseRpsResposta", "ConsultarLoteRpsResposta", "EnviarLoteRpsSincronoResposta", "ConsultarNfseResposta" }; }
        }
    }
}
