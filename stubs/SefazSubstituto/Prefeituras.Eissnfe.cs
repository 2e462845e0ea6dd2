// Substituto das prefeituras: e-ISS NF-e de Osasco (EISSNFEWebServices/NotaFiscalEletronica.svc, serviço WCF
// http://tempuri.org/, contratos em http://schemas.datacontract.org/2004/07/EISSNFEWebServices). Emitir recebe a nota
// (request/NotaFiscal, com a ChaveAutenticacao do contribuinte, o tomador e os valores; não há número de RPS) e a emite
// na hora; Cancelar recebe a chave e o NumeroNota. EmissaoNotaFiscalResponse, que a classe da cidade chama para
// consultar, recebe a mesma nota e devolve a que foi emitida para ela (pelo seu conteúdo, que é o que a identifica).
// As respostas, em <operação>Result: Autenticador (o código de verificação), Numero, Erro e MensagemErro.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly XNamespace EissContrato = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices";

        [Provedor]
        private string Eissnfe(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || !new[] { "Emitir", "EmissaoNotaFiscalResponse", "Cancelar" }.Contains(pedido.Nome)
                || !pedido.Operacao.Descendants().Any(e => e.Name.Namespace == EissContrato))
                return null;
            string provedor = "e-ISS" + pedido.Caminho, chave = Texto(pedido.Operacao, "ChaveAutenticacao");
            XElement nota = Elemento(pedido.Operacao, "NotaFiscal");
            string erro = string.IsNullOrEmpty(chave) ? "Chave de autenticação não informada ou inválida" : null;
            List<object> resposta = new List<object>();
            if (erro == null && pedido.Nome == "Cancelar")
            {
                Nota cancelada = this.NotaDeNumero(provedor, chave, Texto(pedido.Operacao, "NumeroNota"));
                erro = cancelada == null ? "Nota " + Texto(pedido.Operacao, "NumeroNota") + " não encontrada para o contribuinte"
                    : cancelada.Cancelamento != null ? "Nota " + cancelada.Numero + " já cancelada em " + Data(cancelada.Cancelamento.Value) : null;
                if (erro == null)
                    cancelada.Cancelamento = DateTime.Now;
            }
            else if (erro == null)
            {
                // a nota da mesma emissão: o conteúdo da NotaFiscal, sem as quebras que o envio possa ter mudado
                string conteudo = nota == null ? null : string.Concat(nota.Descendants().Where(e => !e.HasElements).Select(e => e.Name.LocalName + "=" + e.Value.Trim() + ";"));
                Rps rps = new Rps { Numero = conteudo, Dados = nota };
                Nota emitida = pedido.Nome == "Emitir" ? (nota == null ? null : this.Emite(provedor, chave, null, rps)) : this.NotaDoRps(provedor, chave, conteudo, null);
                if (emitida == null)
                    erro = nota == null ? "Nota fiscal não informada" : "Nenhuma nota emitida para estes dados";
                else
                    resposta.AddRange(new[] { new XElement(EissContrato + "Autenticador", emitida.CodigoVerificacao), new XElement(EissContrato + "Numero", emitida.Numero) });
            }
            resposta.Add(new XElement(EissContrato + "Erro", erro == null ? "false" : "true"));
            resposta.Add(new XElement(EissContrato + "MensagemErro", erro));
            return Envelope(pedido, new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Response"),
                new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), resposta)));
        }
    }
}
