namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 de Belo Horizonte (BHISS Digital), usado também por Passos, Niterói e Apucarana: as mensagens vão
    /// no namespace http://www.abrasf.org.br/nfse.xsd, o do cabeçalho versao 1.00 que essas cidades mandam junto,
    /// e o LoteRps leva o atributo versao 1.00.
    /// </summary>
    public class MontaXMLAbrasf001 : MontaXMLAbrasf100
    {
        public MontaXMLAbrasf001(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>
        /// The leading space lets the result be appended straight after the element name. Every
        /// message uses the same namespace.
        /// </summary>
        protected override string Xmlns(string mensagem)
        {
            return " xmlns=\"" + NamespaceAbrasf + "\"";
        }

        /// <summary>
        /// This value is written as the versao attribute of LoteRps.
        /// </summary>
        protected override string VersaoLote
        {
            get { return "1.00"; }
        }
    }
}
