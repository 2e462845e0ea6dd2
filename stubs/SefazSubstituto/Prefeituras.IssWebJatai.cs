// Substituto das prefeituras: ISSWeb de Jataí (nfse-homologacao/nfseWS e nfse/nfseWS, serviço http://tempuri.org/),
// mensagens ABRASF 2 no namespace http://www.abrasf.org.br/nfse.xsd, cada uma com as credenciais (usuario, senha,
// chavePrivada). gerarNfse recebe um RPS (GerarNfseEnvio) e gera a NFS-e na hora; consultarNfseRps e cancelarNfse levam a
// identificação do RPS ou da NFS-e (com o código de verificação). As respostas, em <operação>Result:
// GerarNfseResposta/ListaNfse/CompNfse, ConsultarNfseRpsResposta/CompNfse, CancelarNfseResposta/RetCancelamento; as
// recusas em ListaMensagemRetorno/MensagemRetorno (Codigo, Mensagem, Correcao).
using System;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly XNamespace Abrasf2 = "http://www.abrasf.org.br/nfse.xsd";

        [Provedor]
        private string IssWebJatai(Pedido pedido)
        {
            XElement dados = pedido.Dados;
            string envio = pedido.Nome == "gerarNfse" ? "GerarNfseEnvio" : pedido.Nome == "consultarNfseRps" ? "ConsultarNfseRpsEnvio" : pedido.Nome == "cancelarNfse" ? "CancelarNfseEnvio" : null;
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || envio == null || dados == null || dados.Name != Abrasf2 + envio)
                return null;
            XName resultado = pedido.Operacao.Name.Namespace + (pedido.Nome + "Result"), resposta = Abrasf2 + dados.Name.LocalName.Replace("Envio", "Resposta");
            if (string.IsNullOrEmpty(Texto(dados, "usuario")) || string.IsNullOrEmpty(Texto(dados, "senha")))
                return Responde(pedido, resultado, ErroAbrasf(resposta, Abrasf2, "E157", "Usuário e senha (credenciais) não informados", "Informe o usuário e a senha do contribuinte"));
            string provedor = "ISSWeb" + pedido.Caminho, prestador = Texto(dados, "Cnpj") ?? Texto(dados, "Cpf");
            switch (dados.Name.LocalName)
            {
                case "GerarNfseEnvio":
                    {
                        XElement inf = Elemento(dados, "InfDeclaracaoPrestacaoServico");
                        Rps rps = new Rps { Numero = Texto(inf, "Numero"), Serie = Texto(inf, "Serie"), Tipo = Texto(inf, "Tipo"), Dados = inf };
                        Nota repetida = this.NotaDoRps(provedor, prestador, rps.Numero, rps.Serie);
                        if (repetida != null)
                            return Responde(pedido, resultado, ErroAbrasf(resposta, Abrasf2, "E10", "A declaração do RPS " + rps.Numero + " série " + rps.Serie + " foi declarada anteriormente (NFS-e " + repetida.Numero + ")",
                                "Consulte a NFS-e do RPS"));
                        Lote lote = this.RecebeLote(provedor, prestador, null, new[] { rps });
                        return Responde(pedido, resultado, new XElement(resposta, new XElement(Abrasf2 + "ListaNfse", CompNfseAbrasf2(lote.Notas[0]))));
                    }
                case "ConsultarNfseRpsEnvio":
                    {
                        Nota nota = this.NotaDoRps(provedor, prestador, Texto(dados, "Numero"), Texto(dados, "Serie"));
                        return Responde(pedido, resultado, nota == null ? ErroAbrasf(resposta, Abrasf2, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Envie o RPS")
                            : new XElement(resposta, CompNfseAbrasf2(nota)));
                    }
                default:
                    {
                        XElement identificacao = Elemento(dados, "IdentificacaoNfse");
                        Nota nota = this.NotaDeNumero(provedor, prestador, Texto(identificacao, "Numero"));
                        string erro = nota == null ? "E78|Número da NFS-e inexistente na base de dados para esse prestador de serviço"
                            : nota.CodigoVerificacao != Texto(identificacao, "CodigoVerificacao") ? "E79|Código de verificação não confere com o da NFS-e " + nota.Numero
                            : nota.Cancelamento != null ? "E79|Essa NFS-e já está cancelada" : null;
                        if (erro != null)
                            return Responde(pedido, resultado, ErroAbrasf(resposta, Abrasf2, erro.Split('|')[0], erro.Split('|')[1], "Confira a NFS-e"));
                        nota.Cancelamento = DateTime.Now;
                        return Responde(pedido, resultado, new XElement(resposta, new XElement(Abrasf2 + "RetCancelamento", new XElement(Abrasf2 + "NfseCancelamento",
                            new XElement(Abrasf2 + "Confirmacao", NoNamespace(Elemento(dados, "Pedido"), Abrasf2), new XElement(Abrasf2 + "DataHora", Data(nota.Cancelamento.Value)))))));
                    }
            }
        }

        /// <summary>CompNfse/Nfse/InfNfse ABRASF 2: número, código de verificação, emissão e a declaração do RPS que a gerou.</summary>
        private static XElement CompNfseAbrasf2(Nota nota)
        {
            return new XElement(Abrasf2 + "CompNfse", new XElement(Abrasf2 + "Nfse", new XAttribute("versao", "2.01"), new XElement(Abrasf2 + "InfNfse",
                new XElement(Abrasf2 + "Numero", nota.Numero), new XElement(Abrasf2 + "CodigoVerificacao", nota.CodigoVerificacao),
                new XElement(Abrasf2 + "DataEmissao", Data(nota.Emissao)),
                new XElement(Abrasf2 + "DeclaracaoPrestacaoServico", NoNamespace(nota.Rps.Dados, Abrasf2)))),
                nota.Cancelamento == null ? null : new XElement(Abrasf2 + "NfseCancelamento", new XElement(Abrasf2 + "Confirmacao",
                    new XElement(Abrasf2 + "DataHora", Data(nota.Cancelamento.Value)))));
        }
    }
}
