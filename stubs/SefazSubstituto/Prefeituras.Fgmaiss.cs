// Substituto das prefeituras: FGMAISS / MGM Tributação de São Pedro (saopedrohomologacao/webservice.php e os de produção,
// serviço http://tempuri.org/). As operações levam só textos, lidos na ordem em que a classe da cidade os passa:
// EnvNfe (prf, o CNPJ da prefeitura; usr, o do prestador; ctr, o controle, que é o número do RPS; depois o tomador, os
// itens e os valores; em produção, depois do usuário e da senha) emite a nota na hora; ConsultaNfe (usuário, senha, prf, usr, ctr, tipo) traz a nota do controle;
// CancelaNfe (usuário, senha, prf, usr, ctr, tipo, observação) a cancela. As respostas são listas: RetornoEnvio com okk
// (o resultado; no cancelamento, o endereço da nota cancelada no portal) e RetornoConsulta (nfenumero, nfecontrole,
// nfeautenticacao ou DescricaoErro).
using System;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public partial class Prefeituras
    {
        [Provedor]
        private string Fgmaiss(Pedido pedido)
        {
            if (pedido.Operacao.Name.NamespaceName != "http://tempuri.org/" || !new[] { "EnvNfe", "ConsultaNfe", "CancelaNfe" }.Contains(pedido.Nome))
                return null;
            string[] p = pedido.Operacao.Elements().Select(e => e.Value.Trim()).ToArray();
            bool envio = pedido.Nome == "EnvNfe";
            if (p.Length < 6)
                return null;
            // no envio de homologação a prefeitura vem primeiro; no de produção, na consulta e no cancelamento, depois do usuário e da senha
            int d = envio && pedido.Operacao.Elements().First().Name.LocalName != "codigoUsuario" ? 0 : 2;
            string prf = p[d], usr = p[d + 1], ctr = p[d + 2];
            string provedor = "FGMAISS" + pedido.Caminho + prf;
            XNamespace ns = pedido.Operacao.Name.Namespace;
            string erro = string.IsNullOrEmpty(prf) || string.IsNullOrEmpty(usr) ? "Erro: prefeitura (prf) e prestador (usr) são obrigatórios"
                : d == 2 && (string.IsNullOrEmpty(p[0]) || string.IsNullOrEmpty(p[1])) ? "Erro: usuário ou senha não informados" : null;
            Nota nota = erro == null ? this.NotaDoRps(provedor, usr, ctr, null) : null;
            XElement resultado;
            if (pedido.Nome == "ConsultaNfe")
                resultado = new XElement(ns + "RetornoConsulta", erro == null && nota != null
                    ? new object[] { new XElement(ns + "nfenumero", nota.Numero), new XElement(ns + "nfecontrole", ctr), new XElement(ns + "nfeautenticacao", nota.CodigoVerificacao) }
                    : new object[] { new XElement(ns + "DescricaoErro", erro ?? "Erro: nota de controle " + ctr + " não encontrada para o contribuinte") });
            else
            {
                if (erro == null && envio && nota != null)
                    erro = "Erro: RPS " + ctr + " já cadastrado neste contribuinte!";
                else if (erro == null && !envio)
                    erro = nota == null ? "Erro: nota de controle " + ctr + " não encontrada para o contribuinte"
                        : nota.Cancelamento != null ? "Erro: nota " + nota.Numero + " já cancelada em " + Data(nota.Cancelamento.Value) : null;
                if (erro == null && envio)
                    nota = this.Emite(provedor, usr, null, new Rps { Numero = ctr, Dados = pedido.Operacao });
                else if (erro == null)
                    nota.Cancelamento = DateTime.Now;
                resultado = new XElement(ns + "RetornoEnvio", new XElement(ns + "okk", erro
                    ?? (envio ? "Nota " + nota.Numero + " gerada: OK" : "http://www.mgmtributacao.com.br" + pedido.Caminho.Replace("webservice.php", "nfe.php") + "?cancelada=" + nota.Numero)));
            }
            return Envelope(pedido, new XElement(ns + (pedido.Nome + "Response"), new XElement(ns + (pedido.Nome + "Result"), resultado)));
        }
    }
}
