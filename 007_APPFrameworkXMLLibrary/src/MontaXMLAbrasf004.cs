namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 de Foz do Iguaçu (NFSEWS): a mensagem vai ao serviço como nó XML (Auxiliar.StringToXmlNode), por isso
    /// sem declaração; namespace http://www.abrasf.org.br/nfse.xsd, o do cabeçalho versao 1.00 da cidade.
    /// </summary>
    public class MontaXMLAbrasf004 : MontaXMLAbrasf100
    {
        public MontaXMLAbrasf004(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        protected override string Xmlns(string mensagem)
        {
            return " xmlns=\"" + NamespaceAbrasf + "\"";
        }
    }
}
