// Substituto das prefeituras: Governo Digital de Paracatu (ws/pctu, serviço http://nfse.abrasf.org.br): GerarNfse,
// ConsultarNfsePorRps e CancelarNfse levam nfseCabecMsg e, em nfseDadosMsg, a mensagem ABRASF 2.01
// (Prefeituras.Abrasf2NaHora.cs); a resposta vai em outputXML, o cancelamento confirmado também em Sucesso.
namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string GovernoDigital(Pedido pedido)
        {
            if (!pedido.Caminho.EndsWith("/ws/pctu") || pedido.Operacao.Name.NamespaceName != "http://nfse.abrasf.org.br")
                return null;
            System.Xml.Linq.XElement resposta = this.RespondeNaHora("GovernoDigital", pedido.Dados, true)
                ?? ErroAbrasf(NaHoraNs + (pedido.Nome.Replace("PorRps", "Rps") + "Resposta"), NaHoraNs, "E160", "Arquivo em desacordo com o XML Schema", "Envie uma mensagem ABRASF 2.01 legível");
            return Responde(pedido, "outputXML", resposta);
        }
    }
}
