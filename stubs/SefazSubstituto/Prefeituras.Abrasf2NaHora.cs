// Substituto das prefeituras: as mensagens ABRASF 2 (namespace http://www.abrasf.org.br/nfse.xsd) dos provedores que
// geram a NFS-e na hora, sem lote: GerarNfseEnvio (um RPS em InfDeclaracaoPrestacaoServico), ConsultarNfseRpsEnvio
// (IdentificacaoRps) e CancelarNfseEnvio (Pedido/InfPedidoCancelamento/IdentificacaoNfse, com o código de verificação
// onde o provedor o pede). Respostas GerarNfseResposta/ListaNfse/CompNfse, ConsultarNfseRpsResposta/CompNfse e
// CancelarNfseResposta/RetCancelamento/NfseCancelamento/Confirmacao; recusas em ListaMensagemRetorno. Usam-nas o ISSWeb
// de Jataí e o Governo Digital de Paracatu, cada um no SOAP do seu serviço.
using System;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly XNamespace NaHoraNs = "http://www.abrasf.org.br/nfse.xsd";

        /// <summary>
        /// A resposta ABRASF 2 à mensagem dada (null se não é uma das três); sucesso: o cancelamento confirmado também em
        /// Sucesso (true, ou false na recusa), como o Governo Digital responde.
        /// </summary>
        protected XElement RespondeNaHora(string provedor, XElement dados, bool sucesso)
        {
            if (dados == null || dados.Name.Namespace != NaHoraNs)
                return null;
            XName resposta = NaHoraNs + dados.Name.LocalName.Replace("Envio", "Resposta");
            string prestador = Texto(dados, "Cnpj") ?? Texto(dados, "Cpf");
            switch (dados.Name.LocalName)
            {
                case "GerarNfseEnvio":
                    {
                        XElement inf = Elemento(dados, "InfDeclaracaoPrestacaoServico");
                        Rps rps = new Rps { Numero = Texto(inf, "Numero"), Serie = Texto(inf, "Serie"), Tipo = Texto(inf, "Tipo"), Dados = inf };
                        Nota repetida = this.NotaDoRps(provedor, prestador, rps.Numero, rps.Serie);
                        if (repetida != null)
                            return ErroAbrasf(resposta, NaHoraNs, "E10", "RPS já informado: a declaração do RPS " + rps.Numero + " série " + rps.Serie + " foi declarada anteriormente (NFS-e " + repetida.Numero + ")",
                                "Consulte a NFS-e do RPS");
                        Lote lote = this.RecebeLote(provedor, prestador, null, new[] { rps });
                        return new XElement(resposta, new XElement(NaHoraNs + "ListaNfse", CompNfseNaHora(lote.Notas[0])));
                    }
                case "ConsultarNfseRpsEnvio":
                    {
                        Nota nota = this.NotaDoRps(provedor, prestador, Texto(dados, "Numero"), Texto(dados, "Serie"));
                        return nota == null ? ErroAbrasf(resposta, NaHoraNs, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Envie o RPS")
                            : new XElement(resposta, CompNfseNaHora(nota));
                    }
                case "CancelarNfseEnvio":
                    {
                        XElement identificacao = Elemento(dados, "IdentificacaoNfse");
                        string codigo = Texto(identificacao, "CodigoVerificacao");
                        Nota nota = this.NotaDeNumero(provedor, prestador, Texto(identificacao, "Numero"));
                        string erro = nota == null ? "E78|Número da NFS-e inexistente na base de dados para esse prestador de serviço"
                            : codigo != null && nota.CodigoVerificacao != codigo ? "E79|Código de verificação não confere com o da NFS-e " + nota.Numero
                            : nota.Cancelamento != null ? "E79|Essa NFS-e já está cancelada" : null;
                        if (erro != null)
                        {
                            XElement recusa = ErroAbrasf(resposta, NaHoraNs, erro.Split('|')[0], erro.Split('|')[1], "Confira a NFS-e");
                            if (sucesso)
                                recusa.AddFirst(new XElement(NaHoraNs + "Sucesso", "false"));
                            return recusa;
                        }
                        nota.Cancelamento = DateTime.Now;
                        return new XElement(resposta, sucesso ? new XElement(NaHoraNs + "Sucesso", "true") : null,
                            new XElement(NaHoraNs + "RetCancelamento", new XElement(NaHoraNs + "NfseCancelamento", new XElement(NaHoraNs + "Confirmacao",
                                NoNamespace(Elemento(dados, "Pedido"), NaHoraNs), new XElement(NaHoraNs + "DataHora", Data(nota.Cancelamento.Value))))));
                    }
                default:
                    return null;
            }
        }

        /// <summary>CompNfse/Nfse/InfNfse ABRASF 2: número, código de verificação, emissão e a declaração do RPS que a gerou.</summary>
        private static XElement CompNfseNaHora(Nota nota)
        {
            return new XElement(NaHoraNs + "CompNfse", new XElement(NaHoraNs + "Nfse", new XAttribute("versao", "2.01"), new XElement(NaHoraNs + "InfNfse",
                new XElement(NaHoraNs + "Numero", nota.Numero), new XElement(NaHoraNs + "CodigoVerificacao", nota.CodigoVerificacao),
                new XElement(NaHoraNs + "DataEmissao", Data(nota.Emissao)),
                new XElement(NaHoraNs + "DeclaracaoPrestacaoServico", NoNamespace(nota.Rps.Dados, NaHoraNs)))),
                nota.Cancelamento == null ? null : new XElement(NaHoraNs + "NfseCancelamento", new XElement(NaHoraNs + "Confirmacao",
                    new XElement(NaHoraNs + "DataHora", Data(nota.Cancelamento.Value)))));
        }
    }
}
