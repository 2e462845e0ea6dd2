/*
 * Maps CF-e sale and cancellation documents to XML for XmlSerializer, so they can be written out
 * and read back. MSat and MSatCanc are the two roots, and both wrap an infCFe element that reuses
 * the same ide, emit, dest and total types. The sale adds items, payment and extra information;
 * the cancellation adds only the chCanc attribute. Constructors pre-create most child objects, so
 * callers can fill nested properties at once. Any non-null child is written as an element even
 * when all its strings are null, while null strings and null objects are left out.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace APP.Framework.ModeloSat
{
    /// <summary>
    /// Root for a cancellation. Its child reuses the infCFe name, but with MSatInfCanc as its
    /// content, so it has no det or pgto elements.
    /// </summary>
    [XmlRoot("CFeCanc")]
    public class MSatCanc
    {
        [XmlElement("infCFe")]
        public MSatInfCanc Inf { get; set; }

        /// <summary>
        /// Pre-creating Inf means a fresh object writes at least an infCFe element with empty ide,
        /// emit, dest and total children.
        /// </summary>
        public MSatCanc()
        {
            Inf = new MSatInfCanc();
        }
    }
    /// <summary>
    /// Root for a sale. XmlSerializer calls this constructor before reading, so children missing
    /// from the input stay as the pre-built objects rather than null.
    /// </summary>
    [XmlRoot("CFe")]
    public class MSat
    {
        [XmlElement("infCFe")]
        public MSataInf Inf { get; set; }

        public MSat()
        {
            Inf = new MSataInf();
        }
    }

    /// <summary>
    /// A stand-alone root that no other type here references. The int members are value types, so
    /// they are always written, as 0 when unset, and reading a non-numeric value into them fails.
    /// </summary>
    [XmlRoot("SatControle")]
    public class MSatControle
    {
        [XmlElement("Sessao")]
        public int Sessao { get; set; }
        [XmlElement("Tipo")]
        public string Tipo { get; set; }
        [XmlElement("Serie")]
        public string Serie { get; set; }
        [XmlElement("NumeroDoc")]
        public int NumeroDoc { get; set; }
        [XmlElement("ChvNFe")]
        public string ChvNFe { get; set; }
    }
    /// <summary>
    /// Has no attributes, so the element takes the property name infCpl as spelled.
    /// </summary>
    public class MInformacoesAdicionais
    {
        public string infCpl { get; set; }
    }

    public class MSatPagamento
    {
        /// <summary>
        /// XmlElement on a list writes one MP sibling per entry with no wrapper element. An empty
        /// list therefore gives an empty pgto element.
        /// </summary>
        [XmlElement("MP")]
        public List<MP> ListaMp { get; set; }
        public MSatPagamento()
        {
            ListaMp = new List<MP>();
        }
    }
    public class MP
    {
        /// <summary>
        /// All values are strings and are written exactly as stored, so the caller must format
        /// amounts and codes.
        /// </summary>
        [XmlElement("cMP")]
        public string cMP { get; set; }
        [XmlElement("vMP")]
        public string vMP { get; set; }
        [XmlElement("cAdmC")]
        public string cAdmC { get; set; }
    }

    public class MSatDetalhamentoDeProdutosEServicos
    {
        /// <summary>
        /// Written as an attribute of the det element. It is a string, so nothing here numbers the
        /// items or checks that numbers are unique.
        /// </summary>
        [XmlAttribute("nItem")]
        public string nItem { get; set; }
        [XmlElement("prod")]
        public MDoctoSatProdutoServico ProdutoServico { get; set; }
        /// <summary>
        /// Each entry becomes its own imposto element directly inside det. The list starts empty,
        /// so no imposto is written until the caller adds one.
        /// </summary>
        [XmlElement("imposto")]
        public List<MDoctoSatPrItemImposto> Impostos { get; set; }

        public MSatDetalhamentoDeProdutosEServicos()
        {
            ProdutoServico = new MDoctoSatProdutoServico();
            Impostos = new List<MDoctoSatPrItemImposto>();
        }
    }

    public class MDoctoSatProdutoServico
    {
        public string cProd { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string CFOP { get; set; }
        public string uCom { get; set; }
        public string qCom { get; set; }
        public string vUnCom { get; set; }
        public string indRegra { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string infAdProd { get; set; }

        /// <summary>
        /// The constructor always creates this object, so every item writes an obsFiscoDet element.
        /// That element is empty when both of its values are null, and is left out only if the
        /// property is set to null.
        /// </summary>
        [XmlElement("obsFiscoDet")]
        public MObservacaoProdutoServicoSAT ObsProdServSat { get; set; }

        public MDoctoSatProdutoServico()
        {
            ObsProdServSat = new MObservacaoProdutoServicoSAT();
        }
    }
    public class MObservacaoProdutoServicoSAT
    {
        [XmlAttribute("xCampoDet")]
        public string xCampoDet { get; set; }
        public string xTextoDet { get; set; }
    }

    public class MDoctoSatPrItemImposto
    {
        /// <summary>
        /// A public field rather than a property. XmlSerializer still serializes public fields, so
        /// it behaves like the sibling properties.
        /// </summary>
        [XmlElement("ICMS")]
        public MDoctoSatPrItemImpostoICMS ICMS;
        [XmlElement("PIS")]
        public MDoctoSatPrItemImpostoPIS Pis { get; set; }
        [XmlElement("PISST")]
        public MDoctoSatPrItemImpostoPISST PISST { get; set; }
        [XmlElement("COFINS")]
        public MDoctoSatPrItemImpostoCOFINS Cofins { get; set; }
        [XmlElement("COFINSST")]
        public MDoctoSatPrItemImpostoCOFINSST COFINSST { get; set; }
        [XmlElement("ISSQN")]
        public MDoctoSatPrItemImpostoISSQN ISSQN { get; set; }
    }

    /// <summary>
    /// None of these groups is created here. Only the ones set to non-null are written, so the
    /// caller picks the ICMS variant by filling exactly the one that applies. The same holds for
    /// the PIS and COFINS holder types below.
    /// </summary>
    public class MDoctoSatPrItemImpostoICMS
    {
        [XmlElement("ICMS00")]
        public MDoctoSatPrItemImpostoICMS00 ICMS00 { get; set; }
        [XmlElement("ICMS40")]
        public MDoctoSatPrItemImpostoICMS40 ICMS40 { get; set; }
        [XmlElement("ICMSSN900")]
        public MDoctoSatPrItemImpostoICMSSN900 ICMSSN900 { get; set; }
        [XmlElement("ICMSSN102")]
        public MDoctoSatPrItemImpostoICMSSN102 ICMSSN102 { get; set; }
    }
    public class MDoctoSatPrItemImpostoICMS00
    {
        /// <summary>
        /// The element name is the capitalised Orig, taken from this attribute rather than from any
        /// default.
        /// </summary>
        [XmlElement("Orig")]
        public string Orig { get; set; }
        [XmlElement("CST")]
        public string CST { get; set; }
        [XmlElement("pICMS")]
        public string pICMS { get; set; }
    }
    public class MDoctoSatPrItemImpostoICMS40
    {
        [XmlElement("Orig")]
        public string Orig { get; set; }
        [XmlElement("CST")]
        public string CST { get; set; }
    }
    public class MDoctoSatPrItemImpostoICMSSN900
    {
        [XmlElement("Orig")]
        public string Orig { get; set; }
        [XmlElement("CSOSN")]
        public string CSOSN { get; set; }
        [XmlElement("pICMS")]
        public string pICMS { get; set; }
    }
    public class MDoctoSatPrItemImpostoICMSSN102
    {
        [XmlElement("Orig")]
        public string Orig { get; set; }
        [XmlElement("CSOSN")]
        public string CSOSN { get; set; }
    }

    public class MDoctoSatPrItemImpostoPIS
    {
        [XmlElement("PISAliq")]
        public MDoctoSatPrItemImpostoPISAliq PISAliq { get; set; }
        [XmlElement("PISQtde")]
        public MDoctoSatPrItemImpostoPISQtde PISQtde { get; set; }
        [XmlElement("PISNT")]
        public MDoctoSatPrItemImpostoPISNT PISNT { get; set; }
        [XmlElement("PISSN")]
        public MDoctoSatPrItemImpostoPISSN PISSN { get; set; }
        [XmlElement("PISOutr")]
        public MDoctoSatPrItemImpostoPISOutr PISOutr { get; set; }
    }
    /// <summary>
    /// XmlRoot names the element only when this type is the root being serialized. Nested under
    /// MDoctoSatPrItemImposto, the XmlElement on the PISST property decides the name instead.
    /// </summary>
    [XmlRoot("PISST")]
    public class MDoctoSatPrItemImpostoPISST
    {
        public string vBC { get; set; }
        public string pPIS { get; set; }
    }
    public class MDoctoSatPrItemImpostoPISAliq
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
    }
    public class MDoctoSatPrItemImpostoPISQtde
    {
        public string CST { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
    }
    public class MDoctoSatPrItemImpostoPISNT
    {
        public string CST { get; set; }
    }
    public class MDoctoSatPrItemImpostoPISSN
    {
        public string CST { get; set; }
    }
    public class MDoctoSatPrItemImpostoPISOutr
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
    }

    public class MDoctoSatPrItemImpostoCOFINS
    {
        [XmlElement("COFINSAliq")]
        public MDoctoSatPrItemImpostoCOFINAliq COFINSAliq { get; set; }
        [XmlElement("COFINSQtde")]
        public MDoctoSatPrItemImpostoCOFINSQtde COFINSQtde { get; set; }
        [XmlElement("COFINSNT")]
        public MDoctoSatPrItemImpostoCOFINSNT COFINSNT { get; set; }
        [XmlElement("COFINSSN")]
        public MDoctoSatPrItemImpostoCOFINSSN COFINSSN { get; set; }
        [XmlElement("COFINSOutr")]
        public MDoctoSatPrItemImpostoCOFINSOutr COFINSOutr { get; set; }
    }
    /// <summary>
    /// The class name lacks an S, but the element name comes from the containing XmlElement, which
    /// is COFINSAliq, so the XML is unaffected.
    /// </summary>
    [XmlRoot("COFINSAliq")]
    public class MDoctoSatPrItemImpostoCOFINAliq
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
    }
    [XmlRoot("COFINSQtde")]
    public class MDoctoSatPrItemImpostoCOFINSQtde
    {
        public string CST { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
    }
    [XmlRoot("COFINSNT")]
    public class MDoctoSatPrItemImpostoCOFINSNT
    {
        public string CST { get; set; }
    }
    [XmlRoot("COFINSSN")]
    public class MDoctoSatPrItemImpostoCOFINSSN
    {
        public string CST { get; set; }
    }
    [XmlRoot("COFINSOutr")]
    public class MDoctoSatPrItemImpostoCOFINSOutr
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
    }
    [XmlRoot("COFINSST")]
    public class MDoctoSatPrItemImpostoCOFINSST
    {
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
    }

    [XmlRoot("ISSQN")]
    public class MDoctoSatPrItemImpostoISSQN
    {
        public string vDeduISSQN { get; set; }
        public string vAliq { get; set; }
        public string cMunFG { get; set; }
        public string cListServ { get; set; }
        public string cNatOp { get; set; }
        public string indIncFisc { get; set; }
    }

    /// <summary>
    /// DescontoAcrescimoEntr is not pre-created. A fresh total is written as an empty element until
    /// the caller assigns it.
    /// </summary>
    public class MSatTotal
    {
        [XmlElement("DescAcrEntr")]
        public MDoctoSATTotalDescontoAcrescimoEntr DescontoAcrescimoEntr { get; set; }
    }
    public class MDoctoSATTotalDescontoAcrescimoEntr
    {
        public string vDescSubtot { get; set; }
        public string vAcresSubtot { get; set; }
        public string vCFeLei12747 { get; set; }
    }

    public class MSatInfCanc
    {
        /// <summary>
        /// chCanc is an attribute of infCFe in the cancellation only. The sale counterpart instead
        /// carries versaoDadosEnt.
        /// </summary>
        [XmlAttribute("chCanc")]
        public string chCanc { get; set; }
        [XmlElement("ide")]
        public MIdeSAT Ide { get; set; }
        [XmlElement("emit")]
        public MSatEmit Emit { get; set; }
        [XmlElement("dest")]
        public MSatDest Dest { get; set; }
        [XmlElement("total")]
        public MSatTotal Total { get; set; }

        public MSatInfCanc()
        {
            // These are the same types the sale uses, so filling ide, emit and dest works the same
            // for both roots.
            Ide = new MIdeSAT();
            Emit = new MSatEmit();
            Dest = new MSatDest();
            Total = new MSatTotal();
        }
    }

    public class MSataInf
    {
        [XmlAttribute("versaoDadosEnt")]
        public string VersaoDadosEnt { get; set; }
        [XmlElement("ide")]
        public MIdeSAT Ide { get; set; }
        [XmlElement("emit")]
        public MSatEmit Emit { get; set; }
        [XmlElement("dest")]
        public MSatDest Dest { get; set; }
        [XmlElement("det")]
        public List<MSatDetalhamentoDeProdutosEServicos> DetalhamentoDeProdutosEServicos { get; set; }
        [XmlElement("total")]
        public MSatTotal Total { get; set; }
        [XmlElement("pgto")]
        public MSatPagamento Pagamento { get; set; }
        /// <summary>
        /// Not created by the constructor, unlike its siblings. It stays null and is left out until
        /// assigned, so reading infCpl on a fresh object throws NullReferenceException.
        /// </summary>
        [XmlElement("infAdic")]
        public MInformacoesAdicionais InformacoesAdicionais { get; set; }

        public MSataInf()
        {
            Ide = new MIdeSAT();
            Emit = new MSatEmit();
            Dest = new MSatDest();
            // Each item in this list becomes a repeated det element inside infCFe, in list order.
            DetalhamentoDeProdutosEServicos = new List<MSatDetalhamentoDeProdutosEServicos>();
            Total = new MSatTotal();
            // Payment starts as an empty MP list, so a sale written without payments still has a
            // pgto element.
            Pagamento = new MSatPagamento();
        }
    }

    public class MIdeSAT
    {
        /// <summary>
        /// signAC and numeroCaixa sit next to CNPJ and are written only when they are non-null.
        /// </summary>
        [XmlElement("CNPJ")]
        public string CNPJ { get; set; }
        [XmlElement("signAC")]
        public string signAC { get; set; }
        [XmlElement("numeroCaixa")]
        public string numeroCaixa { get; set; }
    }

    public class MSatEmit
    {
        [XmlElement("CNPJ")]
        public string CNPJ { get; set; }
        [XmlElement("IE")]
        public string IE { get; set; }
        [XmlElement("IM")]
        public string IM { get; set; }
        [XmlElement("cRegTribISSQN")]
        public string CRegTribISSQN { get; set; }
        [XmlElement("indRatISSQN")]
        public string IndRatISSQN { get; set; }
    }

    /// <summary>
    /// The constructors always create this type, so dest is written even with no buyer data. Of
    /// CNPJ and CPF, only the non-null ones appear.
    /// </summary>
    public class MSatDest
    {
        [XmlElement("CNPJ")]
        public string CNPJ { get; set; }
        [XmlElement("CPF")]
        public string CPF { get; set; }
        [XmlElement("xNome")]
        public string Nome { get; set; }
    }
}
