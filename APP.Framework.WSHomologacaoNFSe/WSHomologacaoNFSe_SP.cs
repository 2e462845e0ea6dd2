// Proxies dos web services de NFS-e das prefeituras (homologação: SP), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro
{
    /// <summary>
    /// SOAP client for the gerarNfse, consultarNfsePorRps and cancelarNfse operations, bound by
    /// name and namespace through WebServiceBinding; the request and response types it exchanges
    /// are the classes declared later in this same namespace.
    /// </summary>
    [WebServiceBinding(Name = "IssWebWSSoapBinding", Namespace = "http://ws.issweb.fiorilli.com.br/")]
    public class IssWebWS : ServicoNFSe
    {
        /// <summary>
        /// The endpoint is fixed at construction and handed to the ServicoNFSe base, so every
        /// instance of this proxy targets the same homologation server; changing the server means
        /// changing this string.
        /// </summary>
        public IssWebWS() : base("http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl") { }

        /// <summary>
        /// With Wrapped style the three parameters travel inside one element named after the method
        /// in the RequestNamespace. The GerarNfseEnvio child keeps the nfse.xsd namespace, while
        /// username and password are written unqualified, so they carry no namespace prefix.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The operation name is passed as a string and the arguments in the same order as the
            // parameter list. The first element of Chama's result is cast to GerarNfseResposta,
            // and a value of any other type there throws InvalidCastException.
            return (GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Same wrapped-literal layout as gerarNfse, with its own SOAPAction. The response root is
        /// ConsultarNfseRpsResposta in the nfse.xsd namespace, not in the binding namespace.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The string literal must stay equal to the method name, and the argument list must
            // stay in the declared parameter order, so that the call mirrors the
            // SoapDocumentMethod metadata above it.
            return (ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancellation follows the same pattern. The credentials are again unqualified siblings of
        /// the CancelarNfseEnvio element inside the wrapper.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // A null first element casts to null without error, so callers must check the returned
            // reference before reading RetCancelamento or ListaMensagemRetorno.
            return (CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }

    /// <summary>
    /// AnonymousType means no named schema type is emitted for this class. XmlRoot with IsNullable
    /// false means a null instance at the root is not written as an xsi:nil element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio
    {
        /// <summary>
        /// Holds the whole batch. A null LoteRps is left out of the output rather than written as
        /// an empty element.
        /// </summary>
        public tcLoteRps LoteRps { get; set; }
    }

    /// <summary>
    /// Request root for gerarNfse, wrapping a single declaration under an element named Rps, not a
    /// batch.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseEnvio
    {
        /// <summary>
        /// Rps here is the declaration type, not tcInfRps. The element name comes from the
        /// property, while its content follows tcDeclaracaoPrestacaoServico.
        /// </summary>
        public tcDeclaracaoPrestacaoServico Rps { get; set; }
    }

    /// <summary>
    /// Request root for consultarNfsePorRps. Both children are needed to locate a note by its RPS
    /// identity and its provider.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio
    {
        /// <summary>
        /// XmlSerializer writes elements in the order it reflects properties, so reordering these
        /// two can change the order on the wire.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// Identifies the provider by document number and municipal registration, the same shape
        /// that tcLoteRps and the declaration use.
        /// </summary>
        public tcIdentificacaoPrestador Prestador { get; set; }
    }

    /// <summary>
    /// Request root for cancelarNfse, carrying one cancellation request.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseEnvio
    {
        /// <summary>
        /// The Pedido content carries an Id attribute on its inner InfPedidoCancelamento, not on
        /// this element.
        /// </summary>
        public tcPedidoCancelamento Pedido { get; set; }
    }

    /// <summary>
    /// Response root for gerarNfse. Either child may be absent, and a property stays null when its
    /// element is missing from the reply.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseResposta
    {
        /// <summary>
        /// ListaNfse wraps exactly one CompNfse in this model; the intermediate class exists only
        /// to reproduce that nesting.
        /// </summary>
        public GerarNfseRespostaListaNfse ListaNfse { get; set; }
        /// <summary>
        /// XmlArrayItem makes the array serialize as a ListaMensagemRetorno element whose children
        /// are each named MensagemRetorno. When the element is absent the array stays null, so test
        /// for null before iterating.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Intermediate anonymous type for the ListaNfse element of GerarNfseResposta. It has no
    /// XmlRoot because it never appears as a document root.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class GerarNfseRespostaListaNfse
    {
        /// <summary>
        /// Null when the reply carries no generated note, for example when only messages come back.
        /// </summary>
        public tcCompNfse CompNfse { get; set; }
    }

    /// <summary>
    /// Response root for consultarNfsePorRps. Unlike GerarNfseResposta, CompNfse sits directly
    /// under the root with no ListaNfse wrapper.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsResposta
    {
        /// <summary>
        /// Null when the server found no note for the RPS sent; ListaMensagemRetorno then usually
        /// holds the reason.
        /// </summary>
        public tcCompNfse CompNfse { get; set; }
        /// <summary>
        /// Same wrapped-array mapping as in GerarNfseResposta: an outer ListaMensagemRetorno
        /// element with MensagemRetorno children.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Response root for cancelarNfse, carrying either a cancellation confirmation or return
    /// messages.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseResposta
    {
        /// <summary>
        /// Reaching the confirmation time takes
        /// RetCancelamento.NfseCancelamento.Confirmation.DataHora; any link in that chain may be
        /// null.
        /// </summary>
        public tcRetCancelamento RetCancelamento { get; set; }
        /// <summary>
        /// Return messages use the same array shape as the other responses, so the same parsing
        /// works for all three.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Batch of declarations with an Id and a versao attribute on the element itself.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps
    {
        /// <summary>
        /// String rather than number, so leading zeros and the exact digits the caller supplies are
        /// kept.
        /// </summary>
        public string NumeroLote { get; set; }
        /// <summary>
        /// Exactly one of Cpf or Cnpj is expected to be filled; a null one is simply omitted from
        /// the XML.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        /// <summary>
        /// Null is omitted from the output rather than sent as an empty element.
        /// </summary>
        public string InscricaoMunicipal { get; set; }
        /// <summary>
        /// Nothing here ties QuantidadeRps to ListaRps.Length. A caller sending three Rps items
        /// must set 3 itself, and an int is always written, so 0 goes out when left unset.
        /// </summary>
        public int QuantidadeRps { get; set; }
        /// <summary>
        /// Serialized as a ListaRps element with one Rps child per array item. IsNullable false
        /// means null entries are skipped, not written as nil.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)] public tcDeclaracaoPrestacaoServico[] ListaRps { get; set; }
        /// <summary>
        /// Written as an attribute of the element, not as a child; null leaves the attribute out.
        /// </summary>
        [XmlAttribute] public string Id { get; set; }
        /// <summary>
        /// Attribute as well. The lowercase name is kept because XmlSerializer uses the property
        /// name as the attribute name.
        /// </summary>
        [XmlAttribute] public string versao { get; set; }
    }

    /// <summary>
    /// Envelope around the declaration. Its single child is what both GerarNfseEnvio.Rps and
    /// tcLoteRps.ListaRps items contain.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico
    {
        /// <summary>
        /// The element name is the property name, InfDeclaracaoPrestacaoServico.
        /// </summary>
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico { get; set; }
    }

    /// <summary>
    /// Core content of a service declaration: RPS identity, period, service data, parties and tax
    /// flags, with an Id attribute.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico
    {
        /// <summary>
        /// Null omits the whole Rps block; the servers then receive a declaration with no RPS
        /// identity.
        /// </summary>
        public tcInfRps Rps { get; set; }
        /// <summary>
        /// DataType date makes XmlSerializer write only the date part in xs:date form, so any time
        /// of day on the DateTime is dropped on the wire.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime Competencia { get; set; }
        /// <summary>
        /// Holds values, tax codes and the service description for this declaration.
        /// </summary>
        public tcDadosServico Servico { get; set; }
        /// <summary>
        /// Provider identity, with the same shape as in ConsultarNfseRpsEnvio.
        /// </summary>
        public tcIdentificacaoPrestador Prestador { get; set; }
        /// <summary>
        /// Customer identity, name, address and contact; null omits the whole block.
        /// </summary>
        public tcDadosTomador Tomador { get; set; }
        /// <summary>
        /// sbyte maps to xs:byte, so only -128 to 127 fit. The element is written only when
        /// RegimeEspecialTributacaoSpecified is true.
        /// </summary>
        public sbyte RegimeEspecialTributacao { get; set; }
        /// <summary>
        /// XmlSerializer pairs this flag with RegimeEspecialTributacao. When false the element is
        /// omitted even if the value is non-zero, and on reading it becomes true only when the
        /// element was present. Setting the value to 1 without the flag sends nothing.
        /// </summary>
        [XmlIgnore] public bool RegimeEspecialTributacaoSpecified { get; set; }
        /// <summary>
        /// No Specified companion, so this int is always written, and an unset value goes out as 0.
        /// </summary>
        public int OptanteSimplesNacional { get; set; }
        /// <summary>
        /// Also always written; the default 0 is sent when the caller does not assign it.
        /// </summary>
        public int IncentivoFiscal { get; set; }
        /// <summary>
        /// Attribute on the InfDeclaracaoPrestacaoServico element; null leaves it out.
        /// </summary>
        [XmlAttribute] public string Id { get; set; }
    }

    /// <summary>
    /// RPS header: identity, issue date and status.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps
    {
        /// <summary>
        /// Same type used by ConsultarNfseRpsEnvio, so a query can reuse the identity sent at
        /// generation.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// Date-only like Competencia: the time component never reaches the XML.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime DataEmissao { get; set; }
        /// <summary>
        /// Int without a Specified flag, so it is always present in the output.
        /// </summary>
        public int Status { get; set; }
    }

    /// <summary>
    /// The RPS key is made of number, series and type together.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps
    {
        /// <summary>
        /// String, so leading zeros survive as given.
        /// </summary>
        public string Numero { get; set; }
        /// <summary>
        /// Null omits the element.
        /// </summary>
        public string Serie { get; set; }
        /// <summary>
        /// Always serialized; 0 is sent if unset.
        /// </summary>
        public int Tipo { get; set; }
    }

    /// <summary>
    /// Service section: values, retention flags, classification codes, description and location
    /// codes.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico
    {
        /// <summary>
        /// Monetary block; each decimal in it is always written.
        /// </summary>
        public tcValoresDeclaracaoServico Valores { get; set; }
        /// <summary>
        /// Always written, with no Specified companion.
        /// </summary>
        public int IssRetido { get; set; }
        /// <summary>
        /// Sent only when ResponsavelRetencaoSpecified is true.
        /// </summary>
        public int ResponsavelRetencao { get; set; }
        /// <summary>
        /// Leave this false to omit ResponsavelRetencao entirely, since the default 0 would
        /// otherwise appear as a real value.
        /// </summary>
        [XmlIgnore] public bool ResponsavelRetencaoSpecified { get; set; }
        /// <summary>
        /// String, so the classification keeps its formatting, for example dots or leading zeros.
        /// </summary>
        public string ItemListaServico { get; set; }
        /// <summary>
        /// Omitted when null.
        /// </summary>
        public string CodigoTributacaoMunicipio { get; set; }
        /// <summary>
        /// Free text. XmlSerializer escapes characters such as &amp; and &lt; automatically.
        /// </summary>
        public string Discriminacao { get; set; }
        /// <summary>
        /// Int, so always written, and leading zeros cannot be kept.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        /// <summary>
        /// String unlike CodigoMunicipio; null omits it.
        /// </summary>
        public string CodigoPais { get; set; }
        /// <summary>
        /// Always written, with 0 sent when unassigned.
        /// </summary>
        public int ExigibilidadeISS { get; set; }
        /// <summary>
        /// Written only when MunicipioIncidenciaSpecified is true.
        /// </summary>
        public int MunicipioIncidencia { get; set; }
        /// <summary>
        /// Controls whether MunicipioIncidencia is emitted; the serializer sets it to true when
        /// reading a reply that contains the element.
        /// </summary>
        [XmlIgnore] public bool MunicipioIncidenciaSpecified { get; set; }
    }

    /// <summary>
    /// Service amounts. Every field is a non-nullable decimal, so each one is always emitted, zeros
    /// included.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico
    {
        /// <summary>
        /// Decimals are written in invariant form and keep their scale: 100m is sent as 100,
        /// 100.00m as 100.00, and 1500.5m as 1500.5, never with a comma.
        /// </summary>
        public decimal ValorServicos { get; set; }
        /// <summary>
        /// Sent as 0 when there is nothing to deduct.
        /// </summary>
        public decimal ValorDeducoes { get; set; }
        /// <summary>
        /// Always emitted, with the same invariant formatting as ValorServicos.
        /// </summary>
        public decimal ValorPis { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal ValorCofins { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal ValorInss { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal ValorIr { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal ValorCsll { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal OutrasRetencoes { get; set; }
        /// <summary>
        /// Nothing here computes it from Aliquota and the base; the caller sets it.
        /// </summary>
        public decimal ValorIss { get; set; }
        /// <summary>
        /// Rate as a plain decimal. The code does not decide whether 5 or 0.05 is expected.
        /// </summary>
        public decimal Aliquota { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal DescontoIncondicionado { get; set; }
        /// <summary>
        /// Always emitted.
        /// </summary>
        public decimal DescontoCondicionado { get; set; }
    }

    /// <summary>
    /// Provider identification reused in declarations and queries.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {
        /// <summary>
        /// Nested document number block.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        /// <summary>
        /// Null omits the element.
        /// </summary>
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Document number holder with two optional children; a null property is not written.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj
    {
        /// <summary>
        /// Filled for individuals. Leaving it null while Cnpj is set emits only Cnpj.
        /// </summary>
        public string Cpf { get; set; }
        /// <summary>
        /// Filled for companies. Both null produce an empty CpfCnpj element.
        /// </summary>
        public string Cnpj { get; set; }
    }

    /// <summary>
    /// Customer data; every child is optional in the sense that null is omitted.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador
    {
        /// <summary>
        /// Customer document and municipal registration.
        /// </summary>
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        /// <summary>
        /// Null omits the name.
        /// </summary>
        public string RazaoSocial { get; set; }
        /// <summary>
        /// Address block with its own optional municipality code.
        /// </summary>
        public tcEndereco Endereco { get; set; }
        /// <summary>
        /// Phone and email; null omits the block.
        /// </summary>
        public tcContato Contato { get; set; }
    }

    /// <summary>
    /// Same shape as tcIdentificacaoPrestador but a distinct XML type.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador
    {
        /// <summary>
        /// Nested document number block.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Customer address.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco
    {
        /// <summary>
        /// Street element; the property shares its name with the class tcDadosTomador.Endereco but
        /// maps only to this child.
        /// </summary>
        public string Endereco { get; set; }
        /// <summary>
        /// String, so values such as S/N can pass through unchanged.
        /// </summary>
        public string Numero { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string Complemento { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string Bairro { get; set; }
        /// <summary>
        /// Written only when CodigoMunicipioSpecified is true.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        /// <summary>
        /// Set to true to send CodigoMunicipio; left false, the int is omitted even when non-zero.
        /// </summary>
        [XmlIgnore] public bool CodigoMunicipioSpecified { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string Uf { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string CodigoPais { get; set; }
        /// <summary>
        /// String, so leading zeros are kept.
        /// </summary>
        public string Cep { get; set; }
    }

    /// <summary>
    /// Customer contact details.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato
    {
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string Telefone { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string Email { get; set; }
    }

    /// <summary>
    /// Wrapper of the cancellation request, giving the Pedido element its content.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento
    {
        /// <summary>
        /// Carries the signable part with its Id attribute.
        /// </summary>
        public tcInfPedidoCancelamento InfPedidoCancelamento { get; set; }
    }

    /// <summary>
    /// Identifies the note to cancel and the reason code.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento
    {
        /// <summary>
        /// Full identity of the target note: number, provider document, registration and
        /// municipality.
        /// </summary>
        public tcIdentificacaoNfse IdentificacaoNfse { get; set; }
        /// <summary>
        /// Emitted only when CodigoCancelamentoSpecified is true.
        /// </summary>
        public int CodigoCancelamento { get; set; }
        /// <summary>
        /// Must be set to true for the reason code to reach the server.
        /// </summary>
        [XmlIgnore] public bool CodigoCancelamentoSpecified { get; set; }
        /// <summary>
        /// Attribute of InfPedidoCancelamento; null omits it.
        /// </summary>
        [XmlAttribute] public string Id { get; set; }
    }

    /// <summary>
    /// Identity of an issued note.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse
    {
        /// <summary>
        /// String, so leading zeros are kept.
        /// </summary>
        public string Numero { get; set; }
        /// <summary>
        /// Provider document of the note.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        /// <summary>
        /// Null omits it.
        /// </summary>
        public string InscricaoMunicipal { get; set; }
        /// <summary>
        /// Int without a Specified flag, so it is always written, and 0 goes out if unset.
        /// </summary>
        public int CodigoMunicipio { get; set; }
    }

    /// <summary>
    /// Wrapper returned in both generation and query replies.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse
    {
        /// <summary>
        /// Null when the reply lacks the Nfse element.
        /// </summary>
        public tcNfse Nfse { get; set; }
    }

    /// <summary>
    /// Layer between CompNfse and the note data.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcNfse
    {
        /// <summary>
        /// Read as response.CompNfse.Nfse.InfNfse; every step may be null.
        /// </summary>
        public tcInfNfse InfNfse { get; set; }
    }

    /// <summary>
    /// Only the note number and verification code are mapped; other elements in the reply are
    /// ignored by the serializer.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse
    {
        /// <summary>
        /// String, so the number is kept exactly as returned.
        /// </summary>
        public string Numero { get; set; }
        /// <summary>
        /// Kept as text.
        /// </summary>
        public string CodigoVerificacao { get; set; }
    }

    /// <summary>
    /// Cancellation result wrapper.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcRetCancelamento
    {
        /// <summary>
        /// The element is named NfseCancelamento, while its type is tcCancelamentoNfse.
        /// </summary>
        public tcCancelamentoNfse NfseCancelamento { get; set; }
    }

    /// <summary>
    /// Holds the confirmation.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCancelamentoNfse
    {
        /// <summary>
        /// Null when the server sent no confirmation.
        /// </summary>
        public tcConfirmacaoCancelamento Confirmacao { get; set; }
    }

    /// <summary>
    /// Confirmation data; only the timestamp is mapped.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcConfirmacaoCancelamento
    {
        /// <summary>
        /// Kept as a string, so no date parsing happens and whatever format the server sends is
        /// preserved.
        /// </summary>
        public string DataHora { get; set; }
    }

    /// <summary>
    /// One server message: code, text and suggested correction.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno
    {
        /// <summary>
        /// String, so codes with letters or leading zeros survive.
        /// </summary>
        public string Codigo { get; set; }
        /// <summary>
        /// Null when absent.
        /// </summary>
        public string Mensagem { get; set; }
        /// <summary>
        /// Null when the server gives no correction hint.
        /// </summary>
        public string Correcao { get; set; }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Andradina
{
    /// <summary>
    /// Proxy with a single Execute operation that exchanges XML as plain strings instead of typed
    /// objects.
    /// </summary>
    [WebServiceBinding(Name = "hRecepcionarLoteRpsSincronoSoapBinding", Namespace = "NFSe")]
    public class hRecepcionarLoteRpsSincrono : ServicoNFSe
    {
        /// <summary>
        /// Fixed endpoint passed to the ServicoNFSe base.
        /// </summary>
        public hRecepcionarLoteRpsSincrono() : base("https://nfse.andradina.sp.gov.br/nfsehomologacao/servlet/hrecepcionarloterpssincrono") { }

        /// <summary>
        /// RequestElementName and ResponseElementName replace the default wrapper names, which
        /// would otherwise be Execute and ExecuteResponse, with dotted names in the NFSe namespace;
        /// the dot is legal in an XML element name.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHRECEPCIONARLOTERPSSINCRONO.Execute", RequestElementName = "hRecepcionarLoteRpsSincrono.Execute", RequestNamespace = "NFSe", ResponseElementName = "hRecepcionarLoteRpsSincrono.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The caller builds and parses the XML; the string is sent as the text of Nfsedadosmsg
            // and is escaped by the serializer, not embedded as markup.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCanc
{
    /// <summary>
    /// Cancellation counterpart of the batch proxy above, with the same single-string Execute
    /// shape.
    /// </summary>
    [WebServiceBinding(Name = "hCancelarNfseSoapBinding", Namespace = "NFSe")]
    public class hCancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Each operation here has its own servlet endpoint, so three proxies cover receive, cancel
        /// and query.
        /// </summary>
        public hCancelarNfse() : base("https://nfse.andradina.sp.gov.br/nfsehomologacao/servlet/hcancelarnfse") { }

        /// <summary>
        /// Only the SOAPAction and the wrapper element names differ from the receive proxy.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHCANCELARNFSE.Execute", RequestElementName = "hCancelarNfse.Execute", RequestNamespace = "NFSe", ResponseElementName = "hCancelarNfse.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The result comes back as the text of Outputxml; the cast to string yields null if
            // the first element is null.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCons
{
    /// <summary>
    /// Query-by-RPS proxy with the same string-in, string-out Execute.
    /// </summary>
    [WebServiceBinding(Name = "hConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class hConsultarNfsePorRps : ServicoNFSe
    {
        /// <summary>
        /// Third endpoint of the same server family.
        /// </summary>
        public hConsultarNfsePorRps() : base("https://nfse.andradina.sp.gov.br/nfsehomologacao/servlet/hconsultarnfseporrps") { }

        /// <summary>
        /// Dotted wrapper names again bind the request and response elements explicitly.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHCONSULTARNFSEPORRPS.Execute", RequestElementName = "hConsultarNfsePorRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "hConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Returns the reply XML unparsed.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba
{
    /// <summary>
    /// Single-entry service in which one Execute carries every operation, selected by metodo.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoapBinding", Namespace = "http://tempuri.org/")]
    public class Nfse : ServicoNFSe
    {
        /// <summary>
        /// Fixed homologation endpoint.
        /// </summary>
        public Nfse() : base("https://www.issonline.aracatuba.sp.gov.br/WebServiceHomologacao/nfse.asmx") { }

        /// <summary>
        /// Wrapped literal call; the four parameters become children named metodo, usuario, senha
        /// and xml in the request namespace.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Execute", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ExecuteResult")]
        public string Execute(sbyte metodo, string usuario, string senha, string xml)
        {
            // metodo is sbyte, so it serializes as xs:byte and only -128 to 127 can be passed. The
            // code does not show which values select which operation.
            return (string)Chama("Execute", metodo, usuario, senha, xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Assis
{
    /// <summary>
    /// Binding with only an endpoint; it declares no SOAP methods of its own.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultasSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : ServicoNFSe
    {
        /// <summary>
        /// Endpoint handed to the ServicoNFSe base.
        /// </summary>
        public basic_INFSEConsultas() : base("https://nfsehomologacao.assis.sp.gov.br/NFSEWS/Services/NFSEConsultas.svc") { }
    }

    /// <summary>
    /// Same form as basic_INFSEConsultas, for the generation endpoint.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracaoSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : ServicoNFSe
    {
        /// <summary>
        /// Endpoint handed to the base constructor.
        /// </summary>
        public basic_INFSEGeracao() : base("https://nfsehomologacao.assis.sp.gov.br/NFSEWS/Services/NFSEGeracao.svc") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Campinas
{
    /// <summary>
    /// Proxy with four operations that each take and return one XML string.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteRpsService : ServicoNFSe
    {
        /// <summary>
        /// Fixed endpoint passed to the base.
        /// </summary>
        public LoteRpsService() : base("http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws") { }

        /// <summary>
        /// The empty SOAPAction means operations are told apart by the wrapper element name,
        /// enviar, rather than by the action header.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("enviarReturn", Form = XmlSchemaForm.Unqualified)]
        public string enviar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The parameter is unqualified, so mensagemXml appears without a namespace inside the
            // qualified wrapper.
            return (string)Chama("enviar", mensagemXml)[0];
        }

        /// <summary>
        /// Same shape as enviar; the reply element is consultarNFSeRpsReturn, also unqualified.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarNFSeRpsReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarNFSeRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The returned string is the server's XML, left for the caller to parse.
            return (string)Chama("consultarNFSeRps", mensagemXml)[0];
        }

        /// <summary>
        /// Again an empty SOAPAction, so the wrapper name consultarLote identifies the call.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarLoteReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarLote([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // Passes the batch query XML through untouched.
            return (string)Chama("consultarLote", mensagemXml)[0];
        }

        /// <summary>
        /// Cancellation uses the same single-string shape.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("cancelarReturn", Form = XmlSchemaForm.Unqualified)]
        public string cancelar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The cast yields null if the first element is null.
            return (string)Chama("cancelar", mensagemXml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes
{
    /// <summary>
    /// Same operations and namespaces as the IssWebWS in SP_H_AguasSaoPedro, but with types from
    /// the WSProducaoNFSe.SP_P_Guararapes namespace instead of local classes.
    /// </summary>
    [WebServiceBinding(Name = "IssWebWSSoapBinding", Namespace = "http://ws.issweb.fiorilli.com.br/")]
    public class IssWebWS : ServicoNFSe
    {
        /// <summary>
        /// Only the endpoint distinguishes this binding from the other IssWebWS.
        /// </summary>
        public IssWebWS() : base("http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl") { }

        /// <summary>
        /// Fully qualified global:: names pin the parameter and return types to the SP_P_Guararapes
        /// classes.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The cast target must match the declared return type, or InvalidCastException is
            // thrown.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Query by RPS with the shared element names and the unqualified credentials.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Returns the SP_P_Guararapes response object as deserialized.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancellation with the same wrapped layout.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The string must equal the method name so that it lines up with the attribute
            // metadata.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemCanc
{
    /// <summary>
    /// Same shape as the cancellation proxy in SP_H_AndradinaCanc, pointed at another
    /// municipality's servlet.
    /// </summary>
    [WebServiceBinding(Name = "hCancelarNfseSoapBinding", Namespace = "NFSe")]
    public class hCancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public hCancelarNfse() : base("https://nfse.itanhaem.sp.gov.br/nfsehomologacao/servlet/hcancelarnfse") { }

        /// <summary>
        /// Action and wrapper names are identical to the cancellation proxy in SP_H_AndradinaCanc;
        /// only the URL differs.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHCANCELARNFSE.Execute", RequestElementName = "hCancelarNfse.Execute", RequestNamespace = "NFSe", ResponseElementName = "hCancelarNfse.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Returns the Outputxml text unparsed.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemCons
{
    /// <summary>
    /// Query-by-RPS proxy for this municipality.
    /// </summary>
    [WebServiceBinding(Name = "hConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class hConsultarNfsePorRps : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public hConsultarNfsePorRps() : base("https://nfse.itanhaem.sp.gov.br/nfsehomologacao/servlet/hconsultarnfseporrps") { }

        /// <summary>
        /// Dotted wrapper element names, as in the other servlet proxies.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHCONSULTARNFSEPORRPS.Execute", RequestElementName = "hConsultarNfsePorRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "hConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Returns the reply XML string.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemRece
{
    /// <summary>
    /// Batch receive proxy for this municipality.
    /// </summary>
    [WebServiceBinding(Name = "hRecepcionarLoteRpsSincronoSoapBinding", Namespace = "NFSe")]
    public class hRecepcionarLoteRpsSincrono : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public hRecepcionarLoteRpsSincrono() : base("https://nfse.itanhaem.sp.gov.br/nfsehomologacao/servlet/hrecepcionarloterpssincrono") { }

        /// <summary>
        /// Same action and wrapper names as the receive proxy in SP_H_Andradina.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/AHRECEPCIONARLOTERPSSINCRONO.Execute", RequestElementName = "hRecepcionarLoteRpsSincrono.Execute", RequestNamespace = "NFSe", ResponseElementName = "hRecepcionarLoteRpsSincrono.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The caller supplies the full batch XML as one string.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_MataoEntrada
{
    /// <summary>
    /// Incoming-document proxy with two operations, send and cancel.
    /// </summary>
    [WebServiceBinding(Name = "WSEntradaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSEntradaService : ServicoNFSe
    {
        /// <summary>
        /// Fixed endpoint over plain HTTP on a custom port.
        /// </summary>
        public WSEntradaService() : base("http://nfse.matao.sp.gov.br:8080/tbwhomologacao/services/WSEntrada") { }

        /// <summary>
        /// Wrapped literal call; codigoMunicipio is an int, so leading zeros cannot be expressed.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntrada", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaResult")]
        public string nfdEntrada(string cpfUsuario, string hashSenha, int codigoMunicipio, string nfd)
        {
            // Arguments are passed in the declared order: user, hash, municipality, document.
            return (string)Chama("nfdEntrada", cpfUsuario, hashSenha, codigoMunicipio, nfd)[0];
        }

        /// <summary>
        /// Cancel has no municipality argument, unlike nfdEntrada.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntradaCancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaCancelarResult")]
        public string nfdEntradaCancelar(string cpfUsuario, string hashSenha, string nfd)
        {
            // Returns the nfdEntradaCancelarResult text.
            return (string)Chama("nfdEntradaCancelar", cpfUsuario, hashSenha, nfd)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_MataoSaida
{
    /// <summary>
    /// Outgoing-document proxy with a single operation.
    /// </summary>
    [WebServiceBinding(Name = "WSSaidaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSSaidaService : ServicoNFSe
    {
        /// <summary>
        /// Sibling endpoint of WSEntrada in SP_H_MataoEntrada, on the same host.
        /// </summary>
        public WSSaidaService() : base("http://nfse.matao.sp.gov.br:8080/tbwhomologacao/services/WSSaida") { }

        /// <summary>
        /// inscricaoMunicipal is a string here, whereas nfdEntrada takes an int municipality code.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdSaida", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdSaidaResult")]
        public string nfdSaida(string cpfUsuario, string hashSenha, string inscricaoMunicipal, string nfd)
        {
            // Returns the nfdSaidaResult text.
            return (string)Chama("nfdSaida", cpfUsuario, hashSenha, inscricaoMunicipal, nfd)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_Mirassol
{
    /// <summary>
    /// Query proxy with three XML string operations.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultasSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public basic_INFSEConsultas() : base("https://nfsehomologacao.mirassol.sp.gov.br/NFSEWS/Services/NFSEConsultas.svc") { }

        /// <summary>
        /// The SOAPAction includes the interface name, while the wrapper element is just the method
        /// name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string xml)
        {
            // Returns the reply XML string.
            return (string)Chama("ConsultarSituacaoLoteRps", xml)[0];
        }

        /// <summary>
        /// Same pattern for the query by RPS.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string xml)
        {
            // Returns the reply XML string.
            return (string)Chama("ConsultarNfsePorRps", xml)[0];
        }

        /// <summary>
        /// Same pattern for the batch query.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            // Returns the reply XML string.
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }
    }

    /// <summary>
    /// Generation proxy; unlike the one in SP_H_Assis, it declares its operations.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracaoSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public basic_INFSEGeracao() : base("https://nfsehomologacao.mirassol.sp.gov.br/NFSEWS/Services/NFSEGeracao.svc") { }

        /// <summary>
        /// Receives a batch as one XML string.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // Returns the RecepcionarLoteRpsResult text.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancellation on the generation endpoint, not on the query one.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            // Returns the CancelarNfseResult text.
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosEntrada
{
    /// <summary>
    /// Same operations and signatures as WSEntradaService in SP_H_MataoEntrada, on a different
    /// host.
    /// </summary>
    [WebServiceBinding(Name = "WSEntradaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSEntradaService : ServicoNFSe
    {
        /// <summary>
        /// Endpoint given as an IP address and port.
        /// </summary>
        public WSEntradaService() : base("http://200.152.64.29:8080/tbwhomologacao/services/WSEntrada") { }

        /// <summary>
        /// codigoMunicipio is int, so it is always written.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntrada", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaResult")]
        public string nfdEntrada(string cpfUsuario, string hashSenha, int codigoMunicipio, string nfd)
        {
            // Argument order follows the parameter list.
            return (string)Chama("nfdEntrada", cpfUsuario, hashSenha, codigoMunicipio, nfd)[0];
        }

        /// <summary>
        /// Cancel takes three arguments only.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntradaCancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaCancelarResult")]
        public string nfdEntradaCancelar(string cpfUsuario, string hashSenha, string nfd)
        {
            // Returns the result text.
            return (string)Chama("nfdEntradaCancelar", cpfUsuario, hashSenha, nfd)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosSaida
{
    /// <summary>
    /// Same signature as WSSaidaService in SP_H_MataoSaida.
    /// </summary>
    [WebServiceBinding(Name = "WSSaidaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSSaidaService : ServicoNFSe
    {
        /// <summary>
        /// Endpoint given as an IP address and port.
        /// </summary>
        public WSSaidaService() : base("http://200.152.64.29:8080/tbwhomologacao/services/WSSaida") { }

        /// <summary>
        /// Four string parameters, all sent as wrapped children.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdSaida", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdSaidaResult")]
        public string nfdSaida(string cpfUsuario, string hashSenha, string inscricaoMunicipal, string nfd)
        {
            // Returns the nfdSaidaResult text.
            return (string)Chama("nfdSaida", cpfUsuario, hashSenha, inscricaoMunicipal, nfd)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto
{
    /// <summary>
    /// Proxy with versioned operations; most take two unqualified string arguments, arg0 and arg1.
    /// </summary>
    [WebServiceBinding(Name = "ServiceGinfesImplServiceSoapBinding", Namespace = "http://homologacao.ginfes.com.br")]
    public class ServiceGinfesImplService : ServicoNFSe
    {
        /// <summary>
        /// Fixed homologation endpoint.
        /// </summary>
        public ServiceGinfesImplService() : base("https://homologacao.ginfes.com.br/ServiceGinfesImpl") { }

        /// <summary>
        /// An empty SOAPAction again leaves the wrapper element as the operation selector.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // arg0 and arg1 are sent in that order; their meaning is not shown in the code.
            return (string)Chama("RecepcionarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Same two-argument shape.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Returns the unqualified return element's text.
            return (string)Chama("ConsultarSituacaoLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Same two-argument shape.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Returns the reply string.
            return (string)Chama("ConsultarNfsePorRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Same two-argument shape.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Returns the reply string.
            return (string)Chama("ConsultarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Unlike the V3 operations, this one takes a single argument.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
        {
            // Returns the reply string.
            return (string)Chama("CancelarNfse", arg0)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro
{
    /// <summary>
    /// Proxy whose operations take flat string fields and return arrays of small result objects.
    /// </summary>
    [WebServiceBinding(Name = "webserviceSoapBinding", Namespace = "http://tempuri.org/")]
    public class webservice : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public webservice() : base("http://www.mgmtributacao.com.br/saopedrohomologacao/webservice.php") { }

        /// <summary>
        /// XmlArray names the result wrapper EnvNfeResult; with no XmlArrayItem, each item element
        /// is named after its type, RetornoEnvio. Every field, amounts included, is a string, so
        /// the caller formats the numbers itself.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/EnvNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("EnvNfeResult")]
        public RetornoEnvio[] EnvNfe(string prefeitura, string usuario, string pass, string cnpj, string cnpjPrestador, string inscricaoEstadual, string inscricaoMun, string lograd, string numero, string complemento, string bairro, string cidade, string estado, string cep, string fone, string email, string dataFG, string f1n, string f1d, string f1v, string f2n, string f2d, string f2v, string f3n, string f3d, string f3v, string f4n, string f4d, string f4v, string f5n, string f5d, string f5v, string f6n, string f6d, string f6v, string item1, string item2, string item3, string aliq1, string aliq2, string aliq3, string val1, string val2, string val3, string loc, string ret, string txt, string val, string valtrib, string iss, string issret, string desci, string desco, string binss, string birrf, string bcsll, string bpis, string bcofins, string ainss, string airrf, string acsll, string apis, string acofins, string inss, string irrf, string csll, string pis, string cofins, string item4, string item5, string item6, string item7, string item8, string aliq4, string aliq5, string aliq6, string aliq7, string aliq8, string val4, string val5, string val6, string val7, string val8, string iteser1, string iteser2, string iteser3, string iteser4, string iteser5, string iteser6, string iteser7, string iteser8, string alqser1, string alqser2, string alqser3, string alqser4, string alqser5, string alqser6, string alqser7, string alqser8, string valser1, string valser2, string valser3, string valser4, string valser5, string valser6, string valser7, string valser8)
        {
            // The long argument list must mirror the parameter list exactly, since arguments are
            // matched by position. Swapping two strings compiles but sends wrong values. The first
            // element is cast to RetornoEnvio[].
            return (RetornoEnvio[])Chama("EnvNfe", prefeitura, usuario, pass, cnpj, cnpjPrestador, inscricaoEstadual, inscricaoMun, lograd, numero, complemento, bairro, cidade, estado, cep, fone, email, dataFG, f1n, f1d, f1v, f2n, f2d, f2v, f3n, f3d, f3v, f4n, f4d, f4v, f5n, f5d, f5v, f6n, f6d, f6v, item1, item2, item3, aliq1, aliq2, aliq3, val1, val2, val3, loc, ret, txt, val, valtrib, iss, issret, desci, desco, binss, birrf, bcsll, bpis, bcofins, ainss, airrf, acsll, apis, acofins, inss, irrf, csll, pis, cofins, item4, item5, item6, item7, item8, aliq4, aliq5, aliq6, aliq7, aliq8, val4, val5, val6, val7, val8, iteser1, iteser2, iteser3, iteser4, iteser5, iteser6, iteser7, iteser8, alqser1, alqser2, alqser3, alqser4, alqser5, alqser6, alqser7, alqser8, valser1, valser2, valser3, valser4, valser5, valser6, valser7, valser8)[0];
        }

        /// <summary>
        /// Query with six strings; the array items come back as RetornoConsulta elements.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultaNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("ConsultaNfeResult")]
        public RetornoConsulta[] ConsultaNfe(string prefeitura, string usuario, string senha, string cnpj, string operacao, string inscricaoMunicipal)
        {
            // A null first element casts to a null array, so check before indexing.
            return (RetornoConsulta[])Chama("ConsultaNfe", prefeitura, usuario, senha, cnpj, operacao, inscricaoMunicipal)[0];
        }

        /// <summary>
        /// Cancellation sends the cancellation XML as the last string and reuses RetornoEnvio for
        /// the reply.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelaNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CancelaNfeResult")]
        public RetornoEnvio[] CancelaNfe(string prefeitura, string usuario, string senha, string cnpj, string operacao, string inscricaoMunicipal, string xml)
        {
            // Same positional argument rule as EnvNfe.
            return (RetornoEnvio[])Chama("CancelaNfe", prefeitura, usuario, senha, cnpj, operacao, inscricaoMunicipal, xml)[0];
        }
    }

    /// <summary>
    /// Result item type in the tempuri namespace, matched by type name inside the XmlArray.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RetornoEnvio
    {
        /// <summary>
        /// The only mapped field; other elements in a reply item are ignored.
        /// </summary>
        public string okk { get; set; }
    }

    /// <summary>
    /// Query result item.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RetornoConsulta
    {
        /// <summary>
        /// Kept as text.
        /// </summary>
        public string nfenumero { get; set; }
        /// <summary>
        /// Kept as text.
        /// </summary>
        public string nfecontrole { get; set; }
        /// <summary>
        /// Kept as text.
        /// </summary>
        public string nfeautenticacao { get; set; }
        /// <summary>
        /// Capitalized differently from its siblings; XmlSerializer matches element names
        /// case-sensitively, so it must stay as the server spells it.
        /// </summary>
        public string DescricaoErro { get; set; }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1
{
    /// <summary>
    /// Binding declared in the tempuri namespace, while its methods use the same actions,
    /// namespaces and SP_P_Guararapes types as the IssWebWS in SP_H_Guararapes.
    /// </summary>
    [WebServiceBinding(Name = "WebservicePrefeituraSoapBinding", Namespace = "http://tempuri.org/")]
    public class WebservicePrefeitura : ServicoNFSe
    {
        /// <summary>
        /// Endpoint passed to the base.
        /// </summary>
        public WebservicePrefeitura() : base("http://www.valentimgentil.sp.gov.br/nfsehomologacao/WebservicePrefeitura.asmx") { }

        /// <summary>
        /// Apart from the binding name and the URL, the attribute set matches the gerarNfse proxy
        /// in SP_H_Guararapes.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Returns the deserialized SP_P_Guararapes response.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Same wrapped layout as the other consultarNfsePorRps proxies, with unqualified
        /// credentials.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Returns the deserialized response.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancellation with the shared element names.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The first element of Chama's result must be a CancelarNfseResposta from
            // SP_P_Guararapes.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }
}
