namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Leitura das respostas da Nea Informática (Três Lagoas, ABRASF 2.02) vindas nos objetos do proxy
    /// MS_P_TresLagoas: o XML de cada resposta e a situação do lote consultado.
    /// </summary>
    public class RetornoXMLNeaInformatica : LeituraAbrasf20
    {
        public RetornoXMLNeaInformatica(MDoctoNFSe docto)
            : base(docto)
        {
        }

        /// <summary>
        /// situacao is always overwritten, since LeSituacaoLote must assign its out parameter
        /// before returning.
        /// </summary>
        public object ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            return LeSituacaoLote(xmlRetorno, out situacao);
        }
    }
}
