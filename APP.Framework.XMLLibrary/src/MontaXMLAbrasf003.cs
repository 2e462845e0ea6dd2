namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 de Angra dos Reis: o serviço recebe só a mensagem (nfseDadosMsg, sem cabeçalho), no namespace
    /// http://www.abrasf.org.br/nfse.xsd; LoteRps e InfRps assinados, sem atributo versao no lote.
    /// </summary>
    public class MontaXMLAbrasf003 : MontaXMLAbrasf100
    {
        public MontaXMLAbrasf003(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        protected override string Xmlns(string mensagem)
        {
            // Every message uses the same ABRASF namespace, whatever the message name.
            return " xmlns=\"" + NamespaceAbrasf + "\"";
        }
    }
}
