namespace APP.Framework.XMLLibrary
{
    using System.Text;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// XML da NFS-e no leiaute Ginfes versão 3 (São José do Rio Preto): ABRASF 1.00 com um namespace por
    /// mensagem (prefixo ns3) e os tipos em tipos_v03.xsd com o prefixo dado ("tipos:").
    /// O cancelamento é o da versão 2 do Ginfes (Prestador e NumeroNfse), o único que o serviço oferece.
    /// </summary>
    public class MontaXmlGissOnline : LayoutAbrasf10
    {
        private const string Ginfes = "http://www.ginfes.com.br/";

        /// <summary>
        /// The value of tipos is the prefix for the elements of tipos_v03.xsd, for example
        /// "tipos:".
        /// </summary>
        public MontaXmlGissOnline(MDoctoNFSe docto, string tipos)
            : base(docto, tipos)
        {
        }

        protected override string PrefixoMensagem
        {
            get { return "ns3:"; }
        }

        protected override string NamespaceTipos
        {
            get { return Ginfes + "tipos_v03.xsd"; }
        }

        /// <summary>
        /// Each known message gets its own schema namespace. Every other name, including the
        /// cancellation, falls to the default.
        /// </summary>
        protected override string Namespace(string mensagem)
        {
            switch (mensagem)
            {
                case "EnviarLoteRpsEnvio":
                    return Ginfes + "servico_enviar_lote_rps_envio_v03.xsd";
                case "ConsultarSituacaoLoteRpsEnvio":
                    return Ginfes + "servico_consultar_situacao_lote_rps_envio_v03.xsd";
                case "ConsultarLoteRpsEnvio":
                    return Ginfes + "servico_consultar_lote_rps_envio_v03.xsd";
                case "ConsultarNfseRpsEnvio":
                    return Ginfes + "servico_consultar_nfse_rps_envio_v03.xsd";
                default:
                    return Ginfes + "servico_cancelar_nfse_envio";
            }
        }

        /// <summary>
        /// This is the Ginfes version 2 cancellation: Prestador followed by NumeroNfse taken from
        /// the note number, sent under the namespace Ginfes + "tipos" instead of the one chosen by
        /// Namespace().
        /// </summary>
        public override string CancelarNfseEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Prestador());
            sb.Append(Elemento(PrefixoMensagem, "NumeroNfse", this.docto.Numero));
            return Mensagem("CancelarNfseEnvio", sb.ToString(), Ginfes + "tipos");
        }
    }
}
