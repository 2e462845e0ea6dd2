// Substituto das prefeituras: o "nfd" da SIL (tbw/services/WSEntrada e WSSaida em Birigui, Matão e Ourinhos; na
// homologação, tbwhomologacao), serviço http://tempuri.org/. nfdEntrada recebe o tbnfd/nfd assinado (o RPS em numeronfd
// e codseriedocumento, o emissor em inscricaomunicipalemissor) e devolve o recibo (tbnfd/recibo com o protocolo);
// nfdSaida recebe de volta esse recibo e devolve as notas (tbnfd/NewDataSet/NOTA_FISCAL com NumeroNota e
// ChaveValidacao); nfdEntradaCancelar cancela a nota numeronf. As recusas são texto, não XML, como o serviço as
// devolve. Cada caminho (tbw, tbwhomologacao) guarda o que é seu; o prestador é a inscrição municipal.
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Sil(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || !pedido.Nome.StartsWith("nfd"))
                return null;
            string provedor = "SIL/" + pedido.Caminho.Split('/')[1], resposta;
            XElement nfd = pedido.Dados;
            if (nfd == null)
                resposta = "Erro: o arquivo XML enviado não é válido";
            else if (pedido.Nome == "nfdEntrada")
            {
                string prestador = Texto(nfd, "inscricaomunicipalemissor");
                Lote lote = this.RecebeLote(provedor, prestador, null, nfd.Elements().Where(e => e.Name.LocalName == "nfd").Select(e => new Rps
                {
                    Numero = Texto(e, "numeronfd"), Serie = Texto(e, "codseriedocumento"), Dados = e
                }));
                resposta = lote.Repetida != null
                    ? "Erro: a nota fiscal " + lote.Repetida.Numero + " já foi emitida para o RPS " + lote.Repetida.Rps.Numero + " do emissor " + prestador
                    : new XElement("tbnfd", new XElement("recibo", new XElement("protocolo", lote.Protocolo), new XElement("inscricaomunicipalemissor", prestador),
                        new XElement("datarecebimento", Data(lote.Recebimento)))).ToString(SaveOptions.DisableFormatting);
            }
            else if (pedido.Nome == "nfdSaida")
            {
                Lote lote = this.LoteDoProtocolo(provedor, Texto(nfd, "protocolo"));
                resposta = lote == null || lote.Prestador != pedido.Parametro("inscricaoMunicipal")
                    ? "Erro: recibo " + Texto(nfd, "protocolo") + " não encontrado para a inscrição municipal " + pedido.Parametro("inscricaoMunicipal")
                    : new XElement("tbnfd", new XElement("NewDataSet", lote.Notas.Select(n => new XElement("NOTA_FISCAL",
                        new XElement("NumeroNota", n.Numero), new XElement("ChaveValidacao", n.CodigoVerificacao), new XElement("NumeroRps", n.Rps.Numero),
                        new XElement("DataEmissao", Data(n.Emissao)), new XElement("Cancelada", n.Cancelamento == null ? "N" : "S"))))).ToString(SaveOptions.DisableFormatting);
            }
            else
            {
                Nota nota = this.NotaDeNumero(provedor, Texto(nfd, "inscricaomunicipalemissor"), Texto(nfd, "numeronf"));
                if (nota == null)
                    resposta = "Erro: a nota fiscal " + Texto(nfd, "numeronf") + " não existe para o emissor " + Texto(nfd, "inscricaomunicipalemissor");
                else if (nota.Cancelamento != null)
                    resposta = "A nota fiscal " + nota.Numero + " já foi cancelada em " + Data(nota.Cancelamento.Value);
                else
                {
                    nota.Cancelamento = DateTime.Now;
                    resposta = "Nota fiscal " + nota.Numero + " cancelada com sucesso em " + Data(nota.Cancelamento.Value);
                }
            }
            XNamespace ns = pedido.Operacao.Name.Namespace;
            return Envelope(pedido, new XElement(ns + (pedido.Nome + "Response"), new XElement(ns + (pedido.Nome + "Result"), resposta)));
        }
    }
}
