// Substituto das prefeituras: Nea Informática, o web service de NFS-e de Três Lagoas (pmtlsnfseletronica/ServicoWeb e
// pmtlsnfseletronica_homolog/ServicoWeb, em http://nfse.abrasf.org.br), ABRASF 1.00: cada operação vem "bare", com
// nfseCabecMsg e nfseDadosMsg, e a resposta leva a mensagem em return; a da ConsultarNfsePorRps, em
// ConsultarNfsePorRpsResposta.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string NeaInformatica(Pedido pedido)
        {
            if (!pedido.Caminho.StartsWith("/pmtlsnfseletronica") || pedido.Operacao.Name.NamespaceName != "http://nfse.abrasf.org.br")
                return null;
            return Responde(pedido, pedido.Nome == "ConsultarNfsePorRps" ? "ConsultarNfsePorRpsResposta" : "return", this.RespondeAbrasf(LeiauteDoPedido("Nea", pedido), pedido));
        }
    }
}
