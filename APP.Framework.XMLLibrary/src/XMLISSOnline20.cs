namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 1.00 com os tipos num prefixo escolhido por quem chama: "tc:" é o ISSNet (lote de Cascavel: namespaces do
    /// ISSNet, prestador em CpfCnpj, MunicipioPrestacaoServico); "" ou "tipos:" é o ISS Online 2 de São José dos Pinhais,
    /// no namespace da ABRASF, com o prefixo (se houver) ligado ao mesmo namespace.
    /// </summary>
    public class XMLISSOnline20 : MontaXMLAbrasf100
    {
        public XMLISSOnline20(MDoctoNFSe docto, string tipos)
            : base(docto, tipos)
        {
        }

        protected override bool LeiauteIssNet
        {
            get { return tipos == "tc:"; }
        }

        /// <summary>
        /// The ISSNet layout keeps its own namespaces. Otherwise the default namespace and the
        /// prefix both point to the ABRASF namespace, so prefixed and unprefixed elements resolve
        /// to the same types.
        /// </summary>
        protected override string Xmlns(string mensagem)
        {
            if (this.LeiauteIssNet)
                return XmlnsIssNet(mensagem);

            string xmlns = " xmlns=\"" + NamespaceAbrasfArquivos + "\"";
            // An empty prefix adds no prefix declaration, because "xmlns:=" is not valid XML.
            if (tipos != string.Empty)
                xmlns += " xmlns:" + tipos.TrimEnd(':') + "=\"" + NamespaceAbrasfArquivos + "\"";
            return xmlns;
        }
    }
}
