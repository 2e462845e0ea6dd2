namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Leitura das respostas da NFS-e de Alfenas (ABRASF 2.02 da Betha) vindas nos objetos do proxy
    /// MG_P_Alfenas: o XML de cada resposta e a situação do lote consultado.
    /// </summary>
    public class RetornoXMLFlyNotas : LeituraAbrasf20
    {
        public RetornoXMLFlyNotas(MDoctoNFSe docto)
            : base(docto)
        {
        }

        /// <summary>
        /// This delegates to the base reader. The proxy's response object passes through untyped.
        /// </summary>
        public object ConsultarNfseRpsResponse(object resposta)
        {
            return TextoResposta(resposta);
        }

        /// <summary>
        /// Because situacao is an out parameter, it is always assigned on return.
        /// </summary>
        public object ConsultarSituacaoLoteRpsResposta(string xmlRetorno, out string situacao)
        {
            return LeSituacaoLote(xmlRetorno, out situacao);
        }
    }
}
