/*
 * Builds NFS-e request XML as strings in the ABRASF namespace from the one MDoctoNFSe held by the
 * instance, plus company settings read from APP.Database.XMLDatabase.Empresa and
 * ConfiguracaoEmpresa. Each public method stands alone and can be called in any order. Each one
 * builds its document by string concatenation through a chain of private builders; every builder
 * returns a fragment that its caller wraps in a tag. The send path runs EnviarLoteRpsEnvio,
 * LoteRps, ListaRps, Rps, DeclaracaoPrestacaoServico and then InfDeclaracaoPrestacaoServico, which
 * combines the RPS identity, service values, provider block and customer block. Free-text customer
 * and service fields pass through EscapaXml; most other values are inserted without escaping.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace APP.Framework.XMLLibrary {
    public class MontaXMLGovernoDigital {
        /// <summary>
        /// Source of every value except the company-level settings. It is set once in the
        /// constructor and only read afterwards.
        /// </summary>
        private MDoctoNFSe docto;

        public MontaXMLGovernoDigital(MDoctoNFSe docto) {
            this.docto = docto;
        }

        /// <summary>
        /// The lot fragment is passed to AppendFormat as the {0} argument, so braces inside the
        /// fragment are not parsed as format items.
        /// </summary>
        public string EnviarLoteRpsEnvio() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<EnviarLoteRpsSincronoEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\" xmlns:dsig=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.abrasf.org.br/nfse.xsd C:\\ValidacaoSchema\nfse.xsd\">"
                            + "{0}" +
                            "</EnviarLoteRpsSincronoEnvio>", LoteRps());

            return sb.ToString();
        }
        /// <summary>
        /// Writes a fixed version attribute and a count of 1, which matches the single Rps that
        /// ListaRps emits. The provider's CNPJ arrives already wrapped as a Cnpj element inside
        /// CpfCnpj.
        /// </summary>
        public string LoteRps() {
            StringBuilder sb = new StringBuilder();

            sb.Append("<LoteRps versao=\"2.01\">");
            sb.AppendFormat("<NumeroLote>{0}</NumeroLote>", docto.NumeroLote);
            sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", CpfCnpjPrestador());
            // Strips '.', '-' and '/' from the municipal registration, so "12.345-6/7" becomes
            // "1234567". The same stripping is repeated everywhere the provider's registration is
            // written.
            string im = docto.Prestador.InscricaoMunicipal.Replace(".", "").Replace("-", "").Replace("/", "");
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", im);
            sb.AppendFormat("<QuantidadeRps>{0}</QuantidadeRps>", 1);
            sb.Append(ListaRps());
            sb.Append("</LoteRps>");

            return sb.ToString(); ;
        }
        private string ListaRps() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<ListaRps>{0}</ListaRps>", Rps());

            return sb.ToString();
        }
        /// <summary>
        /// GerarNfseEnvio also uses this method, so both send requests carry the same declaration
        /// content.
        /// </summary>
        private string Rps() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Rps>{0}</Rps>", DeclaracaoPrestacaoServico());

            return sb.ToString();
        }
        /// <summary>
        /// Method names sit one level off from their tags: this method writes the
        /// InfDeclaracaoPrestacaoServico wrapper, InfDeclaracaoPrestacaoServico() builds what goes
        /// inside it, and InfRps() writes the inner Rps element.
        /// </summary>
        private string DeclaracaoPrestacaoServico() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<InfDeclaracaoPrestacaoServico>{0}</InfDeclaracaoPrestacaoServico>", InfDeclaracaoPrestacaoServico());

            return sb.ToString();
        }
        /// <summary>
        /// Both InfRps and ConsultarNfseRpsEnvio use this method, so the RPS that is sent and the
        /// RPS that is later queried carry the same Numero and Serie and the fixed Tipo 1.
        /// </summary>
        private string IdentificacaoRps() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Numero>{0}</Numero>", docto.Numero);
            sb.AppendFormat("<Serie>{0}</Serie>", docto.Serie);
            sb.AppendFormat("<Tipo>{0}</Tipo>", "1");

            return sb.ToString();
        }
        /// <summary>
        /// The append order is the element order of the output: RPS identity, competence, service,
        /// provider, customer, then the three company flags. Competencia reuses the emission date
        /// in yyyy-MM-dd form.
        /// </summary>
        private string InfDeclaracaoPrestacaoServico() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat((InfRps() == null ? "" : InfRps()));
            sb.AppendFormat("<Competencia>{0}</Competencia>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.AppendFormat("<Servico>{0}</Servico>", Servico());
            sb.AppendFormat("<Prestador>{0}</Prestador>", IdentificacaoPrestador());
            sb.AppendFormat("<Tomador>{0}</Tomador>", Tomador());
            // Only the first character of the special-regime setting is written, so a setting
            // beginning with "3" gives 3. An empty setting yields an empty element.
            sb.AppendFormat("<RegimeEspecialTributacao>{0}</RegimeEspecialTributacao>", APP.Database.XMLDatabase.Empresa.RegimeEspTrib == "" ? "" : APP.Database.XMLDatabase.Empresa.RegimeEspTrib.Substring(0, 1));
            // Both flags write 1 only when the setting is exactly "SIM", which is case-sensitive.
            // Any other value, including an empty one, writes 2.
            sb.AppendFormat("<OptanteSimplesNacional>{0}</OptanteSimplesNacional>", APP.Database.XMLDatabase.Empresa.SimplesNacional == "SIM" ? 1 : 2);
            sb.AppendFormat("<IncentivoFiscal>{0}</IncentivoFiscal>", APP.Database.XMLDatabase.Empresa.IncentivadorCultural == "SIM" ? 1 : 2);
            return sb.ToString();
        }
        /// <summary>
        /// Status is fixed at 1, and DataEmissao carries the date only, with no time part.
        /// </summary>
        private string InfRps() {
            StringBuilder sb = new StringBuilder();

            sb.Append("<Rps>");
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", IdentificacaoRps());
            sb.AppendFormat("<DataEmissao>{0}</DataEmissao>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.AppendFormat("<Status>{0}</Status>", 1);
            sb.Append("</Rps>");

            return sb.ToString();
        }
        /// <summary>
        /// The Contato block is written only when the phone or the e-mail is non-empty, and
        /// ContatoTomador then writes only the parts that are present.
        /// </summary>
        private string Tomador() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<IdentificacaoTomador>{0}</IdentificacaoTomador>", IdentificacaoTomador());
            sb.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", EscapaXml(docto.Tomador.RazaoSocial));
            sb.AppendFormat("<Endereco>{0}</Endereco>", EnderecoTomador());
            if (!string.IsNullOrEmpty(docto.Tomador.Fone) || !string.IsNullOrEmpty(docto.Tomador.Email)) {
                sb.AppendFormat("<Contato>{0}</Contato>", ContatoTomador());
            }

            return sb.ToString();
        }
        private string IdentificacaoTomador() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", CpfCnpj());
            // The customer's municipal registration is sent only when the customer's municipality
            // code equals the provider's and the registration is non-empty. It gets the same
            // punctuation stripping as the provider's.
            if (docto.Tomador.CodMunicipio == docto.Prestador.CodMun && !string.IsNullOrEmpty(docto.Tomador.InscricaoMunicipal)) {
                sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Tomador.InscricaoMunicipal.Replace(".", "").Replace("-", "").Replace("/", ""));
            }

            return sb.ToString();
        }
        /// <summary>
        /// Complemento and CodigoPais are omitted when empty. The other address fields are always
        /// written; Convert.ToString and AppendFormat both turn a null value into an empty element.
        /// </summary>
        private string EnderecoTomador() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Endereco>{0}</Endereco>", EscapaXml(docto.Tomador.Endereco));
            sb.AppendFormat("<Numero>{0}</Numero>", EscapaXml(docto.Tomador.Numero));
            if (!string.IsNullOrEmpty(docto.Tomador.Complemento) && docto.Tomador.Complemento.Length > 0) {
                sb.AppendFormat("<Complemento>{0}</Complemento>", EscapaXml(docto.Tomador.Complemento));
            }
            sb.AppendFormat("<Bairro>{0}</Bairro>", EscapaXml(docto.Tomador.Bairro));
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Tomador.CodMunicipio);
            sb.AppendFormat("<Uf>{0}</Uf>", docto.Tomador.Uf);
            if (!string.IsNullOrEmpty(docto.Tomador.CodPais)) { // cPais é opcional no enderDest
                sb.AppendFormat("<CodigoPais>{0}</CodigoPais>", docto.Tomador.CodPais);
            }
            sb.AppendFormat("<Cep>{0}</Cep>", EscapaXml(docto.Tomador.Cep));

            return sb.ToString();
        }
        private string ContatoTomador() {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(docto.Tomador.Fone)) {
                // Phones longer than 11 characters are cut to their first 11, so "119876543210"
                // becomes "11987654321". Non-digit characters count toward the limit.
                if (docto.Tomador.Fone.Length > 11) {
                    sb.AppendFormat("<Telefone>{0}</Telefone>", EscapaXml(docto.Tomador.Fone.Substring(0, 11)));
                } else {
                    sb.AppendFormat("<Telefone>{0}</Telefone>", EscapaXml(docto.Tomador.Fone));
                }
            }
            if (!string.IsNullOrEmpty(docto.Tomador.Email)) {
                sb.AppendFormat("<Email>{0}</Email>", EscapaXml(docto.Tomador.Email));
            }

            return sb.ToString();
        }
        /// <summary>
        /// Checks run in this order: a customer whose Uf is "EX" always gets an all-zero Cpf,
        /// whatever Cnpj or Cpf hold. Otherwise a non-empty Cnpj takes priority over Cpf.
        /// </summary>
        private string CpfCnpj() {
            StringBuilder sb = new StringBuilder();

            if (docto.Tomador.Uf == "EX") {
                sb.AppendFormat("<Cpf>{0}</Cpf>", "00000000000");
            } else if (!string.IsNullOrEmpty(docto.Tomador.Cnpj)) {
                sb.AppendFormat("<Cnpj>{0}</Cnpj>", docto.Tomador.Cnpj);
            } else {
                sb.AppendFormat("<Cpf>{0}</Cpf>", docto.Tomador.Cpf);
            }

            return sb.ToString();
        }
        private string IdentificacaoPrestador() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", CpfCnpjPrestador());
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal.Replace(".", "").Replace("-", "").Replace("/", ""));

            return sb.ToString();
        }
        /// <summary>
        /// Only the Cnpj form is produced for the provider. LoteRps, IdentificacaoPrestador and
        /// IdentificacaoNfse all reuse this fragment.
        /// </summary>
        private string CpfCnpjPrestador() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Cnpj>{0}</Cnpj>", docto.Prestador.Cnpj);

            return sb.ToString();
        }
        /// <summary>
        /// The list code, description and municipality come only from the first entry of
        /// docto.Item; further items are not read. An empty collection makes ElementAt throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string Servico() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Valores>{0}</Valores>", Valores());
            // A positive withheld ISS sets IssRetido to 1 and adds ResponsavelRetencao 1. Zero or
            // a negative value writes 2 and adds no responsible party.
            sb.AppendFormat("<IssRetido>{0}</IssRetido>", docto.ValorIssRetido > 0 ? 1 : 2);
            if (docto.ValorIssRetido > 0) {
                sb.AppendFormat("<ResponsavelRetencao>{0}</ResponsavelRetencao>", 1);
            }
            sb.AppendFormat("<ItemListaServico>{0}</ItemListaServico>", docto.Item.ElementAt(0).ListServ);
            sb.AppendFormat("<CodigoCnae>{0}</CodigoCnae>", APP.Database.XMLDatabase.Empresa.Cnae);
            sb.AppendFormat("<CodigoTributacaoMunicipio>{0}</CodigoTributacaoMunicipio>", APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio);
            // The item description and docto.InfComplementar are joined with " - " before
            // escaping, so the separator appears even when the complement is empty.
            sb.AppendFormat("<Discriminacao>{0}</Discriminacao>", EscapaXml(docto.Item.ElementAt(0).Discriminacao + " - " + docto.InfComplementar));
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Item.ElementAt(0).CodigoMunicipio);
            sb.AppendFormat("<CodigoPais>{0}</CodigoPais>", docto.Prestador.CodPais);
            // "1" when either the ISS value or the withheld ISS is positive, otherwise "3". For
            // example, ValorIss 0 and ValorIssRetido 0 give 3.
            sb.AppendFormat("<ExigibilidadeISS>{0}</ExigibilidadeISS>", docto.ValorIss > 0 || docto.ValorIssRetido > 0 ? "1" : "3");
            sb.AppendFormat("<MunicipioIncidencia>{0}</MunicipioIncidencia>", docto.Prestador.CodMun);

            return sb.ToString();
        }
        /// <summary>
        /// Each amount is formatted with two decimals (four for Aliquota) in the current culture,
        /// then any comma is replaced by a dot. The custom format has no group separator, so the
        /// only possible comma is the decimal one: 1234.5 gives "1234,50" and then "1234.50", and
        /// an Aliquota of 2 gives "2.0000". Both discounts are fixed at zero.
        /// </summary>
        private string Valores() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<ValorServicos>{0}</ValorServicos>", String.Format("{0:0.00}", docto.ValorServicos).Replace(",", "."));
            sb.AppendFormat("<ValorDeducoes>{0}</ValorDeducoes>", String.Format("{0:0.00}", docto.ValorDeducoes).Replace(",", "."));
            sb.AppendFormat("<ValorPis>{0}</ValorPis>", String.Format("{0:0.00}", docto.ValorPisRetido).Replace(",", "."));
            sb.AppendFormat("<ValorCofins>{0}</ValorCofins>", String.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(",", "."));
            sb.AppendFormat("<ValorInss>{0}</ValorInss>", String.Format("{0:0.00}", docto.ValorInssRetido).Replace(",", "."));
            sb.AppendFormat("<ValorIr>{0}</ValorIr>", String.Format("{0:0.00}", docto.ValorIRRetido).Replace(",", "."));
            sb.AppendFormat("<ValorCsll>{0}</ValorCsll>", String.Format("{0:0.00}", docto.ValorCsllRetido).Replace(",", "."));
            sb.AppendFormat("<OutrasRetencoes>{0}</OutrasRetencoes>", String.Format("{0:0.00}", docto.OutrasRetencoes).Replace(",", "."));
            sb.AppendFormat("<ValorIss>{0}</ValorIss>", String.Format("{0:0.00}", docto.ValorIss).Replace(",", "."));
            sb.AppendFormat("<Aliquota>{0}</Aliquota>", String.Format("{0:0.0000}", docto.Aliquota).Replace(",", "."));
            sb.AppendFormat("<DescontoIncondicionado>{0}</DescontoIncondicionado>", "0.00");
            sb.AppendFormat("<DescontoCondicionado>{0}</DescontoCondicionado>", "0.00");

            return sb.ToString();
        }

        /// <summary>
        /// Carries the same declaration as the lot path but without the LoteRps wrapper, so the
        /// single Rps element sits directly under GerarNfseEnvio.
        /// </summary>
        public string GerarNfseEnvio() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<GerarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\" xmlns:dsig=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.abrasf.org.br/nfse.xsd C:\\ValidacaoSchema\nfse.xsd\">{0}</GerarNfseEnvio>", Rps());
            return sb.ToString();
        }
        /// <summary>
        /// Built from the same identification and provider builders used when sending, so the query
        /// repeats the sent Numero, Serie, Tipo and provider data.
        /// </summary>
        public string ConsultarNfseRpsEnvio() {
            StringBuilder sb = new StringBuilder();

            sb.Append("<ConsultarNfseRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", IdentificacaoRps());
            sb.AppendFormat("<Prestador>{0}</Prestador>", IdentificacaoPrestador());
            sb.Append("</ConsultarNfseRpsEnvio>");

            return sb.ToString();
        }
        public string CancelarNfseEnvio() {
            StringBuilder sb = new StringBuilder();

            sb.Append("<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.Append("<Pedido>");
            sb.Append(InfPedidoCancelamento());
            sb.Append("</Pedido>");
            sb.Append("</CancelarNfseEnvio>");

            return sb.ToString();
        }
        /// <summary>
        /// The Id is "Canc" followed by docto.Numero, so Numero 123 gives Id="Canc123".
        /// CodigoCancelamento is always 1.
        /// </summary>
        private string InfPedidoCancelamento() {
            StringBuilder sb = new StringBuilder();

            // o Id, que a assinatura referencia, é um NCName (não começa por dígito): o SignedXml não acha um Id que não o seja
            sb.AppendFormat("<InfPedidoCancelamento Id=\"Canc{0}\">", docto.Numero);
            sb.Append("<IdentificacaoNfse>");
            sb.Append(IdentificacaoNfse());
            sb.Append("</IdentificacaoNfse>");
            sb.Append("<CodigoCancelamento>1</CodigoCancelamento>");
            sb.Append("</InfPedidoCancelamento>");

            return sb.ToString();
        }
        /// <summary>
        /// Numero here is the same docto.Numero used as the RPS number elsewhere. CodigoMunicipio
        /// is "9999999" when the customer's Uf is "EX", and the provider's municipality code
        /// otherwise.
        /// </summary>
        private string IdentificacaoNfse() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<Numero>{0}</Numero>", docto.Numero);
            sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", CpfCnpjPrestador());
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal.Replace(".", "").Replace("-", "").Replace("/", ""));
            if (docto.Tomador.Uf == "EX") {
                sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", "9999999");
            } else {
                sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Prestador.CodMun);
            }            

            return sb.ToString();
        }
        /// <summary>
        /// Convert.ToString turns null into an empty string, which is returned unchanged. Other
        /// text has &lt;, &gt;, &amp;, " and ' replaced by entity references, so "A &amp; B"
        /// becomes "A &amp;amp; B".
        /// </summary>
        private static string EscapaXml(object valor) {
            string texto = Convert.ToString(valor);
            return string.IsNullOrEmpty(texto) ? texto : SecurityElement.Escape(texto);
        }
    }
}
