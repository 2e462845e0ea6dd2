// Substituto das prefeituras: ISSWeb da Fiorilli (IssWeb-ejb/IssWebWS/IssWebWS em Águas de São Pedro, Guararapes e
// Assis; WebservicePrefeitura.asmx em Valentim Gentil), ABRASF 2.01 no serviço http://ws.issweb.fiorilli.com.br/:
// gerarNfse, consultarNfsePorRps e cancelarNfse trazem a mensagem como elemento (GerarNfseEnvio ...), com username e
// password, e devolvem a resposta como elemento (GerarNfseResposta ...) no namespace http://www.abrasf.org.br/nfse.xsd.
// A nota é gerada na hora (gerarNfse, síncrono); cada endereço guarda o que é seu.
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssWeb(Pedido pedido)
        {
            XNamespace ws = "http://ws.issweb.fiorilli.com.br/";
            if (pedido.Operacao.Name.Namespace != ws)
                return null;
            LeiauteAbrasf2 leiaute = new LeiauteAbrasf2 { Provedor = "ISSWeb" + pedido.Caminho };
            string resposta = pedido.Nome == "gerarNfse" ? "GerarNfseResposta" : pedido.Nome == "cancelarNfse" ? "CancelarNfseResposta" : "ConsultarNfseRpsResposta";
            XElement dados = pedido.Operacao.Elements().FirstOrDefault(e => e.Name.Namespace == leiaute.Ns);
            return Envelope(pedido, new XElement(ws + (pedido.Nome + "Response"), this.RespondeAbrasf2(leiaute, dados, resposta)));
        }
    }
}
