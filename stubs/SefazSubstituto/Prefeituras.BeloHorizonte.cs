// Substituto das prefeituras: BHISS Digital, o web service de NFS-e de Belo Horizonte (bhiss-ws/nfse), ABRASF 1.00.
// Cada operação (RecepcionarLoteRps, ConsultarSituacaoLoteRps, ConsultarLoteRps, ConsultarNfsePorRps, CancelarNfse)
// traz nfseCabecMsg e nfseDadosMsg e devolve a mensagem ABRASF em outputXML, no namespace http://www.abrasf.org.br/nfse.xsd.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly LeiauteAbrasf Bhiss = new LeiauteAbrasf { Provedor = "BHISS", Ns = "http://www.abrasf.org.br/nfse.xsd" };

        [Provedor]
        private string BeloHorizonte(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://ws.bhiss.pbh.gov.br")
                return null;
            return Responde(pedido, "outputXML", this.RespondeAbrasf(Bhiss, pedido));
        }
    }
}
