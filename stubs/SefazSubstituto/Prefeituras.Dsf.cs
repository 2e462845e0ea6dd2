// Substituto das prefeituras: ISS DSF (WsNFe2/LoteRps, serviço http://proces.wsnfe2.dsfnet.com.br), de Campinas e de
// São Luís (STM). Cada operação (enviar, consultarLote, consultarNFSeRps, cancelar) traz a mensagem como texto em
// mensagemXml (ReqEnvioLoteRPS, ReqConsultaLote, ReqConsultaNFSeRPS, ReqCancelamentoNFSe) e devolve a resposta como
// texto em <operação>Return: RetornoEnvioLoteRPS, RetornoConsultaLote, RetornoConsultaNFSeRPS, RetornoCancelamentoNFSe,
// no namespace http://localhost:8080/WsNFe2/lote (prefixo ns1 só na raiz), cada uma com Cabecalho/Sucesso e Erros/Erro
// (Codigo, Descricao). O município (CodCidade, SIAFI) separa o que cada cidade guardou. O lote é processado depois do
// envio: o envio devolve o número do lote; a consulta do lote traz as notas ou a recusa do RPS já informado. O RPS é
// identificado pelo número e pela série de prestação (a consulta por RPS não traz a série do RPS).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly XNamespace DsfLote = "http://localhost:8080/WsNFe2/lote";

        /// <summary>Por operação, a mensagem que ela traz e a resposta que devolve.</summary>
        private static readonly Dictionary<string, string[]> DsfMensagens = new Dictionary<string, string[]>
        {
            { "enviar", new[] { "ReqEnvioLoteRPS", "RetornoEnvioLoteRPS" } },
            { "consultarLote", new[] { "ReqConsultaLote", "RetornoConsultaLote" } },
            { "consultarNFSeRps", new[] { "ReqConsultaNFSeRPS", "RetornoConsultaNFSeRPS" } },
            { "cancelar", new[] { "ReqCancelamentoNFSe", "RetornoCancelamentoNFSe" } }
        };

        [Provedor]
        private string Dsf(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://proces.wsnfe2.dsfnet.com.br")
                return null;
            string[] mensagens;
            if (!DsfMensagens.TryGetValue(pedido.Nome, out mensagens))
                return null;
            string raiz = mensagens[1];
            XElement dados = pedido.Dados;
            if (dados == null || dados.Name != DsfLote + mensagens[0])
                return Responde(pedido, pedido.Nome + "Return", ErroDsf(raiz, null, null, "1", "Arquivo XML fora do leiaute: " + (dados == null ? "ilegível" : dados.Name.LocalName)));

            string cidade = Texto(dados, "CodCidade"), prestador = Texto(dados, "CPFCNPJRemetente"), provedor = "DSF" + cidade;
            XElement resposta;
            switch (pedido.Nome)
            {
                case "enviar":
                    {
                        Lote lote = this.RecebeLote(provedor, prestador, Texto(dados, "NumeroLote"), dados.Descendants("RPS").Select(r => new Rps
                        {
                            Numero = Texto(r, "NumeroRPS"), Serie = Texto(r, "SeriePrestacao"), Tipo = Texto(r, "TipoRPS"), Dados = r
                        }));
                        resposta = CabecalhoDsf(raiz, cidade, prestador, new XElement("NumeroLote", lote.Protocolo),
                            new XElement("DataEnvioLote", Data(lote.Recebimento)), new XElement("QtdRPS", dados.Descendants("RPS").Count()));
                        break;
                    }
                case "consultarLote":
                    {
                        Lote lote = this.LoteDoProtocolo(provedor, Texto(dados, "NumeroLote"));
                        if (lote == null || lote.Prestador != prestador)
                            return Responde(pedido, pedido.Nome + "Return", ErroDsf(raiz, cidade, prestador, "1213", "Lote não encontrado para o remetente: " + Texto(dados, "NumeroLote")));
                        if (lote.Repetida != null)
                            return Responde(pedido, pedido.Nome + "Return", ErroDsf(raiz, cidade, prestador, "1206",
                                "RPS já informado: o RPS " + lote.Repetida.Rps.Numero + " gerou a NFS-e " + lote.Repetida.Numero));
                        resposta = CabecalhoDsf(raiz, cidade, prestador, new XElement("NumLote", lote.Protocolo),
                            new XElement("QtdNotasProcessadas", lote.Notas.Count));
                        resposta.Add(new XElement("ListaNFSe", lote.Notas.Select(n => new XElement("ConsultaNFSe", NotaDsf(n, "NumeroNFe")))));
                        break;
                    }
                case "consultarNFSeRps":
                    {
                        XElement rps = dados.Descendants("RPS").FirstOrDefault();
                        Nota nota = this.NotaDoRps(provedor, prestador, Texto(rps, "NumeroRPS"), Texto(rps, "SeriePrestacao"));
                        if (nota == null)
                            return Responde(pedido, pedido.Nome + "Return", ErroDsf(raiz, cidade, prestador, "1210", "RPS não encontrado: " + Texto(rps, "NumeroRPS")));
                        resposta = CabecalhoDsf(raiz, cidade, prestador);
                        resposta.Add(new XElement("NotasConsultadas", new XElement("Nota", NotaDsf(nota, "NumeroNota"))));
                        break;
                    }
                default:
                    {
                        XElement pedidoNota = dados.Descendants("Nota").FirstOrDefault();
                        Nota nota = this.NotaDeNumero(provedor, prestador, Texto(pedidoNota, "NumeroNota"));
                        string erro = nota == null ? "NFS-e não encontrada para o prestador: " + Texto(pedidoNota, "NumeroNota")
                            : nota.CodigoVerificacao != Texto(pedidoNota, "CodigoVerificacao") ? "Código de verificação não confere com o da NFS-e " + nota.Numero
                            : nota.Cancelamento != null ? "NFS-e já cancelada em " + Data(nota.Cancelamento.Value) : null;
                        if (erro != null)
                            return Responde(pedido, pedido.Nome + "Return", ErroDsf(raiz, cidade, prestador, nota == null ? "1301" : "1302", erro));
                        nota.Cancelamento = System.DateTime.Now;
                        resposta = CabecalhoDsf(raiz, cidade, prestador);
                        resposta.Add(new XElement("NotasCanceladas", new XElement("Nota", new XAttribute("Id", "nota:" + nota.Numero),
                            new XElement("InscricaoMunicipalPrestador", Texto(pedidoNota, "InscricaoMunicipalPrestador")),
                            new XElement("NumeroNota", nota.Numero), new XElement("CodigoVerificacao", nota.CodigoVerificacao))));
                        break;
                    }
            }
            return Responde(pedido, pedido.Nome + "Return", resposta);
        }

        /// <summary>A resposta DSF com o Cabecalho (CodCidade, Sucesso, CPFCNPJRemetente e os campos dados), Alertas e Erros vazios.</summary>
        private static XElement CabecalhoDsf(string raiz, string cidade, string prestador, params XElement[] campos)
        {
            return new XElement(DsfLote + raiz, new XAttribute(XNamespace.Xmlns + "ns1", DsfLote),
                new XElement("Cabecalho", new XElement("CodCidade", cidade), new XElement("Sucesso", "true"), campos.FirstOrDefault(),
                    new XElement("CPFCNPJRemetente", prestador), campos.Skip(1)),
                new XElement("Alertas"), new XElement("Erros"));
        }

        /// <summary>A recusa DSF: Sucesso false e Erros/Erro (Codigo, Descricao).</summary>
        private static XElement ErroDsf(string raiz, string cidade, string prestador, string codigo, string descricao)
        {
            XElement resposta = CabecalhoDsf(raiz, cidade, prestador);
            resposta.Element("Cabecalho").Element("Sucesso").Value = "false";
            resposta.Element("Erros").Add(new XElement("Erro", new XElement("Codigo", codigo), new XElement("Descricao", descricao)));
            return resposta;
        }

        /// <summary>Os campos da NFS-e nas consultas DSF (o número no elemento dado), com o RPS que a gerou.</summary>
        private static object[] NotaDsf(Nota nota, string elementoNumero)
        {
            XElement rps = nota.Rps.Dados;
            return new object[]
            {
                new XElement("InscricaoPrestador", Texto(rps, "InscricaoMunicipalPrestador")), new XElement(elementoNumero, nota.Numero),
                new XElement("CodigoVerificacao", nota.CodigoVerificacao), new XElement("DataEmissao", Data(nota.Emissao)),
                new XElement("SerieRPS", Texto(rps, "SerieRPS")), new XElement("NumeroRPS", nota.Rps.Numero),
                new XElement("SituacaoNota", nota.Cancelamento == null ? "N" : "C")
            };
        }
    }
}
