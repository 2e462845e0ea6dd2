namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;
    using TresLagoas = APP.Framework.WSProducaoNFSe.MS_P_TresLagoas;

    /// <summary>
    /// Pedidos da NFS-e da Nea Informática (Três Lagoas): leiaute ABRASF 2.02 (namespace nfse.xsd da ABRASF),
    /// levados nos objetos do proxy MS_P_TresLagoas (cabeçalho em nfseCabecMsg, dados em nfseDadosMsg).
    /// </summary>
    public class MontaXMLNeaInformatica : LayoutAbrasf20
    {
        public MontaXMLNeaInformatica(MDoctoNFSe docto)
            : base(docto)
        {
        }

        /// <summary>
        /// Schema namespace used by this provider's ABRASF 2.02 requests.
        /// </summary>
        protected override string Namespace
        {
            get { return "http://www.abrasf.org.br/nfse.xsd"; }
        }

        /// <summary>
        /// Every request pairs the header from Cabecalho with the data for its operation. The
        /// methods differ only in the proxy type and the body.
        /// </summary>
        public TresLagoas.RecepcionarLoteRps EnviarLoteRpsEnvio()
        {
            return new TresLagoas.RecepcionarLoteRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = LoteRpsXml() };
        }

        public TresLagoas.ConsultarNfsePorRps ConsultarNfseRpsEnvio()
        {
            return new TresLagoas.ConsultarNfsePorRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = ConsultaRpsXml() };
        }

        /// <summary>
        /// The protocol is passed into the lot query body.
        /// </summary>
        public TresLagoas.ConsultarLoteRps ConsultarLoteRps(string protocolo)
        {
            return new TresLagoas.ConsultarLoteRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = ConsultaLoteXml(protocolo) };
        }

        public TresLagoas.CancelarNfse CancelarNfse()
        {
            return new TresLagoas.CancelarNfse { nfseCabecMsg = Cabecalho(), nfseDadosMsg = CancelamentoXml() };
        }
    }
}
