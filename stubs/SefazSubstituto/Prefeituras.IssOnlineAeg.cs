// Substituto das prefeituras: ISS Online da AEG Sistemas (Aquidauana, WSPortalInteg/soap/IWSPortalInteg), ABRASF 2.0x no
// serviço urn:WSPortalIntegIntf-IWSPortalInteg: RecepcionarLoteRpsSincrono, ConsultarLoteRps, ConsultarNfsePorRps e
// CancelarNfse trazem a mensagem como texto no parâmetro xml e devolvem a resposta como texto em return. O lote é
// síncrono: a resposta já traz as notas geradas.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssOnlineAeg(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "urn:WSPortalIntegIntf-IWSPortalInteg")
                return null;
            LeiauteAbrasf2 leiaute = new LeiauteAbrasf2 { Provedor = "AEG" + pedido.Caminho, Versao = "2.02" };
            string resposta = pedido.Nome == "RecepcionarLoteRpsSincrono" ? "EnviarLoteRpsSincronoResposta" : pedido.Nome == "ConsultarNfsePorRps" ? "ConsultarNfseRpsResposta"
                : pedido.Nome + "Resposta";
            return Responde(pedido, "return", this.RespondeAbrasf2(leiaute, pedido.Dados, resposta));
        }
    }
}
