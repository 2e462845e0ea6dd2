/*
 * Builds NFS-e web service requests as XML strings: a synchronous single-RPS lot submission, lot
 * status and lot queries, a note-by-RPS query and a cancellation. Data comes from the MDoctoNFSe
 * given to the constructor and from static members of Empresa and ConfiguracaoEmpresa. Each public
 * method writes its envelope and calls private builders that return nested fragments. Most element
 * names are prefixed with the tipos text, though some are written bare. Every request ends with a
 * MetodoInfo block holding the access and authorization keys, version 2.02 and a method name.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Linq;
    using System.Security;
    using System.Text;
    using APP.Framework.ModeloNFSe;
    using APP.Database.XMLDatabase;

    public class XMLISSOnlineAeg
    {
        private MDoctoNFSe docto;
        /// <summary>
        /// Text concatenated in front of most element names; an empty value gives unprefixed names.
        /// </summary>
        private string tipos;

        public XMLISSOnlineAeg(MDoctoNFSe docto, string tipos)
        {
            this.docto = docto;
            this.tipos = tipos;
        }

        /// <summary>
        /// Converts any value to text and escapes &lt;, &gt;, &amp;, " and '. Convert.ToString
        /// turns null into an empty string.
        /// </summary>
        private static string Escapar(object valor)
        {
            return SecurityElement.Escape(Convert.ToString(valor));
        }

        /// <summary>
        /// The declaration text names ISO-8859-1, but a .NET string is returned, so the actual
        /// bytes depend on how the caller encodes it.
        /// </summary>
        public string EnviarLoteRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.AppendFormat("<EnviarLoteRpsSincronoEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">{0}</EnviarLoteRpsSincronoEnvio>", LoteRPS());

            return sb.ToString();
        }

        /// <summary>
        /// The protocol is inserted as given; the version block names ConsultarLoteRpsEnvio as the
        /// method.
        /// </summary>
        public string ConsultarSituacaoLoteRpsEnvio(string protocoloEnvio)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<ConsultarSituacaoLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.AppendFormat("<Protocolo>{0}</Protocolo>", protocoloEnvio);

            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            // The access key element carries CodChaveAcesso and the authorization element carries
            // CodPrefeitura; the same pair is repeated in every request.
            sb.AppendFormat("<" + tipos + "ChaveAcesso>{0}</" + tipos + "ChaveAcesso>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<" + tipos + "ChaveAutorizacao>{0}</" + tipos + "ChaveAutorizacao>", ConfiguracaoEmpresa.CodPrefeitura);
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.Append("<VersaoNumero>2.02</VersaoNumero>");
            sb.Append("<VersaoMetodo>ConsultarLoteRpsEnvio</VersaoMetodo>");
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");

            sb.Append("</ConsultarSituacaoLoteRpsEnvio>");

            return sb.ToString();
        }

        /// <summary>
        /// Consutar Lote RPS
        /// </summary>
        /// <returns>String</returns>
        public string ConsultarLoteRps(string protocoloEnvio)
        {
            // Same body as the status query apart from the root element ConsultarLoteRpsEnvio.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<ConsultarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.AppendFormat("<Protocolo>{0}</Protocolo>", protocoloEnvio);

            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            sb.AppendFormat("<" + tipos + "ChaveAcesso>{0}</" + tipos + "ChaveAcesso>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<" + tipos + "ChaveAutorizacao>{0}</" + tipos + "ChaveAutorizacao>", ConfiguracaoEmpresa.CodPrefeitura);
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.Append("<VersaoNumero>2.02</VersaoNumero>");
            sb.Append("<VersaoMetodo>ConsultarLoteRpsEnvio</VersaoMetodo>");
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");

            sb.Append("</ConsultarLoteRpsEnvio>");

            return sb.ToString();
        }

        /// <summary>
        /// Cancelar NFSe
        /// </summary>
        /// <returns>String</returns>
        public string CancelarNfseEnvio()
        {
            // No XML declaration is written for this request. The Pedido holds
            // InfPedidoCancelamento, and the version block names CancelarNfseEnvio.
            StringBuilder sb = new StringBuilder();
            sb.Append("<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.Append("<Pedido>");
            sb.Append(this.InfPedidoCancelamento());
            sb.Append("</Pedido>");

            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            sb.AppendFormat("<" + tipos + "ChaveAcesso>{0}</" + tipos + "ChaveAcesso>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<" + tipos + "ChaveAutorizacao>{0}</" + tipos + "ChaveAutorizacao>", ConfiguracaoEmpresa.CodPrefeitura);
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.Append("<VersaoNumero>2.02</VersaoNumero>");
            sb.Append("<VersaoMetodo>CancelarNfseEnvio</VersaoMetodo>");
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");

            sb.Append("</CancelarNfseEnvio>");

            return sb.ToString();
        }

        /// <summary>
        /// Consultar NfseRPS
        /// </summary>
        /// <returns>String</returns>
        public string ConsultarNfseRpsEnvio()
        {
            // Identifies the note by RPS number, series and type, together with the provider's
            // CNPJ and municipal registration.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<ConsultarNfseRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", this.IdentificacaoRps());
            sb.AppendFormat("<Prestador>{0}</Prestador>", this.Prestador());
            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            sb.AppendFormat("<" + tipos + "ChaveAcesso>{0}</" + tipos + "ChaveAcesso>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<" + tipos + "ChaveAutorizacao>{0}</" + tipos + "ChaveAutorizacao>", ConfiguracaoEmpresa.CodPrefeitura);
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.Append("<VersaoNumero>2.02</VersaoNumero>");
            sb.Append("<VersaoMetodo>ConsultarNfseRpsEnvio</VersaoMetodo>");
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");
            sb.Append("</ConsultarNfseRpsEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// Produces LoteRps followed by MetodoInfo, both placed inside EnviarLoteRpsSincronoEnvio.
        /// The lot number serves as both the Id attribute and the NumeroLote value. QuantidadeRps
        /// is fixed at 1 because Rps emits exactly one declaration.
        /// </summary>
        private string LoteRPS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<LoteRps Id=\"{0}\" versao=\"2.02\">", this.docto.NumeroLote);
            sb.AppendFormat("<" + tipos + "NumeroLote>{0}</" + tipos + "NumeroLote>", this.docto.NumeroLote);
            sb.AppendFormat("<" + tipos + "CpfCnpj><" + tipos + "Cnpj>{0}</" + tipos + "Cnpj></" + tipos + "CpfCnpj>", this.docto.Prestador.Cnpj);
            sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", this.docto.Prestador.InscricaoMunicipal);
            sb.AppendFormat("<" + tipos + "QuantidadeRps>{0}</" + tipos + "QuantidadeRps>", 1);
            sb.AppendFormat("<" + tipos + "ListaRps>{0}</" + tipos + "ListaRps>", this.Rps());
            sb.Append("</LoteRps>");
            sb.Append("<MetodoInfo>");
            sb.Append("<Seguranca>");
            sb.AppendFormat("<" + tipos + "ChaveAcesso>{0}</" + tipos + "ChaveAcesso>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<" + tipos + "ChaveAutorizacao>{0}</" + tipos + "ChaveAutorizacao>", ConfiguracaoEmpresa.CodPrefeitura);
            sb.Append("</Seguranca>");
            sb.Append("<Versao>");
            sb.Append("<VersaoNumero>2.02</VersaoNumero>");
            sb.Append("<VersaoMetodo>RecepcionarLoteRpsSincrono</VersaoMetodo>");
            sb.Append("</Versao>");
            sb.Append("</MetodoInfo>");
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the single declaration in a prefixed Rps element.
        /// </summary>
        private string Rps()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Rps>{0}</" + tipos + "Rps>", this.InfDeclaracaoPrestacaoServico());
            return sb.ToString();
        }

        /// <summary>
        /// Writes, in fixed order, the RPS identification, competence, service, provider, taker and
        /// the three tax flags. Competence is the emission date with T00:00:00 appended.
        /// </summary>
        private string InfDeclaracaoPrestacaoServico()
        {
            StringBuilder sb = new StringBuilder();
            // The RpsID fragment goes directly inside the opened element, which is closed at the
            // end of this method.
            sb.AppendFormat("<" + tipos + "InfDeclaracaoPrestacaoServico>{0}", this.RpsID());
            sb.AppendFormat("<" + tipos + "Competencia>{0}</" + tipos + "Competencia>", this.docto.DataEmissao.ToString("yyyy-MM-dd") + "T00:00:00");
            sb.AppendFormat("<" + tipos + "Servico>{0}</" + tipos + "Servico>", this.Servico());
            sb.AppendFormat("<" + tipos + "Prestador>{0}</" + tipos + "Prestador>", this.Prestador());
            sb.AppendFormat("<" + tipos + "TomadorServico>{0}</" + tipos + "TomadorServico>", this.Tomador());
            // Takes the first character of the configured regime and left-pads it to two digits,
            // so "6..." gives "06"; an empty setting writes an empty element.
            sb.AppendFormat("<" + tipos + "RegimeEspecialTributacao>{0}</" + tipos + "RegimeEspecialTributacao>", Empresa.RegimeEspTrib == "" ? "" : Empresa.RegimeEspTrib.Substring(0, 1).PadLeft(2, '0'));
            // "SIM" maps to 1, any other non-empty value to 2, and empty leaves the element empty;
            // IncentivoFiscal follows the same rule.
            sb.AppendFormat("<" + tipos + "OptanteSimplesNacional>{0}</" + tipos + "OptanteSimplesNacional>", Empresa.SimplesNacional == "" ? "" : (Empresa.SimplesNacional == "SIM" ? "1" : "2"));
            sb.AppendFormat("<" + tipos + "IncentivoFiscal>{0}</" + tipos + "IncentivoFiscal>", Empresa.IncentivadorCultural == "" ? "" : (Empresa.IncentivadorCultural == "SIM" ? "1" : "2"));
            sb.AppendFormat("</" + tipos + "InfDeclaracaoPrestacaoServico>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds an unprefixed Rps element holding the identification, the full emission
        /// timestamp, a fixed status of 1 and the substitution fragment.
        /// </summary>
        private string RpsID()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<Rps>");
            sb.AppendFormat("<" + tipos + "IdentificacaoRps>{0}</" + tipos + "IdentificacaoRps>", this.IdentificacaoRps());
            sb.AppendFormat("<" + tipos + "DataEmissao>{0}</" + tipos + "DataEmissao>", this.docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
            sb.AppendFormat("<" + tipos + "Status>{0}</" + tipos + "Status>", 1);
            // Adds nothing, since RpsSubstituido returns an empty string.
            sb.AppendFormat(this.RpsSubstituido());
            sb.AppendFormat("</Rps>");
            return sb.ToString();
        }
        private string RpsSubstituido()
        {
            return "";
        }
        /// <summary>
        /// Shared by the lot declaration and the RPS query; the type is fixed at "1".
        /// </summary>
        private string IdentificacaoRps()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", this.docto.Numero);
            sb.AppendFormat("<" + tipos + "Serie>{0}</" + tipos + "Serie>", this.docto.Serie);
            sb.AppendFormat("<" + tipos + "Tipo>{0}</" + tipos + "Tipo>", "1");
            return sb.ToString();
        }

        private string Servico()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Valores>{0}</" + tipos + "Valores>", this.Valores());
            // Retention is 1 when ValorIssRetido is positive and 2 otherwise; ResponsavelRetencao
            // "1" is written only in the first case.
            sb.AppendFormat("<" + tipos + "IssRetido>{0}</" + tipos + "IssRetido>", this.docto.ValorIssRetido > 0 ? 1 : 2);
            if (this.docto.ValorIssRetido > 0)
                sb.AppendFormat("<" + tipos + "ResponsavelRetencao>{0}</" + tipos + "ResponsavelRetencao>", "1");
            // The service item comes from the first document item only, so an empty item list
            // makes ElementAt throw.
            sb.AppendFormat("<" + tipos + "ItemListaServico>{0}</" + tipos + "ItemListaServico>", this.docto.Item.ElementAt(0).ListServ);
            sb.AppendFormat("<" + tipos + "CodigoCnae>{0}</" + tipos + "CodigoCnae>", Empresa.Cnae);
            sb.AppendFormat("<" + tipos + "CodigoTributacaoMunicipio>{0}</" + tipos + "CodigoTributacaoMunicipio>", ConfiguracaoEmpresa.CodTribMunicipio);
            string discriminacao = string.Empty;
            // Each item adds a segment such as " Produto: Consultoria / Quantidade: 2 / Valor:
            // 150", and any complementary information follows after all items.
            foreach (MDoctoNFSeItem item in this.docto.Item)
            {
                discriminacao += " Produto: " + item.Discriminacao + " / Quantidade: " + item.Quantidade + " / Valor: " + item.ValorUnit;
            }
            if (!String.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += " / Observações: " + docto.InfComplementar;
            }

            // Text longer than 2000 characters is cut to its first 1999 before it is escaped.
            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }

            sb.AppendFormat("<" + tipos + "Discriminacao>{0}</" + tipos + "Discriminacao>", Escapar(discriminacao));
            // ToUpper uses the current culture before comparing with "PRODUÇÃO". A match writes
            // 3127701 as the municipality code; anything else writes 999.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO")
            {
                sb.AppendFormat("<" + tipos + "CodigoMunicipio>{0}</" + tipos + "CodigoMunicipio>", 3127701);
            }
            else
            {
                sb.AppendFormat("<" + tipos + "CodigoMunicipio>{0}</" + tipos + "CodigoMunicipio>", 999);
            }
            // These three elements are written without the prefix, and MunicipioIncidencia is
            // 3127701 in every environment.
            sb.AppendFormat("<ExigibilidadeISS>01</ExigibilidadeISS>");
            sb.AppendFormat("<MunicipioIncidencia>3127701</MunicipioIncidencia>");
            sb.AppendFormat("<NumeroProcesso/>");

            return sb.ToString();
        }

        /// <summary>
        /// Each amount is formatted with two decimals under the current culture, then commas become
        /// dots. For example, 1234.5 under a comma-decimal culture gives "1234,50" and then
        /// "1234.50". The "0.00" pattern adds no thousands separator.
        /// </summary>
        private string Valores()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "ValorServicos>{0}</" + tipos + "ValorServicos>", string.Format("{0:0.00}", this.docto.ValorServicos).Replace(",", "."));
            // A format pattern is ignored for a string argument, so the literal "0,00" passes
            // through and becomes "0.00". OutrasRetencoes and DescontoCondicionado use the same
            // constant.
            sb.AppendFormat("<" + tipos + "ValorDeducoes>{0}</" + tipos + "ValorDeducoes>",string.Format("{0:0.00}","0,00").Replace(",","."));
            sb.AppendFormat("<" + tipos + "ValorPis>{0}</" + tipos + "ValorPis>", string.Format("{0:0.00}", this.docto.ValorPisRetido).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "ValorCofins>{0}</" + tipos + "ValorCofins>", string.Format("{0:0.00}", this.docto.ValorCofinsRetido).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "ValorInss>{0}</" + tipos + "ValorInss>", string.Format("{0:0.00}", this.docto.ValorInssRetido).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "ValorIr>{0}</" + tipos + "ValorIr>", string.Format("{0:0.00}", this.docto.ValorIRRetido).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "ValorCsll>{0}</" + tipos + "ValorCsll>", string.Format("{0:0.00}", this.docto.ValorCsllRetido).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "OutrasRetencoes>{0}</" + tipos + "OutrasRetencoes>",string.Format("{0:0.00}","0,00").Replace(",","."));
            sb.AppendFormat("<" + tipos + "ValorIss>{0}</" + tipos + "ValorIss>", string.Format("{0:0.00}", this.docto.ValorIss).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "Aliquota>{0}</" + tipos + "Aliquota>", string.Format("{0:0.00}", this.docto.Aliquota).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "DescontoIncondicionado>{0}</" + tipos + "DescontoIncondicionado>", string.Format("{0:0.00}", this.docto.ValorDescontoDoc).Replace(",", "."));
            sb.AppendFormat("<" + tipos + "DescontoCondicionado>{0}</" + tipos + "DescontoCondicionado>",string.Format("{0:0.00}","0,00").Replace(",","."));
            return sb.ToString();
        }

        /// <summary>
        /// When the taker's UF is "EX", the identification block is left out, and Endereco also
        /// drops the complement and postal code. Name, address and contact are always written.
        /// </summary>
        private string Tomador()
        {
            StringBuilder sb = new StringBuilder();
            if (docto.Tomador.Uf != "EX")
            {
                sb.AppendFormat("<" + tipos + "IdentificacaoTomador>{0}</" + tipos + "IdentificacaoTomador>", this.IdentificacaoTomador());
            }
            sb.AppendFormat("<" + tipos + "RazaoSocial>{0}</" + tipos + "RazaoSocial>", Escapar(this.docto.Tomador.RazaoSocial));
            // The Endereco builder emits its own Endereco child, so the street is nested inside an
            // element of the same name.
            sb.AppendFormat("<" + tipos + "Endereco>{0}</" + tipos + "Endereco>", this.Endereco());
            sb.AppendFormat("<" + tipos + "Contato>{0}</" + tipos + "Contato>", this.Contato());
            return sb.ToString();
        }

        private string Endereco()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Endereco>{0}</" + tipos + "Endereco>", Escapar(this.docto.Tomador.Endereco));
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", Escapar(this.docto.Tomador.Numero));
            if (docto.Tomador.Uf != "EX" && !String.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<" + tipos + "Complemento>{0}</" + tipos + "Complemento>", Escapar(this.docto.Tomador.Complemento));
            }
            sb.AppendFormat("<" + tipos + "Bairro>{0}</" + tipos + "Bairro>", Escapar(this.docto.Tomador.Bairro));
            sb.AppendFormat("<" + tipos + "CodigoMunicipio>{0}</" + tipos + "CodigoMunicipio>", Escapar(this.docto.Tomador.CodMunicipio));
            sb.AppendFormat("<" + tipos + "Uf>{0}</" + tipos + "Uf>", Escapar(this.docto.Tomador.Uf));

            if (!String.IsNullOrEmpty(docto.Tomador.Cep) && docto.Tomador.Uf != "EX")
            {
                sb.AppendFormat("<" + tipos + "Cep>{0}</" + tipos + "Cep>", Escapar(this.docto.Tomador.Cep));
            }

            return sb.ToString();
        }

        private string Contato()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Telefone>{0}</" + tipos + "Telefone>", Escapar(this.docto.Tomador.Fone));
            sb.AppendFormat("<" + tipos + "Email>{0}</" + tipos + "Email>", Escapar(this.docto.Tomador.Email));
            return sb.ToString();
        }

        private string IdentificacaoTomador()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "CpfCnpj>{0}</" + tipos + "CpfCnpj>", this.CpfCnpj());
            if (!string.IsNullOrEmpty(this.docto.Tomador.InscricaoMunicipal))
            {
                // The taker's municipal registration is added only when non-empty, and without the
                // prefix.
                sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", Escapar(this.docto.Tomador.InscricaoMunicipal));
            }

            return sb.ToString();
        }

        private string CpfCnpj()
        {
            StringBuilder sb = new StringBuilder();
            // CNPJ is used when present; otherwise CPF is written, giving an empty element if CPF
            // is empty or null.
            if (!string.IsNullOrEmpty(this.docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<" + tipos + "Cnpj>{0}</" + tipos + "Cnpj>", Escapar(this.docto.Tomador.Cnpj));
            }
            else
            {
                sb.AppendFormat("<" + tipos + "Cpf>{0}</" + tipos + "Cpf>", Escapar(this.docto.Tomador.Cpf));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shared by the declaration and the status, lot and RPS queries: the provider's CNPJ
        /// inside CpfCnpj, then its municipal registration.
        /// </summary>
        private string Prestador()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "CpfCnpj><" + tipos + "Cnpj>{0}</" + tipos + "Cnpj></" + tipos + "CpfCnpj>", this.docto.Prestador.Cnpj, Empresa.CpfContribuinte);
            sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", this.docto.Prestador.InscricaoMunicipal);
            return sb.ToString();
        }

        /// <summary>
        /// The request Id is fixed at "1", and the cancellation code is fixed at "0001".
        /// </summary>
        private string InfPedidoCancelamento()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "InfPedidoCancelamento Id=\"1\">");
            sb.AppendFormat("<" + tipos + "IdentificacaoNfse>{0}</" + tipos + "IdentificacaoNfse>", this.IdentificacaoNfse());
            sb.Append("<CodigoCancelamento>0001</CodigoCancelamento>");
            sb.Append("</" + tipos + "InfPedidoCancelamento>");
            return sb.ToString();
        }

        /// <summary>
        /// Identifies the note by number, provider CNPJ in an unprefixed Cnpj element, and
        /// municipal registration. The municipality code is "9999999" when the taker's UF is "EX",
        /// and the provider's CodMun otherwise.
        /// </summary>
        private string IdentificacaoNfse()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", this.docto.Numero);
            sb.AppendFormat("<" + tipos + "CpfCnpj><Cnpj>{0}</Cnpj></" + tipos + "CpfCnpj>", this.docto.Prestador.Cnpj);
            sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", this.docto.Prestador.InscricaoMunicipal);

            if (this.docto.Tomador.Uf == "EX")
                sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", "9999999");
            else
                sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", this.docto.Prestador.CodMun);
            return sb.ToString();
        }
    }
}
