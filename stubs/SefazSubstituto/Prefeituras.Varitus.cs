// Substituto das prefeituras: Varitus (nfse/services/serviceGenerateNFSe, serviceConsultRps e serviceCancelNFSe, serviço
// http://tempuri.org/), para as cidades com a configuração Varitus. Cada operação leva em xml a mensagem ABRASF 1.00 no
// namespace http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd (Prefeituras.Abrasf.cs) e devolve a resposta como texto
// em <operação>Result. serviceGenerateNFSe gera as NFS-e do lote na hora: a resposta do lote traz também a ListaNfse; o
// RPS já informado o serviço recusa com uma falha SOAP ("RPS já informado"), como o serviço real.
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly LeiauteAbrasf VaritusAbrasf = new LeiauteAbrasf
        {
            Provedor = "Varitus", Ns = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Cancelamento = "Cancelamento"
        };

        [Provedor]
        private string Varitus(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || !new[] { "serviceGenerateNFSe", "serviceConsultRps", "serviceCancelNFSe" }.Contains(pedido.Nome)
                || pedido.Dados == null || pedido.Dados.Name.Namespace != VaritusAbrasf.Ns)
                return null;
            XName resultado = pedido.Operacao.Name.Namespace + (pedido.Nome + "Result");
            if (pedido.Nome == "serviceGenerateNFSe")
            {
                string prestador = Texto(pedido.Dados, "Cnpj") ?? Texto(pedido.Dados, "Cpf");
                Nota repetida = RpsDoLote(pedido.Dados).Select(r => this.NotaDoRps(VaritusAbrasf.Provedor, prestador, r.Numero, r.Serie)).FirstOrDefault(n => n != null);
                if (repetida != null)
                    return Envelope(pedido, new XElement(pedido.Soap + "Fault", new XElement("faultcode", "soap:Server"),
                        new XElement("faultstring", "RPS já informado: o RPS " + repetida.Rps.Numero + " série " + repetida.Rps.Serie + " gerou a NFS-e " + repetida.Numero)));
                XElement resposta = this.RespondeAbrasf(VaritusAbrasf, pedido);
                Lote lote = this.LoteDoProtocolo(VaritusAbrasf.Provedor, Texto(resposta, "Protocolo"));
                if (lote != null)
                    resposta.Add(new XElement(VaritusAbrasf.Ns + "ListaNfse", lote.Notas.Select(n => CompNfse(VaritusAbrasf.Ns, n))));
                return Responde(pedido, resultado, resposta);
            }
            return Responde(pedido, resultado, this.RespondeAbrasf(VaritusAbrasf, pedido));
        }
    }
}
