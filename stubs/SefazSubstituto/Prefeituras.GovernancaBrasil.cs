// Substituto das prefeituras: Governança Brasil (NFSEWS/Services/NFSEGeracao.svc e NFSEConsultas.svc, serviço WCF em
// http://tempuri.org/), de Contagem e Mirassol, ABRASF 1.00: cada operação traz a mensagem em xml e a devolve em
// <Operação>Result. O que a geração recebe a consulta do mesmo endereço conhece.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string GovernancaBrasil(Pedido pedido)
        {
            if (!pedido.Caminho.StartsWith("/nfsews/services/nfse") || pedido.Operacao.Name.NamespaceName != "http://tempuri.org/")
                return null;
            LeiauteAbrasf leiaute = LeiauteDoPedido("GovernancaBrasil" + pedido.Caminho.Split('/')[1], pedido);
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), this.RespondeAbrasf(leiaute, pedido));
        }
    }
}
