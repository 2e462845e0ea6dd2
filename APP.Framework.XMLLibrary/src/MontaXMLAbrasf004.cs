namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 de Foz do Iguaçu (NFSEWS): a mensagem vai ao serviço como nó XML (Auxiliar.StringToXmlNode, que lê os
    /// nós até o primeiro com nome, por isso com a declaração na frente); namespace http://www.abrasf.org.br/nfse.xsd, o
    /// do cabeçalho versao 1.00 da cidade.
    /// </summary>
    public class MontaXMLAbrasf004 : MontaXMLAbrasf100
    {
        public MontaXMLAbrasf004(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        protected override string Declaracao
        {
            // Among these layouts, only this one overrides Declaracao. The declaration has to come
            // before the first named node.
            get { return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"; }
        }

        protected override string Xmlns(string mensagem)
        {
            return " xmlns=\"" + NamespaceAbrasf + "\"";
        }
    }
}
