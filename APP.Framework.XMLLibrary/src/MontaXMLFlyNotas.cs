/*
 * Wraps the Alfenas NFS-e messages in the request objects of the MG_P_Alfenas proxy. Each public
 * method pairs the shared header from Cabecalho() with one data message from the base layout,
 * which is the lot, the query by RPS, the query by lot or the cancellation. The base layout
 * qualifies that XML with the namespace given by the Namespace override.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Framework.ModeloNFSe;
    using Alfenas = APP.Framework.WSProducaoNFSe.MG_P_Alfenas;

    /// <summary>
    /// Pedidos da NFS-e de Alfenas: leiaute ABRASF 2.02 da Betha (namespace e-nota-contribuinte-ws), levados
    /// nos objetos do proxy MG_P_Alfenas (cabeçalho em nfseCabecMsg, dados em nfseDadosMsg).
    /// </summary>
    public class MontaXMLFlyNotas : LayoutAbrasf20
    {
        public MontaXMLFlyNotas(MDoctoNFSe docto)
            : base(docto)
        {
        }

        /// <summary>
        /// The base layout reads this value when it builds its XML, so changing it changes every
        /// message this class produces.
        /// </summary>
        protected override string Namespace
        {
            get { return "http://www.betha.com.br/e-nota-contribuinte-ws"; }
        }

        public Alfenas.RecepcionarLoteRps EnviarLoteRpsEnvio()
        {
            return new Alfenas.RecepcionarLoteRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = LoteRpsXml() };
        }

        public Alfenas.ConsultarNfsePorRps ConsultarNfseRpsEnvio()
        {
            return new Alfenas.ConsultarNfsePorRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = ConsultaRpsXml() };
        }

        /// <summary>
        /// The protocolo argument goes straight into ConsultaLoteXml, and nothing here checks it.
        /// </summary>
        public Alfenas.ConsultarLoteRps ConsultarLoteRps(string protocolo)
        {
            return new Alfenas.ConsultarLoteRps { nfseCabecMsg = Cabecalho(), nfseDadosMsg = ConsultaLoteXml(protocolo) };
        }

        public Alfenas.CancelarNfse CancelarNfse()
        {
            return new Alfenas.CancelarNfse { nfseCabecMsg = Cabecalho(), nfseDadosMsg = CancelamentoXml() };
        }
    }
}
