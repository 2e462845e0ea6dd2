/*
 * Builds the Memory lot XML as a single string. EnviarLoteRpsEnvio writes the LoteRps header
 * around one Rps, and InfRps assembles that Rps with the Servico and Tomador builders in schema
 * order. Document data comes from the docto field, while company settings come from the static
 * Empresa and ConfiguracaoEmpresa. Only free-text fields pass through Escapar. Numbers, codes and
 * CNPJ/CPF are written raw through AppendFormat, which uses the current culture, so money goes
 * through Valor to force a dot.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Security;
    using System.Text;
    using APP.Framework.ModeloNFSe;
    using APP.Database.XMLDatabase;

    /// <summary>
    /// Lote de RPS do provedor Memory / NFSe Brasil (Conselheiro Lafaiete): ABRASF 1 com o esquema
    /// rps.xsd do nfsebrasil.net.br, enviado como texto ao método importarLoteRPS.
    /// </summary>
    public class MontaXMLMemory
    {
        private MDoctoNFSe docto;

        public MontaXMLMemory(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        private static string Escapar(object valor)
        {
            // This conversion has no format provider, so it follows the current culture, and a
            // null value becomes an empty string before it is escaped.
            return SecurityElement.Escape(Convert.ToString(valor));
        }

        private static string Valor(decimal valor)
        {
            // The value is formatted in the current culture and the comma is then swapped for a
            // dot, so under pt-BR 1234,5 becomes "1234.50". The format has no group separator, so
            // no other commas can appear.
            return string.Format("{0:0.00}", valor).Replace(",", ".");
        }

        public string EnviarLoteRpsEnvio()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<EnviarLoteRpsEnvio xmlns:xs=\"http://www.nfsebrasil.net.br/nfse/rps/xsd/rps.xsd\">");
            // The LoteRps Id is the lot number itself, the same value as NumeroLote, and
            // codMunicipio is the prestador's municipality.
            sb.AppendFormat("<LoteRps codMunicipio=\"{0}\" versao=\"1\" Id=\"{1}\">", docto.Prestador.CodMun, docto.NumeroLote);
            sb.AppendFormat("<NumeroLote>{0}</NumeroLote>", docto.NumeroLote);
            sb.AppendFormat("<Cnpj>{0}</Cnpj>", docto.Prestador.Cnpj);
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal);
            // QuantidadeRps is fixed at 1, which matches the single Rps written into ListaRps.
            sb.Append("<QuantidadeRps>1</QuantidadeRps>");
            sb.AppendFormat("<ListaRps><Rps>{0}</Rps></ListaRps>", InfRps());
            sb.Append("</LoteRps>");
            sb.Append("</EnviarLoteRpsEnvio>");
            return sb.ToString();
        }

        private string InfRps()
        {
            StringBuilder sb = new StringBuilder();
            // The InfRps Id is the bare RPS number, and the same number goes into
            // IdentificacaoRps.
            sb.AppendFormat("<InfRps Id=\"{0}\">", docto.Numero);
            sb.AppendFormat("<IdentificacaoRps><Numero>{0}</Numero><Serie>{1}</Serie><Tipo>1</Tipo></IdentificacaoRps>", docto.Numero, Escapar(docto.Serie));
            sb.AppendFormat("<DataEmissao>{0}</DataEmissao>", docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
            // NaturezaOperacao is 3 only when BaseCalculo is exactly zero, and 1 otherwise.
            sb.AppendFormat("<NaturezaOperacao>{0}</NaturezaOperacao>", docto.BaseCalculo == 0 ? 3 : 1);
            if (!string.IsNullOrEmpty(Empresa.RegimeEspTrib))
            {
                // Only the first character of the setting is sent, so a value that starts with "3"
                // sends 3. The element is omitted when the setting is empty.
                sb.AppendFormat("<RegimeEspecialTributacao>{0}</RegimeEspecialTributacao>", Empresa.RegimeEspTrib.Substring(0, 1));
            }
            // Only the exact, case-sensitive text "SIM" gives 1. Anything else, including null,
            // gives 2, and the same rule applies to IncentivadorCultural.
            sb.AppendFormat("<OptanteSimplesNacional>{0}</OptanteSimplesNacional>", Empresa.SimplesNacional == "SIM" ? 1 : 2);
            sb.AppendFormat("<IncentivadorCultural>{0}</IncentivadorCultural>", Empresa.IncentivadorCultural == "SIM" ? 1 : 2);
            sb.Append("<Status>1</Status>");
            sb.AppendFormat("<Servico>{0}</Servico>", Servico());
            sb.AppendFormat("<Prestador><Cnpj>{0}</Cnpj><InscricaoMunicipal>{1}</InscricaoMunicipal></Prestador>", docto.Prestador.Cnpj, docto.Prestador.InscricaoMunicipal);
            sb.AppendFormat("<Tomador>{0}</Tomador>", Tomador());
            sb.Append("</InfRps>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes Valores first and then the codes, the discriminação and the municipality, in
        /// schema order. The percentage rate is sent as a fraction with four decimals, so 2.5
        /// becomes 0.0250.
        /// </summary>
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
            // IssRetido is 1 when the retained ISS is positive and 2 otherwise.
            sb.AppendFormat("<IssRetido>{0}</IssRetido>", docto.ValorIssRetido > 0 ? 1 : 2);
            sb.AppendFormat("<ValorIss>{0}</ValorIss>", Valor(docto.ValorIss));
            sb.AppendFormat("<OutrasRetencoes>{0}</OutrasRetencoes>", Valor(docto.OutrasRetencoes));
            // ABRASF 1: alíquota em fração (5% = 0.0500)
            sb.AppendFormat("<Aliquota>{0}</Aliquota>", string.Format("{0:0.0000}", docto.Aliquota / 100).Replace(",", "."));
            sb.AppendFormat("<DescontoIncondicionado>{0}</DescontoIncondicionado>", Valor(docto.ValorDescontoDoc));
            // DescontoCondicionado is always written as zero.
            sb.Append("<DescontoCondicionado>0.00</DescontoCondicionado>");
            sb.Append("</Valores>");
            // Both codes come from company configuration rather than from the document, and they
            // are written unescaped.
            sb.AppendFormat("<CodigoTributacaoMunicipio>{0}</CodigoTributacaoMunicipio>", ConfiguracaoEmpresa.CodTribMunicipio);
            sb.AppendFormat("<CodigoCnae>{0}</CodigoCnae>", Empresa.Cnae);

            string discriminacao = string.Empty;
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                // Each item adds "description - Qtde: q - R$ v ". The unit value uses the current
                // culture without the dot swap, so under pt-BR 150 becomes "150,00".
                discriminacao += item.Discriminacao + " - Qtde: " + item.Quantidade + " - R$ " + string.Format("{0:0.00}", item.ValorUnit) + " ";
            }
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += "/ Observações: " + docto.InfComplementar;
            }
            // Text over 2000 characters is cut to 1999. The cut happens before escaping, so
            // entities such as &amp; can make the element longer afterwards.
            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }
            sb.AppendFormat("<Discriminacao>{0}</Discriminacao>", Escapar(discriminacao.Trim()));
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Prestador.CodMun);
            return sb.ToString();
        }

        private string Tomador()
        {
            StringBuilder sb = new StringBuilder();
            // For a tomador with UF "EX", the whole IdentificacaoTomador block is left out.
            if (docto.Tomador.Uf != "EX")
            {
                sb.Append("<IdentificacaoTomador><CpfCnpj>");
                // A CNPJ takes precedence. Otherwise the Cpf element is written, even when the CPF
                // is empty.
                if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
                    sb.AppendFormat("<Cnpj>{0}</Cnpj>", docto.Tomador.Cnpj);
                else
                    sb.AppendFormat("<Cpf>{0}</Cpf>", docto.Tomador.Cpf);
                sb.Append("</CpfCnpj></IdentificacaoTomador>");
            }
            sb.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", Escapar(docto.Tomador.RazaoSocial));
            sb.Append("<Endereco>");
            sb.AppendFormat("<Endereco>{0}</Endereco>", Escapar(docto.Tomador.Endereco));
            sb.AppendFormat("<Numero>{0}</Numero>", Escapar(docto.Tomador.Numero));
            // Complemento, Cep, Email and Telefone appear only when they are non-empty. The other
            // address elements are always written, possibly empty.
            if (!string.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<Complemento>{0}</Complemento>", Escapar(docto.Tomador.Complemento));
            }
            sb.AppendFormat("<Bairro>{0}</Bairro>", Escapar(docto.Tomador.Bairro));
            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Tomador.CodMunicipio);
            sb.AppendFormat("<Uf>{0}</Uf>", docto.Tomador.Uf);
            if (!string.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<Cep>{0}</Cep>", docto.Tomador.Cep);
            }
            sb.Append("</Endereco>");
            if (!string.IsNullOrEmpty(docto.Tomador.Email))
            {
                sb.AppendFormat("<Email>{0}</Email>", Escapar(docto.Tomador.Email));
            }
            if (!string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                sb.AppendFormat("<Telefone>{0}</Telefone>", Escapar(docto.Tomador.Fone));
            }
            return sb.ToString();
        }
    }
}
