// Substituto das prefeituras: Betha e-Nota (e-nota-contribuinte-ws/nfseWS, em
// http://www.betha.com.br/e-nota-contribuinte-ws), o provedor de Alfenas, ABRASF 2.02 (montado por MontaXMLFlyNotas):
// cada operação (RecepcionarLoteRps, ConsultarLoteRps, ConsultarNfsePorRps, CancelarNfse) vem "bare", com
// nfseCabecMsg e nfseDadosMsg, e a resposta leva a mensagem em return.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Betha(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://www.betha.com.br/e-nota-contribuinte-ws")
                return null;
            return Responde(pedido, "return", this.RespondeAbrasf(LeiauteDoPedido("Betha", pedido), pedido));
        }
    }
}
