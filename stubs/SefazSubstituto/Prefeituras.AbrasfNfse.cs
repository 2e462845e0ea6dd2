// Substituto das prefeituras: o serviço ABRASF http://nfse.abrasf.org.br, do atende.net de Apucarana (nfse/Nfse e
// nfse-homologacao/Nfse) e de Angra dos Reis (nfseservice/Nfse), em ABRASF 1.00, de Vitória (producao/ e
// homologacao/), em ABRASF 2.01, e o e-Receita de Montes Claros (nfse-ws/NfseWebService): cada operação traz nfseDadosMsg (e nfseCabecMsg, em Apucarana) e devolve a mensagem em
// outputXML, no namespace em que a mensagem chegou. Cada endereço guarda o que é seu.
using System;
using System.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly string[] CaminhosAbrasfNfse = { "/nfse/nfse", "/nfse-homologacao/nfse", "/nfseservice/nfse", "/producao/", "/homologacao/", "/nfse-ws/nfsewebservice" };

        [Provedor]
        private string AbrasfNfse(Pedido pedido)
        {
            if (!CaminhosAbrasfNfse.Contains(pedido.Caminho) || pedido.Operacao.Name.NamespaceName != "http://nfse.abrasf.org.br")
                return null;
            return Responde(pedido, "outputXML", this.RespondeAbrasf(LeiauteDoPedido("ABRASF" + pedido.Caminho.Split('/')[1], pedido), pedido));
        }
    }
}
