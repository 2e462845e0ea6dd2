/*
 * Builds a SOAP request that carries one RPS batch for a municipal service-invoice web service,
 * using the single MDoctoNFSe held by the instance together with static settings from Empresa and
 * ConfiguracaoEmpresa. GeraSoap wraps EnviarLoteRpsEnvio, which wraps LoteRPS. Each private method
 * returns an XML fragment that its caller inserts with AppendFormat, so the tree is assembled
 * inside-out through InfRps, Servico, Valores, Prestador and Tomador. Nothing is cached: every
 * call rebuilds the whole string from the document's current state.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Text;
    using System.Linq;
    using System.Security;
    using APP.Framework.ModeloNFSe;
    using APP.Database.XMLDatabase;

    public class MontaXMLISSIntel
    {
        /// <summary>
        /// Source of every value written; it is read on each call and never changed here, so edits
        /// to the document between calls show up in the next XML produced.
        /// </summary>
        private APP.Framework.ModeloNFSe.MDoctoNFSe docto;

        public MontaXMLISSIntel(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// Returns the XML declaration followed by a SOAP 1.1 Envelope with an empty Header and a
        /// Body whose RecepcionarLoteRps operation holds the EnviarLoteRpsEnvio fragment as raw
        /// markup.
        /// </summary>
        public string GeraSoap()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            // These calls pass no arguments, but AppendFormat still parses the text, so any
            // literal brace added to these strings would have to be doubled.
            builder.AppendFormat("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:urn=\"urn:seriorsIssIntel\">", new object[0]);
            builder.AppendFormat("<soapenv:Header/>", new object[0]);
            builder.AppendFormat("<soapenv:Body>", new object[0]);
            builder.AppendFormat("<urn:RecepcionarLoteRps>{0}</urn:RecepcionarLoteRps>", this.EnviarLoteRpsEnvio());
            builder.AppendFormat("</soapenv:Body>", new object[0]);
            builder.AppendFormat("</soapenv:Envelope>", new object[0]);
            return builder.ToString();
        }

        /// <summary>
        /// Can be called on its own to get the message body without the SOAP envelope.
        /// </summary>
        public string EnviarLoteRpsEnvio()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<EnviarLoteRpsEnvio>{0}</EnviarLoteRpsEnvio>", this.LoteRPS());
            return builder.ToString();
        }

        private string LoteRPS()
        {
            StringBuilder builder = new StringBuilder();
            // NumeroLote is used both as the Id attribute and as the NumeroLote element, so the
            // two always match.
            builder.AppendFormat("<LoteRps Id=\"{0}\" versao=\"1.00\">", this.docto.NumeroLote);
            builder.AppendFormat("<NumeroLote>{0}</NumeroLote>", this.docto.NumeroLote);
            builder.AppendFormat("<Cnpj>{0}</Cnpj>", this.docto.Prestador.Cnpj);
            builder.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", this.docto.Prestador.InscricaoMunicipal);
            // Fixed at 1 because Rps emits exactly one RPS per lot.
            builder.AppendFormat("<QuantidadeRps>{0}</QuantidadeRps>", 1);
            builder.AppendFormat("<ListaRps>{0}</ListaRps>", this.Rps());
            builder.Append("</LoteRps>");
            return builder.ToString();
        }

        private string Rps()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Rps>{0}</Rps>", this.InfRps());
            return builder.ToString();
        }

        private string InfRps()
        {
            StringBuilder builder = new StringBuilder();
            // Lot number and series are joined with no separator; for example, NumeroLote 15 and
            // Serie "A" give Id "rps:15A".
            builder.AppendFormat("<InfRps Id=\"rps:{0}\" versao=\"1.00\">", string.Concat(this.docto.NumeroLote, this.docto.Serie));
            builder.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", this.IdentificacaoRps());
            // Local date-time with no offset and no fractional seconds.
            builder.AppendFormat("<DataEmissao>{0}</DataEmissao>", this.docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
            // A zero tax base selects code 3 and any other value selects code 1, including a
            // negative base.
            builder.AppendFormat("<NaturezaOperacao>{0}</NaturezaOperacao>", (this.docto.BaseCalculo == Decimal.Zero) ? 3 : 1);
            // Only the first character of RegimeEspTrib is sent; an empty setting still writes the
            // element, with empty content.
            builder.AppendFormat("<RegimeEspecialTributacao>{0}</RegimeEspecialTributacao>", Empresa.RegimeEspTrib == "" ? "" : Empresa.RegimeEspTrib.Substring(0, 1));
            // Only the exact, case-sensitive "SIM" maps to 1; any other non-empty value maps to 2.
            builder.AppendFormat("<OptanteSimplesNacional>{0}</OptanteSimplesNacional>", Empresa.SimplesNacional == "" ? "" : (Empresa.SimplesNacional == "SIM" ? "1" : "2"));
            builder.AppendFormat("<IncentivadorCultural>{0}</IncentivadorCultural>", Empresa.IncentivadorCultural == "" ? "" : (Empresa.IncentivadorCultural == "SIM" ? "1" : "2"));
            builder.AppendFormat("<Status>{0}</Status>", 1);
            builder.AppendFormat("<Servico>{0}</Servico>", this.Servico());
            builder.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            builder.AppendFormat("<Tomador>{0}</Tomador>", this.Tomador());
            builder.Append("</InfRps>");
            return builder.ToString();
        }

        private string IdentificacaoRps()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Numero>{0}</Numero>", this.docto.Numero);
            builder.AppendFormat("<Serie>{0}</Serie>", this.docto.Serie);
            builder.AppendFormat("<Tipo>{0}</Tipo>", "1");
            return builder.ToString();
        }

        /// <summary>
        /// ItemListaServico and CodigoMunicipio come from the first item only, so Item must contain
        /// at least one element or ElementAt throws; the description text, by contrast, covers
        /// every item.
        /// </summary>
        private string Servico()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Valores>{0}</Valores>", this.Valores());
            builder.AppendFormat("<ItemListaServico>{0}</ItemListaServico>", this.docto.Item.ElementAt(0).ListServ);
            builder.AppendFormat("<CodigoTributacaoMunicipio>{0}</CodigoTributacaoMunicipio>", ConfiguracaoEmpresa.CodTribMunicipio);
            string discriminacao = string.Empty;
            foreach (MDoctoNFSeItem item in this.docto.Item)
            {
                // Each item adds a segment such as " Produto: X / Quantidade: 2 / Valor: 10". The
                // numbers go through default string concatenation, without the comma-to-dot
                // replacement that Valores applies.
                discriminacao = discriminacao + " Produto: " + item.Discriminacao + " / Quantidade: " + item.Quantidade + " / Valor: " + item.ValorUnit;
            }
            if (!(string.IsNullOrEmpty(this.docto.InfComplementar)))
            {
                discriminacao = discriminacao + " / Observações: " + this.docto.InfComplementar;
            }
            // Text longer than 2000 characters is cut to its first 1999, while text of exactly
            // 2000 characters is kept. Cutting happens before escaping, so entities such as &amp;
            // can make the emitted text longer.
            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }
            // Escape turns <, >, &, quotes and apostrophes into entities, so free text from items
            // cannot break the markup.
            builder.AppendFormat("<Discriminacao>{0}</Discriminacao>", SecurityElement.Escape(discriminacao));
            builder.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", this.docto.Item.ElementAt(0).CodigoMunicipio);
            return builder.ToString();
        }

        /// <summary>
        /// Each amount is formatted with the "0.00" pattern in the current culture, and any comma
        /// is then replaced with a dot. For example, 1234.5 under a comma-decimal culture prints
        /// "1234,50" and is sent as "1234.50". The pattern has no group separator, so no other
        /// comma can appear. Optional amounts are written only when they are greater than zero.
        /// </summary>
        private string Valores()
        {
            StringBuilder builder = new StringBuilder();
            // For this one provider CNPJ, the ValorServicos element carries BaseCalculo instead of
            // ValorServicos.
            if (this.docto.Prestador.Cnpj == "71419238000102")
            {
                builder.AppendFormat("<ValorServicos>{0}</ValorServicos>", $"{this.docto.BaseCalculo:0.00}".Replace(",", "."));
            }
            else
            {
                builder.AppendFormat("<ValorServicos>{0}</ValorServicos>", $"{this.docto.ValorServicos:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorDeducoes > Decimal.Zero)
            {
                builder.AppendFormat("<ValorDeducoes>{0}</ValorDeducoes>", $"{this.docto.ValorDeducoes:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorPisRetido > Decimal.Zero)
            {
                builder.AppendFormat("<ValorPis>{0}</ValorPis>", $"{this.docto.ValorPisRetido:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorCofinsRetido > Decimal.Zero)
            {
                builder.AppendFormat("<ValorCofins>{0}</ValorCofins>", $"{this.docto.ValorCofinsRetido:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorInssRetido > Decimal.Zero)
            {
                builder.AppendFormat("<ValorInss>{0}</ValorInss>", $"{this.docto.ValorInssRetido:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorIRRetido > Decimal.Zero)
            {
                builder.AppendFormat("<ValorIr>{0}</ValorIr>", $"{this.docto.ValorIRRetido:0.00}".Replace(",", "."));
            }
            if (this.docto.ValorCsllRetido > Decimal.Zero)
            {
                builder.AppendFormat("<ValorCsll>{0}</ValorCsll>", $"{this.docto.ValorCsllRetido:0.00}".Replace(",", "."));
            }
            // Always present: 1 when any ISS was withheld, otherwise 2.
            builder.AppendFormat("<IssRetido>{0}</IssRetido>", (this.docto.ValorIssRetido > Decimal.Zero) ? 1 : 2);
            // ValorIss and ValorIssRetido are written only when the SimplesNacional setting is
            // exactly "NÃO"; an empty setting or "SIM" leaves them out even when the amounts are
            // positive.
            if ((this.docto.ValorIss > Decimal.Zero) && (Empresa.SimplesNacional == "NÃO"))
            {
                builder.AppendFormat("<ValorIss>{0}</ValorIss>", $"{this.docto.ValorIss:0.00}".Replace(",", "."));
            }

            if ((this.docto.ValorIssRetido > Decimal.Zero) && (Empresa.SimplesNacional == "NÃO"))
            {
                builder.AppendFormat("<ValorIssRetido>{0}</ValorIssRetido>", $"{this.docto.ValorIssRetido:0.00}".Replace(",", "."));
            }
            if (this.docto.OutrasRetencoes > Decimal.Zero)
            {
                builder.AppendFormat("<OutrasRetencoes>{0}</OutrasRetencoes>", $"{this.docto.OutrasRetencoes:0.00}".Replace(",", "."));
            }
            // Always written, even when zero.
            builder.AppendFormat("<BaseCalculo>{0}</BaseCalculo>", $"{this.docto.BaseCalculo:0.00}".Replace(",", "."));
            if (this.docto.Aliquota > Decimal.Zero)
            {
                // The rate is stored as a percentage and sent as a fraction with four decimals;
                // for example, 5 becomes 0.0500.
                builder.AppendFormat("<Aliquota>{0}</Aliquota>", $"{this.docto.Aliquota / 100:0.0000}".Replace(",", "."));
            }
            // Net value is ValorServicos minus the withheld IR, ISS, PIS, COFINS, CSLL and INSS,
            // other retentions and the discount; for example, 1000 - 15 - 50 = 935.00. The same
            // expression is computed again below. A zero or negative result omits the element.
            // This uses ValorServicos even for the CNPJ whose ValorServicos element carries
            // BaseCalculo.
            if (((((this.docto.ValorServicos - this.docto.ValorIRRetido) - this.docto.ValorIssRetido) - this.docto.ValorPisRetido) - this.docto.ValorCofinsRetido - this.docto.ValorCsllRetido - this.docto.ValorInssRetido - this.docto.OutrasRetencoes - this.docto.ValorDescontoDoc) > Decimal.Zero)
            {
                builder.AppendFormat("<ValorLiquidoNfse>{0}</ValorLiquidoNfse>", $"{(((((this.docto.ValorServicos - this.docto.ValorIRRetido) - this.docto.ValorIssRetido) - this.docto.ValorPisRetido) - this.docto.ValorCofinsRetido - this.docto.ValorCsllRetido - this.docto.ValorInssRetido - this.docto.OutrasRetencoes) - this.docto.ValorDescontoDoc):0.00}".Replace(",", "."));
            }
            if (this.docto.ValorDescontoDoc > Decimal.Zero)
            {
                builder.AppendFormat("<DescontoIncondicionado>{0}</DescontoIncondicionado>", $"{this.docto.ValorDescontoDoc:0.00}".Replace(",", "."));
            }
            return builder.ToString();
        }

        /// <summary>
        /// When Uf is "EX", the whole IdentificacaoTomador block is skipped, so no CPF or CNPJ is
        /// sent.
        /// </summary>
        private string Tomador()
        {
            StringBuilder builder = new StringBuilder();
            if (this.docto.Tomador.Uf != "EX")
            {
                builder.AppendFormat("<IdentificacaoTomador>{0}</IdentificacaoTomador>", this.IdentificacaoTomador());
            }
            builder.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", SecurityElement.Escape(this.docto.Tomador.RazaoSocial));
            // Endereco() returns its own inner Endereco element, so the street ends up nested as
            // Endereco/Endereco.
            builder.AppendFormat("<Endereco>{0}</Endereco>", this.Endereco());
            return builder.ToString();
        }

        private string Endereco()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Endereco>{0}</Endereco>", SecurityElement.Escape(this.docto.Tomador.Endereco));
            builder.AppendFormat("<Numero>{0}</Numero>", SecurityElement.Escape(this.docto.Tomador.Numero));
            // Complemento is written only for a Uf other than "EX" and only when it has text; Cep
            // below follows the same rule.
            if ((this.docto.Tomador.Uf != "EX") && !(string.IsNullOrEmpty(this.docto.Tomador.Complemento)))
            {
                builder.AppendFormat("<Complemento>{0}</Complemento>", SecurityElement.Escape(this.docto.Tomador.Complemento));
            }
            builder.AppendFormat("<Bairro>{0}</Bairro>", SecurityElement.Escape(this.docto.Tomador.Bairro));
            builder.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", this.docto.Tomador.CodMunicipio);
            builder.AppendFormat("<Uf>{0}</Uf>", this.docto.Tomador.Uf);
            if (!(string.IsNullOrEmpty(this.docto.Tomador.Cep)) && (this.docto.Tomador.Uf != "EX"))
            {
                builder.AppendFormat("<Cep>{0}</Cep>", this.docto.Tomador.Cep);
            }
            return builder.ToString();
        }

        private string IdentificacaoTomador()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", this.CpfCnpj());
            if (!(string.IsNullOrEmpty(this.docto.Tomador.InscricaoMunicipal)))
            {
                builder.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", this.docto.Tomador.InscricaoMunicipal);
            }
            return builder.ToString();
        }

        /// <summary>
        /// A non-empty Cnpj takes priority; otherwise Cpf is written even when it is null or empty,
        /// which yields an empty Cpf element.
        /// </summary>
        private string CpfCnpj()
        {
            StringBuilder builder = new StringBuilder();
            if (!(string.IsNullOrEmpty(this.docto.Tomador.Cnpj)))
            {
                builder.AppendFormat("<Cnpj>{0}</Cnpj>", this.docto.Tomador.Cnpj);
            }
            else
            {
                builder.AppendFormat("<Cpf>{0}</Cpf>", this.docto.Tomador.Cpf);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes the same CNPJ and municipal registration already sent in the LoteRps header.
        /// </summary>
        private string Prestador()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<Cnpj>{0}</Cnpj>", this.docto.Prestador.Cnpj);
            builder.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", this.docto.Prestador.InscricaoMunicipal);
            return builder.ToString();
        }
    }
}
