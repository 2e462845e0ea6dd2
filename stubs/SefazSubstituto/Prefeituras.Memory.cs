// Substituto das prefeituras: Memory / NFSe Brasil (ws/loterps.php, serviço urn:loterpswsdl), de Conselheiro Lafaiete.
// As operações levam em parâmetros o lote (xml, um EnviarLoteRpsEnvio ABRASF 1 sem namespace) ou o número do RPS
// (numeroRps), e codMunicipio, cnpjPrestador e hashValidador; devolvem em return o texto de uma RespostaLoteRps (status,
// protocolo, erros/erro, notas/nota/xml com a CompNfse). testarLoteRPS só confere o lote (sem protocolo quando o recusa),
// importarLoteRPS o recebe e gera as notas, consultarRPS traz a nota do RPS. O serviço não tem cancelamento.
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private const string MemorySemProtocolo = "Não foi gerado número de protocolo para essa transação.";

        [Provedor]
        private string Memory(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "urn:loterpswsdl")
                return null;
            string provedor = "Memory" + pedido.Parametro("codMunicipio"), prestador = pedido.Parametro("cnpjPrestador");
            XElement resposta;
            if (pedido.Nome == "tm_lote_rps_serviceconsultarRPS")
            {
                Nota nota = this.NotaDoRps(provedor, prestador, pedido.Parametro("numeroRps"), null);
                resposta = nota == null ? RespostaMemory("Erro", MemorySemProtocolo, "RPS " + pedido.Parametro("numeroRps") + " não encontrado para o prestador " + prestador)
                    : RespostaMemory("Nota localizada", nota.Protocolo, null, nota);
            }
            else
            {
                XElement lote = pedido.Dados;
                if (lote == null || lote.Name.LocalName != "EnviarLoteRpsEnvio" || Elemento(lote, "InfRps") == null)
                    return Responde(pedido, "return", RespostaMemory("Erro", MemorySemProtocolo, "XML do lote inválido: não é um EnviarLoteRpsEnvio com RPS"));
                // a nota é do RPS pelo número (a consulta não traz a série)
                var rps = RpsDoLote(lote).Select(r => { r.Serie = null; return r; }).ToList();
                Nota repetida = rps.Select(r => this.NotaDoRps(provedor, prestador, r.Numero, null)).FirstOrDefault(n => n != null);
                if (repetida != null)
                    resposta = RespostaMemory("Erro", MemorySemProtocolo, "RPS já informado: o RPS " + repetida.Rps.Numero + " gerou a NFS-e " + repetida.Numero);
                else if (pedido.Nome == "tm_lote_rps_servicetestarLoteRPS")
                    resposta = RespostaMemory("Lote validado", "Lote " + Texto(lote, "NumeroLote") + " validado, pronto para importação", null);
                else
                {
                    Lote recebido = this.RecebeLote(provedor, prestador, Texto(lote, "NumeroLote"), rps);
                    resposta = RespostaMemory("Lote importado", recebido.Protocolo, null, recebido.Notas.ToArray());
                }
            }
            return Responde(pedido, "return", resposta);
        }

        /// <summary>A RespostaLoteRps: status, protocolo, erros (o erro dado) e as notas, cada uma com a sua CompNfse.</summary>
        private static XElement RespostaMemory(string status, string protocolo, string erro, params Nota[] notas)
        {
            return new XElement("RespostaLoteRps", new XElement("status", status), new XElement("protocolo", protocolo),
                new XElement("erros", erro == null ? null : new XElement("erro", erro)),
                new XElement("notas", notas.Select(n => new XElement("nota", new XElement("xml", CompNfse(XNamespace.None, n))))));
        }
    }
}
