namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// XML da NFS-e da Ábaco (e-nfs, Primavera do Leste): leiaute ABRASF 1.00 no namespace
    /// http://www.e-nfs.com.br, o mesmo do cabeçalho versão 201001 que a cidade envia.
    /// </summary>
    public class MontaXMLAbaco : LayoutAbrasf10
    {
        public MontaXMLAbaco(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>
        /// The same namespace is used for every message, whatever the message name.
        /// </summary>
        protected override string Namespace(string mensagem)
        {
            return "http://www.e-nfs.com.br";
        }
    }
}
