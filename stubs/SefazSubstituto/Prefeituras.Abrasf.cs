// Substituto das prefeituras: as mensagens do modelo ABRASF 1.00 (EnviarLoteRpsEnvio, ConsultarSituacaoLoteRpsEnvio,
// ConsultarLoteRpsEnvio, ConsultarNfseRpsEnvio, CancelarNfseEnvio e suas respostas), e as do 2.0x que os provedores
// daqui usam do mesmo jeito (mais o EnviarLoteRpsSincronoEnvio, que gera as notas já na resposta), comuns aos que as usam
// (BHISS, WebISS, ISSNet, GINFES e outros): cada provedor diz, num LeiauteAbrasf, o namespace das respostas e o seu
// jeito de confirmar o cancelamento, e embrulha a resposta no SOAP do seu serviço. Erros no leiaute ABRASF
// (ListaMensagemRetorno/MensagemRetorno com Codigo, Mensagem e Correcao), com os códigos da tabela do modelo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        /// <summary>Como um provedor escreve as respostas ABRASF 1.00.</summary>
        public sealed class LeiauteAbrasf
        {
            /// <summary>O nome do provedor, que separa o que ele guardou.</summary>
            public string Provedor;
            /// <summary>O namespace das respostas.</summary>
            public XNamespace Ns = XNamespace.None;
            /// <summary>
            /// Como o cancelamento se confirma: RetCancelamento/NfseCancelamento/Confirmacao (ABRASF 2), Cancelamento/
            /// Confirmacao/InfConfirmacaoCancelamento (ABRASF 1.00, ISSNet) ou Sucesso e DataHora (GINFES).
            /// </summary>
            public string Cancelamento = "RetCancelamento";
        }

        /// <summary>O leiaute do provedor dado com as respostas no namespace em que a mensagem chegou (sem mensagem, o do ABRASF).</summary>
        protected static LeiauteAbrasf LeiauteDoPedido(string provedor, Pedido pedido)
        {
            return new LeiauteAbrasf { Provedor = provedor, Ns = pedido.Dados == null ? (XNamespace)"http://www.abrasf.org.br/nfse.xsd" : pedido.Dados.Name.Namespace };
        }

        /// <summary>
        /// A resposta ABRASF 1.00 à mensagem do pedido; à que não se lê ou não é do modelo, o erro E160 na resposta
        /// que a operação devolve.
        /// </summary>
        protected XElement RespondeAbrasf(LeiauteAbrasf leiaute, Pedido pedido)
        {
            XElement dados = pedido.Dados;
            XNamespace ns = leiaute.Ns;
            if (dados == null || !dados.Name.LocalName.EndsWith("Envio"))
            {
                string operacao = pedido.Nome.ToLowerInvariant();
                string resposta = operacao.Contains("situacao") ? "ConsultarSituacaoLoteRpsResposta" : operacao.Contains("consultarlote") ? "ConsultarLoteRpsResposta"
                    : operacao.Contains("rps") && operacao.Contains("consultar") ? "ConsultarNfseRpsResposta" : operacao.Contains("cancel") ? "CancelarNfseResposta" : "EnviarLoteRpsResposta";
                return ErroAbrasf(ns + resposta, ns, "E160", "Arquivo em desacordo com o XML Schema", "Envie uma mensagem ABRASF legível");
            }
            string prestador = Texto(dados, "Cnpj") ?? Texto(dados, "Cpf");
            switch (dados.Name.LocalName)
            {
                case "EnviarLoteRpsEnvio":
                    {
                        Lote lote = this.RecebeLote(leiaute.Provedor, prestador, Texto(dados, "NumeroLote"), RpsDoLote(dados));
                        return new XElement(ns + "EnviarLoteRpsResposta", new XElement(ns + "NumeroLote", lote.Numero),
                            new XElement(ns + "DataRecebimento", Data(lote.Recebimento)), new XElement(ns + "Protocolo", lote.Protocolo));
                    }
                case "EnviarLoteRpsSincronoEnvio":
                    {
                        Lote lote = this.RecebeLote(leiaute.Provedor, prestador, Texto(dados, "NumeroLote"), RpsDoLote(dados));
                        XName resposta = ns + "EnviarLoteRpsSincronoResposta";
                        if (lote.Repetida != null)
                            return ErroAbrasf(resposta, ns, "E10", "RPS já informado. Para essa Inscrição Municipal/CNPJ já existe um RPS informado com o mesmo número, série e tipo",
                                "Consulte a NFS-e do RPS " + lote.Repetida.Rps.Numero);
                        return new XElement(resposta, new XElement(ns + "NumeroLote", lote.Numero), new XElement(ns + "DataRecebimento", Data(lote.Recebimento)),
                            new XElement(ns + "Protocolo", lote.Protocolo), new XElement(ns + "ListaNfse", lote.Notas.Select(n => CompNfse(ns, n))));
                    }
                case "ConsultarSituacaoLoteRpsEnvio":
                    {
                        Lote lote = this.LoteDoProtocolo(leiaute.Provedor, Texto(dados, "Protocolo"));
                        //1 não recebido, 3 processado com erro, 4 processado com sucesso
                        return new XElement(ns + "ConsultarSituacaoLoteRpsResposta", new XElement(ns + "NumeroLote", lote == null ? null : lote.Numero),
                            new XElement(ns + "Situacao", lote == null ? 1 : lote.Repetida != null ? 3 : 4));
                    }
                case "ConsultarLoteRpsEnvio":
                    {
                        Lote lote = this.LoteDoProtocolo(leiaute.Provedor, Texto(dados, "Protocolo"));
                        XName resposta = ns + "ConsultarLoteRpsResposta";
                        if (lote == null)
                            return ErroAbrasf(resposta, ns, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Confira o protocolo do lote");
                        if (lote.Repetida != null)
                            return ErroAbrasf(resposta, ns, "E10", "RPS já informado. Para essa Inscrição Municipal/CNPJ já existe um RPS informado com o mesmo número, série e tipo",
                                "Consulte a NFS-e do RPS " + lote.Repetida.Rps.Numero);
                        return new XElement(resposta, new XElement(ns + "ListaNfse", lote.Notas.Select(n => CompNfse(ns, n))));
                    }
                case "ConsultarNfseRpsEnvio":
                    {
                        Nota nota = this.NotaDoRps(leiaute.Provedor, prestador, Texto(dados, "Numero"), Texto(dados, "Serie"));
                        XName resposta = ns + "ConsultarNfseRpsResposta";
                        if (nota == null)
                            return ErroAbrasf(resposta, ns, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Envie o lote do RPS");
                        return new XElement(resposta, CompNfse(ns, nota));
                    }
                case "CancelarNfseEnvio":
                    {
                        Nota nota = this.NotaDeNumero(leiaute.Provedor, prestador, Texto(dados, "Numero") ?? Texto(dados, "NumeroNfse"));
                        XName resposta = ns + "CancelarNfseResposta";
                        XElement recusa = nota == null ? ErroAbrasf(resposta, ns, "E78", "Número da NFS-e inexistente na base de dados para esse prestador de serviço", "Confira o número da NFS-e")
                            : nota.Cancelamento != null ? ErroAbrasf(resposta, ns, "E79", "Essa NFS-e já está cancelada", "A NFS-e foi cancelada em " + Data(nota.Cancelamento.Value)) : null;
                        if (recusa != null && leiaute.Cancelamento == "Sucesso")
                            recusa.AddFirst(new XElement(ns + "Sucesso", "false"));
                        if (recusa != null)
                            return recusa;
                        nota.Cancelamento = DateTime.Now;
                        XElement pedidoCanc = Elemento(dados, "Pedido") == null ? null : NoNamespace(Elemento(dados, "Pedido"), ns);
                        XElement dataHora = new XElement(ns + "DataHora", Data(nota.Cancelamento.Value));
                        XAttribute id = new XAttribute("Id", "cancelamento_" + nota.CodigoVerificacao);
                        if (leiaute.Cancelamento == "Sucesso")
                            return new XElement(resposta, new XElement(ns + "Sucesso", "true"), dataHora);
                        if (leiaute.Cancelamento == "Cancelamento")
                            return new XElement(resposta, new XElement(ns + "Cancelamento", new XElement(ns + "Confirmacao", id, pedidoCanc,
                                new XElement(ns + "InfConfirmacaoCancelamento", new XElement(ns + "Sucesso", "true"), dataHora))));
                        return new XElement(resposta, new XElement(ns + "RetCancelamento", new XElement(ns + "NfseCancelamento", new XElement(ns + "Confirmacao", id, pedidoCanc, dataHora))));
                    }
                default:
                    return ErroAbrasf(ns + dados.Name.LocalName.Replace("Envio", "Resposta"), ns, "E160", "Arquivo em desacordo com o XML Schema", "Mensagem não atendida");
            }
        }

        /// <summary>Os RPS de um lote ABRASF (ListaRps/Rps/InfRps, ou InfDeclaracaoPrestacaoServico no 2.0x, com IdentificacaoRps).</summary>
        protected static IEnumerable<Rps> RpsDoLote(XElement lote)
        {
            return lote.Descendants().Where(e => e.Name.LocalName == "InfRps" || e.Name.LocalName == "InfDeclaracaoPrestacaoServico").Select(inf => new Rps
            {
                Numero = Texto(inf, "Numero"), Serie = Texto(inf, "Serie"), Tipo = Texto(inf, "Tipo"), Dados = inf
            });
        }

        /// <summary>CompNfse/Nfse/InfNfse da nota, com o que o RPS trouxe (serviço, prestador, tomador) e o cancelamento, se houve.</summary>
        protected static XElement CompNfse(XNamespace ns, Nota nota)
        {
            XElement rps = nota.Rps.Dados;
            Func<string, XElement> copia = nome => Elemento(rps, nome) == null ? null : NoNamespace(Elemento(rps, nome), ns);
            XElement servico = copia("Servico"), prestador = copia("Prestador"), tomador = copia("Tomador");
            XElement infNfse = new XElement(ns + "InfNfse",
                new XElement(ns + "Numero", nota.Numero),
                new XElement(ns + "CodigoVerificacao", nota.CodigoVerificacao),
                new XElement(ns + "DataEmissao", Data(nota.Emissao)),
                copia("IdentificacaoRps"),
                new XElement(ns + "DataEmissaoRps", Texto(rps, "DataEmissao")),
                copia("NaturezaOperacao"), copia("OptanteSimplesNacional"), copia("IncentivadorCultural"),
                new XElement(ns + "Competencia", Data(nota.Emissao)),
                servico,
                prestador == null ? null : new XElement(ns + "PrestadorServico", new XElement(ns + "IdentificacaoPrestador", prestador.Elements())),
                tomador == null ? null : new XElement(ns + "TomadorServico", tomador.Elements()));
            return new XElement(ns + "CompNfse", new XElement(ns + "Nfse", infNfse),
                nota.Cancelamento == null ? null : new XElement(ns + "NfseCancelamento", new XElement(ns + "Confirmacao",
                    new XElement(ns + "DataHora", Data(nota.Cancelamento.Value)))));
        }

        /// <summary>A resposta de erro ABRASF: ListaMensagemRetorno/MensagemRetorno.</summary>
        protected static XElement ErroAbrasf(XName resposta, XNamespace ns, string codigo, string mensagem, string correcao)
        {
            return new XElement(resposta, new XElement(ns + "ListaMensagemRetorno", new XElement(ns + "MensagemRetorno",
                new XElement(ns + "Codigo", codigo), new XElement(ns + "Mensagem", mensagem), new XElement(ns + "Correcao", correcao))));
        }
    }
}
