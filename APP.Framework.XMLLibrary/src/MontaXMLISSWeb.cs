/*
 * Builds NFS-e request XML for a service using the ABRASF nfse namespace, as plain strings, for
 * three operations: issuing (GerarNfseEnvio), querying by RPS (ConsultarNfseRps) and cancelling
 * (CancelarNfseEnvio). Each public method writes the declaration and root element, then calls
 * private builders that each return the inner markup of one element, so the nesting of the calls
 * mirrors the nesting of the XML. All builders read the same document held in docto plus static
 * configuration values, and every element name is prefixed with tipos. Free-text values pass
 * through Texto for escaping. None of the methods changes state, so they can be called in any
 * order and repeatedly.
 */
using System.Linq;
using System.Text;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public class MontaXMLISSWeb
    {
        private MDoctoNFSe docto;
        /// <summary>
        /// Namespace prefix put before every element name, including its colon; for tipos "nfse:"
        /// the code writes &lt;nfse:Rps&gt; and declares xmlns:nfse, because the colon is stripped
        /// for the declaration.
        /// </summary>
        private string tipos;

        public MontaXMLISSWeb(MDoctoNFSe docto, string tipos)
        {
            this.docto = docto;
            this.tipos = tipos;
        }

        /// <summary>
        /// Turns any value into a string and escapes the XML special characters &amp;, &lt;, &gt;,
        /// quote and apostrophe; a null value becomes an empty string through Convert.ToString, so
        /// the element is written empty rather than left out.
        /// </summary>
        private static string Texto(object valor)
        {
            return System.Security.SecurityElement.Escape(System.Convert.ToString(valor));
        }

        public string GerarNfseEnvio() //<xs:element name="GerarNfseEnvio" msdata:Locale="pt-BR">
        {
            StringBuilder sb = new StringBuilder();
            // The declaration names ISO-8859-1, so the string must be turned into bytes with that
            // encoding for the text to match its own declaration.
            sb.Append(@"<?xml version=""1.0"" encoding=""ISO-8859-1""?>");
            // The root declares the signature namespace and binds the prefix from tipos, without
            // its colon, to the nfse namespace; the format string has no placeholders, so a brace
            // in tipos would make AppendFormat throw.
            sb.AppendFormat("<" + tipos + "GerarNfseEnvio xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:" + tipos.Replace(":", "") + "=\"http://www.abrasf.org.br/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.abrasf.org.br/nfse.xsd nfse-v2.xsd \">");
            sb.AppendFormat("<" + tipos + "credenciais>{0}</" + tipos + "credenciais>", credenciais()); //credenciais 
            sb.AppendFormat("<" + tipos + "Rps>{0}</" + tipos + "Rps>", Rps()); //Rps
            sb.AppendFormat("</" + tipos + "GerarNfseEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// User, password and key come from static company configuration, not from docto, so every
        /// request built by this class carries the same credentials.
        /// </summary>
        private string credenciais() //<xs:element name="credenciais">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "usuario>{0}</" + tipos + "usuario>", Texto(ConfiguracaoEmpresa.CodPrefeitura)); //usuario
            sb.AppendFormat("<" + tipos + "senha>{0}</" + tipos + "senha>", Texto(ConfiguracaoEmpresa.SenhaPrefeitura)); //senha
            sb.AppendFormat("<" + tipos + "chavePrivada>{0}</" + tipos + "chavePrivada>", Texto(ConfiguracaoEmpresa.CodChaveAcesso)); //chavePrivada
            return sb.ToString();
        }

        private string Rps() //<xs:element name="Rps">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "InfDeclaracaoPrestacaoServico>{0}</" + tipos + "InfDeclaracaoPrestacaoServico>", InfDeclaracaoPrestacaoServico()); //InfDeclaracaoPrestacaoServico
            return sb.ToString();
        }
             
        #region <xs:element name="InfDeclaracaoPrestacaoServico">
        /// <summary>
        /// This inner Rps element nests inside the outer Rps wrapper written by Rps(); service,
        /// provider and taker follow in this order.
        /// </summary>
        private string InfDeclaracaoPrestacaoServico() //<xs:element name="InfDeclaracaoPrestacaoServico">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Rps>{0}</" + tipos + "Rps>", RpsItem()); //RpsItem
            sb.AppendFormat("<" + tipos + "Servico>{0}</" + tipos + "Servico>", Servico()); //Servico
            sb.AppendFormat("<" + tipos + "Prestador>{0}</" + tipos + "Prestador>", Prestador()); //Prestador
            sb.AppendFormat("<" + tipos + "Tomador>{0}</" + tipos + "Tomador>", Tomador()); //Tomador
            return sb.ToString();
        }

        #region <xs:element name="RpsItem">
        private string RpsItem() //<xs:complexType name="RpsItem">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "IdentificacaoRps>{0}</" + tipos + "IdentificacaoRps>", IdentificacaoRps()); //IdentificacaoRps
            // Compares calendar days only: both sides are reduced to yyyy-MM-dd before parsing, so
            // the time of day stored on DataEmissao plays no part in this check.
            if (System.Convert.ToDateTime(docto.DataEmissao.ToString("yyyy-MM-dd")) == System.Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd")))
            {
                // For a document dated today, the sent time becomes the current clock time on that
                // day, moved back ten minutes below; for example, at 14:30:00 the element gets
                // 14:20:00.
                var dataAtual = System.Convert.ToDateTime(docto.DataEmissao.ToString("yyyy-MM-dd") + "T" + System.DateTime.Now.ToString("HH:mm:ss"));
                var dataAtual2 = dataAtual.Subtract(new System.TimeSpan(0, 10, 0));
                // Shortly after midnight the subtraction falls into the previous day, for example
                // 00:05:00 becomes 23:55:00, so the time is pinned to 00:00:00 of the same day and
                // the emission day stays unchanged.
                if (dataAtual.ToString("yyyy-MM-dd") != dataAtual2.ToString("yyyy-MM-dd"))
                {
                    dataAtual2 = System.Convert.ToDateTime(dataAtual.ToString("yyyy-MM-dd") + "T00:00:00");
                }

                sb.AppendFormat("<" + tipos + "DataEmissao>{0}</" + tipos + "DataEmissao>", dataAtual2.ToString("yyyy-MM-ddTHH:mm:ss")); //DataEmissao
            }
            else
            {
                // Documents dated on any other day are sent with their own stored date and time,
                // with no shift.
                sb.AppendFormat("<" + tipos + "DataEmissao>{0}</" + tipos + "DataEmissao>", docto.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss")); //DataEmissao
            }

            sb.AppendFormat("<" + tipos + "Status>{0}</" + tipos + "Status>", "CO"); //Status
            return sb.ToString();
        }

        #region <xs:element name="IdentificacaoRps">
        private string IdentificacaoRps() //<xs:complexType name="IdentificacaoRps">
        {
            StringBuilder sb = new StringBuilder();
            // The same document number serves as RPS number here and as note number in
            // IdentificacaoNfse when cancelling.
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", Texto(docto.Numero)); //Numero
            sb.AppendFormat("<" + tipos + "Tipo>{0}</" + tipos + "Tipo>", "R1"); //Tipo
            return sb.ToString();
        }
        #endregion

        #endregion

        #region <xs:element name="Servico">
        /// <summary>
        /// Requires docto.Item to hold at least one item: ElementAt(0) throws otherwise, and only
        /// that first item supplies the service list code and the municipality code.
        /// </summary>
        private string Servico() //<xs:complexType name="Servico">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Valores>{0}</" + tipos + "Valores>", Valores()); //Valores
            sb.AppendFormat("<" + tipos + "ItemListaServico>{0}</" + tipos + "ItemListaServico>", Texto(docto.Item.ElementAt(0).ListServ)); //ItemListaServico
            sb.AppendFormat("<" + tipos + "CodigoCnae>{0}</" + tipos + "CodigoCnae>", Texto(Empresa.Cnae)); //CodigoCnae
            sb.AppendFormat("<" + tipos + "CodigoTributacaoMunicipio>{0}</" + tipos + "CodigoTributacaoMunicipio>", Texto(ConfiguracaoEmpresa.CodTribMunicipio)); //CodigoTributacaoMunicipio
            // Each item's text is followed by " - " and the complement is appended last; items A
            // and B with complement X give "A - B - X", and with no complement the text ends in "
            // - ".
            var discriminacao = string.Empty;
            foreach (var item in docto.Item)
            {
                discriminacao = discriminacao + item.Discriminacao + " - ";
            }

            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += docto.InfComplementar;
            }

            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }               

            sb.AppendFormat("<" + tipos + "Discriminacao>{0}</" + tipos + "Discriminacao>", Texto(discriminacao)); //Discriminacao
            // The complement is sent again on its own here, so it appears both inside the
            // description and in this element.
            sb.AppendFormat("<" + tipos + "InformacoesImportantes>{0}</" + tipos + "InformacoesImportantes>", Texto(docto.InfComplementar)); //InformacoesImportantes
            sb.AppendFormat("<" + tipos + "CodigoMunicipio>{0}</" + tipos + "CodigoMunicipio>", Texto(docto.Item.ElementAt(0).CodigoMunicipio)); //CodigoMunicipio
            // 01 is chosen when either the own or the withheld ISS is positive, 03 when both are
            // zero or negative.
            sb.AppendFormat("<" + tipos + "ExigibilidadeISS>{0}</" + tipos + "ExigibilidadeISS>", (docto.ValorIss > 0 || docto.ValorIssRetido > 0 ? "01" : "03")); //ExigibilidadeISS
            return sb.ToString();
        }
        #endregion

        #region <xs:element name="Valores">
        /// <summary>
        /// Amounts use the current culture's 0.00 pattern and then any comma becomes a dot, so
        /// 1234.5 is written 1234.50 whether the culture uses a comma or a dot for decimals; the
        /// pattern has no group separator, so only the decimal comma is replaced.
        /// </summary>
        private string Valores() //<xs:complexType name="Valores">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "ValorServicos>{0}</" + tipos + "ValorServicos>", string.Format("{0:0.00}", docto.ValorServicos).Replace(",", ".")); //ValorServicos
            // Withheld ISS is left out entirely when zero or negative, while every other amount
            // below is always written, even as 0.00.
            if (docto.ValorIssRetido > 0)
            {
                sb.AppendFormat("<" + tipos + "ValorIssRetido>{0}</" + tipos + "ValorIssRetido>", string.Format("{0:0.00}", docto.ValorIssRetido).Replace(",", ".")); //ValorIssRetido
            }

            sb.AppendFormat("<" + tipos + "ValorDeducoes>{0}</" + tipos + "ValorDeducoes>", string.Format("{0:0.00}", docto.ValorDeducoes).Replace(",", ".")); //ValorDeducoes
            sb.AppendFormat("<" + tipos + "ValorPis>{0}</" + tipos + "ValorPis>", string.Format("{0:0.00}", docto.ValorPisRetido).Replace(",", ".")); //ValorPis
            sb.AppendFormat("<" + tipos + "ValorCofins>{0}</" + tipos + "ValorCofins>", string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(",", ".")); //ValorCofins
            sb.AppendFormat("<" + tipos + "ValorInss>{0}</" + tipos + "ValorInss>", string.Format("{0:0.00}", docto.ValorInssRetido).Replace(",", ".")); //ValorInss
            sb.AppendFormat("<" + tipos + "ValorIr>{0}</" + tipos + "ValorIr>", string.Format("{0:0.00}", docto.ValorIRRetido).Replace(",", ".")); //ValorIr
            sb.AppendFormat("<" + tipos + "ValorCsll>{0}</" + tipos + "ValorCsll>", string.Format("{0:0.00}", docto.ValorCsllRetido).Replace(",", ".")); //ValorCsll
            sb.AppendFormat("<" + tipos + "OutrasRetencoes>{0}</" + tipos + "OutrasRetencoes>", string.Format("{0:0.00}", docto.OutrasRetencoes).Replace(",", ".")); //OutrasRetencoes
            sb.AppendFormat("<" + tipos + "Aliquota>{0}</" + tipos + "Aliquota>", string.Format("{0:0.00}", docto.Aliquota).Replace(",", ".")); //Aliquota
            // Both discounts are always sent as zero with four decimals, 0.0000, whatever docto
            // holds.
            sb.AppendFormat("<" + tipos + "DescontoIncondicionado>{0}</" + tipos + "DescontoIncondicionado>", string.Format("{0:0.0000}", 0).Replace(",", ".")); //DescontoIncondicionado
            sb.AppendFormat("<" + tipos + "DescontoCondicionado>{0}</" + tipos + "DescontoCondicionado>", string.Format("{0:0.0000}", 0).Replace(",", ".")); //DescontoCondicionado
            return sb.ToString();
        }
        #endregion

        #region <xs:element name="Prestador">
        /// <summary>
        /// Also used by ConsultarNfseRps; the provider is identified only by CNPJ and municipal
        /// registration, both from docto.Prestador.
        /// </summary>
        private string Prestador() //<xs:complexType name="Prestador">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "CpfCnpj>{0}</" + tipos + "CpfCnpj>", CpfCnpjPrestador()); //CpfCnpj
            sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", Texto(docto.Prestador.InscricaoMunicipal)); //InscricaoMunicipal
            return sb.ToString();
        }

        #region <xs:element name="CpfCnpj">
        private string CpfCnpjPrestador() //<xs:complexType name="CpfCnpj">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Cnpj>{0}</" + tipos + "Cnpj>", Texto(docto.Prestador.Cnpj)); //Cnpj
            return sb.ToString();
        }
        #endregion

        #endregion

        #region <xs:element name="Tomador">
        private string Tomador() //<xs:complexType name="Tomador">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "IdentificacaoTomador>{0}</" + tipos + "IdentificacaoTomador>", IdentificacaoTomador()); //IdentificacaoTomador
            sb.AppendFormat("<" + tipos + "RazaoSocial>{0}</" + tipos + "RazaoSocial>", Texto(docto.Tomador.RazaoSocial)); //RazaoSocial
            sb.AppendFormat("<" + tipos + "Endereco>{0}</" + tipos + "Endereco>", Endereco()); //Endereco
            sb.AppendFormat("<" + tipos + "Contato>{0}</" + tipos + "Contato>", Contato()); //Contato
            return sb.ToString();
        }

        #region <xs:complexType name="IdentificacaoTomador">
        /// <summary>
        /// The taker's municipal registration is sent only when the taker is in the provider's
        /// municipality and has a CNPJ; a CPF taker or one from another municipality gets only
        /// CpfCnpj.
        /// </summary>
        private string IdentificacaoTomador() //<xs:complexType name="IdentificacaoTomador">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "CpfCnpj>{0}</" + tipos + "CpfCnpj>", CpfCnpjTomador()); //CpfCnpj
            if ((docto.Tomador.CodMunicipio == docto.Prestador.CodMun) && (!string.IsNullOrEmpty(docto.Tomador.Cnpj)))
            {
                sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", Texto(docto.Tomador.InscricaoMunicipal)); //InscricaoMunicipal
            }

           
            return sb.ToString();
        }

        #region <xs:complexType name="CpfCnpj">
        private string CpfCnpjTomador() //<xs:complexType name="CpfCnpj">
        {
            StringBuilder sb = new StringBuilder();
            // A non-empty CNPJ wins; otherwise Cpf is written, and if that is also empty or null
            // the element is written empty.
            if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<" + tipos + "Cnpj>{0}</" + tipos + "Cnpj>", Texto(docto.Tomador.Cnpj)); //Cnpj
            }
            else
            {
                sb.AppendFormat("<" + tipos + "Cpf>{0}</" + tipos + "Cpf>", Texto(docto.Tomador.Cpf)); //Cpf
            }

            return sb.ToString();
        }
        #endregion

        #endregion

        #region <xs:complexType name="Endereco">
        private string Endereco() //<xs:complexType name="Endereco">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Logradouro>{0}</" + tipos + "Logradouro>", Texto(docto.Tomador.Endereco)); //Logradouro
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", Texto(docto.Tomador.Numero)); //Numero
            // Complement and CEP are omitted when empty, while the other address elements are
            // always present, even if empty.
            if (!string.IsNullOrEmpty(docto.Tomador.Complemento))
            {
                sb.AppendFormat("<" + tipos + "Complemento>{0}</" + tipos + "Complemento>", Texto(docto.Tomador.Complemento)); //Complemento
            }

            sb.AppendFormat("<" + tipos + "Bairro>{0}</" + tipos + "Bairro>", Texto(docto.Tomador.Bairro)); //Bairro
            sb.AppendFormat("<" + tipos + "CodigoMunicipio>{0}</" + tipos + "CodigoMunicipio>", Texto(docto.Tomador.CodMunicipio)); //CodigoMunicipio
            sb.AppendFormat("<" + tipos + "Uf>{0}</" + tipos + "Uf>", Texto(docto.Tomador.Uf)); //Uf
            if (!string.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<" + tipos + "Cep>{0}</" + tipos + "Cep>", Texto(docto.Tomador.Cep)); //Cep
            }

            return sb.ToString();
        }
        #endregion

        #region <xs:complexType name="Contato">
        private string Contato() //<xs:complexType name="Contato">
        {
            StringBuilder sb = new StringBuilder();
            // Numbers longer than eight characters keep only their last eight and shorter ones are
            // sent whole; 4312345678 gives Telefone 12345678.
            if (!string.IsNullOrEmpty(docto.Tomador.Fone) && docto.Tomador.Fone.Length > 8)
            {
                sb.AppendFormat("<" + tipos + "Telefone>{0}</" + tipos + "Telefone>", Texto(docto.Tomador.Fone.Substring((docto.Tomador.Fone.Length - 8), 8))); //Telefone
            }
            else if (!string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                sb.AppendFormat("<" + tipos + "Telefone>{0}</" + tipos + "Telefone>", Texto(docto.Tomador.Fone));
            }

            // The first two characters are taken as area code with a leading zero, so 4312345678
            // gives Ddd 043; a number stored without area code would still yield its first two
            // digits here.
            if (!string.IsNullOrEmpty(docto.Tomador.Fone) && docto.Tomador.Fone.Length >= 2)
            {
                sb.AppendFormat("<" + tipos + "Ddd>{0}</" + tipos + "Ddd>", Texto("0" + docto.Tomador.Fone.Substring(0, 2))); //DDD
            }

            // The phone type is always CE, even when no phone element was written above.
            sb.AppendFormat("<" + tipos + "TipoTelefone>{0}</" + tipos + "TipoTelefone>", "CE"); //TipoTelefone
            if (!string.IsNullOrEmpty(docto.Tomador.Email))
            {
                sb.AppendFormat("<" + tipos + "Email>{0}</" + tipos + "Email>", Texto(docto.Tomador.Email)); //Email
            }

            return sb.ToString();
        }

        #endregion



        #endregion

        #endregion

        /// <summary>
        /// Builds the query-by-RPS request from the same credentials, RPS identification and
        /// provider builders used for issuing, so a change to those builders changes both requests.
        /// </summary>
        public string ConsultarNfseRps()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"<?xml version=""1.0"" encoding=""ISO-8859-1""?>");
            sb.Append("<" + tipos + "ConsultarNfseRpsEnvio xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:" + tipos.Replace(":", "") + "=\"http://www.abrasf.org.br/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.abrasf.org.br/nfse.xsd nfse-v2.xsd\">");
            sb.AppendFormat("<" + tipos + "credenciais>{0}</" + tipos + "credenciais>", credenciais()); //credenciais 
            sb.AppendFormat("<" + tipos + "IdentificacaoRps>{0}</" + tipos + "IdentificacaoRps>", IdentificacaoRps()); //IdentificacaoRps
            sb.AppendFormat("<" + tipos + "Prestador>{0}</" + tipos + "Prestador>", Prestador()); //Prestador
            sb.Append("</" + tipos + "ConsultarNfseRpsEnvio>");
            return sb.ToString();
        }

        #region <xs:element name="CancelarNfseEnvio" msdata:Locale="pt-BR">
        public string CancelarNfseEnvio() //<xs:element name="CancelarNfseEnvio">
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"<?xml version=""1.0"" encoding=""ISO-8859-1""?>");
            sb.AppendFormat("<" + tipos + "CancelarNfseEnvio xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:" + tipos.Replace(":", "") + "=\"http://www.abrasf.org.br/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.abrasf.org.br/nfse.xsd nfse-v2.xsd \">");
            sb.AppendFormat("<" + tipos + "credenciais>{0}</" + tipos + "credenciais>", credenciais()); //credenciais 
            sb.AppendFormat("<" + tipos + "Pedido>{0}</" + tipos + "Pedido>", Pedido()); //Pedido
            sb.AppendFormat("</" + tipos + "CancelarNfseEnvio>");
            return sb.ToString();
        }

        /// <summary>
        /// Wraps InfPedidoCancelamento; the cancellation request carries credentials and this
        /// single order, with no RPS data.
        /// </summary>
        private string Pedido() //<xs:complexType name="Pedido">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "InfPedidoCancelamento>{0}</" + tipos + "InfPedidoCancelamento>", InfPedidoCancelamento()); //InfPedidoCancelamento
            return sb.ToString();
        }

        /// <summary>
        /// Cancellation always uses code OU and a fixed description; nothing in docto selects the
        /// reason.
        /// </summary>
        private string InfPedidoCancelamento() //<xs:complexType name="InfPedidoCancelamento">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "IdentificacaoNfse>{0}</" + tipos + "IdentificacaoNfse>", IdentificacaoNfse()); //IdentificacaoNfse
            sb.AppendFormat("<" + tipos + "CodigoCancelamento>{0}</" + tipos + "CodigoCancelamento>", "OU"); //CodigoCancelamento
            sb.AppendFormat("<" + tipos + "DescricaoCancelamento>{0}</" + tipos + "DescricaoCancelamento>", "Nota Fiscal Eletrônica Cancelada por erro na emissão"); //DescricaoCancelamento
            return sb.ToString();
        }

        /// <summary>
        /// Identifies the note by docto.Numero and sends docto.Protocolo as verification code, with
        /// the provider CNPJ from the same builder Prestador uses.
        /// </summary>
        private string IdentificacaoNfse() //<xs:complexType name="IdentificacaoNfse">
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<" + tipos + "Numero>{0}</" + tipos + "Numero>", Texto(docto.Numero)); //Numero
            sb.AppendFormat("<" + tipos + "CpfCnpj>{0}</" + tipos + "CpfCnpj>", CpfCnpjPrestador()); //CpfCnpj
            sb.AppendFormat("<" + tipos + "InscricaoMunicipal>{0}</" + tipos + "InscricaoMunicipal>", Texto(docto.Prestador.InscricaoMunicipal)); //InscricaoMunicipal
            sb.AppendFormat("<" + tipos + "CodigoVerificacao>{0}</" + tipos + "CodigoVerificacao>", Texto(docto.Protocolo)); //CodigoVerificacao
            return sb.ToString();
        }
        #endregion
    }
}
