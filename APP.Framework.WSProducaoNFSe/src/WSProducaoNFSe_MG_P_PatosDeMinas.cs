namespace APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoEmiteNFe {
        
        private string hashCodeField;
        
        private string mensagemField;
        
        private int numNotaField;
        
        private bool numNotaFieldSpecified;
        
        private int retornoField;
        
        private bool retornoFieldSpecified;
        
        private string urlNotaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string hashCode {
            get {
                return this.hashCodeField;
            }
            set {
                this.hashCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        public int numNota {
            get {
                return this.numNotaField;
            }
            set {
                this.numNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numNotaSpecified {
            get {
                return this.numNotaFieldSpecified;
            }
            set {
                this.numNotaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int retorno {
            get {
                return this.retornoField;
            }
            set {
                this.retornoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retornoSpecified {
            get {
                return this.retornoFieldSpecified;
            }
            set {
                this.retornoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string urlNota {
            get {
                return this.urlNotaField;
            }
            set {
                this.urlNotaField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoProcessaRPSSerie {
        
        private string mensagemField;
        
        private int primeiraNotaField;
        
        private bool primeiraNotaFieldSpecified;
        
        private int retornoField;
        
        private bool retornoFieldSpecified;
        
        private eISSWService_RetornoProcessaRPSSerieItem[] rpsItemField;
        
        private int totalNotasField;
        
        private bool totalNotasFieldSpecified;
        
        private int ultimaNotaField;
        
        private bool ultimaNotaFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        public int primeiraNota {
            get {
                return this.primeiraNotaField;
            }
            set {
                this.primeiraNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool primeiraNotaSpecified {
            get {
                return this.primeiraNotaFieldSpecified;
            }
            set {
                this.primeiraNotaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int retorno {
            get {
                return this.retornoField;
            }
            set {
                this.retornoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retornoSpecified {
            get {
                return this.retornoFieldSpecified;
            }
            set {
                this.retornoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rpsItem", IsNullable=true)]
        public eISSWService_RetornoProcessaRPSSerieItem[] rpsItem {
            get {
                return this.rpsItemField;
            }
            set {
                this.rpsItemField = value;
            }
        }
        
        /// <remarks/>
        public int totalNotas {
            get {
                return this.totalNotasField;
            }
            set {
                this.totalNotasField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalNotasSpecified {
            get {
                return this.totalNotasFieldSpecified;
            }
            set {
                this.totalNotasFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int ultimaNota {
            get {
                return this.ultimaNotaField;
            }
            set {
                this.ultimaNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ultimaNotaSpecified {
            get {
                return this.ultimaNotaFieldSpecified;
            }
            set {
                this.ultimaNotaFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoProcessaRPSSerieItem : eISSWService_RetornoProcessaRPSItem {
        
        private string serieRPSField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string serieRPS {
            get {
                return this.serieRPSField;
            }
            set {
                this.serieRPSField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(eISSWService_RetornoProcessaRPSSerieItem))]
    public partial class eISSWService_RetornoProcessaRPSItem {
        
        private string hashCodeField;
        
        private int numNotaField;
        
        private bool numNotaFieldSpecified;
        
        private int numRPSField;
        
        private bool numRPSFieldSpecified;
        
        private string urlNotaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string hashCode {
            get {
                return this.hashCodeField;
            }
            set {
                this.hashCodeField = value;
            }
        }
        
        /// <remarks/>
        public int numNota {
            get {
                return this.numNotaField;
            }
            set {
                this.numNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numNotaSpecified {
            get {
                return this.numNotaFieldSpecified;
            }
            set {
                this.numNotaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int numRPS {
            get {
                return this.numRPSField;
            }
            set {
                this.numRPSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numRPSSpecified {
            get {
                return this.numRPSFieldSpecified;
            }
            set {
                this.numRPSFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string urlNota {
            get {
                return this.urlNotaField;
            }
            set {
                this.urlNotaField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoConsultaNFeCancelada {
        
        private int dataCancelamentoField;
        
        private bool dataCancelamentoFieldSpecified;
        
        private string mensagemField;
        
        private string motivoField;
        
        private int numNotaField;
        
        private bool numNotaFieldSpecified;
        
        /// <remarks/>
        public int dataCancelamento {
            get {
                return this.dataCancelamentoField;
            }
            set {
                this.dataCancelamentoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dataCancelamentoSpecified {
            get {
                return this.dataCancelamentoFieldSpecified;
            }
            set {
                this.dataCancelamentoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string motivo {
            get {
                return this.motivoField;
            }
            set {
                this.motivoField = value;
            }
        }
        
        /// <remarks/>
        public int numNota {
            get {
                return this.numNotaField;
            }
            set {
                this.numNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numNotaSpecified {
            get {
                return this.numNotaFieldSpecified;
            }
            set {
                this.numNotaFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(eISSWService_RetornoValidaRPSSerie))]
    public partial class eISSWService_RetornoValidaRPS {
        
        private string mensagemField;
        
        private System.Nullable<int>[] numRPSField;
        
        private string[] ocorrenciaField;
        
        private int retornoField;
        
        private bool retornoFieldSpecified;
        
        private System.Nullable<int>[] tipoOcorrenciaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("numRPS", IsNullable=true)]
        public System.Nullable<int>[] numRPS {
            get {
                return this.numRPSField;
            }
            set {
                this.numRPSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ocorrencia", IsNullable=true)]
        public string[] ocorrencia {
            get {
                return this.ocorrenciaField;
            }
            set {
                this.ocorrenciaField = value;
            }
        }
        
        /// <remarks/>
        public int retorno {
            get {
                return this.retornoField;
            }
            set {
                this.retornoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retornoSpecified {
            get {
                return this.retornoFieldSpecified;
            }
            set {
                this.retornoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tipoOcorrencia", IsNullable=true)]
        public System.Nullable<int>[] tipoOcorrencia {
            get {
                return this.tipoOcorrenciaField;
            }
            set {
                this.tipoOcorrenciaField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoValidaRPSSerie : eISSWService_RetornoValidaRPS {
        
        private string[] serieRPSField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("serieRPS", IsNullable=true)]
        public string[] serieRPS {
            get {
                return this.serieRPSField;
            }
            set {
                this.serieRPSField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoValidaNFe {
        
        private string mensagemField;
        
        private string[] ocorrenciaField;
        
        private int retornoField;
        
        private bool retornoFieldSpecified;
        
        private System.Nullable<int>[] tipoOcorrenciaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ocorrencia", IsNullable=true)]
        public string[] ocorrencia {
            get {
                return this.ocorrenciaField;
            }
            set {
                this.ocorrenciaField = value;
            }
        }
        
        /// <remarks/>
        public int retorno {
            get {
                return this.retornoField;
            }
            set {
                this.retornoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retornoSpecified {
            get {
                return this.retornoFieldSpecified;
            }
            set {
                this.retornoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tipoOcorrencia", IsNullable=true)]
        public System.Nullable<int>[] tipoOcorrencia {
            get {
                return this.tipoOcorrenciaField;
            }
            set {
                this.tipoOcorrenciaField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_NFeInfo {
        
        private double aliqField;
        
        private bool aliqFieldSpecified;
        
        private string bairroField;
        
        private string cepField;
        
        private string cidadeField;
        
        private int codAtivField;
        
        private bool codAtivFieldSpecified;
        
        private int competenciaField;
        
        private bool competenciaFieldSpecified;
        
        private int convenioField;
        
        private bool convenioFieldSpecified;
        
        private string[] descServicosField;
        
        private string emailField;
        
        private string enderecoField;
        
        private double identTomadorField;
        
        private bool identTomadorFieldSpecified;
        
        private string localField;
        
        private string municipioServField;
        
        private string rzSocialField;
        
        private string simplesField;
        
        private int tipoIdentField;
        
        private bool tipoIdentFieldSpecified;
        
        private int tipoRecolField;
        
        private bool tipoRecolFieldSpecified;
        
        private string ufField;
        
        private string ufServField;
        
        private double vlCOFINSField;
        
        private bool vlCOFINSFieldSpecified;
        
        private double vlCSLLField;
        
        private bool vlCSLLFieldSpecified;
        
        private double vlDeducoesField;
        
        private bool vlDeducoesFieldSpecified;
        
        private double vlINSSField;
        
        private bool vlINSSFieldSpecified;
        
        private double vlIRField;
        
        private bool vlIRFieldSpecified;
        
        private double vlImpostoField;
        
        private bool vlImpostoFieldSpecified;
        
        private double vlPISField;
        
        private bool vlPISFieldSpecified;
        
        private double vlServicosField;
        
        private bool vlServicosFieldSpecified;
        
        /// <remarks/>
        public double aliq {
            get {
                return this.aliqField;
            }
            set {
                this.aliqField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool aliqSpecified {
            get {
                return this.aliqFieldSpecified;
            }
            set {
                this.aliqFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string bairro {
            get {
                return this.bairroField;
            }
            set {
                this.bairroField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string cep {
            get {
                return this.cepField;
            }
            set {
                this.cepField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string cidade {
            get {
                return this.cidadeField;
            }
            set {
                this.cidadeField = value;
            }
        }
        
        /// <remarks/>
        public int codAtiv {
            get {
                return this.codAtivField;
            }
            set {
                this.codAtivField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool codAtivSpecified {
            get {
                return this.codAtivFieldSpecified;
            }
            set {
                this.codAtivFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int competencia {
            get {
                return this.competenciaField;
            }
            set {
                this.competenciaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool competenciaSpecified {
            get {
                return this.competenciaFieldSpecified;
            }
            set {
                this.competenciaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int convenio {
            get {
                return this.convenioField;
            }
            set {
                this.convenioField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool convenioSpecified {
            get {
                return this.convenioFieldSpecified;
            }
            set {
                this.convenioFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("descServicos", IsNullable=true)]
        public string[] descServicos {
            get {
                return this.descServicosField;
            }
            set {
                this.descServicosField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string endereco {
            get {
                return this.enderecoField;
            }
            set {
                this.enderecoField = value;
            }
        }
        
        /// <remarks/>
        public double identTomador {
            get {
                return this.identTomadorField;
            }
            set {
                this.identTomadorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool identTomadorSpecified {
            get {
                return this.identTomadorFieldSpecified;
            }
            set {
                this.identTomadorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string local {
            get {
                return this.localField;
            }
            set {
                this.localField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string municipioServ {
            get {
                return this.municipioServField;
            }
            set {
                this.municipioServField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string rzSocial {
            get {
                return this.rzSocialField;
            }
            set {
                this.rzSocialField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string simples {
            get {
                return this.simplesField;
            }
            set {
                this.simplesField = value;
            }
        }
        
        /// <remarks/>
        public int tipoIdent {
            get {
                return this.tipoIdentField;
            }
            set {
                this.tipoIdentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tipoIdentSpecified {
            get {
                return this.tipoIdentFieldSpecified;
            }
            set {
                this.tipoIdentFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int tipoRecol {
            get {
                return this.tipoRecolField;
            }
            set {
                this.tipoRecolField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tipoRecolSpecified {
            get {
                return this.tipoRecolFieldSpecified;
            }
            set {
                this.tipoRecolFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string uf {
            get {
                return this.ufField;
            }
            set {
                this.ufField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ufServ {
            get {
                return this.ufServField;
            }
            set {
                this.ufServField = value;
            }
        }
        
        /// <remarks/>
        public double vlCOFINS {
            get {
                return this.vlCOFINSField;
            }
            set {
                this.vlCOFINSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlCOFINSSpecified {
            get {
                return this.vlCOFINSFieldSpecified;
            }
            set {
                this.vlCOFINSFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlCSLL {
            get {
                return this.vlCSLLField;
            }
            set {
                this.vlCSLLField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlCSLLSpecified {
            get {
                return this.vlCSLLFieldSpecified;
            }
            set {
                this.vlCSLLFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlDeducoes {
            get {
                return this.vlDeducoesField;
            }
            set {
                this.vlDeducoesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlDeducoesSpecified {
            get {
                return this.vlDeducoesFieldSpecified;
            }
            set {
                this.vlDeducoesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlINSS {
            get {
                return this.vlINSSField;
            }
            set {
                this.vlINSSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlINSSSpecified {
            get {
                return this.vlINSSFieldSpecified;
            }
            set {
                this.vlINSSFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlIR {
            get {
                return this.vlIRField;
            }
            set {
                this.vlIRField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlIRSpecified {
            get {
                return this.vlIRFieldSpecified;
            }
            set {
                this.vlIRFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlImposto {
            get {
                return this.vlImpostoField;
            }
            set {
                this.vlImpostoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlImpostoSpecified {
            get {
                return this.vlImpostoFieldSpecified;
            }
            set {
                this.vlImpostoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlPIS {
            get {
                return this.vlPISField;
            }
            set {
                this.vlPISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlPISSpecified {
            get {
                return this.vlPISFieldSpecified;
            }
            set {
                this.vlPISFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public double vlServicos {
            get {
                return this.vlServicosField;
            }
            set {
                this.vlServicosField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vlServicosSpecified {
            get {
                return this.vlServicosFieldSpecified;
            }
            set {
                this.vlServicosFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eISS/xsd")]
    public partial class eISSWService_RetornoProcessaRPS {
        
        private string mensagemField;
        
        private int primeiraNotaField;
        
        private bool primeiraNotaFieldSpecified;
        
        private int retornoField;
        
        private bool retornoFieldSpecified;
        
        private eISSWService_RetornoProcessaRPSItem[] rpsItemField;
        
        private int totalNotasField;
        
        private bool totalNotasFieldSpecified;
        
        private int ultimaNotaField;
        
        private bool ultimaNotaFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mensagem {
            get {
                return this.mensagemField;
            }
            set {
                this.mensagemField = value;
            }
        }
        
        /// <remarks/>
        public int primeiraNota {
            get {
                return this.primeiraNotaField;
            }
            set {
                this.primeiraNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool primeiraNotaSpecified {
            get {
                return this.primeiraNotaFieldSpecified;
            }
            set {
                this.primeiraNotaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int retorno {
            get {
                return this.retornoField;
            }
            set {
                this.retornoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retornoSpecified {
            get {
                return this.retornoFieldSpecified;
            }
            set {
                this.retornoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rpsItem", IsNullable=true)]
        public eISSWService_RetornoProcessaRPSItem[] rpsItem {
            get {
                return this.rpsItemField;
            }
            set {
                this.rpsItemField = value;
            }
        }
        
        /// <remarks/>
        public int totalNotas {
            get {
                return this.totalNotasField;
            }
            set {
                this.totalNotasField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalNotasSpecified {
            get {
                return this.totalNotasFieldSpecified;
            }
            set {
                this.totalNotasFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int ultimaNota {
            get {
                return this.ultimaNotaField;
            }
            set {
                this.ultimaNotaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ultimaNotaSpecified {
            get {
                return this.ultimaNotaFieldSpecified;
            }
            set {
                this.ultimaNotaFieldSpecified = value;
            }
        }
    }
}
