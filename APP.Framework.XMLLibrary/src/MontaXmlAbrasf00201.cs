namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// ABRASF 2.01 de Vitória (NotaFiscalService): namespace http://www.abrasf.org.br/nfse.xsd, tomador em "Tomador";
    /// o serviço não tem consulta de situação do lote, só a consulta do lote pelo protocolo.
    /// </summary>
    public class MontaXmlAbrasf00201 : MontaXMLAbrasf200
    {
        public MontaXmlAbrasf00201(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>
        /// The version goes into the messages built by the base class.
        /// </summary>
        protected override string Versao
        {
            get { return "2.01"; }
        }

        /// <summary>
        /// This is a whole attribute with its leading space, not a bare URI.
        /// </summary>
        protected override string Xmlns
        {
            get { return " xmlns=\"http://www.abrasf.org.br/nfse.xsd\""; }
        }

        /// <summary>
        /// This is the only lot query this service offers. It goes through the base protocol query
        /// under this message name.
        /// </summary>
        public string ConsultarLoteRps(string protocolo)
        {
            return this.ConsultaPorProtocolo("ConsultarLoteRpsEnvio", protocolo);
        }
    }
}
