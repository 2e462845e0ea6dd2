// Substituto das prefeituras: WebISS (NfseServices.svc, serviço WCF em http://tempuri.org/), de Uberaba, Extrema,
// Passos e Niterói, ABRASF 1.00. Cada operação traz cabec e msg e devolve a mensagem em <Operação>Result; cada cidade
// tem o seu endereço (uberabamg_wsnfse, passosmg_wsnfse ...) e guarda o que é seu. As mensagens chegam no namespace
// que a classe da cidade usa (http://www.abrasf.org.br/nfse em Uberaba e Extrema, .../nfse.xsd em Passos e Niterói) e
// a resposta vai no mesmo.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string WebIss(Pedido pedido)
        {
            if (!pedido.Caminho.EndsWith("/nfseservices.svc") || pedido.Operacao.Name.NamespaceName != "http://tempuri.org/")
                return null;
            LeiauteAbrasf leiaute = LeiauteDoPedido("WebISS" + pedido.Caminho.Split('/')[1], pedido);
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), this.RespondeAbrasf(leiaute, pedido));
        }
    }
}
