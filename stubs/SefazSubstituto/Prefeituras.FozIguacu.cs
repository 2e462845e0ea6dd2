// Substituto das prefeituras: o web service de NFS-e de Foz do Iguaçu (nfsews/nfsews.asmx, em http://tempuri.org/),
// ABRASF 1.00: RecebeLoteRPS, ConsultarSituacaoLoteRPS, ConsultarLoteRPS, ConsultarNFSEPorRPS e CancelamentoNFSE
// recebem a mensagem como nó XML em xml e a devolvem como nó em <Operação>Result.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string FozIguacu(Pedido pedido)
        {
            if (!pedido.Caminho.EndsWith("/nfsews.asmx") || pedido.Operacao.Name.NamespaceName != "http://tempuri.org/")
                return null;
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), this.RespondeAbrasf(LeiauteDoPedido("Foz", pedido), pedido), true);
        }
    }
}
