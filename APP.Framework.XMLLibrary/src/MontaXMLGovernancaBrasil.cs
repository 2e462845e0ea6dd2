namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// XML da NFS-e da Governança Brasil (Contagem): leiaute ABRASF 1.00, namespace único do nfse.xsd,
    /// sem prefixos. O LoteRps e o InfPedidoCancelamento levam Id para a assinatura.
    /// </summary>
    public class MontaXMLGovernancaBrasil : LayoutAbrasf10
    {
        public MontaXMLGovernancaBrasil(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>
        /// Every message gets this same namespace whatever mensagem names, so the argument is
        /// ignored and all elements are written unprefixed under it.
        /// </summary>
        protected override string Namespace(string mensagem)
        {
            return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
        }
    }
}
