// Substituto das prefeituras: Ábaco e-NFS de Primavera do Leste (servlets e-nfs_primavera/servlet/a... e, em
// homologação, primavera/servlet/a..., serviço GeneXus no namespace NFSe), ABRASF 1.00: RecepcionarLoteRPS,
// ConsultarSituacaoLoteRps, ConsultarLoteRps, ConsultarNfsePorRps e CancelarNfse trazem Nfsecabecmsg e Nfsedadosmsg e
// devolvem a mensagem em Outputxml.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Abaco(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "NFSe" || !(pedido.Caminho.StartsWith("/e-nfs_primavera/servlet/") || pedido.Caminho.StartsWith("/primavera/servlet/")))
                return null;
            return Responde(pedido, pedido.Operacao.Name.Namespace + "Outputxml", this.RespondeAbrasf(LeiauteDoPedido("Abaco", pedido), pedido));
        }
    }
}
