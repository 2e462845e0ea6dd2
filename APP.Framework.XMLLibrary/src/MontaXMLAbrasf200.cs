/*
 * Builds ABRASF 2.0x request messages as strings from the MDoctoNFSe given to the constructor,
 * using the same Tag/tipos scheme and the static helpers of MontaXMLAbrasf100. The RPS is wrapped
 * in InfDeclaracaoPrestacaoServico with an inner Rps. The prestador is always CpfCnpj/Cnpj plus
 * InscricaoMunicipal, LoteRps always carries versao, and no XML declaration is written. Derived
 * classes supply Versao and Xmlns and may rename the lote root and tomador element, change the
 * cancellation code and date format, and append Complemento text before each closing root tag.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Leiaute ABRASF 2.0x (InfDeclaracaoPrestacaoServico), comum a MontaXmlAbrasf00201 (2.01) e XMLISSOnline20B (2.02).
    /// Os elementos das mensagens vão sem prefixo e os dos tipos com o prefixo "tipos", como em XMLISSOnlineAeg.
    /// </summary>
    public abstract class MontaXMLAbrasf200
    {
        /// <summary>
        /// Document read by every builder; one instance produces messages for a single RPS.
        /// </summary>
        protected MDoctoNFSe docto;
        /// <summary>
        /// Prefix for type elements, as in the 1.00 builder; null becomes empty at construction.
        /// </summary>
        protected string tipos;

        protected MontaXMLAbrasf200(MDoctoNFSe docto, string tipos)
        {
            this.docto = docto;
            this.tipos = tipos ?? string.Empty;
        }

        /// <summary>Versão do leiaute (atributo versao do LoteRps).</summary>
        protected abstract string Versao { get; }

        /// <summary>Atributos xmlns do elemento raiz das mensagens.</summary>
        protected abstract string Xmlns { get; }

        /// <summary>Elemento raiz do envio do lote.</summary>
        protected virtual string EnvioLote
        {
            // Root name of the lote message; the same property also closes the element, so an
            // override renames both tags.
            get { return "EnviarLoteRpsEnvio"; }
        }

        /// <summary>Tomador: "Tomador" na 2.01, "TomadorServico" na 2.02.</summary>
        protected virtual string ElementoTomador
        {
            get { return "Tomador"; }
        }

        protected virtual string CodigoCancelamento
        {
            // Value of CodigoCancelamento in the cancellation request; derived classes can replace
            // the default.
            get { return "1"; }
        }

        /// <summary>Formato das datas de emissão e competência.</summary>
        protected virtual string FormatoData
        {
            // Used for both DataEmissao and Competencia, so an override changes both; the default
            // has no time part.
            get { return "yyyy-MM-dd"; }
        }

        /// <summary>Trecho que o provedor põe no fim de cada mensagem (o ISS Online manda as chaves e o método).</summary>
        protected virtual string Complemento(string metodo)
        {
            // Whatever this returns is inserted unescaped just before each closing root tag.
            return string.Empty;
        }

        public string EnviarLoteRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}{1}>", this.EnvioLote, this.Xmlns);
            // Unlike the 1.00 layout, versao is always written here.
            sb.AppendFormat("<LoteRps Id=\"lote{0}\" versao=\"{1}\">", this.docto.NumeroLote, this.Versao);
            sb.Append(this.Tag("NumeroLote", this.docto.NumeroLote));
            sb.Append(this.Prestador());
            sb.Append(this.Tag("QuantidadeRps", 1));
            sb.Append(this.Tag("ListaRps", this.Tag("Rps", this.InfDeclaracaoPrestacaoServico(), false), false));
            sb.Append("</LoteRps>");
            // The method name passed here is "RecepcionarLoteRps", not the root element name as in
            // the other messages.
            sb.Append(this.Complemento("RecepcionarLoteRps"));
            sb.AppendFormat("</{0}>", this.EnvioLote);
            return sb.ToString();
        }

        public string ConsultarNfseRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<ConsultarNfseRpsEnvio{0}>", this.Xmlns);
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", this.IdentificacaoRps());
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.Append(this.Complemento("ConsultarNfseRpsEnvio"));
            sb.Append("</ConsultarNfseRpsEnvio>");
            return sb.ToString();
        }

        public string CancelarNfseEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<CancelarNfseEnvio{0}>", this.Xmlns);
            sb.Append("<Pedido>");
            sb.AppendFormat("<{0}InfPedidoCancelamento Id=\"cancelamento{1}\">", tipos, this.docto.Numero);
            StringBuilder nfse = new StringBuilder();
            nfse.Append(this.Tag("Numero", this.docto.Numero));
            // Here IdentificacaoNfse carries the whole CpfCnpj and InscricaoMunicipal block
            // between Numero and CodigoMunicipio, with docto.Numero as the note number.
            nfse.Append(this.Prestador());
            nfse.Append(this.Tag("CodigoMunicipio", this.docto.Prestador.CodMun));
            sb.Append(this.Tag("IdentificacaoNfse", nfse.ToString(), false));
            sb.Append(this.Tag("CodigoCancelamento", this.CodigoCancelamento));
            sb.AppendFormat("</{0}InfPedidoCancelamento>", tipos);
            sb.Append("</Pedido>");
            sb.Append(this.Complemento("CancelarNfseEnvio"));
            sb.Append("</CancelarNfseEnvio>");
            return sb.ToString();
        }

        /// <summary>Consulta pelo protocolo do lote (Prestador e Protocolo).</summary>
        protected string ConsultaPorProtocolo(string mensagem, string protocolo)
        {
            // The message name is both the root element and the method handed to Complemento; the
            // protocol is escaped because it is outside text.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}{1}>", mensagem, this.Xmlns);
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.AppendFormat("<Protocolo>{0}</Protocolo>", MontaXMLAbrasf100.Escapar(protocolo));
            sb.Append(this.Complemento(mensagem));
            sb.AppendFormat("</{0}>", mensagem);
            return sb.ToString();
        }

        private string InfDeclaracaoPrestacaoServico()
        {
            StringBuilder rps = new StringBuilder();
            // The inner Rps holds identification, emission date and status. Its Id ("rps" plus the
            // number) differs from the outer one ("declaracao" plus the number), e.g. rps42 and
            // declaracao42.
            rps.AppendFormat("<{0}Rps Id=\"rps{1}\">", tipos, this.docto.Numero);
            rps.Append(this.Tag("IdentificacaoRps", this.IdentificacaoRps(), false));
            rps.Append(this.Tag("DataEmissao", this.docto.DataEmissao.ToString(this.FormatoData, CultureInfo.InvariantCulture)));
            rps.Append(this.Tag("Status", 1));
            rps.AppendFormat("</{0}Rps>", tipos);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}InfDeclaracaoPrestacaoServico Id=\"declaracao{1}\">", tipos, this.docto.Numero);
            sb.Append(rps.ToString());
            // Competência is the emission date in the same format.
            sb.Append(this.Tag("Competencia", this.docto.DataEmissao.ToString(this.FormatoData, CultureInfo.InvariantCulture)));
            sb.Append(this.Tag("Servico", this.Servico(), false));
            sb.Append(this.Tag("Prestador", this.Prestador(), false));
            sb.Append(this.Tag(this.ElementoTomador, this.Tomador(), false));
            // Here the regime and the two flags follow the tomador, whereas the 1.00 InfRps places
            // them before Servico.
            string regime = MontaXMLAbrasf100.RegimeEspecial();
            if (regime != string.Empty)
                sb.Append(this.Tag("RegimeEspecialTributacao", regime));
            sb.Append(this.Tag("OptanteSimplesNacional", Empresa.SimplesNacional == "SIM" ? 1 : 2));
            // IncentivoFiscal reuses the IncentivadorCultural setting: "SIM" gives 1, anything
            // else 2.
            sb.Append(this.Tag("IncentivoFiscal", Empresa.IncentivadorCultural == "SIM" ? 1 : 2));
            sb.AppendFormat("</{0}InfDeclaracaoPrestacaoServico>", tipos);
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
            // In this layout IssRetido sits in Servico rather than Valores, and
            // ResponsavelRetencao 1 is added only when ISS is retained.
            sb.Append(this.Tag("IssRetido", this.docto.ValorIssRetido > 0 ? 1 : 2));
            if (this.docto.ValorIssRetido > 0)
                sb.Append(this.Tag("ResponsavelRetencao", 1));
            sb.Append(this.Tag("ItemListaServico", this.docto.Item.ElementAt(0).ListServ));
            if (!string.IsNullOrEmpty(Empresa.Cnae))
                sb.Append(this.Tag("CodigoCnae", Empresa.Cnae));
            if (!string.IsNullOrEmpty(ConfiguracaoEmpresa.CodTribMunicipio))
                sb.Append(this.Tag("CodigoTributacaoMunicipio", ConfiguracaoEmpresa.CodTribMunicipio));
            sb.Append(this.Tag("Discriminacao", MontaXMLAbrasf100.Discriminacao(this.docto)));
            sb.Append(this.Tag("CodigoMunicipio", MontaXMLAbrasf100.MunicipioServico(this.docto)));
            // 1 exigível, 3 isenção, 4 exportação
            int exigibilidade = this.docto.Tomador.Uf == "EX" ? 4 : (this.docto.ValorIss > 0 || this.docto.ValorIssRetido > 0 ? 1 : 3);
            // Example: a foreign tomador gives 4 even when ISS is positive. A domestic one with
            // ValorIss 0 and ValorIssRetido 0 gives 3, and any positive ISS or retention gives 1.
            sb.Append(this.Tag("ExigibilidadeISS", exigibilidade));
            // MunicipioIncidencia repeats the value already sent as CodigoMunicipio.
            sb.Append(this.Tag("MunicipioIncidencia", MontaXMLAbrasf100.MunicipioServico(this.docto)));
            return sb.ToString();
        }

        private string Valores()
        {
            // This block has no ValorLiquidoNfse, BaseCalculo or ValorIssRetido; every amount but
            // ValorServicos appears only when positive.
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Tag("ValorServicos", MontaXMLAbrasf100.Valor(this.docto.ValorServicos)));
            sb.Append(this.TagValor("ValorDeducoes", this.docto.ValorDeducoes));
            sb.Append(this.TagValor("ValorPis", this.docto.ValorPisRetido));
            sb.Append(this.TagValor("ValorCofins", this.docto.ValorCofinsRetido));
            sb.Append(this.TagValor("ValorInss", this.docto.ValorInssRetido));
            sb.Append(this.TagValor("ValorIr", this.docto.ValorIRRetido));
            sb.Append(this.TagValor("ValorCsll", this.docto.ValorCsllRetido));
            sb.Append(this.TagValor("OutrasRetencoes", this.docto.OutrasRetencoes));
            sb.Append(this.TagValor("ValorIss", this.docto.ValorIss));
            if (this.docto.Aliquota > 0)
                sb.Append(this.Tag("Aliquota", MontaXMLAbrasf100.Valor(this.docto.Aliquota)));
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
            // A foreign tomador gets municipality 9999999 plus CodigoPais and no Uf or Cep. A
            // domestic one gets its own municipality, its Uf, and a hyphen-free Cep when present.
            if (tomador.Uf == "EX")
            {
                endereco.Append(this.Tag("CodigoMunicipio", 9999999));
                endereco.Append(this.Tag("CodigoPais", tomador.CodPais));
            }
            else
            {
                endereco.Append(this.Tag("CodigoMunicipio", tomador.CodMunicipio));
                endereco.Append(this.Tag("Uf", tomador.Uf));
                if (!string.IsNullOrEmpty(tomador.Cep))
                    endereco.Append(this.Tag("Cep", tomador.Cep.Replace("-", "")));
            }
            sb.Append(this.Tag("Endereco", endereco.ToString(), false));

            string contato = this.TagOpcional("Telefone", tomador.Fone) + this.TagOpcional("Email", tomador.Email);
            // Contato appears only when a phone or an email is present.
            if (contato != string.Empty)
                sb.Append(this.Tag("Contato", contato, false));
            return sb.ToString();
        }

        private string Prestador()
        {
            // This single block serves the lote header, the consultations, the cancellation and
            // the declaration, and goes through Tag, so it always carries the tipos prefix.
            return this.Tag("CpfCnpj", this.Tag("Cnpj", this.docto.Prestador.Cnpj), false)
                + this.Tag("InscricaoMunicipal", this.docto.Prestador.InscricaoMunicipal);
        }

        protected string Tag(string nome, object valor, bool escapar = true)
        {
            // Unescaped markup is converted with the invariant culture as well.
            return string.Format("<{0}{1}>{2}</{0}{1}>", tipos, nome, escapar ? MontaXMLAbrasf100.Escapar(valor) : Convert.ToString(valor, CultureInfo.InvariantCulture));
        }

        /// <summary>Elemento opcional: só vai quando tem valor.</summary>
        private string TagOpcional(string nome, string valor)
        {
            return string.IsNullOrEmpty(valor) ? string.Empty : this.Tag(nome, valor);
        }

        private string TagValor(string nome, decimal valor)
        {
            // Zero and negative amounts are omitted.
            return valor > 0 ? this.Tag(nome, MontaXMLAbrasf100.Valor(valor)) : string.Empty;
        }
    }
}
