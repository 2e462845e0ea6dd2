namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 de Recife (nfse_v01) e das consultas e do cancelamento de Cascavel, no namespace original da ABRASF
    /// (http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd). Cuiabá, atendida pela mesma classe de Cascavel, está no ISSNet:
    /// namespaces do ISSNet e tipos com o prefixo tc:, que a assinatura do cancelamento procura (AssinaXML.prefixo = "tc:").
    /// </summary>
    public class MontaXMLAbrasf002 : MontaXMLAbrasf100
    {
        /// <summary>
        /// The prefix is chosen once, at construction, from an exact match on "CUIABA".
        /// </summary>
        public MontaXMLAbrasf002(MDoctoNFSe docto)
            : base(docto, ConfiguracaoEmpresa.Cidade == "CUIABA" ? "tc:" : string.Empty)
        {
        }

        protected override bool LeiauteIssNet
        {
            // This flag is derived from the same prefix, so the ISSNet namespaces and the "tc:"
            // types always switch together.
            get { return tipos == "tc:"; }
        }

        protected override string Xmlns(string mensagem)
        {
            // Outside the ISSNet case, every message gets the ABRASF "arquivos" namespace.
            return this.LeiauteIssNet ? XmlnsIssNet(mensagem) : " xmlns=\"" + NamespaceAbrasfArquivos + "\"";
        }
    }
}
