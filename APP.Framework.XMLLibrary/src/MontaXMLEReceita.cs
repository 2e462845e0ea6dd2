/*
 * Builds four service-invoice request bodies as strings: batch submission, RPS lookup, batch
 * status by protocol and cancellation, each rooted in the namespace held by Namespace. Values come
 * from the MDoctoNFSe given to the constructor plus company-wide settings read from Empresa and
 * ConfiguracaoEmpresa. EnviarLoteRpsEnvio nests InfDeclaracaoPrestacaoServico, which joins the
 * Servico, Prestador and Tomador fragments. IdentificacaoRps and Prestador are reused by the query
 * methods, so submission and lookup identify the RPS the same way. CNPJ, registration and
 * municipality codes are written as stored, with no digit stripping.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using System.Text;
    using APP.Framework.ModeloNFSe;
    using APP.Database.XMLDatabase;

    /// <summary>
    /// Mensagens do e-Receita (Montes Claros): ABRASF 2.02 (http://www.abrasf.org.br/nfse.xsd), em texto,
    /// enviadas com o cabeçalho nfseCabecMsg. Mesma estrutura de XMLISSOnlineAeg, sem o bloco MetodoInfo.
    /// </summary>
    public class MontaXMLEReceita
    {
        /// <summary>
        /// Default namespace on each root element. No child declares a prefix, so every child
        /// inherits it.
        /// </summary>
        private const string Namespace = "http://www.abrasf.org.br/nfse.xsd";

        /// <summary>
        /// Set once by the constructor and read by every builder method.
        /// </summary>
        private MDoctoNFSe docto;

        public MontaXMLEReceita(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// Converts to text and replaces the XML special characters, so null becomes an empty
        /// element body.
        /// </summary>
        private static string Escapar(object valor)
        {
            return SecurityElement.Escape(Convert.ToString(valor));
        }

        /// <summary>
        /// Two decimals and a dot, whatever the machine culture.
        /// </summary>
        private static string Valor(decimal valor)
        {
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Submits one RPS per batch: QuantidadeRps is fixed at 1 and ListaRps holds only the
        /// declaration built from docto. The provider's CNPJ and registration are inserted as
        /// stored, so any punctuation in them reaches the XML.
        /// </summary>
        public string EnviarLoteRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<EnviarLoteRpsEnvio xmlns=\"{0}\">", Namespace);
            sb.AppendFormat("<LoteRps Id=\"lote{0}\" versao=\"2.02\">", docto.NumeroLote);
            sb.AppendFormat("<NumeroLote>{0}</NumeroLote>", docto.NumeroLote);
            sb.AppendFormat("<CpfCnpj><Cnpj>{0}</Cnpj></CpfCnpj>", docto.Prestador.Cnpj);
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal);
            sb.Append("<QuantidadeRps>1</QuantidadeRps>");
            sb.AppendFormat("<ListaRps><Rps>{0}</Rps></ListaRps>", InfDeclaracaoPrestacaoServico());
            sb.Append("</LoteRps>");
            sb.Append("</EnviarLoteRpsEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// Reuses the IdentificacaoRps and Prestador fragments from submission, so number, series
        /// and type 1 match what was sent.
        /// </summary>
        public string ConsultarNfseRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<ConsultarNfseRpsEnvio xmlns=\"{0}\">", Namespace);
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", IdentificacaoRps());
            sb.AppendFormat("<Prestador>{0}</Prestador>", Prestador());
            sb.Append("</ConsultarNfseRpsEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// protocolo is escaped before insertion and is the only input taken from outside docto.
        /// </summary>
        public string ConsultarLoteRps(string protocolo)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<ConsultarLoteRpsEnvio xmlns=\"{0}\">", Namespace);
            sb.AppendFormat("<Prestador>{0}</Prestador>", Prestador());
            sb.AppendFormat("<Protocolo>{0}</Protocolo>", Escapar(protocolo));
            sb.Append("</ConsultarLoteRpsEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// Identifies the invoice by docto.Numero and the provider's CNPJ, registration and
        /// municipality. The reason code is fixed at 1 and no free-text reason is sent.
        /// </summary>
        public string CancelarNfse()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<CancelarNfseEnvio xmlns=\"{0}\">", Namespace);
            sb.Append("<Pedido>");
            sb.AppendFormat("<InfPedidoCancelamento Id=\"cancelamento{0}\">", docto.Numero);
            sb.Append("<IdentificacaoNfse>");
            sb.AppendFormat("<Numero>{0}</Numero>", docto.Numero);
            sb.AppendFormat("<CpfCnpj><Cnpj>{0}</Cnpj></CpfCnpj>", docto.Prestador.Cnpj);
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal);
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Prestador.CodMun);
            sb.Append("</IdentificacaoNfse>");
            sb.Append("<CodigoCancelamento>1</CodigoCancelamento>");
            sb.Append("</InfPedidoCancelamento>");
            sb.Append("</Pedido>");
            sb.Append("</CancelarNfseEnvio>");
            return sb.ToString();
        }

        private string IdentificacaoRps()
        {
            // Tipo is fixed at 1. A null series yields an empty Serie element.
            return string.Format("<Numero>{0}</Numero><Serie>{1}</Serie><Tipo>1</Tipo>", docto.Numero, Escapar(docto.Serie));
        }

        private string Prestador()
        {
            return string.Format("<CpfCnpj><Cnpj>{0}</Cnpj></CpfCnpj><InscricaoMunicipal>{1}</InscricaoMunicipal>", docto.Prestador.Cnpj, docto.Prestador.InscricaoMunicipal);
        }

        /// <summary>
        /// Assembles the declaration that EnviarLoteRpsEnvio wraps in Rps. DataEmissao and
        /// Competencia both take the emission date in yyyy-MM-dd, so the competence is always the
        /// emission day. Status is fixed at 1.
        /// </summary>
        private string InfDeclaracaoPrestacaoServico()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<InfDeclaracaoPrestacaoServico Id=\"rps{0}\">", docto.Numero);
            sb.Append("<Rps>");
            sb.AppendFormat("<IdentificacaoRps>{0}</IdentificacaoRps>", IdentificacaoRps());
            sb.AppendFormat("<DataEmissao>{0}</DataEmissao>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.Append("<Status>1</Status>");
            sb.Append("</Rps>");
            sb.AppendFormat("<Competencia>{0}</Competencia>", docto.DataEmissao.ToString("yyyy-MM-dd"));
            sb.AppendFormat("<Servico>{0}</Servico>", Servico());
            sb.AppendFormat("<Prestador>{0}</Prestador>", Prestador());
            sb.AppendFormat("<Tomador>{0}</Tomador>", Tomador());
            // Only the first character of the setting is sent, so a stored "6 - x" yields "6".
            // When the setting is empty the element is left out.
            if (!string.IsNullOrEmpty(Empresa.RegimeEspTrib))
            {
                sb.AppendFormat("<RegimeEspecialTributacao>{0}</RegimeEspecialTributacao>", Empresa.RegimeEspTrib.Substring(0, 1));
            }
            // Exactly "SIM" maps to 1; anything else, including null, maps to 2. The same rule
            // applies to the cultural incentive flag.
            sb.AppendFormat("<OptanteSimplesNacional>{0}</OptanteSimplesNacional>", Empresa.SimplesNacional == "SIM" ? 1 : 2);
            sb.AppendFormat("<IncentivoFiscal>{0}</IncentivoFiscal>", Empresa.IncentivadorCultural == "SIM" ? 1 : 2);
            sb.Append("</InfDeclaracaoPrestacaoServico>");
            return sb.ToString();
        }

        private string Servico()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Valores>");
            sb.AppendFormat("<ValorServicos>{0}</ValorServicos>", Valor(docto.ValorServicos));
            sb.AppendFormat("<ValorDeducoes>{0}</ValorDeducoes>", Valor(docto.ValorDeducoes));
            sb.AppendFormat("<ValorPis>{0}</ValorPis>", Valor(docto.ValorPisRetido));
            sb.AppendFormat("<ValorCofins>{0}</ValorCofins>", Valor(docto.ValorCofinsRetido));
            sb.AppendFormat("<ValorInss>{0}</ValorInss>", Valor(docto.ValorInssRetido));
            sb.AppendFormat("<ValorIr>{0}</ValorIr>", Valor(docto.ValorIRRetido));
            sb.AppendFormat("<ValorCsll>{0}</ValorCsll>", Valor(docto.ValorCsllRetido));
            sb.AppendFormat("<OutrasRetencoes>{0}</OutrasRetencoes>", Valor(docto.OutrasRetencoes));
            sb.AppendFormat("<ValorIss>{0}</ValorIss>", Valor(docto.ValorIss));
            // The rate goes through Valor, so it is rounded to two decimals: 2.5 becomes "2.50"
            // and finer rates lose digits.
            sb.AppendFormat("<Aliquota>{0}</Aliquota>", Valor(docto.Aliquota));
            sb.AppendFormat("<DescontoIncondicionado>{0}</DescontoIncondicionado>", Valor(docto.ValorDescontoDoc));
            sb.Append("<DescontoCondicionado>0.00</DescontoCondicionado>");
            sb.Append("</Valores>");
            // A positive withheld ISS sends IssRetido 1 followed by ResponsavelRetencao 1.
            // Otherwise IssRetido is 2 and the responsible element is left out.
            sb.AppendFormat("<IssRetido>{0}</IssRetido>", docto.ValorIssRetido > 0 ? 1 : 2);
            if (docto.ValorIssRetido > 0)
            {
                sb.Append("<ResponsavelRetencao>1</ResponsavelRetencao>");
            }
            // The service list item comes from the first document item only. An empty item list
            // gives an empty element.
            sb.AppendFormat("<ItemListaServico>{0}</ItemListaServico>", docto.Item.Count > 0 ? docto.Item.ElementAt(0).ListServ : "");
            sb.AppendFormat("<CodigoCnae>{0}</CodigoCnae>", Empresa.Cnae);
            sb.AppendFormat("<CodigoTributacaoMunicipio>{0}</CodigoTributacaoMunicipio>", ConfiguracaoEmpresa.CodTribMunicipio);

            string discriminacao = string.Empty;
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                // Each item appends its text, quantity and unit value. The numbers use the current
                // culture's default formatting, so the decimal separator may be a comma, and a
                // null Discriminacao adds nothing.
                discriminacao += " Produto: " + item.Discriminacao + " / Quantidade: " + item.Quantidade + " / Valor: " + item.ValorUnit;
            }
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += " / Observações: " + docto.InfComplementar;
            }
            // Only text longer than 2000 characters is cut, down to 1999. It is then trimmed and
            // escaped, so entities can push the written length past the cut.
            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }
            sb.AppendFormat("<Discriminacao>{0}</Discriminacao>", Escapar(discriminacao.Trim()));
            // The service municipality and the ISS incidence both use the provider's municipality,
            // and ExigibilidadeISS is fixed at 1.
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Prestador.CodMun);
            sb.Append("<ExigibilidadeISS>1</ExigibilidadeISS>");
            sb.AppendFormat("<MunicipioIncidencia>{0}</MunicipioIncidencia>", docto.Prestador.CodMun);
            return sb.ToString();
        }

        /// <summary>
        /// Foreign customers (Uf "EX") get no IdentificacaoTomador block. Others send the CNPJ when
        /// present, otherwise the CPF even if it is empty, plus the registration when set.
        /// </summary>
        private string Tomador()
        {
            StringBuilder sb = new StringBuilder();
            if (docto.Tomador.Uf != "EX")
            {
                sb.Append("<IdentificacaoTomador><CpfCnpj>");
                if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
                    sb.AppendFormat("<Cnpj>{0}</Cnpj>", docto.Tomador.Cnpj);
                else
                    sb.AppendFormat("<Cpf>{0}</Cpf>", docto.Tomador.Cpf);
                sb.Append("</CpfCnpj>");
                if (!string.IsNullOrEmpty(docto.Tomador.InscricaoMunicipal))
                {
                    sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", Escapar(docto.Tomador.InscricaoMunicipal));
                }
                sb.Append("</IdentificacaoTomador>");
            }
            sb.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", Escapar(docto.Tomador.RazaoSocial));
            sb.Append("<Endereco>");
            sb.AppendFormat("<Endereco>{0}</Endereco>", Escapar(docto.Tomador.Endereco));
            sb.AppendFormat("<Numero>{0}</Numero>", Escapar(docto.Tomador.Numero));
            if (!string.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<Complemento>{0}</Complemento>", Escapar(docto.Tomador.Complemento));
            }
            sb.AppendFormat("<Bairro>{0}</Bairro>", Escapar(docto.Tomador.Bairro));
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Tomador.CodMunicipio);
            sb.AppendFormat("<Uf>{0}</Uf>", docto.Tomador.Uf);
            // The postal code is written only when set, as stored.
            if (!string.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<Cep>{0}</Cep>", docto.Tomador.Cep);
            }
            sb.Append("</Endereco>");
            // Contato is always written. A null phone or e-mail produces an empty element.
            sb.AppendFormat("<Contato><Telefone>{0}</Telefone><Email>{1}</Email></Contato>", Escapar(docto.Tomador.Fone), Escapar(docto.Tomador.Email));
            return sb.ToString();
        }
    }
}
