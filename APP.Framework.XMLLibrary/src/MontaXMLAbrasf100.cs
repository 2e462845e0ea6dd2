/*
 * Builds ABRASF 1.00 request messages as strings from the MDoctoNFSe given to the constructor plus
 * the static Empresa and ConfiguracaoEmpresa settings. Each public method writes the optional
 * declaration, opens its root element with the derived class's Xmlns, and fills it from private
 * builders; the lote goes LoteRps, then InfRps, then Servico, Valores and Tomador. Type elements
 * go through Tag, which adds the tipos prefix and escapes values, while nested markup is passed
 * unescaped. The VersaoLote, Declaracao and LeiauteIssNet hooks change the attribute, the header
 * and the prestador shape. The static helpers at the end are shared with MontaXMLAbrasf200.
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
    /// Leiaute ABRASF 1.00 (InfRps), comum aos montadores MontaXMLAbrasf001/002/003/004 e XMLISSOnline20.
    /// Os elementos das mensagens (LoteRps, Prestador, Protocolo, IdentificacaoRps, Pedido) vão sem prefixo;
    /// os elementos dos tipos levam o prefixo "tipos" ("", "tc:" no ISSNet, "tipos:" ...).
    /// Cada classe derivada diz o namespace de cada mensagem e as poucas diferenças do seu provedor.
    /// Um lote leva um RPS (a assinatura exige InfRps e LoteRps únicos no XML).
    /// </summary>
    public abstract class MontaXMLAbrasf100
    {
        /// <summary>
        /// Namespaces the derived classes choose from in Xmlns; NamespaceIssNet is reachable only
        /// through XmlnsIssNet.
        /// </summary>
        protected const string NamespaceAbrasf = "http://www.abrasf.org.br/nfse.xsd";
        protected const string NamespaceAbrasfArquivos = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
        private const string NamespaceIssNet = "http://www.issnetonline.com.br/webserviceabrasf/vsd/";

        /// <summary>
        /// Document read by every builder; it is fixed at construction, so one instance produces
        /// messages for a single RPS.
        /// </summary>
        protected MDoctoNFSe docto;
        /// <summary>
        /// Prefix written before each element built by Tag and before InfRps and
        /// InfPedidoCancelamento. Message-level elements such as LoteRps and the consultations'
        /// Prestador and Protocolo are written without it. Null becomes empty at construction.
        /// </summary>
        protected string tipos;

        protected MontaXMLAbrasf100(MDoctoNFSe docto, string tipos)
        {
            this.docto = docto;
            this.tipos = tipos ?? string.Empty;
        }

        /// <summary>Atributos xmlns do elemento raiz da mensagem (EnviarLoteRpsEnvio, CancelarNfseEnvio ...).</summary>
        protected abstract string Xmlns(string mensagem);

        /// <summary>Atributo versao do LoteRps (vazio: sem atributo).</summary>
        protected virtual string VersaoLote
        {
            get { return string.Empty; }
        }

        /// <summary>Declaração XML no início de cada mensagem (vazio: sem declaração).</summary>
        protected virtual string Declaracao
        {
            get { return string.Empty; }
        }

        /// <summary>ISSNet: prestador identificado por CpfCnpj/Cnpj e município do serviço em MunicipioPrestacaoServico.</summary>
        protected virtual bool LeiauteIssNet
        {
            get { return false; }
        }

        /// <summary>Namespaces do ISSNet: um esquema por mensagem e os tipos complexos no prefixo tc.</summary>
        protected static string XmlnsIssNet(string mensagem)
        {
            // ConsultarNfseRpsEnvio -> servico_consultar_nfse_rps_envio.xsd
            StringBuilder esquema = new StringBuilder();
            // Example: "ConsultarNfseRpsEnvio" gives "consultar_nfse_rps_envio", so the default
            // namespace ends in "servico_consultar_nfse_rps_envio.xsd". Every uppercase letter
            // after the first adds an underscore, so consecutive capitals are split one by one.
            foreach (char letra in mensagem)
            {
                if (char.IsUpper(letra) && esquema.Length > 0)
                    esquema.Append('_');
                esquema.Append(char.ToLowerInvariant(letra));
            }
            return string.Format(" xmlns=\"{0}servico_{1}.xsd\" xmlns:tc=\"{0}tipos_complexos.xsd\"", NamespaceIssNet, esquema);
        }

        /// <summary>
        /// Output order is the declaration (if any), the root with its xmlns attributes, then the
        /// whole LoteRps as the root's only content.
        /// </summary>
        public string EnviarLoteRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Declaracao);
            sb.AppendFormat("<EnviarLoteRpsEnvio{0}>", this.Xmlns("EnviarLoteRpsEnvio"));
            sb.Append(this.LoteRps());
            sb.Append("</EnviarLoteRpsEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// Both protocol consultations share one body and differ only in the root element name,
        /// which also selects the namespace through Xmlns.
        /// </summary>
        public string ConsultarSituacaoLoteRpsEnvio(string protocolo)
        {
            return this.ConsultaPorProtocolo("ConsultarSituacaoLoteRpsEnvio", protocolo);
        }

        public string ConsultarLoteRps(string protocolo)
        {
            return this.ConsultaPorProtocolo("ConsultarLoteRpsEnvio", protocolo);
        }

        /// <summary>
        /// The RPS is identified by the same Numero, Serie and Tipo written in the lote, so this
        /// consultation matches what EnviarLoteRpsEnvio sent.
        /// </summary>
        public string ConsultarNfseRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Declaracao);
            sb.AppendFormat("<ConsultarNfseRpsEnvio{0}>", this.Xmlns("ConsultarNfseRpsEnvio"));
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", this.IdentificacaoRps());
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.Append("</ConsultarNfseRpsEnvio>");
            return sb.ToString();
        }

        public string CancelarNfseEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Declaracao);
            sb.AppendFormat("<CancelarNfseEnvio{0}>", this.Xmlns("CancelarNfseEnvio"));
            sb.Append("<Pedido>");
            // The Id joins "cancelamento" with docto.Numero, e.g. number 42 gives
            // Id="cancelamento42".
            sb.AppendFormat("<{0}InfPedidoCancelamento Id=\"cancelamento{1}\">", tipos, this.docto.Numero);
            sb.Append(this.Tag("IdentificacaoNfse", this.IdentificacaoNfse(), false));
            // The cancellation code is fixed at 1 in this layout.
            sb.Append(this.Tag("CodigoCancelamento", "1"));
            sb.AppendFormat("</{0}InfPedidoCancelamento>", tipos);
            sb.Append("</Pedido>");
            sb.Append("</CancelarNfseEnvio>");
            return sb.ToString();
        }

        private string ConsultaPorProtocolo(string mensagem, string protocolo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Declaracao);
            sb.AppendFormat("<{0}{1}>", mensagem, this.Xmlns(mensagem));
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            // The protocol comes from outside this class, so it is escaped before being placed
            // between tags.
            sb.AppendFormat("<Protocolo>{0}</Protocolo>", Escapar(protocolo));
            sb.AppendFormat("</{0}>", mensagem);
            return sb.ToString();
        }

        private string LoteRps()
        {
            StringBuilder sb = new StringBuilder();
            // Example: VersaoLote "1.00" yields ` versao="1.00"`, while the default empty value
            // yields no attribute at all.
            string versao = this.VersaoLote == string.Empty ? string.Empty : " versao=\"" + this.VersaoLote + "\"";
            sb.AppendFormat("<LoteRps Id=\"lote{0}\"{1}>", this.docto.NumeroLote, versao);
            sb.Append(this.Tag("NumeroLote", this.docto.NumeroLote));
            sb.Append(this.CnpjPrestador());
            sb.Append(this.Tag("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
            // Fixed at 1 because ListaRps always holds exactly one Rps built from docto.
            sb.Append(this.Tag("QuantidadeRps", 1));
            // The inner content is already markup, so escaping is turned off for these wrappers.
            sb.Append(this.Tag("ListaRps", this.Tag("Rps", this.InfRps(), false), false));
            sb.Append("</LoteRps>");
            return sb.ToString();
        }

        private string InfRps()
        {
            StringBuilder sb = new StringBuilder();
            // The Id is "rps" plus the RPS number, e.g. Id="rps42" for number 42.
            sb.AppendFormat("<{0}InfRps Id=\"rps{1}\">", tipos, this.docto.Numero);
            sb.Append(this.Tag("IdentificacaoRps", this.IdentificacaoRps(), false));
            sb.Append(this.Tag("DataEmissao", this.docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));
            // Natureza is 3 only when both BaseCalculo and ValorIss are zero; any nonzero value,
            // even a negative one, gives 1.
            sb.Append(this.Tag("NaturezaOperacao", this.docto.BaseCalculo == 0 && this.docto.ValorIss == 0 ? 3 : 1));
            string regime = RegimeEspecial();
            if (regime != string.Empty)
                sb.Append(this.Tag("RegimeEspecialTributacao", regime));
            // Any value other than exactly "SIM", including null or lowercase, gives 2; the same
            // rule applies to IncentivadorCultural on the next line.
            sb.Append(this.Tag("OptanteSimplesNacional", Empresa.SimplesNacional == "SIM" ? 1 : 2));
            sb.Append(this.Tag("IncentivadorCultural", Empresa.IncentivadorCultural == "SIM" ? 1 : 2));
            sb.Append(this.Tag("Status", 1));
            sb.Append(this.Tag("Servico", this.Servico(), false));
            // Unlike the consultations, this Prestador goes through Tag and so carries the tipos
            // prefix.
            sb.Append(this.Tag("Prestador", this.CnpjPrestador() + this.Tag("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal), false));
            sb.Append(this.Tag("Tomador", this.Tomador(), false));
            sb.AppendFormat("</{0}InfRps>", tipos);
            return sb.ToString();
        }

        private string IdentificacaoRps()
        {
            return this.Tag("Numero", this.docto.Numero) + this.Tag("Serie", this.docto.Serie) + this.Tag("Tipo", 1);
        }

        private string Servico()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Tag("Valores", this.Valores(), false));
            // Only the first item's service code is sent; an empty Item list makes ElementAt throw
            // ArgumentOutOfRangeException.
            sb.Append(this.Tag("ItemListaServico", this.docto.Item.ElementAt(0).ListServ));
            if (!string.IsNullOrEmpty(Empresa.Cnae))
                sb.Append(this.Tag("CodigoCnae", Empresa.Cnae));
            if (!string.IsNullOrEmpty(ConfiguracaoEmpresa.CodTribMunicipio))
                sb.Append(this.Tag("CodigoTributacaoMunicipio", ConfiguracaoEmpresa.CodTribMunicipio));
            sb.Append(this.Tag("Discriminacao", Discriminacao(this.docto)));
            // The element name depends on LeiauteIssNet; the value is the same in both cases.
            sb.Append(this.Tag(this.LeiauteIssNet ? "MunicipioPrestacaoServico" : "CodigoMunicipio", MunicipioServico(this.docto)));
            return sb.ToString();
        }

        private string Valores()
        {
            // The net value subtracts every retention, OutrasRetencoes, retained ISS and the
            // discount from ValorServicos, e.g. 1000 − 15 PIS − 50 ISS retido = 935.00. When the
            // result is zero or negative, TagValor leaves ValorLiquidoNfse out.
            decimal liquido = this.docto.ValorServicos - this.docto.ValorPisRetido - this.docto.ValorCofinsRetido - this.docto.ValorInssRetido
                - this.docto.ValorIRRetido - this.docto.ValorCsllRetido - this.docto.OutrasRetencoes - this.docto.ValorIssRetido - this.docto.ValorDescontoDoc;

            StringBuilder sb = new StringBuilder();
            // ValorServicos is written even when zero, whereas the amounts after it go through
            // TagValor and appear only when positive.
            sb.Append(this.Tag("ValorServicos", Valor(this.docto.ValorServicos)));
            sb.Append(this.TagValor("ValorDeducoes", this.docto.ValorDeducoes));
            sb.Append(this.TagValor("ValorPis", this.docto.ValorPisRetido));
            sb.Append(this.TagValor("ValorCofins", this.docto.ValorCofinsRetido));
            sb.Append(this.TagValor("ValorInss", this.docto.ValorInssRetido));
            sb.Append(this.TagValor("ValorIr", this.docto.ValorIRRetido));
            sb.Append(this.TagValor("ValorCsll", this.docto.ValorCsllRetido));
            // IssRetido follows ValorIssRetido: 1 when it is positive, 2 otherwise.
            sb.Append(this.Tag("IssRetido", this.docto.ValorIssRetido > 0 ? 1 : 2));
            sb.Append(this.TagValor("ValorIss", this.docto.ValorIss));
            sb.Append(this.TagValor("ValorIssRetido", this.docto.ValorIssRetido));
            sb.Append(this.TagValor("OutrasRetencoes", this.docto.OutrasRetencoes));
            sb.Append(this.TagValor("BaseCalculo", this.docto.BaseCalculo));
            if (this.docto.Aliquota > 0)
                sb.Append(this.Tag("Aliquota", (this.docto.Aliquota / 100).ToString("0.0000", CultureInfo.InvariantCulture)));
            sb.Append(this.TagValor("ValorLiquidoNfse", liquido));
            sb.Append(this.TagValor("DescontoIncondicionado", this.docto.ValorDescontoDoc));
            return sb.ToString();
        }

        private string Tomador()
        {
            MTomador tomador = this.docto.Tomador;
            StringBuilder sb = new StringBuilder();
            // Identification is sent only for a domestic tomador with a CNPJ or CPF; when both
            // exist, the CNPJ is used.
            if (tomador.Uf != "EX" && (!string.IsNullOrEmpty(tomador.Cnpj) || !string.IsNullOrEmpty(tomador.Cpf)))
            {
                string cpfCnpj = !string.IsNullOrEmpty(tomador.Cnpj) ? this.Tag("Cnpj", tomador.Cnpj) : this.Tag("Cpf", tomador.Cpf);
                string inscricao = string.IsNullOrEmpty(tomador.InscricaoMunicipal) ? string.Empty : this.Tag("InscricaoMunicipal", tomador.InscricaoMunicipal);
                sb.Append(this.Tag("IdentificacaoTomador", this.Tag("CpfCnpj", cpfCnpj, false) + inscricao, false));
            }
            sb.Append(this.TagOpcional("RazaoSocial", tomador.RazaoSocial));

            StringBuilder endereco = new StringBuilder();
            endereco.Append(this.TagOpcional("Endereco", tomador.Endereco));
            // Numero is always written, as "S/N" when empty.
            endereco.Append(this.Tag("Numero", string.IsNullOrEmpty(tomador.Numero) ? "S/N" : tomador.Numero));
            endereco.Append(this.TagOpcional("Complemento", tomador.Complemento));
            endereco.Append(this.TagOpcional("Bairro", tomador.Bairro));
            // A foreign tomador (Uf "EX") gets municipality 9999999 and no Cep, but Uf is still
            // written.
            endereco.Append(this.Tag("CodigoMunicipio", tomador.Uf == "EX" ? 9999999 : tomador.CodMunicipio));
            endereco.Append(this.Tag("Uf", tomador.Uf));
            // Hyphens are stripped from the Cep, e.g. "01310-100" becomes "01310100".
            if (!string.IsNullOrEmpty(tomador.Cep) && tomador.Uf != "EX")
                endereco.Append(this.Tag("Cep", tomador.Cep.Replace("-", "")));
            sb.Append(this.Tag("Endereco", endereco.ToString(), false));

            string contato = this.TagOpcional("Telefone", tomador.Fone) + this.TagOpcional("Email", tomador.Email);
            // Contato appears only when a phone or an email is present.
            if (contato != string.Empty)
                sb.Append(this.Tag("Contato", contato, false));
            return sb.ToString();
        }

        private string Prestador()
        {
            return this.CnpjPrestador() + this.Tag("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal);
        }

        private string CnpjPrestador()
        {
            string cnpj = this.Tag("Cnpj", this.docto.Prestador.Cnpj);
            // Under LeiauteIssNet the Cnpj is wrapped in CpfCnpj, which changes the lote header,
            // the InfRps Prestador and the consultations' Prestador together.
            return this.LeiauteIssNet ? this.Tag("CpfCnpj", cnpj, false) : cnpj;
        }

        private string IdentificacaoNfse()
        {
            StringBuilder sb = new StringBuilder();
            // The note number sent for cancellation is docto.Numero, the same value used as the
            // RPS number.
            sb.Append(this.Tag("Numero", this.docto.Numero));
            sb.Append(this.Tag("Cnpj", this.docto.Prestador.Cnpj));
            sb.Append(this.Tag("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal));
            sb.Append(this.Tag("CodigoMunicipio", this.docto.Prestador.CodMun));
            return sb.ToString();
        }

        /// <summary>Elemento de tipo (com o prefixo); o valor é escapado, salvo quando já é XML montado.</summary>
        protected string Tag(string nome, object valor, bool escapar = true)
        {
            // Escaped values are converted with the invariant culture. With escapar false the
            // value is inserted as is, so callers pass only markup they built themselves.
            return string.Format("<{0}{1}>{2}</{0}{1}>", tipos, nome, escapar ? Escapar(valor) : Convert.ToString(valor));
        }

        /// <summary>Elemento opcional: só vai quando tem valor.</summary>
        private string TagOpcional(string nome, string valor)
        {
            return string.IsNullOrEmpty(valor) ? string.Empty : this.Tag(nome, valor);
        }

        private string TagValor(string nome, decimal valor)
        {
            // Zero and negative amounts are omitted rather than written as 0.00.
            return valor > 0 ? this.Tag(nome, Valor(valor)) : string.Empty;
        }

        internal static string Escapar(object valor)
        {
            // The invariant culture keeps a dot as decimal separator, and SecurityElement.Escape
            // turns &, <, >, quotes and apostrophes into entities.
            return SecurityElement.Escape(Convert.ToString(valor, CultureInfo.InvariantCulture));
        }

        internal static string Valor(decimal valor)
        {
            // Always two decimals with a dot, e.g. 12.5 gives "12.50".
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>Código do regime especial de tributação (primeiro dígito de Empresa.RegimeEspTrib), vazio se não houver.</summary>
        internal static string RegimeEspecial()
        {
            string regime = (Empresa.RegimeEspTrib ?? string.Empty).Trim();
            // Only a leading digit from 1 to 9 counts: "3 ..." gives "3", while a setting that
            // starts with 0, starts with a letter, or is empty gives an empty string.
            return regime.Length > 0 && char.IsDigit(regime[0]) && regime[0] != '0' ? regime.Substring(0, 1) : string.Empty;
        }

        /// <summary>Município da prestação: o do primeiro item, ou o do prestador.</summary>
        internal static string MunicipioServico(MDoctoNFSe docto)
        {
            string municipio = docto.Item.ElementAt(0).CodigoMunicipio;
            // The first item's code is used; when it is null or empty, the prestador's CodMun is
            // converted to text.
            return string.IsNullOrEmpty(municipio) ? docto.Prestador.CodMun.ToString() : municipio;
        }

        /// <summary>Discriminação com todos os itens e as observações (até 2000 caracteres), como nos demais montadores.</summary>
        internal static string Discriminacao(MDoctoNFSe docto)
        {
            string discriminacao = string.Empty;
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                // Each item adds " Produto: … / Quantidade: … / Valor: …" with the unit value at
                // two decimals. For example, item "Consultoria" with quantity 2 and unit value 150
                // gives "Produto: Consultoria / Quantidade: 2 / Valor: 150.00".
                discriminacao += " Produto: " + item.Discriminacao + " / Quantidade: " + item.Quantidade.ToString(CultureInfo.InvariantCulture)
                    + " / Valor: " + Valor(item.ValorUnit);
            }
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += " / Observações: " + docto.InfComplementar;
            }
            // Trimming removes the first item's leading space. The text is then cut at 2000
            // characters, so the observations at the end are lost first.
            discriminacao = discriminacao.Trim();
            return discriminacao.Length > 2000 ? discriminacao.Substring(0, 2000) : discriminacao;
        }
    }
}
