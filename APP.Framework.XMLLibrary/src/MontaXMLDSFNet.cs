/*
 * Builds the four request messages of a batch-RPS municipal service-invoice web service as plain
 * strings: batch submission, batch status query, invoice lookup by RPS number and cancellation.
 * Each public method reads the single MDoctoNFSe given to the constructor and opens with the same
 * header pattern: the city code, the sender CNPJ padded to 14 digits and Versao 1. Only
 * ReqEnvioLoteRPS calls Rps, and Rps calls Assinatura to hash the RPS data before writing the body
 * fields. Series, tax mode and activity code are derived properties, so the signature and the body
 * are built by the same rules. XMLSTM changes only the fallback city code it passes to the
 * protected constructor.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Security;
    using System.Text;
    using APP.Framework.ModeloNFSe;
    using APP.Database.XMLDatabase;

    /// <summary>
    /// Mensagens do ISS DSF (WsNFe2, LoteRps): ReqEnvioLoteRPS, ReqConsultaLote, ReqConsultaNFSeRPS e
    /// ReqCancelamentoNFSe, com o município em código SIAFI. Campinas usa esta classe; São Luís, a
    /// <see cref="XMLSTM"/>, que só muda o município padrão.
    /// </summary>
    public class MontaXMLDSFNet
    {
        /// <summary>
        /// Attribute list for every root element. Its single {0} receives the root element name, so
        /// schemaLocation names the matching XSD. Callers concatenate this text into a format
        /// string, so a literal brace added here would make AppendFormat throw.
        /// </summary>
        private const string Cabecalho = "xmlns:ns1=\"http://localhost:8080/WsNFe2/lote\" xmlns:tipos=\"http://localhost:8080/WsNFe2/tp\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://localhost:8080/WsNFe2/lote http://localhost:8080/WsNFe2/xsd/{0}.xsd\"";

        /// <summary>
        /// Source of every value written. The constructor sets it and it is never replaced.
        /// </summary>
        private MDoctoNFSe docto;
        /// <summary>
        /// Fallback SIAFI city code for CodCidade when the provider has none. The public
        /// constructor or XMLSTM supplies it.
        /// </summary>
        private string codCidadePadrao;

        /// <summary>Campinas (SIAFI 6291).</summary>
        public MontaXMLDSFNet(MDoctoNFSe docto)
            : this(docto, "6291")
        {
        }

        /// <summary>
        /// Lets subclasses reuse the whole layout with another fallback city. Nothing is checked
        /// here, so a null docto fails only when a message is built.
        /// </summary>
        protected MontaXMLDSFNet(MDoctoNFSe docto, string codCidadePadrao)
        {
            this.docto = docto;
            this.codCidadePadrao = codCidadePadrao;
        }

        /// <summary>
        /// Turns any value into text and replaces the XML special characters with entities, so
        /// "A&amp;B" becomes "A&amp;amp;B". Convert.ToString turns null into an empty string.
        /// </summary>
        private static string Escapar(object valor)
        {
            return SecurityElement.Escape(Convert.ToString(valor));
        }

        /// <summary>
        /// Money with exactly two decimals and a dot, whatever the machine culture, so 1234.5m
        /// becomes "1234.50" with no thousands separator.
        /// </summary>
        private static string Valor(decimal valor)
        {
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps only the characters char.IsDigit accepts, so "12.345/6-7" becomes "1234567". Null
        /// or empty input gives an empty string.
        /// </summary>
        private static string SoNumeros(string texto)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in texto ?? "")
            {
                if (char.IsDigit(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Código SIAFI do município do prestador (cMunSIAFI do XML), senão o do provedor.</summary>
        private string CodCidade
        {
            // An empty code counts as missing, the same as null.
            get { return string.IsNullOrEmpty(docto.Prestador.CodMunSIAFI) ? codCidadePadrao : docto.Prestador.CodMunSIAFI; }
        }

        private string CpfCnpjRemetente
        {
            // Punctuation is stripped and zeros are added on the left, so an 11-digit CPF gets
            // three leading zeros. PadLeft never truncates, so longer input passes through whole.
            get { return SoNumeros(docto.Prestador.Cnpj).PadLeft(14, '0'); }
        }

        private string CpfCnpjTomador
        {
            // Uses the customer's CNPJ when present, otherwise the CPF, as digits only and
            // unpadded. Assinatura pads it to 14 while the RPS body writes it as is. If both are
            // empty the result is empty.
            get { return SoNumeros(string.IsNullOrEmpty(docto.Tomador.Cnpj) ? docto.Tomador.Cpf : docto.Tomador.Cnpj); }
        }

        private string Serie
        {
            // Falls back to "NF". Rps and Assinatura both read it, so the body and the hash carry
            // the same series.
            get { return string.IsNullOrEmpty(docto.Serie) ? "NF" : docto.Serie; }
        }

        private string Tributacao
        {
            // A zero tax base gives "C". Otherwise the result is "H" when Empresa.SimplesNacional
            // is exactly "SIM" and "T" for anything else. Rps computes it once and hands it to
            // both Assinatura and the Tributacao element.
            get { return docto.BaseCalculo == 0 ? "C" : (Empresa.SimplesNacional == "SIM" ? "H" : "T"); }
        }

        private string CodigoAtividade
        {
            // The provider's CNAE wins over the company-wide Empresa.Cnae. Callers strip
            // non-digits before writing it.
            get { return string.IsNullOrEmpty(docto.Prestador.Cnae) ? Empresa.Cnae : docto.Prestador.Cnae; }
        }

        /// <summary>
        /// Submits a batch with exactly one RPS. The header totals come from the same document
        /// fields the RPS body uses, and dtInicio and dtFim are both the emission date.
        /// </summary>
        public string ReqEnvioLoteRPS()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<ns1:ReqEnvioLoteRPS " + Cabecalho + ">", "ReqEnvioLoteRPS");
            sb.Append("<Cabecalho>");
            sb.AppendFormat("<CodCidade>{0}</CodCidade>", CodCidade);
            sb.AppendFormat("<CPFCNPJRemetente>{0}</CPFCNPJRemetente>", CpfCnpjRemetente);
            sb.AppendFormat("<RazaoSocialRemetente>{0}</RazaoSocialRemetente>", Escapar(docto.Prestador.RazaoSocial));
            // Written empty here, while the lookup and cancel messages send true.
            sb.Append("<transacao/>");
            sb.AppendFormat("<dtInicio>{0}</dtInicio>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.AppendFormat("<dtFim>{0}</dtFim>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.Append("<QtdRPS>1</QtdRPS>");
            sb.AppendFormat("<ValorTotalServicos>{0}</ValorTotalServicos>", Valor(docto.ValorServicos));
            sb.AppendFormat("<ValorTotalDeducoes>{0}</ValorTotalDeducoes>", Valor(docto.ValorDeducoes));
            sb.Append("<Versao>1</Versao>");
            sb.Append("<MetodoEnvio>WS</MetodoEnvio>");
            sb.Append("</Cabecalho>");
            // o Id do Lote, que a assinatura referencia, é um NCName (sem ":"): o SignedXml não acha um Id que não o seja
            sb.AppendFormat("<Lote Id=\"lote{0}\">{1}</Lote>", docto.NumeroLote, Rps());
            sb.Append("</ns1:ReqEnvioLoteRPS>");
            return sb.ToString();
        }

        /// <summary>Consulta do lote enviado pelo número que o envio devolveu.</summary>
        public string ConsultarSituacaoLoteRpsEnvio(string numeroLote)
        {
            // The query travels in the header alone. numeroLote is inserted exactly as given.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<ns1:ReqConsultaLote " + Cabecalho + ">", "ReqConsultaLote");
            sb.Append("<Cabecalho>");
            sb.AppendFormat("<CodCidade>{0}</CodCidade>", CodCidade);
            sb.AppendFormat("<CPFCNPJRemetente>{0}</CPFCNPJRemetente>", CpfCnpjRemetente);
            sb.Append("<Versao>1</Versao>");
            sb.AppendFormat("<NumeroLote>{0}</NumeroLote>", numeroLote);
            sb.Append("</Cabecalho>");
            sb.Append("</ns1:ReqConsultaLote>");
            return sb.ToString();
        }

        /// <summary>
        /// Identifies the RPS by docto.Numero inside the batch docto.NumeroLote. SeriePrestacao is
        /// 99, the same value Rps submits.
        /// </summary>
        public string ReqConsultaNFSeRPS()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<ns1:ReqConsultaNFSeRPS " + Cabecalho + ">", "ReqConsultaNFSeRPS");
            sb.Append("<Cabecalho>");
            sb.AppendFormat("<CodCidade>{0}</CodCidade>", CodCidade);
            sb.AppendFormat("<CPFCNPJRemetente>{0}</CPFCNPJRemetente>", CpfCnpjRemetente);
            sb.Append("<transacao>true</transacao>");
            sb.Append("<Versao>1</Versao>");
            sb.Append("</Cabecalho>");
            sb.AppendFormat("<Lote Id=\"lote{0}\">", docto.NumeroLote);
            sb.Append("<RPSConsulta>");
            sb.AppendFormat("<RPS Id=\"rps:{0}\">", docto.Numero);
            sb.AppendFormat("<InscricaoMunicipalPrestador>{0}</InscricaoMunicipalPrestador>", SoNumeros(docto.Prestador.InscricaoMunicipal));
            sb.AppendFormat("<NumeroRPS>{0}</NumeroRPS>", docto.Numero);
            sb.Append("<SeriePrestacao>99</SeriePrestacao>");
            sb.Append("</RPS>");
            sb.Append("</RPSConsulta>");
            sb.Append("</Lote>");
            sb.Append("</ns1:ReqConsultaNFSeRPS>");
            return sb.ToString();
        }

        /// <summary>Cancelamento da NFS-e (número em docto.Numero, código de verificação em docto.Protocolo).</summary>
        public string ReqCancelamentoNFSe()
        {
            // The Lote Id is built from docto.Numero, the invoice number, not from NumeroLote. The
            // verification code and reason are escaped because they are free text.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<ns1:ReqCancelamentoNFSe " + Cabecalho + ">", "ReqCancelamentoNFSe");
            sb.Append("<Cabecalho>");
            sb.AppendFormat("<CodCidade>{0}</CodCidade>", CodCidade);
            sb.AppendFormat("<CPFCNPJRemetente>{0}</CPFCNPJRemetente>", CpfCnpjRemetente);
            sb.Append("<transacao>true</transacao>");
            sb.Append("<Versao>1</Versao>");
            sb.Append("</Cabecalho>");
            sb.AppendFormat("<Lote Id=\"lote{0}\">", docto.Numero);
            sb.AppendFormat("<Nota Id=\"nota:{0}\">", docto.Numero);
            sb.AppendFormat("<InscricaoMunicipalPrestador>{0}</InscricaoMunicipalPrestador>", SoNumeros(docto.Prestador.InscricaoMunicipal));
            sb.AppendFormat("<NumeroNota>{0}</NumeroNota>", docto.Numero);
            sb.AppendFormat("<CodigoVerificacao>{0}</CodigoVerificacao>", Escapar(docto.Protocolo));
            sb.AppendFormat("<MotivoCancelamento>{0}</MotivoCancelamento>", Escapar(docto.MotivoCancelamento));
            sb.Append("</Nota>");
            sb.Append("</Lote>");
            sb.Append("</ns1:ReqCancelamentoNFSe>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the RPS element for the one document. Assinatura is called first with the
        /// tributacao and situacao that later fill Tributacao and SituacaoRPS, so the hash and the
        /// body agree. Situation is fixed at "N" and Operacao at "A".
        /// </summary>
        private string Rps()
        {
            string tributacao = Tributacao;
            string situacao = "N";
            // Any positive withheld ISS gives "R", otherwise "A". Assinatura applies the same test
            // to emit "S" or "N".
            string tipoRecolhimento = docto.ValorIssRetido > 0 ? "R" : "A";
            string cidadePrestacao = CodCidade;
            // Uses the customer's SIAFI code when known, otherwise the numeric municipality code
            // as text, so the field can carry either numbering.
            string cidadeTomador = string.IsNullOrEmpty(docto.Tomador.CodMunSIAFI) ? Convert.ToString(docto.Tomador.CodMunicipio) : docto.Tomador.CodMunSIAFI;
            string foneTomador = SoNumeros(docto.Tomador.Fone);
            string fonePrestador = SoNumeros(docto.Prestador.Fone);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<RPS Id=\"rps:{0}\">", docto.Numero);
            sb.AppendFormat("<Assinatura>{0}</Assinatura>", Assinatura(tributacao, situacao));
            sb.AppendFormat("<InscricaoMunicipalPrestador>{0}</InscricaoMunicipalPrestador>", SoNumeros(docto.Prestador.InscricaoMunicipal));
            sb.AppendFormat("<RazaoSocialPrestador>{0}</RazaoSocialPrestador>", Escapar(docto.Prestador.RazaoSocial));
            sb.Append("<TipoRPS>RPS</TipoRPS>");
            sb.AppendFormat("<SerieRPS>{0}</SerieRPS>", Escapar(Serie));
            sb.AppendFormat("<NumeroRPS>{0}</NumeroRPS>", docto.Numero);
            sb.AppendFormat("<DataEmissaoRPS>{0}</DataEmissaoRPS>", docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
            sb.AppendFormat("<SituacaoRPS>{0}</SituacaoRPS>", situacao);
            sb.Append("<SeriePrestacao>99</SeriePrestacao>");
            sb.AppendFormat("<InscricaoMunicipalTomador>{0}</InscricaoMunicipalTomador>", SoNumeros(docto.Tomador.InscricaoMunicipal));
            sb.AppendFormat("<CPFCNPJTomador>{0}</CPFCNPJTomador>", CpfCnpjTomador);
            sb.AppendFormat("<RazaoSocialTomador>{0}</RazaoSocialTomador>", Escapar(docto.Tomador.RazaoSocial));
            // A passport is sent only when the customer's state is "EX". Other customers get an
            // empty element.
            sb.AppendFormat("<DocTomadorEstrangeiro>{0}</DocTomadorEstrangeiro>", docto.Tomador.Uf == "EX" ? Escapar(docto.Tomador.Passaporte) : "");
            sb.Append("<TipoLogradouroTomador/>");
            sb.AppendFormat("<LogradouroTomador>{0}</LogradouroTomador>", Escapar(docto.Tomador.Endereco));
            sb.AppendFormat("<NumeroEnderecoTomador>{0}</NumeroEnderecoTomador>", Escapar(docto.Tomador.Numero));
            // The complement element is left out when empty, while the other address elements are
            // always written.
            if (!string.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<ComplementoEnderecoTomador>{0}</ComplementoEnderecoTomador>", Escapar(docto.Tomador.Complemento));
            }
            sb.Append("<TipoBairroTomador/>");
            sb.AppendFormat("<BairroTomador>{0}</BairroTomador>", Escapar(docto.Tomador.Bairro));
            sb.AppendFormat("<CidadeTomador>{0}</CidadeTomador>", cidadeTomador);
            sb.AppendFormat("<CidadeTomadorDescricao>{0}</CidadeTomadorDescricao>", Escapar(docto.Tomador.NomeMunicipio));
            sb.AppendFormat("<CEPTomador>{0}</CEPTomador>", SoNumeros(docto.Tomador.Cep));
            // An empty e-mail becomes "-", so the element is never empty.
            sb.AppendFormat("<EmailTomador>{0}</EmailTomador>", string.IsNullOrEmpty(docto.Tomador.Email) ? "-" : Escapar(docto.Tomador.Email));
            sb.AppendFormat("<CodigoAtividade>{0}</CodigoAtividade>", SoNumeros(CodigoAtividade));
            // Written as stored with four decimals, so 2m becomes "2.0000". No conversion between
            // fraction and percentage happens.
            sb.AppendFormat("<AliquotaAtividade>{0}</AliquotaAtividade>", docto.Aliquota.ToString("0.0000", CultureInfo.InvariantCulture));
            sb.AppendFormat("<TipoRecolhimento>{0}</TipoRecolhimento>", tipoRecolhimento);
            sb.AppendFormat("<MunicipioPrestacao>{0}</MunicipioPrestacao>", cidadePrestacao);
            sb.AppendFormat("<MunicipioPrestacaoDescricao>{0}</MunicipioPrestacaoDescricao>", Escapar(docto.Prestador.NomeMunicipio));
            sb.Append("<Operacao>A</Operacao>");
            sb.AppendFormat("<Tributacao>{0}</Tributacao>", tributacao);
            sb.AppendFormat("<ValorPIS>{0}</ValorPIS>", Valor(docto.ValorPisRetido));
            sb.AppendFormat("<ValorCOFINS>{0}</ValorCOFINS>", Valor(docto.ValorCofinsRetido));
            sb.AppendFormat("<ValorINSS>{0}</ValorINSS>", Valor(docto.ValorInssRetido));
            sb.AppendFormat("<ValorIR>{0}</ValorIR>", Valor(docto.ValorIRRetido));
            sb.AppendFormat("<ValorCSLL>{0}</ValorCSLL>", Valor(docto.ValorCsllRetido));
            // Retention rates are fixed at zero, while the retained amounts above come from the
            // document.
            sb.Append("<AliquotaPIS>0.0000</AliquotaPIS>");
            sb.Append("<AliquotaCOFINS>0.0000</AliquotaCOFINS>");
            sb.Append("<AliquotaINSS>0.0000</AliquotaINSS>");
            sb.Append("<AliquotaIR>0.0000</AliquotaIR>");
            sb.Append("<AliquotaCSLL>0.0000</AliquotaCSLL>");

            string descricao = string.IsNullOrEmpty(docto.InfComplementar) ? "" : docto.InfComplementar;
            // The cut to 1500 characters happens before escaping, so entities such as &amp; can
            // make the written text longer.
            if (descricao.Length > 1500)
            {
                descricao = descricao.Substring(0, 1500);
            }
            sb.AppendFormat("<DescricaoRPS>{0}</DescricaoRPS>", Escapar(descricao));
            // Splits a phone into area code and an 8-digit number. "1932345678" gives DDD "19" and
            // number "32345678", and with 11 digits the DDD takes the first 3. With 8 or 9 digits
            // the DDD is empty and the last 8 are sent, and with fewer than 8 the whole string
            // goes to the number.
            sb.AppendFormat("<DDDPrestador>{0}</DDDPrestador>", fonePrestador.Length >= 10 ? fonePrestador.Substring(0, fonePrestador.Length - 8) : "");
            sb.AppendFormat("<TelefonePrestador>{0}</TelefonePrestador>", fonePrestador.Length >= 8 ? fonePrestador.Substring(fonePrestador.Length - 8) : fonePrestador);
            sb.AppendFormat("<DDDTomador>{0}</DDDTomador>", foneTomador.Length >= 10 ? foneTomador.Substring(0, foneTomador.Length - 8) : "");
            sb.AppendFormat("<TelefoneTomador>{0}</TelefoneTomador>", foneTomador.Length >= 8 ? foneTomador.Substring(foneTomador.Length - 8) : foneTomador);

            sb.Append("<Itens>");
            // Writes one Item per document line. An empty item list leaves Itens empty.
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                sb.Append("<Item>");
                string discriminacao = item.Discriminacao ?? "";
                // The service text is cut to 80 characters before escaping.
                sb.AppendFormat("<DiscriminacaoServico>{0}</DiscriminacaoServico>", Escapar(discriminacao.Length > 80 ? discriminacao.Substring(0, 80) : discriminacao));
                sb.AppendFormat("<Quantidade>{0}</Quantidade>", item.Quantidade.ToString("0.0000", CultureInfo.InvariantCulture));
                sb.AppendFormat("<ValorUnitario>{0}</ValorUnitario>", item.ValorUnit.ToString("0.0000", CultureInfo.InvariantCulture));
                sb.AppendFormat("<ValorTotal>{0}</ValorTotal>", Valor(item.ValorTotal));
                // An item is "N" only when its own base is zero and the document base is not. When
                // the whole document base is zero, every item stays "S" and Tributacao carries
                // "C".
                sb.AppendFormat("<Tributavel>{0}</Tributavel>", item.BaseCalculo == 0 && docto.BaseCalculo != 0 ? "N" : "S");
                sb.Append("</Item>");
            }
            sb.Append("</Itens>");
            sb.Append("</RPS>");
            return sb.ToString();
        }

        /// <summary>
        /// Assinatura do RPS: SHA-1 (hexadecimal, minúsculas) da cadeia fixa do leiaute DSF
        /// (inscrição, série, número, data, tributação, situação, retenção, valores, atividade, tomador).
        /// </summary>
        private string Assinatura(string tributacao, string situacao)
        {
            StringBuilder sb = new StringBuilder();
            // Builds fixed-width fields: the registration left-padded with zeros to 11, the series
            // right-padded with spaces to 5 ("NF" becomes "NF   "), the number padded to 12 and
            // the date as yyyyMMdd. Padding never truncates, so an overlong value shifts every
            // later field.
            sb.Append(SoNumeros(docto.Prestador.InscricaoMunicipal).PadLeft(11, '0'));
            sb.Append(Serie.PadRight(5, ' '));
            sb.Append(docto.Numero.ToString().PadLeft(12, '0'));
            sb.Append(docto.DataEmissao.ToString("yyyyMMdd"));
            sb.Append(tributacao.PadRight(2, ' '));
            sb.Append(situacao);
            sb.Append(docto.ValorIssRetido > 0 ? "S" : "N");
            // Amounts go in as whole cents padded to 15 digits. Services 1000.00 with deductions
            // 100.00 give 90000, written as "000000000090000". Math.Round on decimal rounds to
            // even, so 1234.5 cents becomes 1234.
            sb.Append(Math.Round((docto.ValorServicos - docto.ValorDeducoes) * 100).ToString("0").PadLeft(15, '0'));
            sb.Append(Math.Round(docto.ValorDeducoes * 100).ToString("0").PadLeft(15, '0'));
            sb.Append(SoNumeros(CodigoAtividade).PadLeft(10, '0'));
            // Padded to 14 here, though the RPS body sends the same value unpadded.
            sb.Append(CpfCnpjTomador.PadLeft(14, '0'));
            // The assembled text goes to MD5DSFNet.setTexto, and its return value becomes the
            // Assinatura element content.
            return MD5DSFNet.setTexto(sb.ToString());
        }
    }

    /// <summary>
    /// Mensagens do ISS DSF de São Luís (STM): o leiaute é o do DSF, com o município de São Luís
    /// (SIAFI 0921) quando o XML não traz o código SIAFI do prestador.
    /// </summary>
    public class XMLSTM : MontaXMLDSFNet
    {
        /// <summary>
        /// Supplies only the fallback city code. Every message and rule is inherited unchanged.
        /// </summary>
        public XMLSTM(MDoctoNFSe docto)
            : base(docto, "0921")
        {
        }
    }
}
