// Substituto das prefeituras: ISS Online de Araçatuba (WebService/nfse.asmx e WebServiceHomologacao/nfse.asmx, em
// http://tempuri.org/): uma só operação, Execute(metodo, usuario, senha, xml), com o leiaute próprio do provedor
// (NFSE/IDENTIFICACAO com a INSCRICAO e NOTAS/NOTA com LOTE e SEQUENCIA, o número do RPS). Método 1 recebe o lote e
// devolve o protocolo em Mensagem; 3 consulta a nota do RPS (SEQUENCIA) e devolve NOTA com COD e CODVERIFICACAO; 2
// cancela a nota de número SEQUENCIA. As recusas vêm em ERRO.
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string IssOnline(Pedido pedido)
        {
            if (pedido.Nome != "Execute" || pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || pedido.Parametro("metodo") == null)
                return null;
            XElement dados = pedido.Dados;
            string inscricao = Texto(dados, "INSCRICAO");
            XElement retorno;
            if (dados == null || dados.Name.LocalName != "NFSE" || inscricao == null)
                retorno = ErroIssOnline("Arquivo XML fora do leiaute do ISS Online");
            else if (pedido.Parametro("metodo") == "1")
            {
                Lote lote = this.RecebeLote("ISSOnline", inscricao, Texto(dados, "LOTE"), dados.Descendants("NOTA").Select(n => new Rps { Numero = Texto(n, "SEQUENCIA"), Dados = n }));
                retorno = lote.Repetida != null ? ErroIssOnline("RPS " + lote.Repetida.Rps.Numero + " já informado: nota " + lote.Repetida.Numero)
                    : new XElement("RETORNO", new XElement("Mensagem", lote.Protocolo));
            }
            else if (pedido.Parametro("metodo") == "3")
            {
                Nota nota = this.NotaDoRps("ISSOnline", inscricao, Texto(dados, "SEQUENCIA"), null);
                retorno = nota == null ? ErroIssOnline("Nenhuma nota para o RPS " + Texto(dados, "SEQUENCIA"))
                    : new XElement("RETORNO", new XElement("NOTA", new XElement("COD", nota.Numero), new XElement("CODVERIFICACAO", nota.CodigoVerificacao),
                        new XElement("LOTE", nota.Rps.Dados.Element("LOTE").Value), new XElement("SEQUENCIA", nota.Rps.Numero),
                        new XElement("SITUACAO", nota.Cancelamento == null ? "1" : "2"), new XElement("DATAEMISSAO", nota.Emissao.ToString("dd/MM/yyyy"))));
            }
            else
            {
                Nota nota = this.NotaDeNumero("ISSOnline", inscricao, Texto(dados, "SEQUENCIA"));
                retorno = nota == null ? ErroIssOnline("Nota " + Texto(dados, "SEQUENCIA") + " não encontrada")
                    : nota.Cancelamento != null ? ErroIssOnline("Nota " + nota.Numero + " já cancelada")
                    : new XElement("RETORNO", new XElement("Mensagem", "Nota " + nota.Numero + " cancelada"));
                if (nota != null && nota.Cancelamento == null)
                    nota.Cancelamento = System.DateTime.Now;
            }
            return Responde(pedido, pedido.Operacao.Name.Namespace + "ExecuteResult", retorno);
        }

        private static XElement ErroIssOnline(string mensagem)
        {
            return new XElement("RETORNO", new XElement("ERRO", mensagem));
        }
    }
}
