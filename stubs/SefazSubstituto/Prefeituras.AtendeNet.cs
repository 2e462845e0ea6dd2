// Substituto das prefeituras: atende.net (Apucarana, nfse/Nfse e nfse-homologacao/Nfse), ABRASF 1.00 no serviço
// http://nfse.abrasf.org.br: cada operação traz nfseCabecMsg e nfseDadosMsg e devolve a mensagem em outputXML.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly LeiauteAbrasf AtendeNetAbrasf = new LeiauteAbrasf { Provedor = "atende.net", Ns = "http://www.abrasf.org.br/nfse.xsd" };

        [Provedor]
        private string AtendeNet(Pedido pedido)
        {
            if (!pedido.Caminho.EndsWith("/nfse") || pedido.Operacao.Name.NamespaceName != "http://nfse.abrasf.org.br")
                return null;
            return Responde(pedido, "outputXML", this.RespondeAbrasf(AtendeNetAbrasf, pedido));
        }
    }
}
