// Proxies dos web services de NFS-e das prefeituras (produção: SP), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APP.Framework.WSProducaoNFSe.SP_P_Andradina
{
    /// <summary>
    /// Proxy for the synchronous batch reception servlet. The request is one XML string passed in
    /// and the reply is one XML string handed back, so the caller builds and parses all XML; this
    /// class only moves the text.
    /// </summary>
    [WebServiceBinding(Name = "RecepcionarLoteRpsSincronoSoapBinding", Namespace = "NFSe")]
    public class RecepcionarLoteRpsSincrono : ServicoNFSe
    {
        /// <summary>
        /// The production endpoint is handed to the ServicoNFSe base constructor, so the address is
        /// fixed when the object is built. Pointing this proxy at another host means changing this
        /// literal.
        /// </summary>
        public RecepcionarLoteRpsSincrono() : base("https://nfse.andradina.sp.gov.br/nfse/servlet/arecepcionarloterpssincrono") { }

        /// <summary>
        /// Wrapped literal style puts the argument inside one wrapper element. RequestElementName
        /// replaces the default wrapper name Execute with RecepcionarLoteRpsSincrono.Execute, and
        /// the reply is read from RecepcionarLoteRpsSincrono.ExecuteResponse. Both are in the bare
        /// namespace NFSe, and the first argument is sent as the SOAPAction header.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ARECEPCIONARLOTERPSSINCRONO.Execute", RequestElementName = "RecepcionarLoteRpsSincrono.Execute", RequestNamespace = "NFSe", ResponseElementName = "RecepcionarLoteRpsSincrono.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Chama receives this method's own name and its single argument. Element 0 of the
            // returned array is cast to string: a null there stays null, a non-string value throws
            // InvalidCastException, and an empty array throws IndexOutOfRangeException.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_AndradinaCanc
{
    /// <summary>
    /// Same single-string contract as the batch proxy above, bound to the cancel servlet instead.
    /// Its own namespace keeps this CancelarNfse class apart from the other CancelarNfse names in
    /// this file.
    /// </summary>
    [WebServiceBinding(Name = "CancelarNfseSoapBinding", Namespace = "NFSe")]
    public class CancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Production cancel address, fixed at construction like the reception proxy.
        /// </summary>
        public CancelarNfse() : base("https://nfse.andradina.sp.gov.br/nfse/servlet/acancelarnfse") { }

        /// <summary>
        /// The wrapper element CancelarNfse.Execute and the SOAPAction name the cancel operation.
        /// The Outputxml child of CancelarNfse.ExecuteResponse becomes the return value.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACANCELARNFSE.Execute", RequestElementName = "CancelarNfse.Execute", RequestNamespace = "NFSe", ResponseElementName = "CancelarNfse.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The XML text in Nfsedadosmsg is forwarded unchanged. The cancel reply comes back as
            // text in element 0 of the result array.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_AndradinaCons
{
    /// <summary>
    /// Query-by-RPS proxy with the same one-string-in, one-string-out shape as the two Andradina
    /// proxies above.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfsePorRps : ServicoNFSe
    {
        /// <summary>
        /// Query servlet address, fixed at construction.
        /// </summary>
        public ConsultarNfsePorRps() : base("https://nfse.andradina.sp.gov.br/nfse/servlet/aconsultarnfseporrps") { }

        /// <summary>
        /// Only the wrapper element names and the SOAPAction tell this operation apart from the
        /// reception and cancel ones, because the parameter and return element names are identical.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACONSULTARNFSEPORRPS.Execute", RequestElementName = "ConsultarNfsePorRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "ConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Element 0 of the Chama result holds the query reply XML as a string.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Aracatuba
{
    /// <summary>
    /// Unlike the Andradina proxies, this one sends an operation selector and the credentials as
    /// separate elements next to the XML text, all in the tempuri namespace.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoapBinding", Namespace = "http://tempuri.org/")]
    public class Nfse : ServicoNFSe
    {
        /// <summary>
        /// The service address is given to the base class when the proxy is created.
        /// </summary>
        public Nfse() : base("https://www.issonline.aracatuba.sp.gov.br/WebService/nfse.asmx") { }

        /// <summary>
        /// The SOAPAction is the tempuri namespace followed by Execute. The reply value is read
        /// from the ExecuteResult element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Execute", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ExecuteResult")]
        public string Execute(sbyte metodo, string usuario, string senha, string xml)
        {
            // Arguments reach Chama in the declared order metodo, usuario, senha, xml, matching
            // the parameter list. Element 0 of the reply is the result text.
            return (string)Chama("Execute", metodo, usuario, senha, xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Assis
{
    /// <summary>
    /// Typed proxy: requests and replies are object graphs from this namespace, converted by
    /// XmlSerializer rather than passed as prebuilt XML strings. Each operation sends one document
    /// element plus username and password as sibling elements.
    /// </summary>
    [WebServiceBinding(Name = "IssWebWSSoapBinding", Namespace = "http://ws.issweb.fiorilli.com.br/")]
    public class IssWebWS : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction; every call on this instance goes to it.
        /// </summary>
        public IssWebWS() : base("http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl") { }

        /// <summary>
        /// The SOAPAction and wrapper use the service namespace. The returned GerarNfseResposta
        /// element must carry the nfse.xsd namespace to bind, because the return attribute
        /// qualifies it with that namespace rather than the service one.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The argument order passed to Chama matches the declared parameters. Element 0 is
            // cast to GerarNfseResposta, so a reply of another type throws InvalidCastException.
            return (GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Query operation with the same credential pattern as gerarNfse. Its document and reply
        /// elements are ConsultarNfseRpsEnvio and ConsultarNfseRpsResposta in the nfse.xsd
        /// namespace.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The query object and both credentials are forwarded in declared order. The typed
            // reply is element 0.
            return (ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancel operation: the CancelarNfseEnvio document goes qualified, the credentials
        /// unqualified, and CancelarNfseResposta is expected back.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Element 0 of the reply array is the deserialized cancel result.
            return (CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }

    /// <summary>
    /// Root element holding one LoteRps. AnonymousType means the schema type has no name of its
    /// own, and the element is matched by the XmlRoot namespace.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps { get; set; }
    }

    /// <summary>
    /// Body of gerarNfse. It carries a single declaration in Rps, not a list, so each call emits at
    /// most one note.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseEnvio
    {
        public tcDeclaracaoPrestacaoServico Rps { get; set; }
    }

    /// <summary>
    /// Query key for consultarNfsePorRps: the RPS identification followed by the provider. Both are
    /// written in declaration order, and a null member is left out.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
    }

    /// <summary>
    /// Body of cancelarNfse. Its only child is the cancellation request Pedido.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido { get; set; }
    }

    /// <summary>
    /// Reply of gerarNfse. ListaNfse and ListaMensagemRetorno are independent members, so a caller
    /// has to test each for null instead of assuming one of them is set.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseResposta
    {
        public GerarNfseRespostaListaNfse ListaNfse { get; set; }
        /// <summary>
        /// XmlArrayItem turns this into a ListaMensagemRetorno wrapper with repeated
        /// MensagemRetorno children. If the wrapper is absent the array stays null; an empty
        /// wrapper gives a zero-length array.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Nested anonymous wrapper: the note sits at ListaNfse, then CompNfse, inside the gerarNfse
    /// reply.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class GerarNfseRespostaListaNfse
    {
        public tcCompNfse CompNfse { get; set; }
    }

    /// <summary>
    /// Query reply. CompNfse sits directly under the root here, unlike gerarNfse, which puts it
    /// inside ListaNfse.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsResposta
    {
        public tcCompNfse CompNfse { get; set; }
        /// <summary>
        /// Same wrapper-and-item layout as the gerarNfse reply, with MensagemRetorno children
        /// inside ListaMensagemRetorno.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Cancel reply: either RetCancelamento, or messages in ListaMensagemRetorno, or both may come
    /// back null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseResposta
    {
        public tcRetCancelamento RetCancelamento { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Batch envelope. Nothing here derives QuantidadeRps from ListaRps, so the count sent is
    /// whatever the caller stored; a list of three declarations goes out with that separate number
    /// beside it.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps
    {
        public string NumeroLote { get; set; }
        /// <summary>
        /// Identifies the sender through the nested CpfCnpj choice type rather than a plain string.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public int QuantidadeRps { get; set; }
        /// <summary>
        /// ListaRps becomes one wrapper element with a Rps child per array item. Null items are
        /// skipped because IsNullable is false.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)] public tcDeclaracaoPrestacaoServico[] ListaRps { get; set; }
        /// <summary>
        /// Id and versao are XML attributes on the LoteRps element, not child elements. A null
        /// string leaves the attribute out.
        /// </summary>
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string versao { get; set; }
    }

    /// <summary>
    /// Thin wrapper so that each Rps element contains exactly one InfDeclaracaoPrestacaoServico.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico
    {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico { get; set; }
    }

    /// <summary>
    /// The declaration itself: the RPS header, competence date, service data, provider and taker,
    /// then the tax flags. Members are serialized in the order listed.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico
    {
        public tcInfRps Rps { get; set; }
        /// <summary>
        /// DataType date writes only the yyyy-MM-dd part of the DateTime; any time of day in the
        /// value is dropped on the wire.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime Competencia { get; set; }
        public tcDadosServico Servico { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
        public tcDadosTomador Tomador { get; set; }
        /// <summary>
        /// RegimeEspecialTributacao is sent only when RegimeEspecialTributacaoSpecified is true.
        /// Its default is false, so setting the sbyte alone is not enough for it to appear.
        /// </summary>
        public sbyte RegimeEspecialTributacao { get; set; }
        [XmlIgnore] public bool RegimeEspecialTributacaoSpecified { get; set; }
        /// <summary>
        /// OptanteSimplesNacional and IncentivoFiscal are plain ints with no Specified switch, so
        /// they are always written, as 0 if never assigned.
        /// </summary>
        public int OptanteSimplesNacional { get; set; }
        public int IncentivoFiscal { get; set; }
        /// <summary>
        /// Id attribute on InfDeclaracaoPrestacaoServico. It is left out when null.
        /// </summary>
        [XmlAttribute] public string Id { get; set; }
    }

    /// <summary>
    /// RPS header: identification, issue date and status code.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps
    {
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// Date-only like Competencia: the time portion of DataEmissao never reaches the XML.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime DataEmissao { get; set; }
        /// <summary>
        /// Status is an int without a Specified switch, so an unset value goes out as 0.
        /// </summary>
        public int Status { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps
    {
        public string Numero { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// Tipo is an int and always serialized. Numero and Serie are strings and are omitted when
        /// null.
        /// </summary>
        public int Tipo { get; set; }
    }

    /// <summary>
    /// Service data. ResponsavelRetencao and MunicipioIncidencia are optional through their
    /// Specified flags; every other int in this type is always written.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico
    {
        public tcValoresDeclaracaoServico Valores { get; set; }
        public int IssRetido { get; set; }
        /// <summary>
        /// ResponsavelRetencao is emitted only when ResponsavelRetencaoSpecified is true.
        /// Deserializing a reply that contains it sets the flag to true.
        /// </summary>
        public int ResponsavelRetencao { get; set; }
        [XmlIgnore] public bool ResponsavelRetencaoSpecified { get; set; }
        public string ItemListaServico { get; set; }
        public string Discriminacao { get; set; }
        /// <summary>
        /// CodigoMunicipio has no Specified switch and is always sent, even as 0.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        public string CodigoPais { get; set; }
        public int ExigibilidadeISS { get; set; }
        /// <summary>
        /// MunicipioIncidencia follows the same Specified pattern as ResponsavelRetencao and is
        /// omitted while the flag is false.
        /// </summary>
        public int MunicipioIncidencia { get; set; }
        [XmlIgnore] public bool MunicipioIncidenciaSpecified { get; set; }
    }

    /// <summary>
    /// Monetary values. Each decimal except Aliquota is always written, so a zero deduction still
    /// appears as an element with value 0.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico
    {
        public decimal ValorServicos { get; set; }
        public decimal ValorDeducoes { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorIr { get; set; }
        public decimal ValorCsll { get; set; }
        public decimal OutrasRetencoes { get; set; }
        public decimal ValorIss { get; set; }
        /// <summary>
        /// In this Assis copy, Aliquota is guarded by AliquotaSpecified and stays out of the XML
        /// until that flag is set; the Guararapes copy of this type has no such flag.
        /// </summary>
        public decimal Aliquota { get; set; }
        [XmlIgnore] public bool AliquotaSpecified { get; set; }
        public decimal DescontoIncondicionado { get; set; }
        public decimal DescontoCondicionado { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Cpf and Cnpj are both strings, and a null string is not written. Setting only Cnpj therefore
    /// yields a CpfCnpj element with a single Cnpj child.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj
    {
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
    }

    /// <summary>
    /// Taker data. Each nested object is left out when its reference is null.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        public string RazaoSocial { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Address of the taker. Only CodigoMunicipio is numeric, and it is controlled by
    /// CodigoMunicipioSpecified.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        /// <summary>
        /// With CodigoMunicipioSpecified false the municipality code element is omitted; the
        /// strings around it are omitted only when null.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        [XmlIgnore] public bool CodigoMunicipioSpecified { get; set; }
        public string Uf { get; set; }
        public string CodigoPais { get; set; }
        public string Cep { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato
    {
        public string Telefone { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Wrapper around the cancellation details, written as the Pedido element of CancelarNfseEnvio.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento { get; set; }
    }

    /// <summary>
    /// Cancellation details: which note, an optional reason code, and an Id attribute.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento
    {
        public tcIdentificacaoNfse IdentificacaoNfse { get; set; }
        /// <summary>
        /// CodigoCancelamento goes out only when CodigoCancelamentoSpecified is true; otherwise the
        /// request carries no reason code.
        /// </summary>
        public int CodigoCancelamento { get; set; }
        [XmlIgnore] public bool CodigoCancelamentoSpecified { get; set; }
        [XmlAttribute] public string Id { get; set; }
    }

    /// <summary>
    /// Identifies the note to cancel. Unlike the other ints nearby, CodigoMunicipio here has no
    /// Specified switch, so it is always written.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse
    {
        public string Numero { get; set; }
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public int CodigoMunicipio { get; set; }
    }

    /// <summary>
    /// Start of the reply chain: the note number is read as CompNfse.Nfse.InfNfse.Numero, and any
    /// link in that chain can be null.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
    }

    /// <summary>
    /// Only Numero and CodigoVerificacao are bound. Other children of InfNfse in a reply are not
    /// mapped to any property and so are not available to the caller.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse
    {
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
    }

    /// <summary>
    /// Cancel confirmation chain: RetCancelamento, then NfseCancelamento, then Confirmacao, then
    /// DataHora.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcRetCancelamento
    {
        public tcCancelamentoNfse NfseCancelamento { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCancelamentoNfse
    {
        public tcConfirmacaoCancelamento Confirmacao { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcConfirmacaoCancelamento
    {
        /// <summary>
        /// DataHora is a string, not a DateTime, so the server's timestamp text is kept exactly as
        /// received and any parsing is the caller's job.
        /// </summary>
        public string DataHora { get; set; }
    }

    /// <summary>
    /// Server message: code, text and suggested correction, all kept as strings.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno
    {
        public string Codigo { get; set; }
        public string Mensagem { get; set; }
        public string Correcao { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Barretos
{
    /// <summary>
    /// Typed proxy whose operations return a result object plus an error list as a second output
    /// part. Credentials travel inside the request object instead of as separate arguments.
    /// </summary>
    [WebServiceBinding(Name = "WebServiceSigISSSoapBinding", Namespace = "urn:sigiss_ws")]
    public class WebServiceSigISS : ServicoNFSe
    {
        /// <summary>
        /// Production address, fixed at construction.
        /// </summary>
        public WebServiceSigISS() : base("https://barretos.sigiss.com.br/barretos/ws/sigiss_ws.php") { }

        /// <summary>
        /// The SOAPAction joins the service URN and the operation with a hash sign. The return
        /// element RetornoNota and the out part DescricaoErros are both unqualified.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#GerarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota GerarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDescricaoRps DescricaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // Only the input object is passed to Chama. The out parameter is not an argument; it
            // is expected back in the reply array after the return value.
            object[] r = Chama("GerarNota", DescricaoRps);
            // Element 1 holds the error list. The assignment comes first because C# requires the
            // out parameter to be set before the method exits, and a reply array shorter than two
            // elements throws IndexOutOfRangeException here.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            // Element 0 is the RetornoNota result, cast to tcRetornoNota.
            return (tcRetornoNota)r[0];
        }

        /// <summary>
        /// Cancel operation with the same result-plus-errors shape as GerarNota.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#CancelarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota CancelarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDadosCancelaNota DadosCancelaNota, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // The cancel data is the only input. Credentials are fields inside tcDadosCancelaNota.
            object[] r = Chama("CancelarNota", DadosCancelaNota);
            // The error list is read from element 1 before the result, as in GerarNota.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (tcRetornoNota)r[0];
        }

        /// <summary>
        /// Validity query with the same two-part reply. Its input carries no password field.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#ConsultarNotaValida", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota ConsultarNotaValida([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDadosConsultaNota DadosConsultaNota, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // Only the query object goes to Chama.
            object[] r = Chama("ConsultarNotaValida", DadosConsultaNota);
            // As in the other operations, an array with fewer than two elements fails here before
            // anything is returned.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (tcRetornoNota)r[0];
        }
    }

    /// <summary>
    /// Flat emission record. Every child element is unqualified, so the parts under DescricaoRps
    /// carry no namespace. Amounts such as valor, base and the tax fields are strings, so their
    /// decimal separator and scale are exactly as the caller formatted them.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDescricaoRps
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        /// <summary>
        /// servico is an int and always written. A null string among the neighbouring fields is
        /// simply omitted.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int servico { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string situacao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string valor { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword base be used as a property name; the serialized element
        /// is named base.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @base { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string descricaoNF { get; set; }
        /// <summary>
        /// tomador_tipo is always sent, as 0 when unset, because it is an int.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int tomador_tipo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_email { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_ie { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_im { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_razao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_endereco { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_complemento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_bairro { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_CEP { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cod_cidade { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_fone { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_ramal { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_fax { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string rps_serie { get; set; }
        /// <summary>
        /// The RPS number and its date parts are separate ints, so a date goes out as three
        /// elements, e.g. rps_dia 5 and rps_mes 3 next to a four-digit rps_ano.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_num { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_dia { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_mes { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_ano { get; set; }
        /// <summary>
        /// outro_municipio and cod_outro_municipio are ints and are always emitted, even when no
        /// other municipality applies, in which case both are 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int outro_municipio { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int cod_outro_municipio { get; set; }
        /// <summary>
        /// retencao_iss and the following tax fields are free text, sent exactly as assigned.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string retencao_iss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string pis { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cofins { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string inss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string irrf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string csll { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string aliquota_simples { get; set; }
    }

    /// <summary>
    /// Cancel request. Here ccm is an int while the emission record stores it as a string, so a
    /// value written with leading zeros keeps them on emission but is sent here as the bare number,
    /// e.g. 0123 becomes 123.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDadosCancelaNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        /// <summary>
        /// nota is the integer note number to cancel, always written.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string motivo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string email { get; set; }
    }

    /// <summary>
    /// Query input identifying a note by number, series, value, provider and authenticity code.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDadosConsultaNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string serie { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string valor { get; set; }
        /// <summary>
        /// prestador_ccm is an int here, so the leading-zero remark made for the cancel request
        /// applies to it too.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int prestador_ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string prestador_cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string autenticidade { get; set; }
    }

    /// <summary>
    /// One error entry, read from the DescricaoErros output part. id is an int and is 0 when absent
    /// from the reply.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcEstruturaDescricaoErros
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoProcesso { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoErro { get; set; }
    }

    /// <summary>
    /// Shared result of all three operations. Resultado and Nota are ints, so a missing element
    /// reads as 0 and cannot be told apart from a real 0.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcRetornoNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Resultado { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string autenticidade { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Bauru
{
    /// <summary>
    /// Same service contract as Barretos, but with its own copies of the types. Barretos objects
    /// cannot be passed here since they are distinct CLR types, and this proxy has only the emit
    /// and cancel operations.
    /// </summary>
    [WebServiceBinding(Name = "WebServiceSigISSSoapBinding", Namespace = "urn:sigiss_ws")]
    public class WebServiceSigISS : ServicoNFSe
    {
        /// <summary>
        /// Bauru production address, set through the base constructor.
        /// </summary>
        public WebServiceSigISS() : base("https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php") { }

        /// <summary>
        /// Identical attribute set to the Barretos GerarNota, so both produce the same message
        /// shape.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#GerarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota GerarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDescricaoRps DescricaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // The request object is the sole argument to Chama.
            object[] r = Chama("GerarNota", DescricaoRps);
            // The error list is read from element 1; an array shorter than two elements throws
            // here.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            // Element 0 is returned as this namespace's tcRetornoNota.
            return (tcRetornoNota)r[0];
        }

        /// <summary>
        /// Cancel operation using the Bauru types.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#CancelarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota CancelarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDadosCancelaNota DadosCancelaNota, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // Only the cancel object goes out.
            object[] r = Chama("CancelarNota", DadosCancelaNota);
            // Same two-part reply handling as GerarNota.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (tcRetornoNota)r[0];
        }
    }

    /// <summary>
    /// Matches the Barretos record except that it has no tomador_ramal or tomador_fax, so those
    /// elements never appear in a request built from this type.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDescricaoRps
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int servico { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string situacao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string valor { get; set; }
        /// <summary>
        /// Keyword-escaped property; the element name is base.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @base { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string descricaoNF { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int tomador_tipo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_email { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_ie { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_im { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_razao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_endereco { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_complemento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_bairro { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_CEP { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cod_cidade { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_fone { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string rps_serie { get; set; }
        /// <summary>
        /// The RPS number and date parts are ints and are always serialized, 0 included.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_num { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_dia { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_mes { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_ano { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int outro_municipio { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int cod_outro_municipio { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string retencao_iss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string pis { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cofins { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string inss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string irrf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string csll { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string aliquota_simples { get; set; }
    }

    /// <summary>
    /// Cancel data for Bauru, with ccm and nota as ints that are always written.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDadosCancelaNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string motivo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string email { get; set; }
    }

    /// <summary>
    /// Error entry bound from the DescricaoErros output part.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcEstruturaDescricaoErros
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoProcesso { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoErro { get; set; }
    }

    /// <summary>
    /// Result of both Bauru operations; missing ints read as 0.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcRetornoNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Resultado { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string autenticidade { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_BiriguiEntrada
{
    /// <summary>
    /// String-based proxy: the document travels as text in nfd, and the user is identified by a CPF
    /// and a password hash passed as separate arguments.
    /// </summary>
    [WebServiceBinding(Name = "WSEntradaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSEntradaService : ServicoNFSe
    {
        /// <summary>
        /// The port is part of the address string, which is fixed at construction.
        /// </summary>
        public WSEntradaService() : base("http://nfse.birigui.sp.gov.br:8080/tbw/services/WSEntrada") { }

        /// <summary>
        /// SOAPAction and wrapper live in the tempuri namespace; the reply is read from
        /// nfdEntradaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntrada", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaResult")]
        public string nfdEntrada(string cpfUsuario, string hashSenha, int codigoMunicipio, string nfd)
        {
            // The four arguments are passed in declared order and element 0 is the reply text.
            return (string)Chama("nfdEntrada", cpfUsuario, hashSenha, codigoMunicipio, nfd)[0];
        }

        /// <summary>
        /// The cancel call needs no municipality code, only the credentials and the document text.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntradaCancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaCancelarResult")]
        public string nfdEntradaCancelar(string cpfUsuario, string hashSenha, string nfd)
        {
            // Three arguments, in declared order; the reply string is element 0.
            return (string)Chama("nfdEntradaCancelar", cpfUsuario, hashSenha, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida
{
    /// <summary>
    /// Companion proxy on a separate endpoint. It sends the inscription as text where the entry
    /// proxy sends a municipality number.
    /// </summary>
    [WebServiceBinding(Name = "WSSaidaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSSaidaService : ServicoNFSe
    {
        /// <summary>
        /// Separate service path from the entry proxy, fixed at construction.
        /// </summary>
        public WSSaidaService() : base("http://nfse.birigui.sp.gov.br:8080/tbw/services/WSSaida") { }

        /// <summary>
        /// The reply is read from nfdSaidaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdSaida", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdSaidaResult")]
        public string nfdSaida(string cpfUsuario, string hashSenha, string inscricaoMunicipal, string nfd)
        {
            // Arguments go in declared order; element 0 holds the returned text.
            return (string)Chama("nfdSaida", cpfUsuario, hashSenha, inscricaoMunicipal, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Campinas
{
    /// <summary>
    /// Four operations sharing one string-in, string-out shape. The SOAPAction is empty for all of
    /// them, so the request's wrapper element name is what distinguishes the operations.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteRpsService : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction; all four operations post to it.
        /// </summary>
        public LoteRpsService() : base("http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws") { }

        /// <summary>
        /// The empty string sends a blank SOAPAction. mensagemXml and the return element are
        /// unqualified, so only the wrapper carries the service namespace.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("enviarReturn", Form = XmlSchemaForm.Unqualified)]
        public string enviar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The XML text is forwarded as is; the reply text is element 0.
            return (string)Chama("enviar", mensagemXml)[0];
        }

        /// <summary>
        /// Same layout, with the reply read from consultarNFSeRpsReturn.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarNFSeRpsReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarNFSeRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // Query text in, query reply text out.
            return (string)Chama("consultarNFSeRps", mensagemXml)[0];
        }

        /// <summary>
        /// Batch status query; the reply element is consultarLoteReturn.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarLoteReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarLote([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The lot query string is forwarded unchanged.
            return (string)Chama("consultarLote", mensagemXml)[0];
        }

        /// <summary>
        /// Cancel call; the reply comes from cancelarReturn.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("cancelarReturn", Form = XmlSchemaForm.Unqualified)]
        public string cancelar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // Element 0 of the array is the cancel reply.
            return (string)Chama("cancelar", mensagemXml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Guararapes
{
    /// <summary>
    /// Same operations and credential pattern as the Assis proxy, but with its own types. The types
    /// in this namespace are also used by the Valentim Gentil proxy below, so a change to any of
    /// them changes what that proxy sends and reads too.
    /// </summary>
    [WebServiceBinding(Name = "IssWebWSSoapBinding", Namespace = "http://ws.issweb.fiorilli.com.br/")]
    public class IssWebWS : ServicoNFSe
    {
        /// <summary>
        /// Endpoint with an explicit port, fixed at construction.
        /// </summary>
        public IssWebWS() : base("http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl") { }

        /// <summary>
        /// The reply is bound from GerarNfseResposta in the nfse.xsd namespace, the same as in
        /// Assis.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Document object and unqualified credentials, passed in declared order.
            return (GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Query by RPS with the same element names as the Assis proxy.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The typed query reply is element 0.
            return (ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancel operation; the document element is qualified and the credentials unqualified.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Element 0 is cast to this namespace's CancelarNfseResposta.
            return (CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }

    /// <summary>
    /// Batch root like the Assis copy. It is a separate CLR type, so objects from the two
    /// namespaces are not interchangeable.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps { get; set; }
    }

    /// <summary>
    /// gerarNfse body used by both the Guararapes and Valentim Gentil proxies.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseEnvio
    {
        public tcDeclaracaoPrestacaoServico Rps { get; set; }
    }

    /// <summary>
    /// Query key, serialized in declaration order.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
    }

    /// <summary>
    /// Cancel body, also shared with Valentim Gentil.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido { get; set; }
    }

    /// <summary>
    /// Reply of gerarNfse; both of its members can be null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class GerarNfseResposta
    {
        public GerarNfseRespostaListaNfse ListaNfse { get; set; }
        /// <summary>
        /// Wrapped message list, null when the wrapper element is missing.
        /// </summary>
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class GerarNfseRespostaListaNfse
    {
        public tcCompNfse CompNfse { get; set; }
    }

    /// <summary>
    /// Query reply with CompNfse directly under the root.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsResposta
    {
        public tcCompNfse CompNfse { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Cancel reply; RetCancelamento and the message list are independent.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseResposta
    {
        public tcRetCancelamento RetCancelamento { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    /// <summary>
    /// Batch envelope; QuantidadeRps is sent as set and is not computed from ListaRps.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps
    {
        public string NumeroLote { get; set; }
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public int QuantidadeRps { get; set; }
        /// <summary>
        /// One Rps child per array entry inside the ListaRps wrapper.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)] public tcDeclaracaoPrestacaoServico[] ListaRps { get; set; }
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico
    {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico { get; set; }
    }

    /// <summary>
    /// Declaration body, same member order as the Assis copy.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico
    {
        public tcInfRps Rps { get; set; }
        /// <summary>
        /// Date-only serialization: the time of day is discarded.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime Competencia { get; set; }
        public tcDadosServico Servico { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
        public tcDadosTomador Tomador { get; set; }
        /// <summary>
        /// Sent only when RegimeEspecialTributacaoSpecified is true.
        /// </summary>
        public sbyte RegimeEspecialTributacao { get; set; }
        [XmlIgnore] public bool RegimeEspecialTributacaoSpecified { get; set; }
        /// <summary>
        /// Both ints are always emitted, as 0 when unset.
        /// </summary>
        public int OptanteSimplesNacional { get; set; }
        public int IncentivoFiscal { get; set; }
        [XmlAttribute] public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps
    {
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// Written as yyyy-MM-dd only.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime DataEmissao { get; set; }
        public int Status { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps
    {
        public string Numero { get; set; }
        public string Serie { get; set; }
        public int Tipo { get; set; }
    }

    /// <summary>
    /// Service data for this layout. It adds CodigoTributacaoMunicipio, which the Assis copy lacks.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico
    {
        public tcValoresDeclaracaoServico Valores { get; set; }
        public int IssRetido { get; set; }
        /// <summary>
        /// Omitted unless ResponsavelRetencaoSpecified is true.
        /// </summary>
        public int ResponsavelRetencao { get; set; }
        [XmlIgnore] public bool ResponsavelRetencaoSpecified { get; set; }
        public string ItemListaServico { get; set; }
        /// <summary>
        /// A string, so it disappears from the XML when left null; a request that never sets it
        /// matches the Assis layout for this element.
        /// </summary>
        public string CodigoTributacaoMunicipio { get; set; }
        public string Discriminacao { get; set; }
        public int CodigoMunicipio { get; set; }
        public string CodigoPais { get; set; }
        public int ExigibilidadeISS { get; set; }
        /// <summary>
        /// Omitted unless MunicipioIncidenciaSpecified is true.
        /// </summary>
        public int MunicipioIncidencia { get; set; }
        [XmlIgnore] public bool MunicipioIncidenciaSpecified { get; set; }
    }

    /// <summary>
    /// Amounts. Every decimal here, Aliquota included, is always written.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico
    {
        public decimal ValorServicos { get; set; }
        public decimal ValorDeducoes { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorIr { get; set; }
        public decimal ValorCsll { get; set; }
        public decimal OutrasRetencoes { get; set; }
        public decimal ValorIss { get; set; }
        /// <summary>
        /// This copy has no AliquotaSpecified, so Aliquota always goes out, as 0 when never set;
        /// the Assis copy can omit it.
        /// </summary>
        public decimal Aliquota { get; set; }
        public decimal DescontoIncondicionado { get; set; }
        public decimal DescontoCondicionado { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Only the non-null one of Cpf or Cnpj is written.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj
    {
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        public string RazaoSocial { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Taker address; CodigoMunicipio depends on CodigoMunicipioSpecified.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        /// <summary>
        /// Omitted while CodigoMunicipioSpecified is false.
        /// </summary>
        public int CodigoMunicipio { get; set; }
        [XmlIgnore] public bool CodigoMunicipioSpecified { get; set; }
        public string Uf { get; set; }
        public string CodigoPais { get; set; }
        public string Cep { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato
    {
        public string Telefone { get; set; }
        public string Email { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento { get; set; }
    }

    /// <summary>
    /// Cancellation details with an optional reason code.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento
    {
        public tcIdentificacaoNfse IdentificacaoNfse { get; set; }
        /// <summary>
        /// Sent only when CodigoCancelamentoSpecified is true.
        /// </summary>
        public int CodigoCancelamento { get; set; }
        [XmlIgnore] public bool CodigoCancelamentoSpecified { get; set; }
        [XmlAttribute] public string Id { get; set; }
    }

    /// <summary>
    /// Note identification; CodigoMunicipio is always sent.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse
    {
        public string Numero { get; set; }
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public int CodigoMunicipio { get; set; }
    }

    /// <summary>
    /// Reply chain CompNfse, then Nfse, then InfNfse; each link may be null.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse
    {
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
    }

    /// <summary>
    /// Cancel confirmation chain ending in a DataHora string.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcRetCancelamento
    {
        public tcCancelamentoNfse NfseCancelamento { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCancelamentoNfse
    {
        public tcConfirmacaoCancelamento Confirmacao { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcConfirmacaoCancelamento
    {
        public string DataHora { get; set; }
    }

    /// <summary>
    /// Server message with code, text and correction.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno
    {
        public string Codigo { get; set; }
        public string Mensagem { get; set; }
        public string Correcao { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_ItanhaemCanc
{
    /// <summary>
    /// Cancel proxy with the same contract as the Andradina one, aimed at the Itanhaem servlet.
    /// </summary>
    [WebServiceBinding(Name = "CancelarNfseSoapBinding", Namespace = "NFSe")]
    public class CancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Itanhaem cancel address, fixed at construction.
        /// </summary>
        public CancelarNfse() : base("https://nfse.itanhaem.sp.gov.br/nfse/servlet/acancelarnfse") { }

        /// <summary>
        /// Wrapper CancelarNfse.Execute in namespace NFSe, as for Andradina.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACANCELARNFSE.Execute", RequestElementName = "CancelarNfse.Execute", RequestNamespace = "NFSe", ResponseElementName = "CancelarNfse.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // Forwards the XML text and returns element 0 as a string.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_ItanhaemCons
{
    /// <summary>
    /// Query proxy mirroring the Andradina query class.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfsePorRps : ServicoNFSe
    {
        /// <summary>
        /// Itanhaem query address.
        /// </summary>
        public ConsultarNfsePorRps() : base("https://nfse.itanhaem.sp.gov.br/nfse/servlet/aconsultarnfseporrps") { }

        /// <summary>
        /// Same wrapper and response element names as the Andradina query.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACONSULTARNFSEPORRPS.Execute", RequestElementName = "ConsultarNfsePorRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "ConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The reply text is element 0.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_ItanhaemRece
{
    /// <summary>
    /// Synchronous batch proxy for Itanhaem with the same contract as Andradina.
    /// </summary>
    [WebServiceBinding(Name = "RecepcionarLoteRpsSincronoSoapBinding", Namespace = "NFSe")]
    public class RecepcionarLoteRpsSincrono : ServicoNFSe
    {
        /// <summary>
        /// Itanhaem reception address.
        /// </summary>
        public RecepcionarLoteRpsSincrono() : base("https://nfse.itanhaem.sp.gov.br/nfse/servlet/arecepcionarloterpssincrono") { }

        /// <summary>
        /// Wrapper and SOAPAction name the synchronous batch operation.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ARECEPCIONARLOTERPSSINCRONO.Execute", RequestElementName = "RecepcionarLoteRpsSincrono.Execute", RequestNamespace = "NFSe", ResponseElementName = "RecepcionarLoteRpsSincrono.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsedadosmsg)
        {
            // The batch XML goes out unchanged; the reply comes back as text.
            return (string)Chama("Execute", Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_MataoEntrada
{
    /// <summary>
    /// Entry proxy with the same contract as Birigui, aimed at Matao.
    /// </summary>
    [WebServiceBinding(Name = "WSEntradaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSEntradaService : ServicoNFSe
    {
        /// <summary>
        /// Matao entry address including its port.
        /// </summary>
        public WSEntradaService() : base("http://nfse.matao.sp.gov.br:8080/tbw/services/WSEntrada") { }

        /// <summary>
        /// Reply read from nfdEntradaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntrada", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaResult")]
        public string nfdEntrada(string cpfUsuario, string hashSenha, int codigoMunicipio, string nfd)
        {
            // Four arguments in declared order; codigoMunicipio is always written.
            return (string)Chama("nfdEntrada", cpfUsuario, hashSenha, codigoMunicipio, nfd)[0];
        }

        /// <summary>
        /// Cancel without a municipality code.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntradaCancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaCancelarResult")]
        public string nfdEntradaCancelar(string cpfUsuario, string hashSenha, string nfd)
        {
            // Element 0 holds the cancel reply text.
            return (string)Chama("nfdEntradaCancelar", cpfUsuario, hashSenha, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_MataoSaida
{
    /// <summary>
    /// Matao output proxy, same shape as Birigui.
    /// </summary>
    [WebServiceBinding(Name = "WSSaidaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSSaidaService : ServicoNFSe
    {
        /// <summary>
        /// Separate service path from the entry proxy.
        /// </summary>
        public WSSaidaService() : base("http://nfse.matao.sp.gov.br:8080/tbw/services/WSSaida") { }

        /// <summary>
        /// Reply read from nfdSaidaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdSaida", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdSaidaResult")]
        public string nfdSaida(string cpfUsuario, string hashSenha, string inscricaoMunicipal, string nfd)
        {
            // Arguments in declared order; element 0 is returned.
            return (string)Chama("nfdSaida", cpfUsuario, hashSenha, inscricaoMunicipal, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_Mirassol
{
    /// <summary>
    /// Mirassol splits queries and generation across two endpoints, so there are two proxy classes:
    /// the query one below and the generation one after it.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultasSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : ServicoNFSe
    {
        /// <summary>
        /// Query service address, fixed at construction.
        /// </summary>
        public basic_INFSEConsultas() : base("https://nfse.mirassol.sp.gov.br/NFSEWS/Services/NFSEConsultas.svc") { }

        /// <summary>
        /// The SOAPAction embeds the contract path INFSEConsultas before the operation name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string xml)
        {
            // XML text in, reply text out, taken from element 0.
            return (string)Chama("ConsultarSituacaoLoteRps", xml)[0];
        }

        /// <summary>
        /// Query by RPS on the same endpoint.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string xml)
        {
            // Single-string argument; the reply string is element 0.
            return (string)Chama("ConsultarNfsePorRps", xml)[0];
        }

        /// <summary>
        /// Batch query on the same endpoint.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            // Returns the ConsultarLoteRpsResult text.
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }
    }

    /// <summary>
    /// Generation class: batch reception and cancellation on the second Mirassol endpoint.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracaoSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : ServicoNFSe
    {
        /// <summary>
        /// Generation service address, distinct from the query one.
        /// </summary>
        public basic_INFSEGeracao() : base("https://nfse.mirassol.sp.gov.br/NFSEWS/Services/NFSEGeracao.svc") { }

        /// <summary>
        /// The SOAPAction path here uses INFSEGeracao.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // Batch XML is forwarded; the reply text is element 0.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancel operation on the generation endpoint.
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

namespace APP.Framework.WSProducaoNFSe.SP_P_Osasco
{
    /// <summary>
    /// Typed proxy whose request and reply types live in a data contract namespace. Each call
    /// passes one request object and gets one response object with an Erro flag and a message.
    /// </summary>
    [WebServiceBinding(Name = "NotaFiscalEletronicaServicoSoapBinding", Namespace = "http://tempuri.org/")]
    public class NotaFiscalEletronicaServico : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction.
        /// </summary>
        public NotaFiscalEletronicaServico() : base("https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl") { }

        /// <summary>
        /// Emission: request wrapped as Emitir, reply read from EmitirResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INotaFiscalEletronicaServico/Emitir", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("EmitirResult")]
        public EmissaoNotaFiscalResponse Emitir(EmissaoNotaFiscalRequest request)
        {
            // The request object is the only argument; element 0 is the typed reply.
            return (EmissaoNotaFiscalResponse)Chama("Emitir", request)[0];
        }

        /// <summary>
        /// Sends the same request type as Emitir under a different SOAPAction and return element
        /// name, and reads the same reply type.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INotaFiscalEletronicaServico/EmissaoNotaFiscalResponse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("EmissaoNotaFiscalResponseResult")]
        public EmissaoNotaFiscalResponse EmissaoNotaFiscalResponse(EmissaoNotaFiscalRequest request)
        {
            // Inside a cast, the name resolves to the response type, not to this method of the
            // same name.
            return (EmissaoNotaFiscalResponse)Chama("EmissaoNotaFiscalResponse", request)[0];
        }

        /// <summary>
        /// Cancellation takes its own request type and returns a reply with only the error flag and
        /// message.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INotaFiscalEletronicaServico/Cancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarResult")]
        public CancelamentoNotaFiscalResponse Cancelar(CancelamentoNotaFiscalRequest request)
        {
            // Element 0 is cast to CancelamentoNotaFiscalResponse.
            return (CancelamentoNotaFiscalResponse)Chama("Cancelar", request)[0];
        }
    }

    /// <summary>
    /// Single-member envelope around the note data.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class EmissaoNotaFiscalRequest
    {
        public NotaFiscalDTO NotaFiscal { get; set; }
    }

    /// <summary>
    /// Note data. The bools and decimals are always written; the strings and the Tomador object are
    /// omitted when null.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class NotaFiscalDTO
    {
        public string Atividade { get; set; }
        public string CEPPrestacaoServico { get; set; }
        public string ChaveAutenticacao { get; set; }
        public string CidadePrestacaoServico { get; set; }
        public string EnderecoPrestacaoServico { get; set; }
        public string EstadoPrestacaoServico { get; set; }
        /// <summary>
        /// Homologacao is a bool and always goes out as true or false, false unless set.
        /// </summary>
        public bool Homologacao { get; set; }
        public string InformacoesAdicionais { get; set; }
        public bool NotificarTomadorPorEmail { get; set; }
        public bool SubstituicaoTributaria { get; set; }
        public PessoaDTO Tomador { get; set; }
        /// <summary>
        /// TomadorEstrangeiro is written only when TomadorEstrangeiroSpecified is true, unlike the
        /// other bools in this type.
        /// </summary>
        public bool TomadorEstrangeiro { get; set; }
        [XmlIgnore] public bool TomadorEstrangeiroSpecified { get; set; }
        /// <summary>
        /// Valor and ValorDeducao are always sent; an unset deduction appears as 0.
        /// </summary>
        public decimal Valor { get; set; }
        public decimal ValorDeducao { get; set; }
    }

    /// <summary>
    /// Taker. Both CNPJ and CPF exist as strings; whichever is null is left out.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class PessoaDTO
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string DDD { get; set; }
        public string Email { get; set; }
        public EnderecoDTO Endereco { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
    }

    /// <summary>
    /// Structured address with all parts as strings.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class EnderecoDTO
    {
        public string Bairro { get; set; }
        public string CEP { get; set; }
        public string Cidade { get; set; }
        public string Complemento { get; set; }
        public string Estado { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Pais { get; set; }
        public string TipoLogradouro { get; set; }
    }

    /// <summary>
    /// Emission reply. Erro reads false when the element is missing, so MensagemErro is the other
    /// signal to check.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class EmissaoNotaFiscalResponse
    {
        public string Autenticador { get; set; }
        public string Numero { get; set; }
        public bool Erro { get; set; }
        public string MensagemErro { get; set; }
    }

    /// <summary>
    /// Cancel request: key, environment flag and note number. Homologacao is always written.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class CancelamentoNotaFiscalRequest
    {
        public string ChaveAutenticacao { get; set; }
        public bool Homologacao { get; set; }
        public string NumeroNota { get; set; }
    }

    /// <summary>
    /// Cancel reply with the same error pair as emission.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/EISSNFEWebServices")]
    public class CancelamentoNotaFiscalResponse
    {
        public bool Erro { get; set; }
        public string MensagemErro { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_OurinhosEntrada
{
    /// <summary>
    /// Entry proxy with the same contract as Birigui and Matao.
    /// </summary>
    [WebServiceBinding(Name = "WSEntradaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSEntradaService : ServicoNFSe
    {
        /// <summary>
        /// Address fixed at construction.
        /// </summary>
        public WSEntradaService() : base("http://200.152.64.29:8080/tbw/services/WSEntrada?wsdl") { }

        /// <summary>
        /// Reply read from nfdEntradaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntrada", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaResult")]
        public string nfdEntrada(string cpfUsuario, string hashSenha, int codigoMunicipio, string nfd)
        {
            // Arguments in declared order; element 0 is the reply.
            return (string)Chama("nfdEntrada", cpfUsuario, hashSenha, codigoMunicipio, nfd)[0];
        }

        /// <summary>
        /// Cancellation without a municipality code.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdEntradaCancelar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdEntradaCancelarResult")]
        public string nfdEntradaCancelar(string cpfUsuario, string hashSenha, string nfd)
        {
            // Returns the cancel reply text.
            return (string)Chama("nfdEntradaCancelar", cpfUsuario, hashSenha, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida
{
    /// <summary>
    /// Output proxy with the same contract as the other output classes.
    /// </summary>
    [WebServiceBinding(Name = "WSSaidaServiceSoapBinding", Namespace = "http://tempuri.org/")]
    public class WSSaidaService : ServicoNFSe
    {
        /// <summary>
        /// Address fixed at construction.
        /// </summary>
        public WSSaidaService() : base("http://200.152.64.29:8080/tbw/services/WSSaida?wsdl") { }

        /// <summary>
        /// Reply read from nfdSaidaResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/nfdSaida", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("nfdSaidaResult")]
        public string nfdSaida(string cpfUsuario, string hashSenha, string inscricaoMunicipal, string nfd)
        {
            // Element 0 is returned as a string.
            return (string)Chama("nfdSaida", cpfUsuario, hashSenha, inscricaoMunicipal, nfd)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente
{
    /// <summary>
    /// Typed proxy in which each operation sends one document in the nfse_3 namespace plus a
    /// ddDuasStrings pair, and reads a typed reply from the same namespace.
    /// </summary>
    [WebServiceBinding(Name = "NfseServiceSoapBinding", Namespace = "http://www.sistema.com.br/Sistema.Ws.Nfse")]
    public class NfseService : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction.
        /// </summary>
        public NfseService() : base("http://187.45.245.217/ws_nfse_presidente_prudente/nfseservice.svc") { }

        /// <summary>
        /// Wrapper and SOAPAction use the service namespace, while the document and reply elements
        /// are qualified with nfse_3.
        /// </summary>
        [SoapDocumentMethod("http://www.sistema.com.br/Sistema.Ws.Nfse/INfseService/RecepcionarLoteRps", RequestNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", ResponseNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("EnviarLoteRpsResposta", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
        public EnviarLoteRpsResposta RecepcionarLoteRps([XmlElement("EnviarLoteRpsEnvio", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] EnviarLoteRpsEnvio EnviarLoteRpsEnvio, [XmlElement("ddDuasStrings", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ddDuasStrings pParam)
        {
            // Document and pair are passed in declared order; element 0 is the batch reply.
            return (EnviarLoteRpsResposta)Chama("RecepcionarLoteRps", EnviarLoteRpsEnvio, pParam)[0];
        }

        /// <summary>
        /// Status query for a batch, with the same extra pair.
        /// </summary>
        [SoapDocumentMethod("http://www.sistema.com.br/Sistema.Ws.Nfse/INfseService/ConsultarSituacaoLoteRps", RequestNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", ResponseNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResposta", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
        public ConsultarSituacaoLoteRpsResposta ConsultarSituacaoLoteRps([XmlElement("ConsultarSituacaoLoteRpsEnvio", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ConsultarSituacaoLoteRpsEnvio ConsultarSituacaoLoteRpsEnvio, [XmlElement("ddDuasStrings", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ddDuasStrings pParam)
        {
            // Element 0 is the status reply.
            return (ConsultarSituacaoLoteRpsResposta)Chama("ConsultarSituacaoLoteRps", ConsultarSituacaoLoteRpsEnvio, pParam)[0];
        }

        /// <summary>
        /// Query by RPS; the reply element is ConsultarNfseRpsResposta.
        /// </summary>
        [SoapDocumentMethod("http://www.sistema.com.br/Sistema.Ws.Nfse/INfseService/ConsultarNfsePorRps", RequestNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", ResponseNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
        public ConsultarNfseRpsResposta ConsultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement("ddDuasStrings", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ddDuasStrings pParam)
        {
            // Returns the typed query reply.
            return (ConsultarNfseRpsResposta)Chama("ConsultarNfsePorRps", ConsultarNfseRpsEnvio, pParam)[0];
        }

        /// <summary>
        /// Cancellation with the same document-plus-pair shape.
        /// </summary>
        [SoapDocumentMethod("http://www.sistema.com.br/Sistema.Ws.Nfse/INfseService/CancelarNfse", RequestNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", ResponseNamespace = "http://www.sistema.com.br/Sistema.Ws.Nfse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
        public CancelarNfseResposta CancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] CancelarNfseEnvio CancelarNfseEnvio, [XmlElement("ddDuasStrings", Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")] ddDuasStrings pParam)
        {
            // Element 0 is the cancel reply.
            return (CancelarNfseResposta)Chama("CancelarNfse", CancelarNfseEnvio, pParam)[0];
        }
    }

    /// <summary>
    /// Batch root for this layout, holding a LoteRps of this namespace's own type.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps { get; set; }
    }

    /// <summary>
    /// Status query input: provider and protocol string.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class ConsultarSituacaoLoteRpsEnvio
    {
        public tcIdentificacaoPrestador Prestador { get; set; }
        public string Protocolo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido { get; set; }
    }

    /// <summary>
    /// Batch envelope for this layout. The sender is a plain Cnpj string, not a CpfCnpj choice.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcLoteRps
    {
        /// <summary>
        /// XmlAttribute("id") writes a lowercase id attribute, unlike the Id attributes of the
        /// nfse.xsd copies.
        /// </summary>
        [XmlAttribute("id")] public string Id { get; set; }
        public string NumeroLote { get; set; }
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        /// <summary>
        /// QuantidadeRps is sent as assigned and not derived from ListaRps.
        /// </summary>
        public int QuantidadeRps { get; set; }
        /// <summary>
        /// ListaRps holds tcRps items, each wrapping an InfRps, inside the ListaRps wrapper.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)] public tcRps[] ListaRps { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcRps
    {
        public tcInfRps InfRps { get; set; }
    }

    /// <summary>
    /// RPS body. Most codes here are strings, so each is optional in the XML and is omitted when
    /// null.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcInfRps
    {
        [XmlAttribute("id")] public string Id { get; set; }
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        /// <summary>
        /// DataEmissao has no DataType, so the full date and time are written, unlike the date-only
        /// fields of the nfse.xsd types.
        /// </summary>
        public DateTime DataEmissao { get; set; }
        public string NaturezaOperacao { get; set; }
        /// <summary>
        /// RegimeEspecialTributacao, OptanteSimplesNacional, IncentivadorCultural and Status are
        /// strings; their exact text is what the server receives.
        /// </summary>
        public string RegimeEspecialTributacao { get; set; }
        public string OptanteSimplesNacional { get; set; }
        public string IncentivadorCultural { get; set; }
        public string Status { get; set; }
        public tcDadosServico Servico { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
        public tcDadosTomador Tomador { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcIdentificacaoRps
    {
        public string Numero { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// Tipo is a string here, not an int, so it is omitted when null.
        /// </summary>
        public string Tipo { get; set; }
    }

    /// <summary>
    /// Service data with an optional list of items.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcDadosServico
    {
        public tcValores Valores { get; set; }
        public string ItemListaServico { get; set; }
        public string CodigoCnae { get; set; }
        public string CodigoTributacaoMunicipio { get; set; }
        public string Discriminacao { get; set; }
        /// <summary>
        /// CodigoMunicipio is a string in this layout.
        /// </summary>
        public string CodigoMunicipio { get; set; }
        /// <summary>
        /// XmlElement on an array writes one ItensServico element per item directly inside Servico
        /// with no wrapper; a null array writes none.
        /// </summary>
        [XmlElement("ItensServico")] public tcItemServico[] ItensServico { get; set; }
    }

    /// <summary>
    /// Amounts are decimals and always written, except IssRetido, which is a string and omitted
    /// when null.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcValores
    {
        public decimal ValorServicos { get; set; }
        public decimal ValorDeducoes { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorIr { get; set; }
        public decimal ValorCsll { get; set; }
        public string IssRetido { get; set; }
        public decimal ValorIss { get; set; }
        public decimal ValorIssRetido { get; set; }
        public decimal OutrasRetencoes { get; set; }
        public decimal BaseCalculo { get; set; }
        public decimal Aliquota { get; set; }
        public decimal ValorLiquidoNfse { get; set; }
        public decimal DescontoIncondicionado { get; set; }
        public decimal DescontoCondicionado { get; set; }
    }

    /// <summary>
    /// One service item; Quantidade and ValorUnitario are always emitted.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcItemServico
    {
        public string Descricao { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorUnitario { get; set; }
    }

    /// <summary>
    /// Provider identified by a plain Cnpj plus inscription.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcIdentificacaoPrestador
    {
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        public string RazaoSocial { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    /// <summary>
    /// The taker keeps the CpfCnpj choice even though the provider uses a plain string.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcCpfCnpj
    {
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
    }

    /// <summary>
    /// Address with all fields as strings, including the municipality code.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcEndereco
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string CodigoMunicipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcContato
    {
        public string Telefone { get; set; }
        public string Email { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento { get; set; }
    }

    /// <summary>
    /// Cancellation details with a lowercase id attribute.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcInfPedidoCancelamento
    {
        [XmlAttribute("id")] public string Id { get; set; }
        public tcIdentificacaoNfse IdentificacaoNfse { get; set; }
        /// <summary>
        /// The reason code is a string and is omitted when null.
        /// </summary>
        public string CodigoCancelamento { get; set; }
    }

    /// <summary>
    /// Note identification; every field is a string.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcIdentificacaoNfse
    {
        public string Numero { get; set; }
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string CodigoMunicipio { get; set; }
    }

    /// <summary>
    /// The XmlType namespace differs from the nfse_3 namespace the parameter element uses, so P1
    /// and P2 are qualified with this type's own namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Sistema.Ws.Nfse.Cn")]
    public class ddDuasStrings
    {
        /// <summary>
        /// Two plain strings sent with every call of this proxy.
        /// </summary>
        public string P1 { get; set; }
        public string P2 { get; set; }
    }

    /// <summary>
    /// Batch reply. DataRecebimento and Protocolo are kept as strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class EnviarLoteRpsResposta
    {
        public string NumeroLote { get; set; }
        public string DataRecebimento { get; set; }
        /// <summary>
        /// Protocolo has the same name and type as the field ConsultarSituacaoLoteRpsEnvio sends.
        /// </summary>
        public string Protocolo { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class ConsultarSituacaoLoteRpsResposta
    {
        /// <summary>
        /// The situation is a string code copied as received.
        /// </summary>
        public string NumeroLote { get; set; }
        public string Situacao { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class ConsultarNfseRpsResposta
    {
        /// <summary>
        /// CompNfse sits directly under the query reply root.
        /// </summary>
        public tcCompNfse CompNfse { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    [XmlRoot(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", IsNullable = false)]
    public class CancelarNfseResposta
    {
        /// <summary>
        /// The cancel reply member is named Cancelamento here, not RetCancelamento as in the
        /// nfse.xsd replies.
        /// </summary>
        public tcCancelamentoNfse Cancelamento { get; set; }
        [XmlArrayItem("MensagemRetorno", IsNullable = false)] public tcMensagemRetorno[] ListaMensagemRetorno { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcCancelamentoNfse
    {
        public tcConfirmacaoCancelamento Confirmacao { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcConfirmacaoCancelamento
    {
        /// <summary>
        /// The cancellation timestamp is kept as received text.
        /// </summary>
        public string DataHoraCancelamento { get; set; }
    }

    /// <summary>
    /// Reply chain CompNfse, then Nfse, then InfNfse; any link may be null.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
    }

    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcInfNfse
    {
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
    }

    /// <summary>
    /// Server message with code, text and correction.
    /// </summary>
    [XmlType(Namespace = "http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd")]
    public class tcMensagemRetorno
    {
        public string Codigo { get; set; }
        public string Mensagem { get; set; }
        public string Correcao { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto
{
    /// <summary>
    /// Every operation takes XML strings as arg0 and arg1 and returns the reply text in an
    /// unqualified return element; CancelarNfse takes only arg0.
    /// </summary>
    [WebServiceBinding(Name = "ServiceGinfesImplServiceSoapBinding", Namespace = "http://producao.ginfes.com.br")]
    public class ServiceGinfesImplService : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction.
        /// </summary>
        public ServiceGinfesImplService() : base("https://producao.ginfes.com.br/ServiceGinfesImpl") { }

        /// <summary>
        /// Blank SOAPAction. The wrapper element RecepcionarLoteRpsV3 in the service namespace
        /// identifies the operation.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Both strings are passed in declared order and the reply text is element 0.
            return (string)Chama("RecepcionarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Batch status query with the same two-string shape.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Returns the text of the return element.
            return (string)Chama("ConsultarSituacaoLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Query by RPS, two strings in.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Element 0 is the query reply.
            return (string)Chama("ConsultarNfsePorRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Batch query, two strings in.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Returns the batch reply text.
            return (string)Chama("ConsultarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Cancellation, the only operation here with a single argument.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
        {
            // Element 0 is the cancel reply text.
            return (string)Chama("CancelarNfse", arg0)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_SaoPedro
{
    /// <summary>
    /// Single-operation proxy whose emission request is a long list of positional string parameters
    /// rather than one XML document.
    /// </summary>
    [WebServiceBinding(Name = "webserviceSoapBinding", Namespace = "http://tempuri.org/")]
    public class webservice : ServicoNFSe
    {
        /// <summary>
        /// The three Sao Pedro namespaces share this address, but each declares its own webservice
        /// class and its own result types.
        /// </summary>
        public webservice() : base("http://www.mgmtributacao.com.br/saopedro/webservice.php") { }

        /// <summary>
        /// XmlArray names the EnvNfeResult wrapper. Its children are read as RetornoEnvio items,
        /// and a missing wrapper yields a null array.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/EnvNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("EnvNfeResult")]
        public RetornoEnvio[] EnvNfe(string codigoUsuario, string senhaUsuario, string prefeitura, string usuario, string pass, string cnpj, string cnpjPrestador, string inscricaoEstadual, string inscricaoMun, string lograd, string numero, string complemento, string bairro, string cidade, string estado, string cep, string fone, string email, string dataFG, string f1n, string f1d, string f1v, string f2n, string f2d, string f2v, string f3n, string f3d, string f3v, string f4n, string f4d, string f4v, string f5n, string f5d, string f5v, string f6n, string f6d, string f6v, string item1, string item2, string item3, string aliq1, string aliq2, string aliq3, string val1, string val2, string val3, string loc, string ret, string txt, string val, string valtrib, string iss, string issret, string desci, string desco, string binss, string birrf, string bcsll, string bpis, string bcofins, string ainss, string airrf, string acsll, string apis, string acofins, string inss, string irrf, string csll, string pis, string cofins, string item4, string item5, string item6, string item7, string item8, string aliq4, string aliq5, string aliq6, string aliq7, string aliq8, string val4, string val5, string val6, string val7, string val8, string iteser1, string iteser2, string iteser3, string iteser4, string iteser5, string iteser6, string iteser7, string iteser8, string alqser1, string alqser2, string alqser3, string alqser4, string alqser5, string alqser6, string alqser7, string alqser8, string valser1, string valser2, string valser3, string valser4, string valser5, string valser6, string valser7, string valser8)
        {
            // The argument list mirrors the more than one hundred declared parameters one for one.
            // Every parameter is a string, so two swapped arguments would still compile and would
            // send each value under the wrong element.
            return (RetornoEnvio[])Chama("EnvNfe", codigoUsuario, senhaUsuario, prefeitura, usuario, pass, cnpj, cnpjPrestador, inscricaoEstadual, inscricaoMun, lograd, numero, complemento, bairro, cidade, estado, cep, fone, email, dataFG, f1n, f1d, f1v, f2n, f2d, f2v, f3n, f3d, f3v, f4n, f4d, f4v, f5n, f5d, f5v, f6n, f6d, f6v, item1, item2, item3, aliq1, aliq2, aliq3, val1, val2, val3, loc, ret, txt, val, valtrib, iss, issret, desci, desco, binss, birrf, bcsll, bpis, bcofins, ainss, airrf, acsll, apis, acofins, inss, irrf, csll, pis, cofins, item4, item5, item6, item7, item8, aliq4, aliq5, aliq6, aliq7, aliq8, val4, val5, val6, val7, val8, iteser1, iteser2, iteser3, iteser4, iteser5, iteser6, iteser7, iteser8, alqser1, alqser2, alqser3, alqser4, alqser5, alqser6, alqser7, alqser8, valser1, valser2, valser3, valser4, valser5, valser6, valser7, valser8)[0];
        }
    }

    /// <summary>
    /// Emission result item holding a single string field.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RetornoEnvio
    {
        public string okk { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_SaoPedroCanc
{
    /// <summary>
    /// Cancel proxy on the same address as emission, with its own class and result type.
    /// </summary>
    [WebServiceBinding(Name = "webserviceSoapBinding", Namespace = "http://tempuri.org/")]
    public class webservice : ServicoNFSe
    {
        /// <summary>
        /// Same address as the emission class.
        /// </summary>
        public webservice() : base("http://www.mgmtributacao.com.br/saopedro/webservice.php") { }

        /// <summary>
        /// Reply items are read from the CancelaNfeResult wrapper.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelaNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CancelaNfeResult")]
        public RetornoEnvio[] CancelaNfe(string prefeitura, string usuario, string senha, string cnpj, string operacao, string inscricaoMunicipal, string xml)
        {
            // Seven string arguments in declared order; element 0 is cast to an array of this
            // namespace's RetornoEnvio.
            return (RetornoEnvio[])Chama("CancelaNfe", prefeitura, usuario, senha, cnpj, operacao, inscricaoMunicipal, xml)[0];
        }
    }

    /// <summary>
    /// Separate RetornoEnvio type with the same shape as the emission one, not interchangeable with
    /// it.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RetornoEnvio
    {
        public string okk { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_SaoPedroCons
{
    /// <summary>
    /// Query proxy on the same address, with its own class and result type.
    /// </summary>
    [WebServiceBinding(Name = "webserviceSoapBinding", Namespace = "http://tempuri.org/")]
    public class webservice : ServicoNFSe
    {
        /// <summary>
        /// Shared address with the other two Sao Pedro classes.
        /// </summary>
        public webservice() : base("http://www.mgmtributacao.com.br/saopedro/webservice.php") { }

        /// <summary>
        /// The result list is read from the ConsultaNfeResult wrapper.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultaNfe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("ConsultaNfeResult")]
        public RetornoConsulta[] ConsultaNfe(string prefeitura, string usuario, string senha, string cnpj, string operacao, string inscricaoMunicipal)
        {
            // Six string arguments in declared order; element 0 becomes the result array.
            return (RetornoConsulta[])Chama("ConsultaNfe", prefeitura, usuario, senha, cnpj, operacao, inscricaoMunicipal)[0];
        }
    }

    /// <summary>
    /// Query result item. DescricaoErro sits beside the note fields, so one item can carry data, an
    /// error, or both.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RetornoConsulta
    {
        public string nfenumero { get; set; }
        public string nfecontrole { get; set; }
        public string nfeautenticacao { get; set; }
        public string DescricaoErro { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.SP_P_ValentimGentil
{
    /// <summary>
    /// Reuses the Guararapes request and reply types instead of declaring its own, so this proxy
    /// and the Guararapes one serialize identical object graphs.
    /// </summary>
    [WebServiceBinding(Name = "WebservicePrefeituraSoapBinding", Namespace = "http://tempuri.org/")]
    public class WebservicePrefeitura : ServicoNFSe
    {
        /// <summary>
        /// Endpoint fixed at construction.
        /// </summary>
        public WebservicePrefeitura() : base("http://www.valentimgentil.sp.gov.br/nfse/WebservicePrefeitura.asmx") { }

        /// <summary>
        /// The class binding uses the tempuri namespace, while each method's SOAPAction and
        /// RequestNamespace match the Assis and Guararapes proxies; the method attributes set the
        /// wrapper namespace and the header.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/gerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta gerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseEnvio GerarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Element 0 is cast to the Guararapes reply type.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.GerarNfseResposta)Chama("gerarNfse", GerarNfseEnvio, username, password)[0];
        }

        /// <summary>
        /// Query using the Guararapes query types.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Returns the typed query reply.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// Cancel using the Guararapes cancel types.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // Element 0 is cast to the Guararapes CancelarNfseResposta.
            return (global::APP.Framework.WSProducaoNFSe.SP_P_Guararapes.CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }
}
