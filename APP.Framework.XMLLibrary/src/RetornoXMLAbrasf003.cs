namespace APP.Framework.XMLLibrary
{
    /// <summary>Respostas ABRASF 1.00 de Angra dos Reis (texto em outputXML).</summary>
    public class RetornoXMLAbrasf003 : RetornoXMLAbrasf
    {
        /// <summary>
        /// Hands the work to the base class situation reader with no extra handling.
        /// </summary>
        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            return this.LeSituacaoLote(xmlRetorno, ref situacao);
        }
    }
}
