// Substituto das prefeituras: Governa / e-Siat (wsgoverna/esiat.asmx, serviço http://tempuri.org/), de Ituiutaba (e das
// cidades que a sua classe atende). RecepcionarLoteRps recebe o tcLoteRps (tsCodCadBic, o cadastro do prestador, e
// tsChvAcs, a sua chave de acesso) e gera na hora a NFS-e de cada RPS; RecepcionarLoteNotasCanceladas recebe o
// tcLoteCancelamento (tsNumNot e tsCodVer de cada nota). As respostas, em <operação>Result, são tcRetornoLoteRps e
// tcRetornoLoteCancelamento: tcValida* (tsFlgEtt V ou I, tsDesOco) para o arquivo e, por RPS ou nota, tcInfRetRps ou
// tcInfRetNotCan (tsNumRps, tsNumNot, tsCodVer, tsFlgRet V ou I, tsDesOco). O RPS é identificado pelo número.
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Governa(Pedido pedido)
        {
            XElement dados = pedido.Dados;
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || dados == null
                || !(pedido.Nome == "RecepcionarLoteRps" && dados.Name == "tcLoteRps" || pedido.Nome == "RecepcionarLoteNotasCanceladas" && dados.Name == "tcLoteCancelamento"))
                return null;
            string provedor = "Governa" + pedido.Caminho, prestador = Texto(dados, "tsCodCadBic");
            bool lote = dados.Name == "tcLoteRps";
            string ocorrencia = string.IsNullOrEmpty(prestador) ? "Cadastro do contribuinte (tsCodCadBic) não informado"
                : string.IsNullOrEmpty(Texto(dados, "tsChvAcs")) ? "Chave de acesso (tsChvAcs) não informada para o cadastro " + prestador : null;
            XElement resposta = new XElement(lote ? "tcRetornoLoteRps" : "tcRetornoLoteCancelamento", new XElement("tsCodCadBic", prestador),
                new XElement(lote ? "tcValidaLoteRps" : "tcValidaLoteCancelamento", new XElement("tsFlgEtt", ocorrencia == null ? "V" : "I"), new XElement("tsDesOco", ocorrencia)));
            if (ocorrencia != null)
                return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), resposta);
            if (lote)
            {
                var rps = dados.Descendants("tcInfRps").Select(r => new Rps { Numero = Texto(r, "tsNumRps"), Dados = r }).ToList();
                Nota repetida = rps.Select(r => this.NotaDoRps(provedor, prestador, r.Numero, null)).FirstOrDefault(n => n != null);
                Lote recebido = repetida == null ? this.RecebeLote(provedor, prestador, null, rps) : null;
                resposta.Add(rps.Select(r => new XElement("tcInfRetRps", new XElement("tsNumRps", r.Numero),
                    repetida == null ? RetornoGoverna(recebido.Notas.First(n => n.Rps == r), "Nota gerada")
                        : RetornoGoverna(null, "RPS " + repetida.Rps.Numero + " já informado: gerou a nota " + repetida.Numero))));
            }
            else
                foreach (XElement pedidoNota in dados.Descendants("tcInfNotCan"))
                {
                    Nota nota = this.NotaDeNumero(provedor, prestador, Texto(pedidoNota, "tsNumNot"));
                    string erro = nota == null ? "Nota " + Texto(pedidoNota, "tsNumNot") + " não encontrada para o cadastro " + prestador
                        : nota.CodigoVerificacao != Texto(pedidoNota, "tsCodVer") ? "Código de verificação não confere com o da nota " + nota.Numero
                        : nota.Cancelamento != null ? "Nota " + nota.Numero + " já cancelada em " + Data(nota.Cancelamento.Value) : null;
                    if (erro == null)
                        nota.Cancelamento = DateTime.Now;
                    resposta.Add(new XElement("tcInfRetNotCan", RetornoGoverna(erro == null ? nota : null, erro ?? "Nota cancelada")));
                }
            return Responde(pedido, pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), resposta);
        }

        /// <summary>O retorno de uma nota: número, código de verificação e tsFlgRet V; sem a nota, tsFlgRet I. tsDesOco diz o que houve.</summary>
        private static object[] RetornoGoverna(Nota nota, string ocorrencia)
        {
            return new object[]
            {
                new XElement("tsNumNot", nota == null ? null : (object)nota.Numero), new XElement("tsCodVer", nota == null ? null : nota.CodigoVerificacao),
                new XElement("tsFlgRet", nota == null ? "I" : "V"), new XElement("tsDesOco", ocorrencia)
            };
        }
    }
}
