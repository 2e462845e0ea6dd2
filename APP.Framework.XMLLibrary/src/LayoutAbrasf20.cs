/*
 * Builds ABRASF 2.02 header and data messages as strings for batch sending, batch query, NFS-e
 * query by RPS, and cancellation. The protected builders are meant for subclasses, which supply
 * Namespace. The base receives an empty tipos, so type elements carry no prefix. Each message root
 * and the header declare the provider namespace as the default xmlns, and no XML declaration is
 * added. The RPS sits inside InfDeclaracaoPrestacaoServico, the prestador is identified through
 * CpfCnpj, and the service part adds ISS retention, exigibility and the municipality of incidence.
 */
namespace APP.Framework.XMLLibrary
{
    using System.Globalization;
    using System.Text;
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Mensagens do leiaute ABRASF 2.02 em texto (cabeçalho e dados), que FlyNotas e Nea Informática põem
    /// nos campos nfseCabecMsg e nfseDadosMsg dos objetos dos seus proxies. Sem consulta de situação do lote:
    /// no 2.0x a consulta do lote já traz a situação.
    /// </summary>
    public abstract class LayoutAbrasf20 : LayoutAbrasf
    {
        /// <summary>
        /// Used both as the header's versao and versaoDados and as the LoteRps versao attribute.
        /// </summary>
        protected const string Versao = "2.02";

        protected LayoutAbrasf20(MDoctoNFSe docto)
            : base(docto, string.Empty)
        {
        }

        /// <summary>Namespace das mensagens do provedor.</summary>
        protected abstract string Namespace { get; }

        protected string Cabecalho()
        {
            // For a namespace N this gives <cabecalho xmlns="N"
            // versao="2.02"><versaoDados>2.02</versaoDados></cabecalho>.
            return string.Format("<cabecalho xmlns=\"{0}\" versao=\"{1}\"><versaoDados>{1}</versaoDados></cabecalho>", Namespace, Versao);
        }

        protected string LoteRpsXml()
        {
            StringBuilder sb = new StringBuilder();
            // The batch Id is "L" plus the batch number, the same rule as in 1.00.
            sb.AppendFormat("<LoteRps Id=\"L{0}\" versao=\"{1}\">", this.docto.NumeroLote, Versao);
            sb.Append(Tipo("NumeroLote", this.docto.NumeroLote));
            sb.Append(TipoGrupo("CpfCnpj", Tipo("Cnpj", this.docto.Prestador.Cnpj)));
            sb.Append(Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
            sb.Append(Tipo("QuantidadeRps", 1));
            sb.Append(TipoGrupo("ListaRps", TipoGrupo("Rps", InfDeclaracaoPrestacaoServico())));
            sb.Append("</LoteRps>");
            return Mensagem("EnviarLoteRpsEnvio", sb.ToString());
        }

        protected string ConsultaLoteXml(string protocolo)
        {
            // Protocolo is a plain unprefixed element next to the Prestador group.
            return Mensagem("ConsultarLoteRpsEnvio", Prestador() + Tipo("Protocolo", protocolo));
        }

        protected string ConsultaRpsXml()
        {
            return Mensagem("ConsultarNfseRpsEnvio", TipoGrupo("IdentificacaoRps", IdentificacaoRps()) + Prestador());
        }

        protected string CancelamentoXml()
        {
            StringBuilder sb = new StringBuilder();
            // The NFS-e number is docto.Numero, so Numero 15 gives Id="C15". The cancellation code
            // is always 1.
            sb.AppendFormat("<InfPedidoCancelamento Id=\"C{0}\">", this.docto.Numero);
            sb.Append(TipoGrupo("IdentificacaoNfse",
                Tipo("Numero", this.docto.Numero) +
                TipoGrupo("CpfCnpj", Tipo("Cnpj", this.docto.Prestador.Cnpj)) +
                Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal) +
                Tipo("CodigoMunicipio", this.docto.Prestador.CodMun)));
            sb.Append(Tipo("CodigoCancelamento", 1));
            sb.Append("</InfPedidoCancelamento>");
            return Mensagem("CancelarNfseEnvio", TipoGrupo("Pedido", sb.ToString()));
        }

        private string Mensagem(string nome, string conteudo)
        {
            // Only the root element and the default namespace are added; the content is inserted
            // as already-built XML.
            return string.Format("<{0} xmlns=\"{1}\">{2}</{0}>", nome, Namespace, conteudo);
        }

        private string Prestador()
        {
            // The prestador is always sent as a CNPJ inside CpfCnpj, followed by the municipal
            // registration.
            return TipoGrupo("Prestador", TipoGrupo("CpfCnpj", Tipo("Cnpj", this.docto.Prestador.Cnpj)) + Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
        }

        private string InfDeclaracaoPrestacaoServico()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<InfDeclaracaoPrestacaoServico Id=\"R{0}\">", this.docto.Numero);
            // The inner Rps group holds the identification, the emission date without time, and
            // status 1.
            sb.Append(TipoGrupo("Rps",
                TipoGrupo("IdentificacaoRps", IdentificacaoRps()) +
                Tipo("DataEmissao", this.docto.DataEmissao.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) +
                Tipo("Status", 1)));
            // Competencia takes the emission date.
            sb.Append(Tipo("Competencia", this.docto.DataEmissao.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            sb.Append(TipoGrupo("Servico", Servico()));
            // This reuses the query Prestador group, so the RPS and the queries identify the
            // prestador the same way.
            sb.Append(Prestador());
            sb.Append(TipoGrupo("Tomador", Tomador()));
            sb.Append(TipoOpcional("RegimeEspecialTributacao", RegimeEspecial()));
            sb.Append(Tipo("OptanteSimplesNacional", SimNao(Empresa.SimplesNacional)));
            // IncentivoFiscal takes its 1/2 value from the company's IncentivadorCultural setting.
            sb.Append(Tipo("IncentivoFiscal", SimNao(Empresa.IncentivadorCultural)));
            sb.Append("</InfDeclaracaoPrestacaoServico>");
            return sb.ToString();
        }

        private string Servico()
        {
            StringBuilder valores = new StringBuilder();
            valores.Append(Tipo("ValorServicos", Valor(this.docto.ValorServicos)));
            valores.Append(Tipo("ValorDeducoes", Valor(this.docto.ValorDeducoes)));
            valores.Append(Tipo("ValorPis", Valor(this.docto.ValorPisRetido)));
            valores.Append(Tipo("ValorCofins", Valor(this.docto.ValorCofinsRetido)));
            valores.Append(Tipo("ValorInss", Valor(this.docto.ValorInssRetido)));
            valores.Append(Tipo("ValorIr", Valor(this.docto.ValorIRRetido)));
            valores.Append(Tipo("ValorCsll", Valor(this.docto.ValorCsllRetido)));
            valores.Append(Tipo("ValorIss", Valor(this.docto.ValorIss)));
            // No 2.0x a alíquota é percentual: 5% = 5.00.
            valores.Append(Tipo("Aliquota", Valor(this.docto.Aliquota)));
            valores.Append(Tipo("DescontoIncondicionado", Valor(this.docto.ValorDescontoDoc)));

            StringBuilder sb = new StringBuilder();
            sb.Append(TipoGrupo("Valores", valores.ToString()));
            // Here IssRetido sits outside Valores, and ResponsavelRetencao 1 is added only when
            // retained ISS is positive.
            sb.Append(Tipo("IssRetido", IssRetido()));
            if (this.docto.ValorIssRetido > 0)
            {
                sb.Append(Tipo("ResponsavelRetencao", 1));
            }
            sb.Append(Tipo("ItemListaServico", ItemListaServico()));
            sb.Append(TipoOpcional("CodigoCnae", Empresa.Cnae));
            sb.Append(TipoOpcional("CodigoTributacaoMunicipio", ConfiguracaoEmpresa.CodTribMunicipio));
            sb.Append(Tipo("Discriminacao", Discriminacao()));
            sb.Append(Tipo("CodigoMunicipio", CodigoMunicipioServico()));
            // ExigibilidadeISS is always 1, and MunicipioIncidencia repeats the service
            // municipality.
            sb.Append(Tipo("ExigibilidadeISS", 1));
            sb.Append(Tipo("MunicipioIncidencia", CodigoMunicipioServico()));
            return sb.ToString();
        }
    }
}
