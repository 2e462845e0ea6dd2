// Substituto das prefeituras: GINFES (ServiceGinfesImpl, em http://producao.ginfes.com.br ou
// http://homologacao.ginfes.com.br), o provedor de São José do Rio Preto e das outras cidades da classe dela (GISS
// Online): RecepcionarLoteRpsV3, ConsultarSituacaoLoteRpsV3, ConsultarLoteRpsV3 e ConsultarNfsePorRpsV3 trazem o
// cabeçalho em arg0 e a mensagem (versão 3) em arg1, CancelarNfse só a mensagem (versão 2) em arg0; cada uma devolve a
// resposta em return, no namespace da resposta do serviço (servico_..._resposta_v03.xsd). O cancelamento se confirma
// com Sucesso e DataHora.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Ginfes(Pedido pedido)
        {
            if (!pedido.Operacao.Name.NamespaceName.EndsWith(".ginfes.com.br"))
                return null;
            LeiauteAbrasf leiaute = LeiauteDoPedido("GINFES", pedido);
            leiaute.Ns = leiaute.Ns.NamespaceName.Replace("_envio", "_resposta");
            leiaute.Cancelamento = "Sucesso";
            return Responde(pedido, "return", this.RespondeAbrasf(leiaute, pedido));
        }
    }
}
