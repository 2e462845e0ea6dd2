// Substituto das prefeituras: ISS Online 2 de São José dos Pinhais (servicos/issOnline2/.../nfse.asmx, em
// http://tempuri.org/), ABRASF 1.00: RecepcionarLoteRpsV3, ConsultarSituacaoLoteRpsV3 e ConsultarLoteRpsV3 trazem
// cabecalho e xml, ConsultarNFSePorRPS e CancelarNfse só xml; cada uma devolve a mensagem em <Operação>Result.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssOnline2(Pedido pedido)
        {
            if (!pedido.Caminho.Contains("/issonline2/") || pedido.Operacao.Name.NamespaceName != "http://tempuri.org/")
                return null;
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), this.RespondeAbrasf(LeiauteDoPedido("ISSOnline2", pedido), pedido));
        }
    }
}
