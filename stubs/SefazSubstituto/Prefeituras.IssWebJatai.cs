// Substituto das prefeituras: ISSWeb de Jataí (nfse-homologacao/nfseWS e nfse/nfseWS, serviço http://tempuri.org/):
// gerarNfse, consultarNfseRps e cancelarNfse levam como texto a mensagem ABRASF 2 (Prefeituras.Abrasf2NaHora.cs), cada
// uma com as credenciais do contribuinte (usuario, senha, chavePrivada), e devolvem a resposta em <operação>Result.
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssWebJatai(Pedido pedido)
        {
            XElement dados = pedido.Dados;
            string envio = pedido.Nome == "gerarNfse" ? "GerarNfseEnvio" : pedido.Nome == "consultarNfseRps" ? "ConsultarNfseRpsEnvio" : pedido.Nome == "cancelarNfse" ? "CancelarNfseEnvio" : null;
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || envio == null || dados == null || dados.Name != NaHoraNs + envio)
                return null;
            XName resultado = pedido.Operacao.Name.Namespace + (pedido.Nome + "Result");
            if (string.IsNullOrEmpty(Texto(dados, "usuario")) || string.IsNullOrEmpty(Texto(dados, "senha")))
                return Responde(pedido, resultado, ErroAbrasf(NaHoraNs + envio.Replace("Envio", "Resposta"), NaHoraNs, "E157", "Usuário e senha (credenciais) não informados",
                    "Informe o usuário e a senha do contribuinte"));
            return Responde(pedido, resultado, this.RespondeNaHora("ISSWeb" + pedido.Caminho, dados, false));
        }
    }
}
