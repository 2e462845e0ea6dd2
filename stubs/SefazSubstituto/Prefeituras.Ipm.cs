// Substituto das prefeituras: IPM (atende.net em Aracruz, nfs-e.net nas outras cidades), a importação de NFS-e por
// upload (datacenter/include/nfw/importa_nfw/nfw_import_upload.php): um POST multipart/form-data, não SOAP, com os
// campos login, senha e cidade e o arquivo XML no campo f1 (nfse com nf, prestador, tomador e itens). A nota de
// nf/situacao C é cancelada pelo número (nf/numero); as outras são emitidas na hora. Responde em HTML, como a página
// do serviço: a nota emitida ou cancelada no título ("... Nº número"), as recusas numa lista de erros
// (<li style='padding:5px;color:#000000'>código - mensagem</li></fieldset>). Entra no Sefaz.Outros por si (Le só lê
// SOAP); cada cidade (o campo cidade) guarda o que é seu; o prestador é prestador/cpfcnpj.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        /// <summary>Para Sefaz.Outros: a resposta ao upload de um XML da IPM, ou null se o pedido não é um.</summary>
        public string Ipm(HttpListenerRequest requisicao, string corpo)
        {
            Match limite = Regex.Match(requisicao.ContentType ?? string.Empty, "boundary=(.+)$");
            if (!requisicao.Url.AbsolutePath.EndsWith("/nfw_import_upload.php") || !limite.Success)
                return null;
            Dictionary<string, string> campos = new Dictionary<string, string>();
            foreach (string parte in corpo.Split(new[] { "--" + limite.Groups[1].Value }, StringSplitOptions.None))
            {
                int inicio = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                Match nome = Regex.Match(parte, "name=\"([^\"]*)\"");
                if (inicio >= 0 && nome.Success)
                    campos[nome.Groups[1].Value] = parte.Substring(inicio + 4).TrimEnd('\r', '\n');
            }
            XElement nfse;
            try { nfse = XElement.Parse(campos.ContainsKey("f1") ? campos["f1"].Trim() : string.Empty); }
            catch (XmlException) { return ErroIpm("00001", "Arquivo XML invalido ou ausente no campo f1"); }
            string provedor = "IPM" + (campos.ContainsKey("cidade") ? campos["cidade"] : string.Empty);
            XElement prestador = nfse.Element("prestador");
            string cnpj = prestador == null ? null : (string)prestador.Element("cpfcnpj");
            XElement nf = nfse.Element("nf") ?? new XElement("nf");
            if ((string)nf.Element("situacao") == "C")
            {
                string numero = (string)nf.Element("numero");
                Nota nota = this.NotaDeNumero(provedor, cnpj, numero);
                if (nota == null)
                    return ErroIpm("00125", "Nota fiscal " + numero + " nao encontrada para o prestador " + cnpj);
                if (nota.Cancelamento != null)
                    return ErroIpm("00126", "Nota fiscal " + numero + " ja esta cancelada");
                nota.Cancelamento = DateTime.Now;
                return "<html><head><title>Nota Fiscal de Servico Eletronica Nº " + nota.Numero + " cancelada</title></head><body>" +
                       "<p>Cancelada em " + Data(nota.Cancelamento.Value) + ".</p></body></html>";
            }
            Nota emitida = this.Emite(provedor, cnpj, null, new Rps { Dados = nfse });
            return "<html><head><title>Nota Fiscal de Servico Eletronica Nº " + emitida.Numero + "</title></head><body>" +
                   "<p>Codigo de verificacao " + emitida.CodigoVerificacao + ", emitida em " + Data(emitida.Emissao) + ".</p></body></html>";
        }

        /// <summary>A página de erros da importação, que termina na lista.</summary>
        private static string ErroIpm(string codigo, string mensagem)
        {
            return "<fieldset><legend>Erros encontrados na importacao</legend><ul><li style='padding:5px;color:#000000'>" + codigo + " - " + mensagem + "</li></fieldset>";
        }
    }
}
