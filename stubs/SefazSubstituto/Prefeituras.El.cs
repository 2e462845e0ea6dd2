// Substituto das prefeituras: EL (el-nfse/RpsServiceService, serviço http://nfse.el.com.br/), de Domingos Martins (e as
// cidades do ES que a sua classe atende) e Guanhães. O contribuinte abre uma sessão (autenticarContribuinte: a
// identificação do prestador e a senha dão o hash identificador) que EnviarLoteRpsEnvio exige e finalizarSessao fecha.
// O lote (LoteRps de http://www.el.com.br/nfse/xsd/el-nfse.xsd) vai como texto; as respostas são objetos em return:
// loteRpsResposta (mensagens, dataRecebimento, numeroLote, numeroProtocolo, notasFiscais) e nfseRpsResposta (mensagens,
// nfeRpsNotaFiscal), cada nota com numero e idRps (o Id do RPS). As recusas vêm em mensagens, "ELnn - texto". O RPS é
// identificado pelo número (a consulta não traz a série).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        /// <summary>As sessões abertas no EL: hash identificador → prestador.</summary>
        private readonly Dictionary<string, string> sessoesEl = new Dictionary<string, string>();

        [Provedor]
        private string El(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://nfse.el.com.br/")
                return null;
            string prestador = pedido.Parametro("identificacaoPrestador");
            object resposta;
            switch (pedido.Nome)
            {
                case "autenticarContribuinte":
                    {
                        string hash = string.Empty;
                        if (!string.IsNullOrEmpty(prestador) && !string.IsNullOrEmpty(pedido.Parametro("senha")))
                            using (SHA1 sha = SHA1.Create())
                            {
                                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(prestador + pedido.Parametro("senha") + DateTime.Now.Ticks))).Replace("-", "");
                                this.sessoesEl[hash] = prestador;
                            }
                        resposta = hash;
                        break;
                    }
                case "finalizarSessao":
                    resposta = this.sessoesEl.Remove(pedido.Parametro("hashIdentificador") ?? string.Empty) ? "true" : "false";
                    break;
                case "EnviarLoteRpsEnvio":
                    {
                        string sessao;
                        XElement lote = pedido.Dados;
                        if (!this.sessoesEl.TryGetValue(pedido.Parametro("hashIdentificador") ?? string.Empty, out sessao) || sessao != prestador)
                            resposta = MensagemEl("EL02", "Hash identificador inválido ou sessão encerrada: autentique o contribuinte");
                        else if (lote == null || lote.Name.LocalName != "LoteRps" || Elemento(lote, "Rps") == null)
                            resposta = MensagemEl("EL01", "Arquivo do lote fora do leiaute el-nfse.xsd");
                        else
                        {
                            List<Rps> rps = lote.Descendants().Where(e => e.Name.LocalName == "Rps")
                                .Select(r => new Rps { Numero = Texto(r, "Numero"), Tipo = Texto(r, "Tipo"), Dados = r }).ToList();
                            Nota repetida = rps.Select(r => this.NotaDoRps("EL", prestador, r.Numero, null)).FirstOrDefault(n => n != null);
                            if (repetida != null)
                                resposta = MensagemEl("EL10", "RPS já informado: o RPS " + repetida.Rps.Numero + " gerou a NFS-e " + repetida.Numero);
                            else
                            {
                                Lote recebido = this.RecebeLote("EL", prestador, Texto(lote, "NumeroLote"), rps);
                                resposta = new object[] { new XElement("dataRecebimento", Data(recebido.Recebimento)),
                                    new XElement("numeroLote", recebido.Numero), new XElement("numeroProtocolo", recebido.Protocolo) };
                            }
                        }
                        break;
                    }
                case "ConsultarLoteRpsEnvio":
                    {
                        Lote lote = this.LoteDoProtocolo("EL", pedido.Parametro("numeroProtocolo"));
                        resposta = lote == null || lote.Prestador != prestador ? MensagemEl("EL41", "Protocolo " + pedido.Parametro("numeroProtocolo") + " não encontrado para o prestador")
                            : (object)lote.Notas.Select(n => new XElement("notasFiscais", NotaEl(n)));
                        break;
                    }
                case "ConsultarNfseRpsEnvio":
                    {
                        Nota nota = this.NotaDoRps("EL", prestador, pedido.Parametro("identificacaoRps"), null);
                        resposta = nota == null ? MensagemEl("EL42", "RPS " + pedido.Parametro("identificacaoRps") + " não encontrado para o prestador")
                            : new XElement("nfeRpsNotaFiscal", NotaEl(nota));
                        break;
                    }
                case "CancelarNfseEnvio":
                    {
                        Nota nota = this.NotaDeNumero("EL", prestador, pedido.Parametro("numeroNfse"));
                        if (nota == null || nota.Cancelamento != null)
                            resposta = nota == null ? MensagemEl("EL50", "NFS-e " + pedido.Parametro("numeroNfse") + " não encontrada para o prestador")
                                : MensagemEl("EL51", "NFS-e " + nota.Numero + " já cancelada em " + Data(nota.Cancelamento.Value));
                        else
                        {
                            nota.Cancelamento = DateTime.Now;
                            resposta = new XElement("nfeRpsNotaFiscal", NotaEl(nota));
                        }
                        break;
                    }
                default:
                    return null;
            }
            return Envelope(pedido, new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Response"), new XElement("return", resposta)));
        }

        /// <summary>Uma recusa do EL: a mensagem "código - texto".</summary>
        private static XElement MensagemEl(string codigo, string texto)
        {
            return new XElement("mensagens", codigo + " - " + texto);
        }

        /// <summary>O número da NFS-e e o Id do RPS que a gerou.</summary>
        private static object[] NotaEl(Nota nota)
        {
            return new object[] { new XElement("numero", nota.Numero), new XElement("idRps", Texto(nota.Rps.Dados, "Id")) };
        }
    }
}
