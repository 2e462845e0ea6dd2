// Substituto das prefeituras: SigISS (sigiss_ws.php de Bauru, Barretos e Londrina), serviço urn:sigiss_ws. GerarNota
// (DescricaoRps) gera a nota na hora; CancelarNota (DadosCancelaNota ou DescricaoCancelaNota) a cancela pelo número;
// ConsultarNotaValida (Barretos) e ConsultarNfseServicoPrestado (Londrina) a consultam pelo número. Cada operação
// devolve RetornoNota (Resultado 1, Nota e autenticidade; na consulta de Londrina, o texto da nota com Numero e
// CodigoVerificacao) e, na recusa, Resultado 0 e os erros em DescricaoErros (id, DescricaoProcesso, DescricaoErro).
// Cada endereço guarda o que é seu; o prestador é o cnpj.
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string SigIss(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "urn:sigiss_ws")
                return null;
            string provedor = "SigISS" + pedido.Caminho;
            XElement dados = pedido.Operacao.Elements().FirstOrDefault();
            string prestador = Texto(pedido.Operacao, "cnpj") ?? Texto(pedido.Operacao, "prestador_cnpj");
            Nota nota;
            switch (pedido.Nome)
            {
                case "GerarNota":
                    {
                        Lote lote = this.RecebeLote(provedor, prestador, null, new[] { new Rps { Numero = Texto(dados, "rps_num"), Serie = Texto(dados, "rps_serie"), Dados = dados } });
                        if (lote.Repetida != null)
                            return RespostaSigIss(pedido, null, "RPS já informado: a nota " + lote.Repetida.Numero + " foi gerada para o RPS " + lote.Repetida.Rps.Numero + " série " + lote.Repetida.Rps.Serie);
                        return RespostaSigIss(pedido, lote.Notas[0], null);
                    }
                case "CancelarNota":
                    nota = this.NotaDeNumero(provedor, prestador, Texto(dados, "nota"));
                    if (nota == null || nota.Cancelamento != null)
                        return RespostaSigIss(pedido, null, nota == null ? "Nota fiscal " + Texto(dados, "nota") + " não encontrada para o prestador" : "Nota fiscal já cancelada");
                    nota.Cancelamento = System.DateTime.Now;
                    return RespostaSigIss(pedido, nota, null);
                case "ConsultarNotaValida":
                case "ConsultarNfseServicoPrestado":
                    nota = this.NotaDeNumero(provedor, prestador, Texto(dados, "nota") ?? Texto(dados, "numero_nfse"));
                    if (nota == null)
                        return RespostaSigIss(pedido, null, "Nota fiscal não encontrada", false);
                    if (pedido.Nome == "ConsultarNotaValida")
                        return RespostaSigIss(pedido, nota, null);
                    XElement texto = new XElement("Nfse", new XElement("InfNfse", new XElement("Numero", nota.Numero), new XElement("CodigoVerificacao", nota.CodigoVerificacao),
                        new XElement("DataEmissao", Data(nota.Emissao)), new XElement("Situacao", nota.Cancelamento == null ? "Normal" : "Cancelada")));
                    return Envelope(pedido, new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Response"), new XElement("RetornoNota", texto.ToString(SaveOptions.DisableFormatting))));
                default:
                    return RespostaSigIss(pedido, null, "Operação " + pedido.Nome + " não atendida");
            }
        }

        /// <summary>
        /// RetornoNota da nota dada (Resultado 1) ou, com o erro dado, DescricaoErros e RetornoNota com Resultado 0 (sem
        /// RetornoNota, a consulta de nota que não se acha).
        /// </summary>
        private static string RespostaSigIss(Pedido pedido, Nota nota, string erro, bool retornoNaRecusa = true)
        {
            return Envelope(pedido, new XElement(pedido.Operacao.Name.Namespace + (pedido.Nome + "Response"),
                nota == null ? null : new XElement("RetornoNota", new XElement("Resultado", 1), new XElement("Nota", nota.Numero), new XElement("autenticidade", nota.CodigoVerificacao)),
                erro == null || !retornoNaRecusa ? null : new XElement("RetornoNota", new XElement("Resultado", 0)),
                erro == null ? null : new XElement("DescricaoErros", new XElement("id", 1), new XElement("DescricaoProcesso", pedido.Nome), new XElement("DescricaoErro", erro))));
        }
    }
}
