/*
 * Builds, as one string, the XML lot message that submits a single RPS taken from the MDoctoNFSe
 * given to the constructor. LoteRps is the entry point: it writes the lot header and the provider
 * identification, then calls ListaRps, which wraps Rps. Rps appends the identification, provider,
 * taker, services and amounts, and each of these comes from its own private method as an XML
 * fragment. All fragments read the same docto field, plus static Empresa and ConfiguracaoEmpresa
 * values for company settings. Names, addresses and descriptions pass through
 * SecurityElement.Escape, and amounts are written with two decimals with any decimal comma turned
 * into a dot.
 */
using System;
using System.Security;
using System.Text;
using System.Windows.Forms;

using APP.Framework.XMLLibrary;
using APP.Database.XMLDatabase;
namespace APP.Framework.XMLLibrary
{
    public class MontaXMLEL
    {
        /// <summary>
        /// Source document that every builder method reads; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        private APP.Framework.ModeloNFSe.MDoctoNFSe docto;

        public MontaXMLEL(APP.Framework.ModeloNFSe.MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// Returns the complete lot XML. The lot always declares QuantidadeRps 1 and carries
        /// exactly one Rps element built from docto.
        /// </summary>
        public string LoteRps()
        {
            StringBuilder sb = new StringBuilder();
            string id = string.Empty;

            sb.Append("<LoteRps xmlns=\"http://www.el.com.br/nfse/xsd/el-nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xsi:schemaLocation=\"http://www.el.com.br/nfse/xsd/el-nfse.xsd el-nfse.xsd\">");
            // The Id is the hash that FnvHash.GetHash gives for a fixed prefix joined to the lot
            // number, written as decimal text and cut to at most 14 characters, so the same lot
            // number always yields the same Id.
            id = FnvHash.GetHash("MonitorNFe" + docto.NumeroLote, 32).ToString();
            if (id.Length > 14)
                id = id.Substring(0, 14);

            sb.AppendFormat("<Id>{0}</Id>", id);
            // NumeroLote is the four-digit issue year followed by the lot number left-padded with
            // zeros to seven digits, so lot 42 gives the year then 0000042; a lot number longer
            // than seven digits is not shortened.
            sb.AppendFormat("<NumeroLote>{0}{1}</NumeroLote>", docto.DataEmissao.ToString("yyyy"), docto.NumeroLote.ToString().PadLeft(7, '0'));
            sb.AppendFormat("<QuantidadeRps>{0}</QuantidadeRps>", 1);
            sb.Append(this.IdentificacaoPrestador());
            sb.Append(this.ListaRps());
            sb.Append("</LoteRps>");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the RPS number the same way as the lot number, from the issue year plus
        /// docto.Numero padded to seven digits. It is public, so callers can reproduce the number
        /// written into IdentificacaoRps.
        /// </summary>
        public string NumeroRps()
        {
            return docto.DataEmissao.ToString("yyyy") + docto.Numero.ToString().PadLeft(7, '0');
        }

        private string IdentificacaoRps()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<IdentificacaoRps>");
            sb.AppendFormat("<Numero>{0}</Numero>", this.NumeroRps());
            sb.AppendFormat("<Serie>{0}</Serie>", docto.Serie);
            sb.AppendFormat("<Tipo>{0}</Tipo>", 1);
            sb.Append("</IdentificacaoRps>");

            return sb.ToString();
        }

        /// <summary>
        /// Provider identification block, used both in the lot header and inside DadosPrestador;
        /// the provider always gets indicator 2 next to its Cnpj.
        /// </summary>
        private string IdentificacaoPrestador()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<IdentificacaoPrestador>");
            sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", docto.Prestador.Cnpj);
            sb.AppendFormat("<IndicacaoCpfCnpj>{0}</IndicacaoCpfCnpj>", 2);
            sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Prestador.InscricaoMunicipal);
            sb.Append("</IdentificacaoPrestador>");

            return sb.ToString();
        }

        private string ListaRps()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ListaRps>");
            sb.Append(Rps());
            sb.Append("</ListaRps>");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the single Rps element, appending its children in a fixed order: Id, place, ISS
        /// retention flag, issue date, identification, provider, taker, services, amounts, optional
        /// note and status.
        /// </summary>
        private string Rps()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Rps>");
            // Uses the same Id scheme as the lot but hashes the RPS number, so the lot and its RPS
            // get different Ids unless the two numbers are equal.
            string id = FnvHash.GetHash("MonitorNFe" + docto.Numero, 32).ToString();
            if (id.Length > 14)
                id = id.Substring(0, 14);
            sb.AppendFormat("<Id>{0}</Id>", id);
            sb.AppendFormat("<LocalPrestacao>{0}</LocalPrestacao>", 2);
            // IssRetido is 2 when docto.ValorIssRetido is positive and 1 otherwise, which includes
            // zero and negative values.
            sb.AppendFormat("<IssRetido>{0}</IssRetido>", docto.ValorIssRetido > 0 ? "2" : "1");
            sb.AppendFormat("<DataEmissao>{0}</DataEmissao>", docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
            sb.Append(this.IdentificacaoRps());
            sb.Append(DadosPrestador());
            sb.Append(DadosTomador());
            sb.Append(Servicos());
            sb.Append(Valores());

            // Observacao is left out entirely when InfComplementar is null or empty.
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                sb.AppendFormat("<Observacao>{0}</Observacao>", SecurityElement.Escape(docto.InfComplementar));
            }

            sb.Append("<Status>1</Status>");
            sb.Append("</Rps>");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the amounts block. ValorServicos and ValorLiquidoNfse are always written, and
        /// every other amount appears only when it is greater than zero. Each value is formatted
        /// with {0:0.00} under the current culture and any comma becomes a dot, so 1234.5 under a
        /// comma-decimal culture is written as 1234.50.
        /// </summary>
        private string Valores()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Valores>");
            sb.AppendFormat("<ValorServicos>{0}</ValorServicos>", string.Format("{0:0.00}", docto.ValorServicos).Replace(",", "."));
            if (docto.ValorDeducoes > 0) sb.AppendFormat("<ValorDeducoes>{0}</ValorDeducoes>", string.Format("{0:0.00}", docto.ValorDeducoes).Replace(",", "."));
            if (docto.ValorPisRetido > 0)
            {
                sb.AppendFormat("<ValorPis>{0}</ValorPis>", string.Format("{0:0.00}", docto.ValorPisRetido).Replace(",", "."));
            }

            if (docto.ValorCofinsRetido > 0)
            {
                sb.AppendFormat("<ValorCofins>{0}</ValorCofins>", string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(",", "."));
            }

            if (docto.ValorInssRetido > 0)
            {
                sb.AppendFormat("<ValorInss>{0}</ValorInss>", string.Format("{0:0.00}", docto.ValorInssRetido).Replace(",", "."));
            }

            if (docto.ValorIRRetido > 0)
            {
                sb.AppendFormat("<ValorIr>{0}</ValorIr>", string.Format("{0:0.00}", docto.ValorIRRetido).Replace(",", "."));
            }

            if (docto.ValorCsllRetido > 0)
            {
                sb.AppendFormat("<ValorCsll>{0}</ValorCsll>", string.Format("{0:0.00}", docto.ValorCsllRetido).Replace(",", "."));
            }

            // For one specific company CNPJ, ValorIss is written as 0.00 even when docto.ValorIss
            // is zero; for any other company it is written only when positive.
            if (Empresa.Cnpj.Equals("11222333000181"))
            {
                sb.AppendFormat("<ValorIss>{0}</ValorIss>", "0.00");
            }
            else if (docto.ValorIss > 0)
            {
                sb.AppendFormat("<ValorIss>{0}</ValorIss>", string.Format("{0:0.00}", docto.ValorIss).Replace(",", "."));
            }

            if (docto.OutrasRetencoes > 0)
            {
                sb.AppendFormat("<ValorOutrasRetencoes>{0}</ValorOutrasRetencoes>", string.Format("{0:0.00}", docto.OutrasRetencoes).Replace(",", "."));
            }

            // The net value is the service amount minus every withheld amount, including withheld
            // ISS but not deductions or ValorIss. For example, 1000.00 with PIS 6.50, COFINS 30.00
            // and withheld ISS 50.00 gives 913.50. The result is written even when negative.
            sb.AppendFormat("<ValorLiquidoNfse>{0}</ValorLiquidoNfse>", string.Format("{0:0.00}", (docto.ValorServicos - docto.ValorPisRetido - docto.ValorCofinsRetido - docto.ValorInssRetido - docto.ValorIRRetido - docto.ValorCsllRetido - docto.OutrasRetencoes - docto.ValorIssRetido)).Replace(",", "."));

            if (docto.ValorIssRetido > 0)
            {
                sb.AppendFormat("<ValorIssRetido>{0}</ValorIssRetido>", string.Format("{0:0.00}", docto.ValorIssRetido).Replace(",", "."));
            }

            sb.Append("</Valores>");

            return sb.ToString();
        }

        /// <summary>
        /// Emits one Servico per entry in docto.Item inside a single Servicos element, so an empty
        /// Item list yields an empty Servicos element. The provider's Cnae, when present, is
        /// repeated in every item, and ListServ fills both service code fields.
        /// </summary>
        private string Servicos()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbItem = new StringBuilder();

            foreach (var docItem in docto.Item)
            {
                sbItem.Append("<Servico>");
                if (!string.IsNullOrEmpty(docto.Prestador.Cnae))
                {
                    sbItem.AppendFormat("<CodigoCnae>{0}</CodigoCnae>", docto.Prestador.Cnae);
                }
                sbItem.AppendFormat("<CodigoServico116>{0}</CodigoServico116>", docItem.ListServ);
                sbItem.AppendFormat("<CodigoServicoMunicipal>{0}</CodigoServicoMunicipal>", docItem.ListServ);
                sbItem.AppendFormat("<Quantidade>{0}</Quantidade>", string.Format("{0:0.00}", "1").Replace(",", "."));
                sbItem.AppendFormat("<Unidade>{0}</Unidade>", SecurityElement.Escape(docItem.Unidade));
                sbItem.AppendFormat("<Descricao>{0}</Descricao>", SecurityElement.Escape(docItem.Discriminacao));
                // Aliquota is divided by 100 and written with four decimals, so a stored 5 comes
                // out as 0.0500 when Aliquota is a decimal or floating-point type.
                sbItem.AppendFormat("<Aliquota>{0}</Aliquota>", string.Format("{0:0.0000}", docItem.Aliquota / 100).Replace(",", "."));
                sbItem.AppendFormat("<ValorServico>{0}</ValorServico>", string.Format("{0:0.00}", docItem.ValorTotal).Replace(",", "."));
                sbItem.AppendFormat("<ValorIssqn>{0}</ValorIssqn>", string.Format("{0:0.00}", docItem.IssQnValor).Replace(",", "."));
                sbItem.Append("</Servico>");
            }
            sb.AppendFormat("<Servicos>{0}</Servicos>", sbItem);
            return sb.ToString();
        }

        /// <summary>
        /// Taker block, appended in this order: identification, escaped company name, address, then
        /// contact.
        /// </summary>
        private string DadosTomador()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DadosTomador>");
            sb.Append(IdentificacaoTomador());
            sb.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", SecurityElement.Escape(docto.Tomador.RazaoSocial));
            sb.Append(EnderecoTomad());
            sb.Append(ContatoTomad());
            sb.Append("</DadosTomador>");

            return sb.ToString();
        }

        /// <summary>
        /// When the taker has a phone, Telefone is written escaped. Without a phone, an empty
        /// Telefone element is still written, unless ConfiguracaoEmpresa.Estado and Cidade, joined
        /// and upper-cased, equal one specific value; then the element is left out. Email is always
        /// present and is empty when the taker has none.
        /// </summary>
        private string ContatoTomad()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Contato>");
            if (!string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                sb.AppendFormat("<Telefone>{0}</Telefone>", SecurityElement.Escape(docto.Tomador.Fone));
            }
            else
            {
                if ((ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade).ToUpper() != "ESVENDA NOVA IMIGRANTE")
                    sb.AppendFormat("<Telefone>{0}</Telefone>", "");
            }

            if (!string.IsNullOrEmpty(docto.Tomador.Email))
            {
                sb.AppendFormat("<Email>{0}</Email>", SecurityElement.Escape(docto.Tomador.Email));
            }
            else
            {
                sb.AppendFormat("<Email>{0}</Email>", "");
            }

            sb.Append("</Contato>");

            return sb.ToString();
        }

        /// <summary>
        /// Taker address: LogradouroTipo is always Rua. Street, number, complement, district and
        /// Cep are skipped when null or empty, while municipality code, name and Uf are always
        /// written.
        /// </summary>
        private string EnderecoTomad()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Endereco>");
            sb.Append("<LogradouroTipo>Rua</LogradouroTipo>");

            if (!string.IsNullOrEmpty(docto.Tomador.Endereco))
            {
                sb.AppendFormat("<Logradouro>{0}</Logradouro>", SecurityElement.Escape(docto.Tomador.Endereco));
            }

            if (!string.IsNullOrEmpty(docto.Tomador.Numero))
            {
                sb.AppendFormat("<LogradouroNumero>{0}</LogradouroNumero>", SecurityElement.Escape(docto.Tomador.Numero));
            }

            if (!string.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<LogradouroComplemento>{0}</LogradouroComplemento>", SecurityElement.Escape(docto.Tomador.Complemento));
            }

            if (!string.IsNullOrEmpty(docto.Tomador.Bairro))
            {
                sb.AppendFormat("<Bairro>{0}</Bairro>", SecurityElement.Escape(docto.Tomador.Bairro));
            }

            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Tomador.CodMunicipio);
            sb.AppendFormat("<Municipio>{0}</Municipio>", SecurityElement.Escape(docto.Tomador.NomeMunicipio));
            sb.AppendFormat("<Uf>{0}</Uf>", docto.Tomador.Uf);

            if (!string.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<Cep>{0}</Cep>", docto.Tomador.Cep);
            }

            sb.Append("</Endereco>");

            return sb.ToString();
        }


        /// <summary>
        /// A taker with Uf EX or a non-blank Passaporte gets eleven zeros and indicator 9.
        /// Otherwise CpfCnpj takes Cnpj when present and Cpf when not, while the indicator is
        /// chosen separately: 1 when Cpf is non-empty and 2 when it is empty.
        /// </summary>
        private string IdentificacaoTomador()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<IdentificacaoTomador>");

            if (docto.Tomador.Uf == "EX" || (docto.Tomador.Passaporte != null && docto.Tomador.Passaporte.Trim() != ""))
            {
                sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", "00000000000");

            }
            else if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", docto.Tomador.Cnpj);
            }
            else
            {
                sb.AppendFormat("<CpfCnpj>{0}</CpfCnpj>", docto.Tomador.Cpf);
            }

            if (docto.Tomador.Uf == "EX" || (docto.Tomador.Passaporte != null && docto.Tomador.Passaporte.Trim() != ""))
            {
                sb.AppendFormat("<IndicacaoCpfCnpj>{0}</IndicacaoCpfCnpj>", 9);
            }
            else
            {
                sb.AppendFormat("<IndicacaoCpfCnpj>{0}</IndicacaoCpfCnpj>", string.IsNullOrEmpty(docto.Tomador.Cpf) ? 2 : 1);
            }

            if (!string.IsNullOrEmpty(docto.Tomador.InscricaoMunicipal))
            {
                sb.AppendFormat("<InscricaoMunicipal>{0}</InscricaoMunicipal>", docto.Tomador.InscricaoMunicipal);
            }

            if (!string.IsNullOrEmpty(docto.Tomador.InscricaoEstadual))
            {
                sb.AppendFormat("<InscricaoEstadual>{0}</InscricaoEstadual>", docto.Tomador.InscricaoEstadual);
            }

            sb.Append("</IdentificacaoTomador>");

            return sb.ToString();
        }

        /// <summary>
        /// IncentivadorCultural and OptanteSimplesNacional are 1 when the matching Empresa setting
        /// is exactly SIM and 2 for anything else. NaturezaOperacao is 3 when docto.BaseCalculo is
        /// zero and 1 otherwise.
        /// </summary>
        private string DadosPrestador()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DadosPrestador>");
            sb.Append(IdentificacaoPrestador());
            sb.AppendFormat("<RazaoSocial>{0}</RazaoSocial>", SecurityElement.Escape(docto.Prestador.RazaoSocial));
            sb.AppendFormat("<NomeFantasia>{0}</NomeFantasia>", SecurityElement.Escape(docto.Prestador.NomeFantasia));
            sb.AppendFormat("<IncentivadorCultural>{0}</IncentivadorCultural>", Empresa.IncentivadorCultural.Equals("SIM") ? 1 : 2);
            sb.AppendFormat("<OptanteSimplesNacional>{0}</OptanteSimplesNacional>", Empresa.SimplesNacional.Equals("SIM") ? 1 : 2);
            sb.AppendFormat("<NaturezaOperacao>{0}</NaturezaOperacao>", docto.BaseCalculo == 0 ? 3 : 1);
            // Only the first character of Empresa.RegimeEspTrib is sent, so a setting beginning
            // with 6 sends 6; an empty setting sends an empty element.
            sb.AppendFormat("<RegimeEspecialTributacao>{0}</RegimeEspecialTributacao>", !Empresa.RegimeEspTrib.Equals("") ? Empresa.RegimeEspTrib.Substring(0, 1) : "");
            sb.Append(EnderecoPrest());
            sb.Append(ContatoPrest());
            sb.Append("</DadosPrestador>");

            return sb.ToString();
        }

        /// <summary>
        /// Provider contact: Telefone appears only when present, and Email is always written, taken
        /// from Empresa.Email rather than from docto.
        /// </summary>
        private string ContatoPrest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Contato>");
            if (!string.IsNullOrEmpty(docto.Prestador.Fone))
            {
                sb.AppendFormat("<Telefone>{0}</Telefone>", SecurityElement.Escape(docto.Prestador.Fone));
            }

            sb.AppendFormat("<Email>{0}</Email>", Empresa.Email);
            sb.Append("</Contato>");

            return sb.ToString();
        }

        /// <summary>
        /// Provider address follows the same layout as EnderecoTomad but has no complement, and it
        /// reads CodMun, UF and CEP from docto.Prestador.
        /// </summary>
        private string EnderecoPrest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Endereco>");
            sb.Append("<LogradouroTipo>Rua</LogradouroTipo>");

            if (!string.IsNullOrEmpty(docto.Prestador.Logradouro))
            {
                sb.AppendFormat("<Logradouro>{0}</Logradouro>", SecurityElement.Escape(docto.Prestador.Logradouro));
            }

            if (!string.IsNullOrEmpty(docto.Prestador.Numero))
            {
                sb.AppendFormat("<LogradouroNumero>{0}</LogradouroNumero>", SecurityElement.Escape(docto.Prestador.Numero));
            }

            if (!string.IsNullOrEmpty(docto.Prestador.Bairro))
            {
                sb.AppendFormat("<Bairro>{0}</Bairro>", SecurityElement.Escape(docto.Prestador.Bairro));
            }

            sb.AppendFormat("<CodigoMunicipio>{0}</CodigoMunicipio>", docto.Prestador.CodMun);
            sb.AppendFormat("<Municipio>{0}</Municipio>", SecurityElement.Escape(docto.Prestador.NomeMunicipio));
            sb.AppendFormat("<Uf>{0}</Uf>", docto.Prestador.UF);

            if (!string.IsNullOrEmpty(docto.Prestador.CEP))
            {
                sb.AppendFormat("<Cep>{0}</Cep>", docto.Prestador.CEP);
            }

            sb.Append("</Endereco>");

            return sb.ToString();
        }
    }
}
