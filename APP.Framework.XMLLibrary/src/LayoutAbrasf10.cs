/*
 * Builds the ABRASF 1.00 request messages as strings: batch sending, batch status and batch query
 * by protocol, NFS-e query by RPS, and cancellation. Each public method builds its content with
 * the LayoutAbrasf helpers and wraps it with Mensagem. Mensagem adds the XML declaration and a
 * root element whose namespace the subclass returns from Namespace for that message name. Two
 * prefixes are used: PrefixoMensagem for the message's own elements, and tipos for type elements.
 * When tipos is set, the NamespaceTipos namespace is declared on the root.
 */
namespace APP.Framework.XMLLibrary
{
    using System.Globalization;
    using System.Text;
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Mensagens do leiaute ABRASF 1.00 (lote de RPS assíncrono, situação e consulta do lote, NFS-e por RPS,
    /// cancelamento) em texto, como as enviam GovernancaBrasil, WebISS, Ábaco e Ginfes (GissOnline).
    /// Cada provedor diz o namespace de cada mensagem e, se usar, o prefixo dos elementos da mensagem.
    /// </summary>
    public abstract class LayoutAbrasf10 : LayoutAbrasf
    {
        /// <summary>
        /// tipos carries its colon, for example "tipos:"; Mensagem trims the colon when declaring
        /// the namespace.
        /// </summary>
        protected LayoutAbrasf10(MDoctoNFSe docto, string tipos)
            : base(docto, tipos)
        {
        }

        /// <summary>Namespace da mensagem (EnviarLoteRpsEnvio, ConsultarLoteRpsEnvio ...).</summary>
        protected abstract string Namespace(string mensagem);

        /// <summary>Prefixo dos elementos da própria mensagem ("ns3:"), vazio quando o namespace é o padrão.</summary>
        protected virtual string PrefixoMensagem
        {
            // An empty prefix leaves message elements unprefixed and makes the root declare its
            // namespace as the default xmlns.
            get { return string.Empty; }
        }

        /// <summary>Namespace dos tipos, declarado quando os tipos têm prefixo.</summary>
        protected virtual string NamespaceTipos
        {
            get { return string.Empty; }
        }

        public string EnviarLoteRpsEnvio()
        {
            // Each batch holds exactly one RPS, built from docto.
            return Mensagem("EnviarLoteRpsEnvio", LoteRps(), NamespaceTipos);
        }

        public string ConsultarSituacaoLoteRpsEnvio(string protocolo)
        {
            // Its content is the same as ConsultarLoteRps; only the root name differs, and with it
            // the namespace Namespace returns.
            return Mensagem("ConsultarSituacaoLoteRpsEnvio", Prestador() + Elemento(PrefixoMensagem, "Protocolo", protocolo), NamespaceTipos);
        }

        public string ConsultarLoteRps(string protocolo)
        {
            return Mensagem("ConsultarLoteRpsEnvio", Prestador() + Elemento(PrefixoMensagem, "Protocolo", protocolo), NamespaceTipos);
        }

        public string ConsultarNfseRpsEnvio()
        {
            // The IdentificacaoRps wrapper takes the message prefix, while the elements inside it
            // take tipos.
            return Mensagem("ConsultarNfseRpsEnvio", Grupo(PrefixoMensagem, "IdentificacaoRps", IdentificacaoRps()) + Prestador(), NamespaceTipos);
        }

        /// <summary>
        /// The NFS-e number sent is docto.Numero, the same number used for the RPS, so Numero 15
        /// gives Id="C15". The cancellation code is always 1.
        /// </summary>
        public virtual string CancelarNfseEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}InfPedidoCancelamento Id=\"C{1}\">", tipos, this.docto.Numero);
            sb.Append(TipoGrupo("IdentificacaoNfse",
                Tipo("Numero", this.docto.Numero) +
                Tipo("Cnpj", this.docto.Prestador.Cnpj) +
                Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal) +
                Tipo("CodigoMunicipio", this.docto.Prestador.CodMun)));
            sb.Append(Tipo("CodigoCancelamento", 1));
            sb.AppendFormat("</{0}InfPedidoCancelamento>", tipos);
            return Mensagem("CancelarNfseEnvio", Grupo(PrefixoMensagem, "Pedido", sb.ToString()), NamespaceTipos);
        }

        /// <summary>Declaração XML e elemento raiz da mensagem com os namespaces.</summary>
        protected string Mensagem(string nome, string conteudo, string namespaceTipos)
        {
            // With PrefixoMensagem "ns3:" and nome "EnviarLoteRpsEnvio", the root becomes
            // <ns3:EnviarLoteRpsEnvio xmlns:ns3="...">. With an empty prefix it becomes
            // <EnviarLoteRpsEnvio xmlns="...">.
            string prefixo = PrefixoMensagem.TrimEnd(':');
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<{0}{1} xmlns{2}=\"{3}\"", PrefixoMensagem, nome, prefixo.Length > 0 ? ":" + prefixo : string.Empty, Namespace(nome));
            // The types namespace is declared only when tipos is non-empty, and it comes from the
            // namespaceTipos argument.
            if (tipos.Length > 0)
            {
                sb.AppendFormat(" xmlns:{0}=\"{1}\"", tipos.TrimEnd(':'), namespaceTipos);
            }
            // The closing tag repeats the message prefix so that it matches the opening tag.
            sb.AppendFormat(">{0}</{1}{2}>", conteudo, PrefixoMensagem, nome);
            return sb.ToString();
        }

        /// <summary>Prestador das consultas: CNPJ e inscrição municipal.</summary>
        protected string Prestador()
        {
            // The Prestador wrapper uses the message prefix, and its CNPJ and municipal
            // registration use tipos.
            return Grupo(PrefixoMensagem, "Prestador", Tipo("Cnpj", this.docto.Prestador.Cnpj) + Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
        }

        private string LoteRps()
        {
            StringBuilder sb = new StringBuilder();
            // The batch Id is "L" plus the batch number, for example L42. LoteRps takes the
            // message prefix, while its children take tipos.
            sb.AppendFormat("<{0}LoteRps Id=\"L{1}\">", PrefixoMensagem, this.docto.NumeroLote);
            sb.Append(Tipo("NumeroLote", this.docto.NumeroLote));
            sb.Append(Tipo("Cnpj", this.docto.Prestador.Cnpj));
            sb.Append(Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
            sb.Append(Tipo("QuantidadeRps", 1));
            sb.Append(TipoGrupo("ListaRps", TipoGrupo("Rps", InfRps())));
            sb.AppendFormat("</{0}LoteRps>", PrefixoMensagem);
            return sb.ToString();
        }

        private string InfRps()
        {
            StringBuilder sb = new StringBuilder();
            // The RPS Id is "R" plus docto.Numero.
            sb.AppendFormat("<{0}InfRps Id=\"R{1}\">", tipos, this.docto.Numero);
            sb.Append(TipoGrupo("IdentificacaoRps", IdentificacaoRps()));
            // The emission date and time are written without a time zone offset.
            sb.Append(Tipo("DataEmissao", this.docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));
            sb.Append(Tipo("NaturezaOperacao", NaturezaOperacao()));
            // RegimeEspecialTributacao is omitted when the company has no special regime.
            sb.Append(TipoOpcional("RegimeEspecialTributacao", RegimeEspecial()));
            sb.Append(Tipo("OptanteSimplesNacional", SimNao(Empresa.SimplesNacional)));
            sb.Append(Tipo("IncentivadorCultural", SimNao(Empresa.IncentivadorCultural)));
            sb.Append(Tipo("Status", 1));
            sb.Append(TipoGrupo("Servico", Servico()));
            sb.Append(TipoGrupo("Prestador", Tipo("Cnpj", this.docto.Prestador.Cnpj) + Tipo("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal)));
            sb.Append(TipoGrupo("Tomador", Tomador()));
            sb.AppendFormat("</{0}InfRps>", tipos);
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
            valores.Append(Tipo("IssRetido", IssRetido()));
            valores.Append(Tipo("ValorIss", Valor(this.docto.ValorIss)));
            // IssRetido already carries the 1/2 flag; the withheld amount is added only when it is
            // positive.
            if (this.docto.ValorIssRetido > 0)
            {
                valores.Append(Tipo("ValorIssRetido", Valor(this.docto.ValorIssRetido)));
            }
            valores.Append(Tipo("BaseCalculo", Valor(this.docto.BaseCalculo)));
            // No 1.00 a alíquota é fração: 5% = 0.05.
            valores.Append(Tipo("Aliquota", (this.docto.Aliquota / 100).ToString("0.0000", CultureInfo.InvariantCulture)));
            valores.Append(Tipo("DescontoIncondicionado", Valor(this.docto.ValorDescontoDoc)));

            StringBuilder sb = new StringBuilder();
            sb.Append(TipoGrupo("Valores", valores.ToString()));
            // The ItemListaServico element is always written, and it is empty when the document
            // has no items.
            sb.Append(Tipo("ItemListaServico", ItemListaServico()));
            sb.Append(TipoOpcional("CodigoCnae", Empresa.Cnae));
            sb.Append(TipoOpcional("CodigoTributacaoMunicipio", ConfiguracaoEmpresa.CodTribMunicipio));
            sb.Append(Tipo("Discriminacao", Discriminacao()));
            // The service municipality comes from the first item, falling back to the prestador's
            // municipality.
            sb.Append(Tipo("CodigoMunicipio", CodigoMunicipioServico()));
            return sb.ToString();
        }
    }
}
