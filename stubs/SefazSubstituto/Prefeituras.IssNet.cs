// Substituto das prefeituras: ISSNet Online (webserviceabrasf/<cidade>/servicos.asmx, http://www.issnetonline.com.br/
// webservice/nfd), de Cascavel e Cuiabá, ABRASF 1.00 com os tipos no prefixo tc: cada operação traz a mensagem em xml e a
// devolve em <Operação>Result. O cancelamento se confirma em Cancelamento/Confirmacao/InfConfirmacaoCancelamento no
// endereço de Cuiabá, que é como a classe lê para Cuiabá, e em RetCancelamento nos demais.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssNet(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://www.issnetonline.com.br/webservice/nfd")
                return null;
            LeiauteAbrasf leiaute = LeiauteDoPedido("ISSNet" + pedido.Caminho.Split('/')[2], pedido);
            leiaute.Cancelamento = pedido.Caminho.Contains("/cuiaba/") ? "Cancelamento" : "RetCancelamento";
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), this.RespondeAbrasf(leiaute, pedido));
        }
    }
}
