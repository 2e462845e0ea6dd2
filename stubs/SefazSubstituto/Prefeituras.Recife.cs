// Substituto das prefeituras: o web service de NFS-e de Recife (wsnacional/nfse_v01.asmx, http://nfse.recife.pe.gov.br/),
// ABRASF 1.00: cada operação traz a mensagem em inputXML e a devolve em outputXML.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Recife(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://nfse.recife.pe.gov.br/")
                return null;
            return Responde(pedido, pedido.Operacao.Name.Namespace + "outputXML", this.RespondeAbrasf(LeiauteDoPedido("Recife", pedido), pedido));
        }
    }
}
