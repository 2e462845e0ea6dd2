// Substituto das prefeituras: as mensagens do modelo ABRASF 2.0x (GerarNfseEnvio, EnviarLoteRpsSincronoEnvio,
// EnviarLoteRpsEnvio, ConsultarLoteRpsEnvio, ConsultarNfseRpsEnvio, CancelarNfseEnvio e suas respostas), comuns aos
// provedores que as usam (ISSWeb da Fiorilli, ISS Online da AEG e outros): o RPS vai em Rps/InfDeclaracaoPrestacaoServico
// e a nota devolvida traz a declaração em DeclaracaoPrestacaoServico. Cada provedor diz, num LeiauteAbrasf2, o nome
// com que guarda o que recebeu e o namespace, e embrulha a resposta no SOAP do seu serviço. Erros no leiaute ABRASF
// (ListaMensagemRetorno/MensagemRetorno com Codigo, Mensagem e Correcao), com os códigos da tabela do modelo.
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        /// <summary>Como um provedor escreve as respostas ABRASF 2.0x.</summary>
        public sealed class LeiauteAbrasf2
        {
            /// <summary>O nome do provedor, que separa o que ele guardou.</summary>
            public string Provedor;
            public XNamespace Ns = "http://www.abrasf.org.br/nfse.xsd";
            public string Versao = "2.01";
        }

        /// <summary>
        /// A resposta ABRASF 2.0x à mensagem dados; à que não se lê ou não é do modelo, o erro E160 na resposta de nome
        /// dado (a que a operação devolve).
        /// </summary>
        protected XElement RespondeAbrasf2(LeiauteAbrasf2 leiaute, XElement dados, string respostaDaOperacao)
        {
            XNamespace ns = leiaute.Ns;
            if (dados == null || !dados.Name.LocalName.EndsWith("Envio"))
                return ErroAbrasf(ns + respostaDaOperacao, ns, "E160", "Arquivo em desacordo com o XML Schema", "Envie uma mensagem ABRASF legível");
            string prestador = Texto(dados, "Cnpj") ?? Texto(dados, "Cpf");
            XName resposta = ns + dados.Name.LocalName.Replace("Envio", "Resposta");
            switch (dados.Name.LocalName)
            {
                case "GerarNfseEnvio":
                case "EnviarLoteRpsSincronoEnvio":
                case "EnviarLoteRpsEnvio":
                    {
                        Lote lote = this.RecebeLote(leiaute.Provedor, prestador, Texto(dados, "NumeroLote"), dados.Descendants()
                            .Where(e => e.Name.LocalName == "InfDeclaracaoPrestacaoServico").Select(inf => new Rps
                            {
                                Numero = Texto(inf, "Numero"), Serie = Texto(inf, "Serie"), Tipo = Texto(inf, "Tipo"), Dados = inf
                            }));
                        if (dados.Name.LocalName == "EnviarLoteRpsEnvio")
                            return new XElement(resposta, new XElement(ns + "NumeroLote", lote.Numero),
                                new XElement(ns + "DataRecebimento", Data(lote.Recebimento)), new XElement(ns + "Protocolo", lote.Protocolo));
                        if (lote.Repetida != null)
                            return RpsJaInformado(resposta, ns, lote.Repetida);
                        XElement lista = new XElement(ns + "ListaNfse", lote.Notas.Select(n => CompNfse2(leiaute, n)));
                        return dados.Name.LocalName == "GerarNfseEnvio" ? new XElement(resposta, lista)
                            : new XElement(resposta, new XElement(ns + "NumeroLote", lote.Numero), new XElement(ns + "DataRecebimento", Data(lote.Recebimento)),
                                new XElement(ns + "Protocolo", lote.Protocolo), lista);
                    }
                case "ConsultarLoteRpsEnvio":
                    {
                        Lote lote = this.LoteDoProtocolo(leiaute.Provedor, Texto(dados, "Protocolo"));
                        if (lote == null)
                            return ErroAbrasf(resposta, ns, "E86", "Número do protocolo de recebimento do lote inexistente na base de dados", "Confira o protocolo do lote");
                        if (lote.Repetida != null)
                            return RpsJaInformado(resposta, ns, lote.Repetida);
                        return new XElement(resposta, new XElement(ns + "Situacao", 4), new XElement(ns + "ListaNfse", lote.Notas.Select(n => CompNfse2(leiaute, n))));
                    }
                case "ConsultarNfseRpsEnvio":
                    {
                        Nota nota = this.NotaDoRps(leiaute.Provedor, prestador, Texto(dados, "Numero"), Texto(dados, "Serie"));
                        if (nota == null)
                            return ErroAbrasf(resposta, ns, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Envie o RPS");
                        return new XElement(resposta, CompNfse2(leiaute, nota));
                    }
                case "CancelarNfseEnvio":
                    {
                        Nota nota = this.NotaDeNumero(leiaute.Provedor, prestador, Texto(dados, "Numero"));
                        if (nota == null)
                            return ErroAbrasf(resposta, ns, "E78", "Número da NFS-e inexistente na base de dados para esse prestador de serviço", "Confira o número da NFS-e");
                        if (nota.Cancelamento != null)
                            return ErroAbrasf(resposta, ns, "E79", "Essa NFS-e já está cancelada", "A NFS-e foi cancelada em " + Data(nota.Cancelamento.Value));
                        nota.Cancelamento = DateTime.Now;
                        return new XElement(resposta, new XElement(ns + "RetCancelamento", CancelamentoNfse2(leiaute, nota, Elemento(dados, "Pedido"))));
                    }
                default:
                    return ErroAbrasf(resposta, ns, "E160", "Arquivo em desacordo com o XML Schema", "Mensagem não atendida");
            }
        }

        private static XElement RpsJaInformado(XName resposta, XNamespace ns, Nota repetida)
        {
            return ErroAbrasf(resposta, ns, "E10", "RPS já informado. Para essa Inscrição Municipal/CNPJ já existe um RPS informado com o mesmo número, série e tipo",
                "Consulte a NFS-e " + repetida.Numero + " do RPS " + repetida.Rps.Numero);
        }

        /// <summary>NfseCancelamento/Confirmacao com o pedido (o recebido, ou só a identificação da nota) e a data e hora.</summary>
        private static XElement CancelamentoNfse2(LeiauteAbrasf2 leiaute, Nota nota, XElement pedido)
        {
            XNamespace ns = leiaute.Ns;
            return new XElement(ns + "NfseCancelamento", new XElement(ns + "Confirmacao", new XAttribute("Id", "cancelamento_" + nota.CodigoVerificacao),
                pedido == null ? new XElement(ns + "Pedido", new XElement(ns + "InfPedidoCancelamento", new XElement(ns + "IdentificacaoNfse", new XElement(ns + "Numero", nota.Numero))))
                    : NoNamespace(pedido, ns),
                new XElement(ns + "DataHora", Data(nota.Cancelamento.Value))));
        }

        /// <summary>CompNfse/Nfse/InfNfse da nota no modelo 2.0x, com a declaração que o RPS trouxe e o cancelamento, se houve.</summary>
        protected static XElement CompNfse2(LeiauteAbrasf2 leiaute, Nota nota)
        {
            XNamespace ns = leiaute.Ns;
            XElement declaracao = NoNamespace(nota.Rps.Dados, ns);
            XElement prestador = Elemento(declaracao, "Prestador");
            string valor = Texto(declaracao, "ValorServicos"), aliquota = Texto(declaracao, "Aliquota"), iss = Texto(declaracao, "ValorIss");
            XElement infNfse = new XElement(ns + "InfNfse", new XAttribute("Id", "nfse" + nota.Numero),
                new XElement(ns + "Numero", nota.Numero),
                new XElement(ns + "CodigoVerificacao", nota.CodigoVerificacao),
                new XElement(ns + "DataEmissao", Data(nota.Emissao)),
                new XElement(ns + "ValoresNfse", new XElement(ns + "BaseCalculo", valor), aliquota == null ? null : new XElement(ns + "Aliquota", aliquota),
                    iss == null ? null : new XElement(ns + "ValorIss", iss), new XElement(ns + "ValorLiquidoNfse", valor)),
                prestador == null ? null : new XElement(ns + "PrestadorServico", new XElement(ns + "IdentificacaoPrestador", prestador.Elements())),
                new XElement(ns + "DeclaracaoPrestacaoServico", declaracao));
            return new XElement(ns + "CompNfse", new XElement(ns + "Nfse", new XAttribute("versao", leiaute.Versao), infNfse),
                nota.Cancelamento == null ? null : CancelamentoNfse2(leiaute, nota, null));
        }
    }
}
