/*
 * Builds the ISS Online request XML by hand as plain strings from one MDoctoNFSe. EnvioLoteRPS
 * nests IDENTIFICACAO and a single NOTA, and that NOTA holds one SERVICO per item.
 * ConsultarLoteRps and CancelarNfseEnvio share Identificacao, which carries only INSCRICAO, LOTE
 * and SEQUENCIA. Leaf values go through Campo, which formats them with the invariant culture and
 * escapes them. Grupo inserts markup that is already built and does not escape it, so its content
 * must itself come from Campo or Grupo. Money uses Valor, which gives two decimals with a dot.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using System.Text;
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// XML da NFS-e do ISS Online da Assessor Público (operações 1 envio, 2 cancelamento e 3 consulta do
    /// método Execute): raiz NFSE com a IDENTIFICACAO do prestador e, no envio, as NOTAS com os SERVICOS.
    /// </summary>
    public class MontaXMLISSOnline
    {
        private readonly MDoctoNFSe docto;

        public MontaXMLISSOnline(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public string EnvioLoteRPS()
        {
            StringBuilder identificacao = new StringBuilder();
            // Competence month and year both come from the emission date, so an emission in March
            // gives MESCOMP 03 as two digits.
            identificacao.Append(Campo("MESCOMP", this.docto.DataEmissao.ToString("MM", CultureInfo.InvariantCulture)));
            identificacao.Append(Campo("ANOCOMP", this.docto.DataEmissao.ToString("yyyy", CultureInfo.InvariantCulture)));
            identificacao.Append(Campo("INSCRICAO", this.docto.Prestador.InscricaoMunicipal));
            identificacao.Append(Campo("VERSAO", "1.00"));
            return "<NFSE>" + Grupo("IDENTIFICACAO", identificacao.ToString()) + Grupo("NOTAS", Nota()) + "</NFSE>";
        }

        /// <summary>Consulta do lote; a SEQUENCIA (número do RPS) restringe à nota do documento.</summary>
        public string ConsultarLoteRps()
        {
            return Identificacao(this.docto.NumeroLote.ToString(CultureInfo.InvariantCulture), this.docto.Numero);
        }

        /// <summary>Cancelamento da NFS-e: lote devolvido no envio (protocolo) e número da nota.</summary>
        public string CancelarNfseEnvio()
        {
            // The protocolo stored on the document is used as LOTE. Only when it is null or empty
            // does the invariant-digit NumeroLote take its place.
            string lote = string.IsNullOrEmpty(this.docto.Protocolo) ? this.docto.NumeroLote.ToString(CultureInfo.InvariantCulture) : this.docto.Protocolo;
            return Identificacao(lote, this.docto.Numero);
        }

        /// <summary>
        /// sequencia is a long, boxed and converted by Campo with the invariant culture, so it
        /// carries no separators.
        /// </summary>
        private string Identificacao(string lote, long sequencia)
        {
            return "<NFSE>" + Grupo("IDENTIFICACAO", Campo("INSCRICAO", this.docto.Prestador.InscricaoMunicipal) + Campo("LOTE", lote) + Campo("SEQUENCIA", sequencia)) + "</NFSE>";
        }

        private string Nota()
        {
            MTomador tomador = this.docto.Tomador;
            // Only the first item decides the service municipality and ATIVIDADE. When there are
            // no items, the municipality falls back to the prestador's CodMun and ATIVIDADE is
            // empty.
            MDoctoNFSeItem primeiro = this.docto.Item.FirstOrDefault();
            string municipioServico = primeiro != null && !string.IsNullOrEmpty(primeiro.CodigoMunicipio) ? primeiro.CodigoMunicipio : this.docto.Prestador.CodMun.ToString(CultureInfo.InvariantCulture);
            // The comparison is between strings, so the item code must match CodMun.ToString()
            // exactly. For example, CodMun 3101607 with item "3101607" gives LOCAL D and no
            // MUNICIPIOFORA.
            bool dentro = municipioServico == this.docto.Prestador.CodMun.ToString(CultureInfo.InvariantCulture);

            StringBuilder sb = new StringBuilder();
            sb.Append(Campo("LOTE", this.docto.NumeroLote));
            sb.Append(Campo("SEQUENCIA", this.docto.Numero));
            sb.Append(Campo("DATAEMISSAO", this.docto.DataEmissao.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)));
            sb.Append(Campo("HORAEMISSAO", this.docto.DataEmissao.ToString("HH:mm:ss", CultureInfo.InvariantCulture)));
            sb.Append(Campo("LOCAL", dentro ? "D" : "F"));
            if (!dentro)
            {
                sb.Append(Campo("MUNICIPIOFORA", municipioServico));
            }
            sb.Append(Campo("SITUACAO", 1));
            // RETIDO is S only when the retained ISS is positive, and zero gives N.
            sb.Append(Campo("RETIDO", this.docto.ValorIssRetido > 0 ? "S" : "N"));
            sb.Append(Campo("ATIVIDADE", primeiro == null ? string.Empty : primeiro.ListServ));
            sb.Append(Campo("ALIQUOTAAPLICADA", Valor(this.docto.Aliquota)));
            sb.Append(Campo("DEDUCAO", Valor(this.docto.ValorDeducoes)));
            sb.Append(Campo("IMPOSTO", Valor(this.docto.ValorIss)));
            sb.Append(Campo("RETENCAO", Valor(this.docto.ValorIssRetido)));
            sb.Append(Campo("OBSERVACAO", this.docto.InfComplementar));
            // A CNPJ takes precedence over a CPF. If both are empty or null, Campo writes an empty
            // element.
            sb.Append(Campo("CPFCNPJ", string.IsNullOrEmpty(tomador.Cnpj) ? tomador.Cpf : tomador.Cnpj));
            sb.Append(Campo("RGIE", tomador.InscricaoEstadual));
            sb.Append(Campo("NOMERAZAO", tomador.RazaoSocial));
            // Both name fields carry RazaoSocial.
            sb.Append(Campo("NOMEFANTASIA", tomador.RazaoSocial));
            sb.Append(Campo("MUNICIPIO", tomador.CodMunicipio));
            sb.Append(Campo("BAIRRO", tomador.Bairro));
            sb.Append(Campo("CEP", tomador.Cep));
            sb.Append(Campo("PREFIXO", "RUA"));
            sb.Append(Campo("LOGRADOURO", tomador.Endereco));
            sb.Append(Campo("COMPLEMENTO", tomador.Complemento));
            sb.Append(Campo("NUMERO", tomador.Numero));
            sb.Append(Campo("EMAIL", tomador.Email));
            // Only the UF "EX" marks the tomador as outside the country.
            sb.Append(Campo("DENTROPAIS", tomador.Uf == "EX" ? "N" : "S"));
            // Each retained tax always writes its amount, and adds its RET flag only when the
            // amount is positive.
            sb.Append(Retencao("PIS", "RETPIS", this.docto.ValorPisRetido));
            sb.Append(Retencao("COFINS", "RETCOFINS", this.docto.ValorCofinsRetido));
            sb.Append(Retencao("INSS", "RETINSS", this.docto.ValorInssRetido));
            sb.Append(Retencao("IR", "RETIR", this.docto.ValorIRRetido));
            sb.Append(Retencao("CSLL", "RETCSLL", this.docto.ValorCsllRetido));

            StringBuilder servicos = new StringBuilder();
            foreach (MDoctoNFSeItem item in this.docto.Item)
            {
                // Each item becomes its own SERVICO. QUANTIDADE uses four decimals, so 2 becomes
                // 2.0000, while the money fields use two.
                servicos.Append(Grupo("SERVICO",
                    Campo("DESCRICAO", item.Discriminacao) +
                    Campo("VALORUNIT", Valor(item.ValorUnit)) +
                    Campo("QUANTIDADE", item.Quantidade.ToString("0.0000", CultureInfo.InvariantCulture)) +
                    Campo("DESCONTO", Valor(item.Desconto))));
            }
            sb.Append(Grupo("SERVICOS", servicos.ToString()));
            return Grupo("NOTA", sb.ToString());
        }

        /// <summary>
        /// For example, PIS 0 gives &lt;PIS&gt;0.00&lt;/PIS&gt; with no RETPIS, and PIS 6.5 gives
        /// &lt;PIS&gt;6.50&lt;/PIS&gt;&lt;RETPIS&gt;S&lt;/RETPIS&gt;.
        /// </summary>
        private static string Retencao(string nome, string indicador, decimal valor)
        {
            return Campo(nome, Valor(valor)) + (valor > 0 ? Campo(indicador, "S") : string.Empty);
        }

        private static string Valor(decimal valor)
        {
            // There is no thousands separator and the decimal point is always a dot, so 1234.5
            // becomes "1234.50".
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Campo(string nome, object valor)
        {
            // Convert.ToString turns a null value into an empty string. The ?? then covers Escape,
            // and Escape replaces <, >, &, quotes and apostrophes with entities.
            return string.Format("<{0}>{1}</{0}>", nome, SecurityElement.Escape(Convert.ToString(valor, CultureInfo.InvariantCulture)) ?? string.Empty);
        }

        private static string Grupo(string nome, string conteudo)
        {
            // conteudo is placed as it is, with no escaping.
            return string.Format("<{0}>{1}</{0}>", nome, conteudo);
        }
    }
}
