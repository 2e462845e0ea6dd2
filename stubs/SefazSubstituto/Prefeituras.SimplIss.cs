// Substituto das prefeituras: SimplISS (nfseservice.svc, serviço WCF http://www.sistema.com.br/Sistema.Ws.Nfse), de
// Presidente Prudente (e de Araguari, Patrocínio e Araras, cada uma no seu endereço). Cada operação (RecepcionarLoteRps,
// ConsultarSituacaoLoteRps, ConsultarNfsePorRps, CancelarNfse) leva a mensagem ABRASF 1 do esquema
// http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd e as credenciais do contribuinte (ddDuasStrings: P1 usuário, P2
// senha); devolve o objeto de resposta (EnviarLoteRpsResposta, ConsultarSituacaoLoteRpsResposta, ConsultarNfseRpsResposta,
// CancelarNfseResposta) ou, na recusa, a sua ListaMensagemRetorno. O lote recebido é processado depois: a situação
// diz 4 quando gerou as notas; a do lote com um RPS já informado traz a mensagem E10.
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        private static readonly XNamespace SimplIssNfse = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd";

        [Provedor]
        private string SimplIss(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://www.sistema.com.br/Sistema.Ws.Nfse")
                return null;
            XElement mensagem = pedido.Operacao.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Envio"));
            XName resposta = SimplIssNfse + (mensagem == null ? pedido.Nome + "Resposta" : mensagem.Name.LocalName.Replace("Envio", "Resposta"));
            string provedor = "SimplISS" + pedido.Caminho, prestador = Texto(mensagem, "Cnpj");
            XElement conteudo;
            if (mensagem == null || string.IsNullOrEmpty(prestador))
                conteudo = ErroAbrasf(resposta, SimplIssNfse, "E160", "Mensagem em desacordo com o esquema nfse_3.xsd", "Envie a mensagem da operação");
            else if (string.IsNullOrEmpty(Texto(pedido.Operacao, "P1")) || string.IsNullOrEmpty(Texto(pedido.Operacao, "P2")))
                conteudo = ErroAbrasf(resposta, SimplIssNfse, "E157", "Usuário ou senha do contribuinte não informados (ddDuasStrings)", "Informe o usuário e a senha");
            else
                switch (mensagem.Name.LocalName)
                {
                    case "EnviarLoteRpsEnvio":
                        {
                            Lote lote = this.RecebeLote(provedor, prestador, Texto(mensagem, "NumeroLote"), RpsDoLote(mensagem));
                            conteudo = new XElement(resposta, new XElement(SimplIssNfse + "NumeroLote", lote.Numero),
                                new XElement(SimplIssNfse + "DataRecebimento", Data(lote.Recebimento)), new XElement(SimplIssNfse + "Protocolo", lote.Protocolo));
                            break;
                        }
                    case "ConsultarSituacaoLoteRpsEnvio":
                        {
                            Lote lote = this.LoteDoProtocolo(provedor, Texto(mensagem, "Protocolo"));
                            conteudo = lote != null && lote.Repetida != null
                                ? ErroAbrasf(resposta, SimplIssNfse, "E10", "RPS já informado: o RPS " + lote.Repetida.Rps.Numero + " gerou a NFS-e " + lote.Repetida.Numero, "Consulte a NFS-e do RPS")
                                : new XElement(resposta, new XElement(SimplIssNfse + "NumeroLote", lote == null ? null : lote.Numero),
                                    new XElement(SimplIssNfse + "Situacao", lote == null || lote.Prestador != prestador ? 1 : 4));
                            break;
                        }
                    case "ConsultarNfseRpsEnvio":
                        {
                            Nota nota = this.NotaDoRps(provedor, prestador, Texto(mensagem, "Numero"), Texto(mensagem, "Serie"));
                            conteudo = nota == null ? ErroAbrasf(resposta, SimplIssNfse, "E4", "Esse RPS não foi enviado para a nossa base de dados", "Envie o lote do RPS")
                                : new XElement(resposta, new XElement(SimplIssNfse + "CompNfse", new XElement(SimplIssNfse + "Nfse", new XElement(SimplIssNfse + "InfNfse",
                                    new XElement(SimplIssNfse + "Numero", nota.Numero), new XElement(SimplIssNfse + "CodigoVerificacao", nota.CodigoVerificacao)))));
                            break;
                        }
                    case "CancelarNfseEnvio":
                        {
                            Nota nota = this.NotaDeNumero(provedor, prestador, Texto(mensagem, "Numero"));
                            if (nota == null || nota.Cancelamento != null)
                                conteudo = nota == null ? ErroAbrasf(resposta, SimplIssNfse, "E78", "Número da NFS-e inexistente na base de dados para esse prestador de serviço", "Confira o número da NFS-e")
                                    : ErroAbrasf(resposta, SimplIssNfse, "E79", "Essa NFS-e já está cancelada", "A NFS-e foi cancelada em " + Data(nota.Cancelamento.Value));
                            else
                            {
                                nota.Cancelamento = DateTime.Now;
                                conteudo = new XElement(resposta, new XElement(SimplIssNfse + "Cancelamento", new XElement(SimplIssNfse + "Confirmacao",
                                    new XElement(SimplIssNfse + "DataHoraCancelamento", Data(nota.Cancelamento.Value)))));
                            }
                            break;
                        }
                    default:
                        return null;
                }
            return Envelope(pedido, new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Response"), conteudo));
        }
    }
}
