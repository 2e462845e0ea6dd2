namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// XML da NFS-e do WebISS (Uberaba): leiaute ABRASF 1.00 no namespace do cabeçalho que a cidade envia
    /// (http://www.abrasf.org.br/nfse), sem prefixos.
    /// </summary>
    public class MontaXMLWebISS : LayoutAbrasf10
    {
        /// <summary>
        /// The empty second argument leaves the type elements without a prefix, as the summary
        /// above requires.
        /// </summary>
        public MontaXMLWebISS(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>
        /// The same namespace is returned for every message, so the message name is ignored.
        /// </summary>
        protected override string Namespace(string mensagem)
        {
            return "http://www.abrasf.org.br/nfse";
        }
    }
}
