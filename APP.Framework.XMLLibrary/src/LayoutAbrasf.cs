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
    /// Base comum dos montadores de XML de NFS-e no padrão ABRASF (1.00 e 2.0x): os dados do RPS
    /// (identificação, tomador, discriminação dos itens, valores) tirados do MDoctoNFSe e da empresa.
    /// Os elementos dos tipos levam o prefixo <see cref="tipos"/> ("tipos:" no Ginfes, vazio nos demais).
    /// </summary>
    public abstract class LayoutAbrasf
    {
        protected readonly MDoctoNFSe docto;
        protected readonly string tipos;

        protected LayoutAbrasf(MDoctoNFSe docto, string tipos)
        {
            this.docto = docto;
            // A null prefix is treated as no prefix, so later Length checks on tipos never see
            // null.
            this.tipos = tipos ?? string.Empty;
        }

        /// <summary>Elemento simples com prefixo; o valor vai escapado.</summary>
        protected static string Elemento(string prefixo, string nome, object valor)
        {
            // Values are formatted with the invariant culture, so decimals use '.'. A null value
            // gives an empty element. Escaping covers the XML special characters.
            string texto = SecurityElement.Escape(Convert.ToString(valor, CultureInfo.InvariantCulture)) ?? string.Empty;
            return string.Format("<{0}{1}>{2}</{0}{1}>", prefixo, nome, texto);
        }

        /// <summary>Elemento com conteúdo XML já montado.</summary>
        protected static string Grupo(string prefixo, string nome, string conteudo)
        {
            return string.Format("<{0}{1}>{2}</{0}{1}>", prefixo, nome, conteudo);
        }

        protected string Tipo(string nome, object valor)
        {
            return Elemento(tipos, nome, valor);
        }

        protected string TipoGrupo(string nome, string conteudo)
        {
            return Grupo(tipos, nome, conteudo);
        }

        /// <summary>Elemento de tipos só quando o valor não é vazio.</summary>
        protected string TipoOpcional(string nome, string valor)
        {
            return string.IsNullOrEmpty(valor) ? string.Empty : Tipo(nome, valor);
        }

        /// <summary>
        /// Always two decimals with '.', for example 1234.5 gives "1234.50".
        /// </summary>
        protected static string Valor(decimal valor)
        {
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only "SIM" or "1" map to "1". Anything else, null included, maps to "2".
        /// </summary>
        protected static string SimNao(string valor)
        {
            return valor == "SIM" || valor == "1" ? "1" : "2";
        }

        /// <summary>
        /// Only the first character of the configured value is sent.
        /// </summary>
        protected static string RegimeEspecial()
        {
            return string.IsNullOrEmpty(Empresa.RegimeEspTrib) ? string.Empty : Empresa.RegimeEspTrib.Substring(0, 1);
        }

        /// <summary>1 - tributação no município; 3 - isenção, quando não há base de cálculo.</summary>
        protected string NaturezaOperacao()
        {
            return this.docto.BaseCalculo == 0 ? "3" : "1";
        }

        protected string IssRetido()
        {
            return this.docto.ValorIssRetido > 0 ? "1" : "2";
        }

        protected string IdentificacaoRps()
        {
            return Tipo("Numero", this.docto.Numero) + Tipo("Serie", this.docto.Serie) + Tipo("Tipo", 1);
        }

        /// <summary>
        /// With no items the element is still emitted, but empty.
        /// </summary>
        protected string ItemListaServico()
        {
            return this.docto.Item.Count == 0 ? string.Empty : this.docto.Item.First().ListServ;
        }

        /// <summary>Município da prestação: o do ISSQN do primeiro item, ou o do prestador.</summary>
        protected string CodigoMunicipioServico()
        {
            MDoctoNFSeItem item = this.docto.Item.FirstOrDefault();
            if (item != null && !string.IsNullOrEmpty(item.CodigoMunicipio))
            {
                return item.CodigoMunicipio;
            }
            return this.docto.Prestador.CodMun.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Itens do documento (descrição, quantidade e valor) e as observações, até 2000 caracteres.</summary>
        protected string Discriminacao()
        {
            StringBuilder sb = new StringBuilder();
            foreach (MDoctoNFSeItem item in this.docto.Item)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" | ");
                }
                // Quantity drops trailing zeros, for example 2.5 gives "2.5" and 3 gives "3".
                // Items are joined by " | ".
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} - Qtde: {1:0.####} - Valor: {2:0.00}", item.Discriminacao, item.Quantidade, item.ValorTotal);
            }
            if (!string.IsNullOrEmpty(this.docto.InfComplementar))
            {
                sb.Append(" | Observações: ").Append(this.docto.InfComplementar);
            }
            // The cut happens before escaping, so escaped text can exceed 2000 characters. It may
            // also split an item mid-word.
            return sb.Length > 2000 ? sb.ToString(0, 2000) : sb.ToString();
        }

        protected string CpfCnpjTomador()
        {
            // The CNPJ wins when both are filled; the CPF is used only when the CNPJ is empty.
            return string.IsNullOrEmpty(this.docto.Tomador.Cnpj) ? Tipo("Cpf", this.docto.Tomador.Cpf) : Tipo("Cnpj", this.docto.Tomador.Cnpj);
        }

        /// <summary>Conteúdo do grupo Tomador: identificação (salvo tomador do exterior), razão social, endereço e contato.</summary>
        protected string Tomador()
        {
            MTomador tomador = this.docto.Tomador;
            StringBuilder sb = new StringBuilder();
            // A foreign buyer gets no identification group and municipality 9999999. The Cep
            // element is left out.
            bool exterior = tomador.Uf == "EX";
            if (!exterior && (!string.IsNullOrEmpty(tomador.Cnpj) || !string.IsNullOrEmpty(tomador.Cpf)))
            {
                sb.Append(TipoGrupo("IdentificacaoTomador", TipoGrupo("CpfCnpj", CpfCnpjTomador()) + TipoOpcional("InscricaoMunicipal", tomador.InscricaoMunicipal)));
            }
            sb.Append(Tipo("RazaoSocial", tomador.RazaoSocial));

            StringBuilder endereco = new StringBuilder();
            endereco.Append(Tipo("Endereco", tomador.Endereco));
            endereco.Append(Tipo("Numero", tomador.Numero));
            endereco.Append(TipoOpcional("Complemento", tomador.Complemento));
            endereco.Append(Tipo("Bairro", tomador.Bairro));
            endereco.Append(Tipo("CodigoMunicipio", exterior ? 9999999 : tomador.CodMunicipio));
            endereco.Append(Tipo("Uf", tomador.Uf));
            endereco.Append(TipoOpcional("Cep", exterior ? string.Empty : tomador.Cep));
            sb.Append(TipoGrupo("Endereco", endereco.ToString()));

            // The Contato group is emitted only when a phone or e-mail exists.
            string contato = TipoOpcional("Telefone", tomador.Fone) + TipoOpcional("Email", tomador.Email);
            if (contato.Length > 0)
            {
                sb.Append(TipoGrupo("Contato", contato));
            }
            return sb.ToString();
        }
    }
}
