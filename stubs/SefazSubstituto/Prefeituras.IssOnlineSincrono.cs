// Substituto das prefeituras: ISS Online 2.02 síncrono de Itanhaém e Andradina (servlets nfse/servlet/a... e
// nfsehomologacao/servlet/h..., serviço GeneXus no namespace NFSe): RecepcionarLoteRpsSincrono, ConsultarNfsePorRps e
// CancelarNfse trazem a mensagem em Nfsedadosmsg e a devolvem em Outputxml; o lote gera as notas já na resposta.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssOnlineSincrono(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "NFSe" || !(pedido.Caminho.StartsWith("/nfse/servlet/") || pedido.Caminho.StartsWith("/nfsehomologacao/servlet/")))
                return null;
            return Responde(pedido, pedido.Operacao.Name.Namespace + "Outputxml", this.RespondeAbrasf(LeiauteDoPedido("ISSOnline202", pedido), pedido));
        }
    }
}
