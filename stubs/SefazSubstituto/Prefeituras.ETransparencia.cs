// Substituto das prefeituras: e-Transparência (<cidade>/webservice/aws_nfe.aspx, serviço GeneXus "NFe"), de Varginha e
// Taubaté, cada uma no seu endereço. As operações ws_nfe.PROCESSARPS, ws_nfe.CONSULTAPROTOCOLO e
// ws_nfe.CANCELANOTAELETRONICA levam o Login (CodigoUsuario e CodigoContribuinte, que identifica o prestador) e
// devolvem Retorno (true ou false) e Messages/Message (Id, LinErr, Description). PROCESSARPS recebe o SDTRPS (Reg20Item
// com TipoNFS RPS, ou RPC para registrar o cancelamento de um RPS) e devolve o Protocolo; o lote é processado depois e
// CONSULTAPROTOCOLO traz a situação (PrtXSts), os RPS (PrtCRps_1/2) e as NFS-e (PnfCNfe_1/2) do protocolo, ou a recusa
// do RPS já informado. CANCELANOTAELETRONICA cancela a NFS-e do NumeroRps. O RPS é identificado pelo número (o
// cancelamento não traz a série).
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string ETransparencia(Pedido pedido)
        {
            XNamespace ns = pedido.Operacao.Name.Namespace;
            if (ns != "NFe" || !pedido.Nome.StartsWith("ws_nfe."))
                return null;
            string operacao = pedido.Nome.Substring(7), provedor = "e-Transparencia" + pedido.Caminho;
            string prestador = Texto(pedido.Operacao, "CodigoContribuinte");
            XElement retorno;
            if (string.IsNullOrEmpty(Texto(pedido.Operacao, "CodigoUsuario")) || string.IsNullOrEmpty(prestador))
                retorno = RecusaETransparencia(ns, "L01", "Login inválido: código do usuário e do contribuinte são obrigatórios");
            else if (operacao == "PROCESSARPS")
            {
                var itens = pedido.Operacao.Descendants(ns + "Reg20Item").ToList();
                if (itens.Count > 0 && itens.All(i => Texto(i, "TipoNFS") == "RPC"))
                {
                    // o registro do cancelamento do RPS cuja NFS-e foi cancelada
                    Nota nota = itens.Select(i => this.NotaDoRps(provedor, prestador, Texto(i, "NumRps"), null)).FirstOrDefault();
                    retorno = nota == null || nota.Cancelamento == null ? RecusaETransparencia(ns, "R20", "RPS " + Texto(itens[0], "NumRps") + " sem NFS-e cancelada")
                        : new XElement(ns + "Sdt_processarpsout", new XElement(ns + "Retorno", "true"), new XElement(ns + "Protocolo", nota.Protocolo));
                }
                else if (itens.Count == 0)
                    retorno = RecusaETransparencia(ns, "R01", "SDTRPS sem Reg20Item");
                else
                {
                    Lote lote = this.RecebeLote(provedor, prestador, null, itens.Select(i => new Rps { Numero = Texto(i, "NumRps"), Tipo = Texto(i, "TipoNFS"), Dados = i }));
                    retorno = new XElement(ns + "Sdt_processarpsout", new XElement(ns + "Retorno", "true"), new XElement(ns + "Protocolo", lote.Protocolo));
                }
            }
            else if (operacao == "CONSULTAPROTOCOLO")
            {
                Lote lote = this.LoteDoProtocolo(provedor, Texto(pedido.Operacao, "Protocolo"));
                if (lote == null || lote.Prestador != prestador)
                    retorno = RecusaETransparencia(ns, "P01", "Protocolo " + Texto(pedido.Operacao, "Protocolo") + " não encontrado para o contribuinte");
                else if (lote.Repetida != null)
                    retorno = RecusaETransparencia(ns, "E10", "RPS já informado: o RPS " + lote.Repetida.Rps.Numero + " gerou a NFS-e " + lote.Repetida.Numero);
                else
                    retorno = new XElement(ns + "Sdt_consultaprotocoloout", new XElement(ns + "Retorno", "true"), new XElement(ns + "PrtXSts", "Processado"),
                        new XElement(ns + "PrtCSerRps", Texto(lote.Notas[0].Rps.Dados, "SerRps")), new XElement(ns + "PrtCRps_1", lote.Notas.First().Rps.Numero),
                        new XElement(ns + "PrtCRps_2", lote.Notas.Last().Rps.Numero), new XElement(ns + "PrtLPrcIni", Data(lote.Recebimento)),
                        new XElement(ns + "PrtLFinGrv", Data(lote.Recebimento)), new XElement(ns + "PnfCNfe_1", lote.Notas.First().Numero),
                        new XElement(ns + "PnfCnfe_2", lote.Notas.Last().Numero), new XElement(ns + "Protocolo", lote.Protocolo));
            }
            else if (operacao == "CANCELANOTAELETRONICA")
            {
                Nota nota = this.NotaDoRps(provedor, prestador, Texto(pedido.Operacao, "NumeroRps"), null);
                if (nota == null || nota.Cancelamento != null)
                    retorno = nota == null ? RecusaETransparencia(ns, "C01", "Nenhuma NFS-e do RPS " + Texto(pedido.Operacao, "NumeroRps") + " para o contribuinte")
                        : RecusaETransparencia(ns, "C02", "A NFS-e " + nota.Numero + " já foi cancelada em " + Data(nota.Cancelamento.Value));
                else
                {
                    nota.Cancelamento = DateTime.Now;
                    retorno = new XElement(ns + "Sdt_retornocancelanfe", new XElement(ns + "Retorno", "true"), new XElement(ns + "Messages", MensagemETransparencia(ns, "C00",
                        "NFS-e " + nota.Numero + " cancelada em " + Data(nota.Cancelamento.Value) + ": " + Texto(pedido.Operacao, "MotivoCancelamento"))));
                }
            }
            else
                return null;
            XName resultado = ns + (operacao == "PROCESSARPS" ? "Sdt_processarpsout" : operacao == "CONSULTAPROTOCOLO" ? "Sdt_consultaprotocoloout" : "Sdt_retornocancelanfe");
            retorno.Name = resultado;
            return Envelope(pedido, new XElement(ns + (pedido.Nome + "Response"), retorno));
        }

        /// <summary>Uma recusa: Retorno false e a mensagem (o nome do elemento é posto pela operação).</summary>
        private static XElement RecusaETransparencia(XNamespace ns, string id, string descricao)
        {
            return new XElement(ns + "Recusa", new XElement(ns + "Retorno", "false"), new XElement(ns + "Messages", MensagemETransparencia(ns, id, descricao)));
        }

        private static XElement MensagemETransparencia(XNamespace ns, string id, string descricao)
        {
            return new XElement(ns + "Message", new XElement(ns + "Id", id), new XElement(ns + "LinErr", 0), new XElement(ns + "Description", descricao));
        }
    }
}
