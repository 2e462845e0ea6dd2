/*
 * Loads and saves one company's settings as small XML files in the folder given by AppDir, and
 * keeps the loaded values in static properties that the rest of the program reads. Loading goes
 * one way: CarregaDados and the other CarregaDados* methods read a file and fill the PascalCase
 * statics. Saving goes the other way: the static helpers (Config, IncIdLote,
 * GeraDataSincManifesto, GeraNSUManifesto, GravaFuso) copy values into a new instance's camelCase
 * properties and call a GravaDados* method. That method writes the file and then reloads it, so
 * the statics end up holding what was stored. AppDir and CodEmpresa must be set before any of this
 * runs, because every file name and folder is built from them. CarregaDados also fixes protocol
 * versions and method names from Versao and Estado, and creates the working folder tree next to
 * AppDir.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

namespace APP.Database.XMLDatabase
{
    /// <summary>
    /// Holds the settings of one company, chosen by CodEmpresa, in two layers. The static
    /// PascalCase properties are the live values. The instance camelCase properties are a staging
    /// copy that GravaDados* writes out.
    /// </summary>
    public class ConfiguracaoEmpresa
    {
        /// <summary>
        /// Suffix added to every settings file name and to the Arquivos folder, so each company
        /// gets its own files. For example, "3" gives "\APPNF-e_conf3.xml". A null or empty value
        /// gives names with no suffix, because string.Format writes a null argument as empty.
        /// </summary>
        public static string CodEmpresa { get; set; }

				/// <summary>
				/// This is an instance field initializer, so CodEmpresa is read once, when the
				/// object is constructed. The other Arq* properties below rebuild their name on
				/// every access instead. Setting CodEmpresa after constructing an instance changes
				/// those other names but not this one.
				/// </summary>
				private string ArqConfName = string.Format("\\APPNF-e_conf{0}.xml",CodEmpresa);
				/// <summary>
				/// Base folder for the settings files, expected without a trailing backslash.
				/// CarregaDados also uses its parent folder as the root for the Schema and Arquivos
				/// folders.
				/// </summary>
				public static string AppDir { get; set; }
        /// <summary>
        /// Full path of the main settings file. For example, AppDir "C:\Prog\Bin" with CodEmpresa
        /// "3" gives "C:\Prog\Bin\APPNF-e_conf3.xml".
        /// </summary>
        private string ArqConfig { get { return AppDir + ArqConfName; } }
        /// <summary>
        /// Separate file that holds only the lot id, so that IncIdLote can rewrite it without
        /// touching the main settings file.
        /// </summary>
        private string ArqIdLote { get { return AppDir + string.Format("\\APPNF-e_IdLote{0}.xml",CodEmpresa); } }
        /// <summary>
        /// File holding only Manifesto_DataSinc, written by GravaDadosDataSincManif and read by
        /// CarregaDadosDataSincManif.
        /// </summary>
        private string ArqDataManif { get { return AppDir + string.Format("\\APPNF-e_DataSincManif{0}.xml", CodEmpresa); } }
        /// <summary>
        /// File holding only Manifesto_NSU, written by GravaDadosNSUManif and read by
        /// CarregaDadosNSUManif.
        /// </summary>
        private string ArqNSUManif { get { return AppDir + string.Format("\\APPNF-e_NSUManif{0}.xml", CodEmpresa); } }
        /// <summary>
        /// File holding only Fuso, written by GravaDadosFuso and read by CarregaDadosFuso.
        /// </summary>
        private string ArqFuso { get { return AppDir + string.Format("\\APPNF-e_FusoHorario{0}.xml", CodEmpresa); } }

        /// <summary>
        /// Proxy and service settings as loaded by CarregaDados. After a successful decrypt,
        /// SenhaProxy holds the plain value.
        /// </summary>
        public static string UtilizaProxy { get; set; }
        public static string UsuarioProxy { get; set; }
        public static string SenhaProxy { get; set; }
        public static string PortaProxy { get; set; }
        public static string ServidorProxy { get; set; }
        /// <summary>
        /// Filled with a built-in default address when the element is missing or blank, so after a
        /// load that found the file it is never empty.
        /// </summary>
        public static string WSApp { get; set; }

        /// <summary>
        /// Staging copies written by GravaDados. Config fills them from the statics above;
        /// senhaProxy is replaced by its encrypted form while the file is written.
        /// </summary>
        public string utilizaProxy { get; set; }
        public string usuarioProxy { get; set; }
        public string senhaProxy { get; set; }
        public string portaProxy { get; set; }
        public string servidorProxy { get; set; }
        public string wsApp { get; set; }

        /// <summary>
        /// Company and transmission settings. Each one is reset to "" by CarregaDados and then set
        /// from the element of the same name, if present.
        /// </summary>
        public static string Estado { get; set; }
        public static string Varitus { get; set; }
        public static string Cidade { get; set; }
        public static string Ambiente { get; set; }
        public static string TipoEmissao { get; set; }
        /// <summary>
        /// Set only by CarregaDadosIdLote, never by CarregaDados. After a load it is "1" or the
        /// stored text.
        /// </summary>
        public static string IdLote { get; set; }
        public static string Tentativas { get; set; }
        /// <summary>
        /// Copy of Tentativas taken when the Tentativas element exists. CarregaDados does not reset
        /// it, so if the element is missing it keeps its earlier value.
        /// </summary>
        public static string TentativasAuxiliar { get; set; }
        public static string Intervalo { get; set; }
        public static string CodPrefeitura { get; set; }
        public static string SenhaPrefeitura { get; set; }
        public static string CodChaveAcesso { get; set; }
        public static string AguardaConexao { get; set; }
        public static string CodTribMunicipio { get; set; }
        public static string CodGeralAtividade { get; set; }

        /// <summary>
        /// Versao comes from the file. CarregaDados never resets the other Versao* values; the
        /// switch on Versao sets them. Fuso is loaded only by CarregaDadosFuso.
        /// </summary>
        public static string Versao { get; set; }
        public static string Fuso { get; set; }
        public static string VersaoCanc { get; set; }
        public static string VersaoInut { get; set; }
        public static string VersaoDPEC { get; set; }
        public static string VersaoEvent { get; set; }
        public static string VersaoConsulta { get; set; }
        public static string VersaoManifesto { get; set; }
        public static string VersaoManifestoDow { get; set; }

        /// <summary>
        /// Method names chosen by the switch in CarregaDados for the values "1.10", "2.00" and
        /// "3.10" of Versao. Any other Versao leaves them as they were before the call.
        /// </summary>
        public static string MetodoRecepcao { get; set; }
        public static string MetodoRecepcaoDPEC { get; set; }
        public static string MetodoConsultaNF { get; set; }
        public static string MetodoRetRecepcaoDPEC { get; set; }
        public static string MetodoRetRecepcao { get; set; }
        public static string MetodoInutilizacao { get; set; }
        public static string MetodoCancelamento { get; set; }
        public static string MetodoEvento { get; set; }
        public static string MetodoEventoManifesto { get; set; }
        public static string MetodoConsultaManifesto { get; set; }
        public static string MetodoDowloadXML { get; set; }

        /// <summary>
        /// Path of the text file that LeituraArquivoAidf.ReadArqAIDF reads.
        /// </summary>
        public static string CaminhoArqAIDF { get; set; }

        /// <summary>
        /// Instance staging copies written by GravaDados. idlote and fuso belong to their own files
        /// and are written by GravaDadosIdLote and GravaDadosFuso instead.
        /// </summary>
        public string estado { get; set; }
        public string cidade { get; set; }
        public string varitus { get; set; }
        public string ambiente { get; set; }
        public string tipoEmissao { get; set; }
        public string versao { get; set; }
        public string fuso { get; set; }
        public string idlote { get; set; }
        public string tentativas { get; set; }
        public string intervalo { get; set; }
        public string codPrefeitura { get; set; }
        public string senhaPrefeitura { get; set; }
        public string codChaveAcesso { get; set; }
        public string aguardaConexao { get; set; }
        public string codTribMunicipio { get; set; }
        public string codGeralAtividade { get; set; }
        public string caminhoArqAIDF { get; set; }

        /// <summary>
        /// Base folders. CarregaDados fills them from AppDir's parent; the getters below derive
        /// subfolders from them on each read. If they are still "", the derived paths start with a
        /// bare backslash, such as "\Assinados".
        /// </summary>
        public static string PastaEnvio { get; set; }
        public static string PastaAssinados { get { return PastaEnvio + @"\Assinados"; } }
        public static string PastaRetorno { get; set; }
        public static string PastaEnviado { get; set; }
        /// <summary>
        /// The Autorizados branch has its own nested subfolders, each built from the property above
        /// it. So a change to PastaEnviado moves the whole subtree.
        /// </summary>
        public static string PastaEnviadoAutorizado { get { return PastaEnviado + @"\Autorizados"; } }
        public static string PastaEnviadoAutorizadoProcessados { get { return PastaEnviadoAutorizado + @"\Processados"; } }
        public static string PastaEnviadoAutorizadoArmazenados { get { return PastaEnviadoAutorizado + @"\Armazenados"; } }
        public static string PastaEnviadoAutorizadoArmazenadosImportados { get { return PastaEnviadoAutorizadoArmazenados + @"\Importados"; } }
        public static string PastaEnviadoAutorizadoArmazenadosErro { get { return PastaEnviadoAutorizadoArmazenados + @"\Erro"; } }
        public static string PastaEnviadoAutorizadoEmail { get { return PastaEnviadoAutorizado + @"\Email"; } }
        public static string PastaEnviadoAutorizadoEmailEnviados { get { return PastaEnviadoAutorizadoEmail + @"\Enviados"; } }

        public static string PastaEnviadoDenegado { get { return PastaEnviado + @"\Denegados"; } }
        public static string PastaEnviadoProcessamento { get { return PastaEnviado + @"\Processamento"; } }

        /// <summary>
        /// Sat folders sit under PastaEnviado, beside the Autorizados branch.
        /// </summary>
        public static string PastaSatEnvio { get { return PastaEnviado + @"\Sat-CFe Envio"; } }
        public static string PastaSatRetorno { get { return PastaEnviado + @"\Sat-CFe Retorno"; } }

        public static string PastaErroEnvio { get; set; }
        public static string PastaErroSchema { get { return PastaErroEnvio + @"\Schema"; } }
        public static string PastaBackupEnvio { get; set; }
        public static string PastaSchema { get; set; }
        /// <summary>
        /// Schema folder for the loaded version, for example "...\Schema\3.10" when Versao is
        /// "3.10". It follows Versao on every read.
        /// </summary>
        public static string PastaSchemaVersao { get { return PastaSchema + @"\" + Versao; } }

        /// <summary>
        /// Settings for the storage service and item description, loaded by CarregaDados. After a
        /// successful decrypt, Arm_SenhaWS holds the plain value.
        /// </summary>
        public static string Arm_Utiliza { get; set; }
        public static string GeraXMLDistribuicaoModelo2 { get; set; }
        public static string ArmazenaNFSe { get; set; }
        public static string Arm_UsuarioWS { get; set; }
        public static string Arm_SenhaWS { get; set; }
        public static string Arm_EmpWS { get; set; }
        /// <summary>
        /// Fixed value returned on every read. Config copies it into arm_UrlWS so that GravaDados
        /// writes it as Arm_UrlWS; CarregaDados reads no element for it.
        /// </summary>
        public static string Arm_UrlWS { get { return "http://armazenamento.nfe-servico.example"; } }
        public static string Arm_IntervaloWS { get; set; }

        /// <summary>
        /// Staging copies for the storage settings. arm_SenhaWS is replaced by its encrypted form
        /// during GravaDados.
        /// </summary>
        public string arm_Utiliza { get; set; }
        public string geraXMLDistribuicaoModelo2 { get; set; }
        public string armazenaNFSe { get; set; }
        public string arm_UsuarioWS { get; set; }
        public string arm_SenhaWS { get; set; }
        public string arm_EmpWS { get; set; }
        public string arm_UrlWS { get; set; }
        public string arm_IntervaloWS { get; set; }

        /// <summary>
        /// Email settings, all kept as text exactly as read from the file. After a successful
        /// decrypt, Email_Senha holds the plain value.
        /// </summary>
        public static string Email_Utiliza { get; set; }
        public static string Email_Usuario { get; set; }
        public static string Email_Senha { get; set; }
        public static string Email_Smtp { get; set; }
        public static string Email_ResponderPara { get; set; }
        public static string Email_Intervalo { get; set; }
        public static string Email_Porta { get; set; }
        public static string Email_RequerSegura { get; set; }

        /// <summary>
        /// Staging copies for the email settings. email_Senha is replaced by its encrypted form
        /// during GravaDados.
        /// </summary>
        public string email_Utiliza { get; set; }
        public string email_Usuario { get; set; }
        public string email_Senha { get; set; }
        public string email_Smtp { get; set; }
        public string email_ResponderPara { get; set; }
        public string email_Intervalo { get; set; }
        public string email_Porta { get; set; }
        public string email_RequerSegura { get; set; }

        /// <summary>
        /// Manifesto_Utiliza lives in the main file. Manifesto_DataSinc and Manifesto_NSU each live
        /// in their own file, with their own load and save methods.
        /// </summary>
        public static string Manifesto_DataSinc { get; set; }
        public static string Manifesto_NSU { get; set; }
        public static string Manifesto_Utiliza { get; set; }

        /// <summary>
        /// Staging copies. manifesto_DataSinc and manifesto_NSU are written by
        /// GravaDadosDataSincManif and GravaDadosNSUManif, not by GravaDados.
        /// </summary>
        public string manifesto_DataSinc { get; set; }
        public string manifesto_NSU { get; set; }
        public string manifesto_Utiliza { get; set; }

        /// <summary>
        /// Sat settings, loaded from the main file. LogRetornoSessaoSAT is stored under the element
        /// name "logRetornoSessaoSAT", which starts with a lowercase letter, both on read and on
        /// write.
        /// </summary>
        public static string CodigoAtivacaoSat { get; set; }
        public static string FabricanteSat { get; set; }
        public static string DescricaoUFSat { get; set; }
        public static string CodigoUFSat { get; set; }
        public static string TipoCertificadoSat { get; set; }
        public static string AssinaturaDoAplicadoComercialSat { get; set; }
        public static string AmbienteDeTestesSAT { get; set; }
        public static string LogRetornoSessaoSAT { get; set; }

        /// <summary>
        /// Staging copies of the Sat settings written by GravaDados.
        /// </summary>
        public string codigoAtivacaoSat { get; set; }
        public string fabricanteSat { get; set; }
        public string descricaoUFSat { get; set; }
        public string codigoUFSat { get; set; }
        public string tipoCertificadoSat { get; set; }
        public string assinaturaDoAplicadoComercialSat { get; set; }
        public string ambienteDeTestesSAT { get; set; }
        public string logRetornoSessaoSAT { get; set; }

        /// <summary>
        /// Loaded from the CSC and IDTokem elements of the main file.
        /// </summary>
        public static string CSC { get; set; }
        public static string IDTokem { get; set; }

        /// <summary>
        /// Staging copies written as the CSC and IDTokem elements.
        /// </summary>
        public string csc { get; set; }
        public string idTokem { get; set; }

        /// <summary>
        /// Reloads every static setting from the main file. First it resets them to "". Then, only
        /// if the file exists, it reads the elements, decrypts the three passwords, picks versions
        /// and method names, and creates the folder tree. If the file is missing, all the reset
        /// values and the Pasta* base folders stay "", and no folders are created.
        /// </summary>
        public void CarregaDados()
        {
            // Inicializa Variáveis estáticas
            UtilizaProxy = "";
            UsuarioProxy = "";
            SenhaProxy = "";
            PortaProxy = "";
            ServidorProxy = "";
            WSApp = "";
            Estado = "";
            Varitus = "";
            Cidade = "";
            Ambiente = "";
            TipoEmissao = "";
            Versao = "";
            Tentativas = "";
            Intervalo = "";
            AguardaConexao = "";
            Cidade = "";
            CodPrefeitura = "";
            SenhaPrefeitura = "";
            CodChaveAcesso = "";
            CodGeralAtividade = "";
            CodTribMunicipio = "";
            CaminhoArqAIDF = "";
            PastaEnvio = "";
            PastaRetorno = "";
            PastaEnviado = "";
            PastaErroEnvio = "";
            PastaBackupEnvio = "";
            PastaSchema = "";
            Arm_Utiliza = "";
            GeraXMLDistribuicaoModelo2 = "";
            ArmazenaNFSe = "";
            Arm_UsuarioWS = "";
            Arm_SenhaWS = "";
            Arm_EmpWS = "";
            Arm_IntervaloWS = "";
            Email_Utiliza = "";
            Email_Usuario = "";
            Email_Senha = "";
            Email_Smtp = "";
            Email_ResponderPara = "";
            Email_Intervalo = "";
            Email_Porta = "";
            Email_RequerSegura = "";
            Manifesto_Utiliza = "";
            CodigoAtivacaoSat = "";
            FabricanteSat = "";
            CodigoUFSat = "";
            DescricaoUFSat = "";
            TipoCertificadoSat = "";
            AssinaturaDoAplicadoComercialSat = "";
            AmbienteDeTestesSAT = "";
            LogRetornoSessaoSAT = "";
            CSC = "";
            IDTokem = "";
            DescriminacaoItem = "";

            // Kept outside the try so the finally block can close it even when Load or a later
            // step throws.
            FileStream arqStreamConfig = null;
            // Everything after the reset, including folder creation, depends on the settings file
            // existing.
            if (File.Exists(ArqConfig))
            {
                try
                {
                    // Abre o arquivo XML
                    arqStreamConfig = new FileStream(ArqConfig, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XmlDocument xmlConfig = new XmlDocument();
                    // A null resolver stops XmlDocument from fetching external DTDs or entities
                    // referenced by the file.
                    xmlConfig.XmlResolver = null;
                    // Load parses the whole file; a malformed file throws here and is rewrapped by
                    // the catch below.
                    xmlConfig.Load(arqStreamConfig);
                    // Carrega o nó de configurações
                    if (xmlConfig.GetElementsByTagName("UtilizaProxy")[0] != null)
                        UtilizaProxy = xmlConfig.GetElementsByTagName("UtilizaProxy")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("UsuarioProxy")[0] != null)
                        UsuarioProxy = xmlConfig.GetElementsByTagName("UsuarioProxy")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("SenhaProxy")[0] != null)
                        SenhaProxy = xmlConfig.GetElementsByTagName("SenhaProxy")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("PortaProxy")[0] != null)
                        PortaProxy = xmlConfig.GetElementsByTagName("PortaProxy")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("ServidorProxy")[0] != null)
                        ServidorProxy = xmlConfig.GetElementsByTagName("ServidorProxy")[0].InnerText.Trim();

                    // An absent or blank WSApp element both fall back to the same built-in
                    // address; any other value is used trimmed.
                    if (xmlConfig.GetElementsByTagName("WSApp")[0] != null)
                    {
                        if (xmlConfig.GetElementsByTagName("WSApp")[0].InnerText.Trim() == "")
                        {
                            WSApp = "http://www2.nfe-servico.example:8000/Default.asmx";
                        }
                        else
                        {
                            WSApp = xmlConfig.GetElementsByTagName("WSApp")[0].InnerText.Trim();
                        }
                    }
                    else
                    {
                        WSApp = "http://www2.nfe-servico.example:8000/Default.asmx";
                    }

                    if (xmlConfig.GetElementsByTagName("Estado")[0] != null)
                        Estado = xmlConfig.GetElementsByTagName("Estado")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Varitus")[0] != null)
                        Varitus = xmlConfig.GetElementsByTagName("Varitus")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Cidade")[0] != null)
                        Cidade = xmlConfig.GetElementsByTagName("Cidade")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Ambiente")[0] != null)
                        Ambiente = xmlConfig.GetElementsByTagName("Ambiente")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("TipoEmissao")[0] != null)
                        TipoEmissao = xmlConfig.GetElementsByTagName("TipoEmissao")[0].InnerText.Trim();

                    // Tentativas and its auxiliary copy are set together, so both start from the
                    // stored value after a load.
                    if (xmlConfig.GetElementsByTagName("Tentativas")[0] != null)
                    {
                        Tentativas = xmlConfig.GetElementsByTagName("Tentativas")[0].InnerText.Trim();
                        TentativasAuxiliar = Tentativas;
                    }

                    if (xmlConfig.GetElementsByTagName("Intervalo")[0] != null)
                        Intervalo = xmlConfig.GetElementsByTagName("Intervalo")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodPrefeitura")[0] != null)
                        CodPrefeitura = xmlConfig.GetElementsByTagName("CodPrefeitura")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("SenhaPrefeitura")[0] != null)
                        SenhaPrefeitura = xmlConfig.GetElementsByTagName("SenhaPrefeitura")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodChaveAcesso")[0] != null)
                        CodChaveAcesso = xmlConfig.GetElementsByTagName("CodChaveAcesso")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("AguardaConexao")[0] != null)
                        AguardaConexao = xmlConfig.GetElementsByTagName("AguardaConexao")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodTribMunicipio")[0] != null)
                        CodTribMunicipio = xmlConfig.GetElementsByTagName("CodTribMunicipio")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodGeralAtividade")[0] != null)
                        CodGeralAtividade = xmlConfig.GetElementsByTagName("CodGeralAtividade")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Versao")[0] != null)
                        Versao = xmlConfig.GetElementsByTagName("Versao")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Arm_Utiliza")[0] != null)
                        Arm_Utiliza = xmlConfig.GetElementsByTagName("Arm_Utiliza")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("GeraXMLDistribuicaoModelo2")[0] != null)
                        GeraXMLDistribuicaoModelo2 = xmlConfig.GetElementsByTagName("GeraXMLDistribuicaoModelo2")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("ArmazenaNFSe")[0] != null)
                        ArmazenaNFSe = xmlConfig.GetElementsByTagName("ArmazenaNFSe")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Arm_UsuarioWS")[0] != null)
                        Arm_UsuarioWS = xmlConfig.GetElementsByTagName("Arm_UsuarioWS")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Arm_SenhaWS")[0] != null)
                        Arm_SenhaWS = xmlConfig.GetElementsByTagName("Arm_SenhaWS")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Arm_EmpWS")[0] != null)
                        Arm_EmpWS = xmlConfig.GetElementsByTagName("Arm_EmpWS")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Arm_IntervaloWS")[0] != null)
                        Arm_IntervaloWS = xmlConfig.GetElementsByTagName("Arm_IntervaloWS")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Utiliza")[0] != null)
                        Email_Utiliza = xmlConfig.GetElementsByTagName("Email_Utiliza")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Usuario")[0] != null)
                        Email_Usuario = xmlConfig.GetElementsByTagName("Email_Usuario")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Senha")[0] != null)
                        Email_Senha = xmlConfig.GetElementsByTagName("Email_Senha")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Smtp")[0] != null)
                        Email_Smtp = xmlConfig.GetElementsByTagName("Email_Smtp")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_ResponderPara")[0] != null)
                        Email_ResponderPara = xmlConfig.GetElementsByTagName("Email_ResponderPara")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Intervalo")[0] != null)
                        Email_Intervalo = xmlConfig.GetElementsByTagName("Email_Intervalo")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_Porta")[0] != null)
                        Email_Porta = xmlConfig.GetElementsByTagName("Email_Porta")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Email_RequerSegura")[0] != null)
                        Email_RequerSegura = xmlConfig.GetElementsByTagName("Email_RequerSegura")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("Manifesto_Utiliza")[0] != null)
                        Manifesto_Utiliza = xmlConfig.GetElementsByTagName("Manifesto_Utiliza")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CaminhoArqAIDF")[0] != null)
                        CaminhoArqAIDF = xmlConfig.GetElementsByTagName("CaminhoArqAIDF")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("FabricanteSat")[0] != null)
                        FabricanteSat = xmlConfig.GetElementsByTagName("FabricanteSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodigoAtivacaoSat")[0] != null)
                        CodigoAtivacaoSat = xmlConfig.GetElementsByTagName("CodigoAtivacaoSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CodigoUFSat")[0] != null)
                        CodigoUFSat = xmlConfig.GetElementsByTagName("CodigoUFSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("DescricaoUFSat")[0] != null)
                        DescricaoUFSat = xmlConfig.GetElementsByTagName("DescricaoUFSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("TipoCertificadoSat")[0] != null)
                        TipoCertificadoSat = xmlConfig.GetElementsByTagName("TipoCertificadoSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("AssinaturaDoAplicadoComercialSat")[0] != null)
                        AssinaturaDoAplicadoComercialSat = xmlConfig.GetElementsByTagName("AssinaturaDoAplicadoComercialSat")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("AmbienteDeTestesSAT")[0] != null)
                        AmbienteDeTestesSAT = xmlConfig.GetElementsByTagName("AmbienteDeTestesSAT")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("logRetornoSessaoSAT")[0] != null)
                        LogRetornoSessaoSAT = xmlConfig.GetElementsByTagName("logRetornoSessaoSAT")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("CSC")[0] != null)
                        CSC = xmlConfig.GetElementsByTagName("CSC")[0].InnerText.Trim();

                    if (xmlConfig.GetElementsByTagName("IDTokem")[0] != null)
                        IDTokem = xmlConfig.GetElementsByTagName("IDTokem")[0].InnerText.Trim();

                    // This is the last element read. Next, SenhaProxy, Arm_SenhaWS and Email_Senha
                    // each go through CryptRSA_RDL.Decrypt inside its own try with an empty catch.
                    // So a value whose decryption throws stays as read, and the load goes on.
                    if (xmlConfig.GetElementsByTagName("DescriminacaoItem")[0] != null)
                        DescriminacaoItem = xmlConfig.GetElementsByTagName("DescriminacaoItem")[0].InnerText.Trim();

                    // Descriptografa Senha
                    try { SenhaProxy = CryptRSA_RDL.Decrypt(SenhaProxy); }
                    catch { }

                    // Descriptografa Senha Webserver
                    try { Arm_SenhaWS = CryptRSA_RDL.Decrypt(Arm_SenhaWS); }
                    catch { }

                    // Descriptografa Senha Email
                    try { Email_Senha = CryptRSA_RDL.Decrypt(Email_Senha); }
                    catch { }

                    // Estado has already been read above, so the state-dependent choices below can
                    // use it. For example, Versao "3.10" with Estado "PR" gives nfeRetAutorizacao
                    // for MetodoRetRecepcao and nfeConsultaNF for MetodoConsultaNF.
                    switch (Versao)
                    {
                        case "1.10":
                            VersaoCanc = "1.07";
                            VersaoInut = "1.07";
                            VersaoDPEC = "1.01";
                            VersaoEvent = "1.00";
                            VersaoConsulta = "1.00";
                            //Manifesto
                            VersaoManifesto = "1.01";
                            VersaoManifestoDow = "1.00";
                            MetodoRecepcao = "nfeRecepcaoLote";
                            MetodoRetRecepcao = "nfeRetRecepcao";
                            MetodoInutilizacao = "nfeInutilizacaoNF";
                            MetodoCancelamento = "nfeCancelamentoNF";
                            MetodoEvento = "nfeRecepcaoEvento";
                            MetodoEventoManifesto = "nfeRecepcaoEvento";
                            MetodoRecepcaoDPEC = "sceRecepcaoDPEC";
                            MetodoRetRecepcaoDPEC = "sceConsultaDPEC";
                            MetodoConsultaNF = "nfeConsultaNF";
                            //Manifesto
                            MetodoConsultaManifesto = "nfeConsultaNFDest";
                            MetodoDowloadXML = "nfeDownloadNF";
                            break;
                        case "2.00":
                            VersaoCanc = "2.00";
                            VersaoInut = "2.00";
                            VersaoDPEC = "1.01";
                            VersaoEvent = "1.00";
                            VersaoConsulta = "2.01";
                            //Manifesto
                            VersaoManifesto = "1.01";
                            VersaoManifestoDow = "1.00";
                            MetodoRecepcao = "nfeRecepcaoLote2";
                            MetodoRetRecepcao = "nfeRetRecepcao2";
                            MetodoInutilizacao = "nfeInutilizacaoNF2";
                            // For 2.00, Estado "GO" sends cancellation through the event method;
                            // every other state uses nfeCancelamentoNF2.
                            MetodoCancelamento = Estado == "GO" ? "nfeRecepcaoEvento" : "nfeCancelamentoNF2";
                            MetodoEvento = "nfeRecepcaoEvento";
                            MetodoEventoManifesto = "nfeRecepcaoEvento";
                            MetodoRecepcaoDPEC = "sceRecepcaoDPEC";
                            MetodoRetRecepcaoDPEC = "sceConsultaDPEC";
                            MetodoConsultaNF = "nfeConsultaNF2";
                            //Manifesto
                            MetodoConsultaManifesto = "nfeConsultaNFDest";
                            MetodoDowloadXML = "nfeDownloadNF";
                            break;
                        // From 3.10 on, lot reception uses the nfeAutorizacao* names, and
                        // inutilization and query are delegated to helpers that check Estado.
                        case "3.10":
                            VersaoCanc = "2.00";
                            VersaoInut = "3.10";
                            VersaoDPEC = "1.01";
                            VersaoEvent = "1.00";
                            VersaoConsulta = "3.10";
                            //Manifesto
                            VersaoManifesto = "1.01";
                            VersaoManifestoDow = "1.00";
                            MetodoRecepcao = "nfeAutorizacaoLote";
                            MetodoRetRecepcao = Estado == "PR" ? "nfeRetAutorizacao" : "nfeRetAutorizacaoLote";
                            MetodoInutilizacao = Informar_MetodoInutilizacao();
                            MetodoCancelamento = Estado == "GO" ? "nfeRecepcaoEvento" : "nfeCancelamentoNF2";
                            MetodoEvento = "nfeRecepcaoEvento";
                            MetodoEventoManifesto = "nfeRecepcaoEvento";
                            MetodoRecepcaoDPEC = "sceRecepcaoDPEC";
                            MetodoRetRecepcaoDPEC = "sceConsultaDPEC";
                            MetodoConsultaNF = Informar_MetodoConsultaNF();
                            //Manifesto
                            MetodoConsultaManifesto = "nfeConsultaNFDest";
                            MetodoDowloadXML = "nfeDownloadNF";
                            break;
                        // Any Versao other than the three above leaves every Versao* and Metodo*
                        // value from the previous load, or null if none has run yet.
                        default:
                            break;
                    }

                    // The working root is AppDir's parent. For example, AppDir "C:\Prog\Bin"
                    // splits into "C:", "Prog", "Bin". Removing "\Bin" gives "C:\Prog", so
                    // PastaSchema becomes "C:\Prog\Schema".
                    string[] partesAppDir = AppDir.Split(new char[] { '\\' });
                    string pastaBase = partesAppDir[partesAppDir.Count() - 1];
                    pastaBase = AppDir.Replace(@"\" + pastaBase, "");
                    PastaSchema = pastaBase + @"\" + @"Schema";
                    // With CodEmpresa "3", the data root becomes "C:\Prog\Arquivos3". With no
                    // code, the data folders sit directly under the parent.
                    if (!string.IsNullOrEmpty(CodEmpresa))
                    {
                        pastaBase = pastaBase + @"\Arquivos" + CodEmpresa;
                    }
                    if (!Directory.Exists(pastaBase))
                    {
                        Directory.CreateDirectory(pastaBase);
                    }
                    // These base folders are set only here, so they stay "" until a load has found
                    // the settings file.
                    PastaEnvio = pastaBase + @"\" + @"Envio";
                    PastaRetorno = pastaBase + @"\" + @"Retorno";
                    PastaEnviado = pastaBase + @"\" + @"Enviados";
                    PastaErroEnvio = pastaBase + @"\" + @"Erro";
                    PastaBackupEnvio = pastaBase + @"\" + @"Backup";

                    // CreateDirectory builds any missing parent folders too, so each check only
                    // ensures that the folder exists. Parents are listed before their subfolders
                    // anyway.
                    if (!Directory.Exists(PastaEnvio))
                    {
                        Directory.CreateDirectory(PastaEnvio);
                    }

                    if (!Directory.Exists(PastaAssinados))
                    {
                        Directory.CreateDirectory(PastaAssinados);
                    }
                    if (!Directory.Exists(PastaRetorno))
                    {
                        Directory.CreateDirectory(PastaRetorno);
                    }
                    if (!Directory.Exists(PastaEnviado))
                    {
                        Directory.CreateDirectory(PastaEnviado);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizado))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizado);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizadoProcessados))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizadoProcessados);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizadoArmazenados))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizadoArmazenados);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizadoArmazenadosErro))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizadoArmazenadosErro);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizadoArmazenadosImportados))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizadoArmazenadosImportados);
                    }
                    if (!Directory.Exists(PastaEnviadoAutorizadoEmail))
                    {
                        Directory.CreateDirectory(PastaEnviadoAutorizadoEmail);
                    }
                    if (!Directory.Exists(PastaEnviadoDenegado))
                    {
                        Directory.CreateDirectory(PastaEnviadoDenegado);
                    }
                    if (!Directory.Exists(PastaEnviadoProcessamento))
                    {
                        Directory.CreateDirectory(PastaEnviadoProcessamento);
                    }
                    if (!Directory.Exists(PastaErroEnvio))
                    {
                        Directory.CreateDirectory(PastaErroEnvio);
                    }
                    if (!Directory.Exists(PastaErroSchema))
                    {
                        Directory.CreateDirectory(PastaErroSchema);
                    }
                    if (!Directory.Exists(PastaBackupEnvio))
                    {
                        Directory.CreateDirectory(PastaBackupEnvio);
                    }
                    if (!Directory.Exists(PastaSchema))
                    {
                        Directory.CreateDirectory(PastaSchema);
                    }
                    // PastaSchemaVersao is built from Versao, so an empty Versao gives
                    // "...\Schema\", which is the Schema folder itself.
                    if (!Directory.Exists(PastaSchemaVersao))
                    {
                        Directory.CreateDirectory(PastaSchemaVersao);
                    }
                }
                catch (Exception Excecao)
                {
                    // Callers get a plain Exception whose message is this fixed text followed by
                    // the original message, whether the failure came from parsing or from creating
                    // folders.
                    throw new Exception("Problema ao ler a configuração da empresa." + Environment.NewLine + Excecao.Message);
                }
                finally
                {
                    // Runs on success and on failure, releasing the read handle on the settings
                    // file.
                    if (arqStreamConfig != null)
                    {
                        // Fecha o arquivo
                        arqStreamConfig.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Used only for Versao "3.10": Estado "PR" or "BA" gets the name without the "2" suffix;
        /// any other state, including "", gets nfeConsultaNF2.
        /// </summary>
        private String Informar_MetodoConsultaNF()
        {
            if (Estado == "PR" || Estado == "BA")
                return "nfeConsultaNF";

            return "nfeConsultaNF2";
        }

        /// <summary>
        /// Same state rule as the query helper: "PR" or "BA" gives nfeInutilizacaoNF, and
        /// everything else gives nfeInutilizacaoNF2.
        /// </summary>
        private String Informar_MetodoInutilizacao()
        {
            if (Estado == "PR" || Estado == "BA")
                return "nfeInutilizacaoNF";

            return "nfeInutilizacaoNF2";
        }

        /// <summary>
        /// Loads the lot id from its own file. If the file is missing, IdLote stays "1", so a fresh
        /// company starts numbering at 1.
        /// </summary>
        public void CarregaDadosIdLote()
        {
            // Inicializa ID do Lote
            IdLote = "1";
            FileStream arqStreamConfig = null;
            if (File.Exists(ArqIdLote))
            {
                try
                {
                    // Abre o arquivo XML
                    arqStreamConfig = new FileStream(ArqIdLote, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XmlDocument xmlConfig = new XmlDocument();
                    xmlConfig.XmlResolver = null;
                    xmlConfig.Load(arqStreamConfig);

                    // Carrega o nó de id do lote
                    if (xmlConfig.GetElementsByTagName("IdLote")[0] != null)
                        IdLote = xmlConfig.GetElementsByTagName("IdLote")[0].InnerText.Trim();
                }
                catch (Exception Excecao)
                {
                    throw new Exception("Problema ao ler o arquivo de ID do Lote."
                        + Environment.NewLine + Excecao.Message);
                }
                finally
                {
                    if (arqStreamConfig != null)
                        // Fecha o arquivo
                        arqStreamConfig.Close();

                    // Runs even when the read failed, so a present but empty IdLote element still
                    // leaves "1" rather than "".
                    if (IdLote.Trim().Equals(""))
                        IdLote = "1";
                }

            }
        }

        /// <summary>
        /// Loads the last manifest sync date from its file. If the file or element is missing,
        /// Manifesto_DataSinc is "", which GeraDataSincManifesto treats as never synced.
        /// </summary>
        public void CarregaDadosDataSincManif()
        {
            // Inicializa a Data de Sincronismo do Manifesto
            Manifesto_DataSinc = "";
            FileStream arqStreamConfig = null;
            if (File.Exists(ArqDataManif))
            {
                try
                {
                    // Abre o arquivo XML
                    arqStreamConfig = new FileStream(ArqDataManif, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XmlDocument xmlConfig = new XmlDocument();
                    xmlConfig.XmlResolver = null;
                    xmlConfig.Load(arqStreamConfig);

                    // Carrega o nó da data de sincronismo
                    if (xmlConfig.GetElementsByTagName("Manifesto_DataSinc")[0] != null)
                        Manifesto_DataSinc = xmlConfig.GetElementsByTagName("Manifesto_DataSinc")[0].InnerText.Trim();
                }
                catch (Exception Excecao)
                {
                    throw new Exception("Problema ao ler o arquivo de Data de Sincronismo do Manifesto com o destinatario."
                        + Environment.NewLine + Excecao.Message);
                }
                finally
                {
                    if (arqStreamConfig != null)
                        // Fecha o arquivo
                        arqStreamConfig.Close();
                }

            }
        }

        /// <summary>
        /// Loads the stored manifest NSU. If there is no file or element, Manifesto_NSU is "".
        /// </summary>
        public void CarregaDadosNSUManif()
        {
            // Inicializa o NSU do Manifesto
            Manifesto_NSU = "";
            FileStream arqStreamConfig = null;
            if (File.Exists(ArqNSUManif))
            {
                try
                {
                    // Abre o arquivo XML
                    arqStreamConfig = new FileStream(ArqNSUManif, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XmlDocument xmlConfig = new XmlDocument();
                    xmlConfig.XmlResolver = null;
                    xmlConfig.Load(arqStreamConfig);

                    // Carrega o nó do NSU
                    if (xmlConfig.GetElementsByTagName("Manifesto_NSU")[0] != null)
                        Manifesto_NSU = xmlConfig.GetElementsByTagName("Manifesto_NSU")[0].InnerText.Trim();
                }
                catch (Exception Excecao)
                {
                    throw new Exception("Problema ao ler o arquivo de Data de Sincronismo do Manifesto com o destinatario."
                        + Environment.NewLine + Excecao.Message);
                }
                finally
                {
                    if (arqStreamConfig != null)
                        // Fecha o arquivo
                        arqStreamConfig.Close();
                }

            }
        }

        /// <summary>
        /// Loads the stored time zone text. Fuso is reset to "" first, so a missing file clears any
        /// earlier value.
        /// </summary>
        public void CarregaDadosFuso()
        {
            // Inicializa o Fuso Horário
            Fuso = "";
            FileStream arqStreamConfig = null;
            if (File.Exists(ArqFuso))
            {
                try
                {
                    // Abre o arquivo XML
                    arqStreamConfig = new FileStream(ArqFuso, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XmlDocument xmlConfig = new XmlDocument();
                    xmlConfig.XmlResolver = null;
                    xmlConfig.Load(arqStreamConfig);

                    // Carrega o nó do fuso horário
                    if (xmlConfig.GetElementsByTagName("Fuso")[0] != null)
                        Fuso = xmlConfig.GetElementsByTagName("Fuso")[0].InnerText.Trim();
                }
                catch (Exception Excecao)
                {
                    throw new Exception("Problema ao ler o arquivo de Data de Sincronismo do Manifesto com o destinatario."
                        + Environment.NewLine + Excecao.Message);
                }
                finally
                {
                    if (arqStreamConfig != null)
                        // Fecha o arquivo
                        arqStreamConfig.Close();
                }

            }
        }

        /// <summary>
        /// Item description setting, loaded by CarregaDados and written by GravaDados along with
        /// the other main-file values.
        /// </summary>
        public static string DescriminacaoItem { get; set; }
        public string descriminacaoItem { get; set; }
        
        /// <summary>
        /// Writes every camelCase staging property of this instance to the main settings file under
        /// a "confemp_conf" root, and then reloads the statics. Fill the instance first, as Config
        /// does, because any property left null is written as an empty element.
        /// </summary>
        public void GravaDados()
        {

            // Grava os dados da configuração do aplicativo
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF8Encoding(false) writes no byte order mark. Indent with an empty IndentChars puts
            // each element on its own line with no leading spaces.
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            XmlWriter arqXmlConfig = null;
            try
            {
                // Configura o Arquivo de configurações
                arqXmlConfig = XmlWriter.Create(ArqConfig, settings);

                // Criptografa a Senha
                try { senhaProxy = CryptRSA_RDL.Encrypt(senhaProxy); }
                catch { }

                // Criptografa Senha Webserver
                try { arm_SenhaWS = CryptRSA_RDL.Encrypt(arm_SenhaWS); }
                catch { }

                // Criptografa Senha Email
                try { email_Senha = CryptRSA_RDL.Encrypt(email_Senha); }
                catch { }

                // Escreve os dados no arquivo XML
                arqXmlConfig.WriteStartDocument();
                // Each element name written below matches one that CarregaDados looks for, except
                // Arm_UrlWS, which the loader does not read back.
                arqXmlConfig.WriteStartElement("confemp_conf");
                arqXmlConfig.WriteElementString("UtilizaProxy", utilizaProxy);
                arqXmlConfig.WriteElementString("UsuarioProxy", usuarioProxy);
                // By now senhaProxy, arm_SenhaWS and email_Senha hold the output of
                // CryptRSA_RDL.Encrypt, or their original text if Encrypt threw. The instance
                // keeps those replaced values after the call, so the same instance should not be
                // saved again.
                arqXmlConfig.WriteElementString("SenhaProxy", senhaProxy);
                arqXmlConfig.WriteElementString("PortaProxy", portaProxy);
                arqXmlConfig.WriteElementString("ServidorProxy", servidorProxy);
                arqXmlConfig.WriteElementString("WSApp", wsApp);
                arqXmlConfig.WriteElementString("Estado", estado);
                arqXmlConfig.WriteElementString("Varitus", varitus);
                arqXmlConfig.WriteElementString("Cidade", cidade);
                arqXmlConfig.WriteElementString("Ambiente", ambiente);
                arqXmlConfig.WriteElementString("TipoEmissao", tipoEmissao);
                arqXmlConfig.WriteElementString("Versao", versao);
                arqXmlConfig.WriteElementString("Tentativas", tentativas);
                arqXmlConfig.WriteElementString("Intervalo", intervalo);
                arqXmlConfig.WriteElementString("AguardaConexao", aguardaConexao);
                arqXmlConfig.WriteElementString("CodPrefeitura", codPrefeitura);
                arqXmlConfig.WriteElementString("SenhaPrefeitura", senhaPrefeitura);
                arqXmlConfig.WriteElementString("CodChaveAcesso", codChaveAcesso);
                arqXmlConfig.WriteElementString("CodGeralAtividade", codGeralAtividade);
                arqXmlConfig.WriteElementString("CodTribMunicipio", codTribMunicipio);
                arqXmlConfig.WriteElementString("CaminhoArqAIDF", caminhoArqAIDF);
                arqXmlConfig.WriteElementString("Arm_Utiliza", arm_Utiliza);
                arqXmlConfig.WriteElementString("GeraXMLDistribuicaoModelo2", geraXMLDistribuicaoModelo2);
                arqXmlConfig.WriteElementString("ArmazenaNFSe", armazenaNFSe);
                arqXmlConfig.WriteElementString("Arm_UsuarioWS", arm_UsuarioWS);
                arqXmlConfig.WriteElementString("Arm_SenhaWS", arm_SenhaWS);
                arqXmlConfig.WriteElementString("Arm_EmpWS", arm_EmpWS);
                arqXmlConfig.WriteElementString("Arm_UrlWS", arm_UrlWS);
                arqXmlConfig.WriteElementString("Arm_IntervaloWS", arm_IntervaloWS);
                arqXmlConfig.WriteElementString("Email_Utiliza", email_Utiliza);
                arqXmlConfig.WriteElementString("Email_Usuario", email_Usuario);
                arqXmlConfig.WriteElementString("Email_Senha", email_Senha);
                arqXmlConfig.WriteElementString("Email_Smtp", email_Smtp);
                arqXmlConfig.WriteElementString("Email_ResponderPara", email_ResponderPara);
                arqXmlConfig.WriteElementString("Email_Intervalo", email_Intervalo);
                arqXmlConfig.WriteElementString("Email_Porta", email_Porta);
                arqXmlConfig.WriteElementString("Email_RequerSegura", email_RequerSegura);
                arqXmlConfig.WriteElementString("Manifesto_Utiliza", manifesto_Utiliza);
                arqXmlConfig.WriteElementString("FabricanteSat", fabricanteSat);
                arqXmlConfig.WriteElementString("CodigoAtivacaoSat", codigoAtivacaoSat);
                arqXmlConfig.WriteElementString("CodigoUFSat", codigoUFSat);
                arqXmlConfig.WriteElementString("DescricaoUFSat", descricaoUFSat);
                arqXmlConfig.WriteElementString("TipoCertificadoSat", tipoCertificadoSat);
                arqXmlConfig.WriteElementString("AssinaturaDoAplicadoComercialSat", assinaturaDoAplicadoComercialSat);
                arqXmlConfig.WriteElementString("AmbienteDeTestesSAT", ambienteDeTestesSAT);
                arqXmlConfig.WriteElementString("logRetornoSessaoSAT", logRetornoSessaoSAT);
                arqXmlConfig.WriteElementString("CSC", csc);
                arqXmlConfig.WriteElementString("IDTokem", idTokem);
                arqXmlConfig.WriteElementString("DescriminacaoItem", descriminacaoItem);
                arqXmlConfig.WriteEndElement();
                arqXmlConfig.WriteEndDocument();
                // Grava o arquivo
                arqXmlConfig.Flush();
            }
            catch (Exception Excecao)
            {
                // Keeps the failure message but reports it as a save error. The finally block
                // still runs the reload.
                throw new Exception("Problema ao gravar o cadastro da configuração."
                    + Environment.NewLine + Excecao.Message);
            }
            finally
            {
                // Closing first completes the file and releases it, so that the reload can open
                // it. The reload runs even after a failed write, so the statics then reflect
                // whatever is on disk.
                if (arqXmlConfig != null)
                    // Encerra o arquivo
                    arqXmlConfig.Close();

                // Recarrega os dados do arquivo
                CarregaDados();
            }
        }

        /// <summary>
        /// Writes only idlote to the lot id file, then reloads it into IdLote through
        /// CarregaDadosIdLote.
        /// </summary>
        public void GravaDadosIdLote()
        {
            // Grava os dados da configuração do aplicativo
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            XmlWriter arqXmlConfig = null;
            try
            {
                // Configura o Arquivo de configurações
                arqXmlConfig = XmlWriter.Create(ArqIdLote, settings);

                // Escreve os dados no arquivo XML
                arqXmlConfig.WriteStartDocument();
                arqXmlConfig.WriteStartElement("confemp_conf");
                // A null idlote is written as an empty element. The reload then turns that back
                // into "1".
                arqXmlConfig.WriteElementString("IdLote", idlote);
                arqXmlConfig.WriteEndElement();
                arqXmlConfig.WriteEndDocument();
                // Grava o arquivo
                arqXmlConfig.Flush();
            }
            catch (Exception Excecao)
            {
                throw new Exception("Problema ao gravar o Id do lote."
                    + Environment.NewLine + Excecao.Message);
            }
            finally
            {
                if (arqXmlConfig != null)
                    // Encerra o arquivo
                    arqXmlConfig.Close();

                // Recarrega os dados do arquivo
                CarregaDadosIdLote();
            }
        }

        /// <summary>
        /// Writes manifesto_DataSinc to its own file and reloads it into Manifesto_DataSinc.
        /// </summary>
        public void GravaDadosDataSincManif()
        {
            // Grava os dados da configuração do aplicativo
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            XmlWriter arqXmlConfig = null;
            try
            {
                // Configura o Arquivo de configurações
                arqXmlConfig = XmlWriter.Create(ArqDataManif, settings);

                // Escreve os dados no arquivo XML
                arqXmlConfig.WriteStartDocument();
                arqXmlConfig.WriteStartElement("confemp_conf");
                arqXmlConfig.WriteElementString("Manifesto_DataSinc", manifesto_DataSinc);
                arqXmlConfig.WriteEndElement();
                arqXmlConfig.WriteEndDocument();
                // Grava o arquivo
                arqXmlConfig.Flush();
            }
            catch (Exception Excecao)
            {
                throw new Exception("Problema ao gravar o Id do lote."
                    + Environment.NewLine + Excecao.Message);
            }
            finally
            {
                if (arqXmlConfig != null)
                    // Encerra o arquivo
                    arqXmlConfig.Close();

                // Recarrega os dados do arquivo
                CarregaDadosDataSincManif();
            }
        }

        /// <summary>
        /// Writes manifesto_NSU to its own file and reloads it into Manifesto_NSU.
        /// </summary>
        public void GravaDadosNSUManif()
        {
            // Grava os dados da configuração do aplicativo
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            XmlWriter arqXmlConfig = null;
            try
            {
                // Configura o Arquivo de configurações
                arqXmlConfig = XmlWriter.Create(ArqNSUManif, settings);

                // Escreve os dados no arquivo XML
                arqXmlConfig.WriteStartDocument();
                arqXmlConfig.WriteStartElement("confemp_conf");
                arqXmlConfig.WriteElementString("Manifesto_NSU", manifesto_NSU);
                arqXmlConfig.WriteEndElement();
                arqXmlConfig.WriteEndDocument();
                // Grava o arquivo
                arqXmlConfig.Flush();
            }
            catch (Exception Excecao)
            {
                throw new Exception("Problema ao gravar o Id do lote."
                    + Environment.NewLine + Excecao.Message);
            }
            finally
            {
                if (arqXmlConfig != null)
                    // Encerra o arquivo
                    arqXmlConfig.Close();

                // Recarrega os dados do arquivo
                CarregaDadosNSUManif();
            }
        }

        /// <summary>
        /// Writes fuso to its own file and reloads it into Fuso.
        /// </summary>
        public void GravaDadosFuso()
        {
            // Grava os dados da configuração do aplicativo
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            XmlWriter arqXmlConfig = null;
            try
            {
                // Configura o Arquivo de configurações
                arqXmlConfig = XmlWriter.Create(ArqFuso, settings);

                // Escreve os dados no arquivo XML
                arqXmlConfig.WriteStartDocument();
                arqXmlConfig.WriteStartElement("confemp_conf");
                arqXmlConfig.WriteElementString("Fuso", fuso);
                arqXmlConfig.WriteEndElement();
                arqXmlConfig.WriteEndDocument();
                // Grava o arquivo
                arqXmlConfig.Flush();
            }
            catch (Exception Excecao)
            {
                throw new Exception("Problema ao gravar o Id do lote."
                    + Environment.NewLine + Excecao.Message);
            }
            finally
            {
                if (arqXmlConfig != null)
                    // Encerra o arquivo
                    arqXmlConfig.Close();

                // Recarrega os dados do arquivo
                CarregaDadosFuso();
            }
        }

        /// <summary>
        /// Saves the current statics. It copies every main-file static into a fresh instance and
        /// calls GravaDados. Passwords held decrypted in the statics are encrypted on the way out
        /// and decrypted again by the reload. Run CarregaDados, or set the statics, first;
        /// otherwise null values are written as empty elements.
        /// </summary>
        public static void Config()
        {
            ConfiguracaoEmpresa InfConfig = new ConfiguracaoEmpresa();
            InfConfig.utilizaProxy = UtilizaProxy;
            InfConfig.usuarioProxy = UsuarioProxy;
            InfConfig.senhaProxy = SenhaProxy;
            InfConfig.portaProxy = PortaProxy;
            InfConfig.servidorProxy = ServidorProxy;
            InfConfig.wsApp = WSApp;
            InfConfig.estado = Estado;
            InfConfig.varitus = Varitus;
            InfConfig.cidade = Cidade;
            InfConfig.ambiente = Ambiente;
            InfConfig.tipoEmissao = TipoEmissao;
            InfConfig.versao = Versao;
            InfConfig.tentativas = Tentativas;
            InfConfig.intervalo = Intervalo;
            InfConfig.codPrefeitura = CodPrefeitura;
            InfConfig.senhaPrefeitura = SenhaPrefeitura;
            InfConfig.codChaveAcesso = CodChaveAcesso;
            InfConfig.aguardaConexao = AguardaConexao;
            InfConfig.codGeralAtividade = CodGeralAtividade;
            InfConfig.codTribMunicipio = CodTribMunicipio;
            InfConfig.caminhoArqAIDF = CaminhoArqAIDF;
            InfConfig.arm_Utiliza = Arm_Utiliza;
            InfConfig.geraXMLDistribuicaoModelo2 = GeraXMLDistribuicaoModelo2;
            InfConfig.armazenaNFSe = ArmazenaNFSe;
            InfConfig.arm_UsuarioWS = Arm_UsuarioWS;
            InfConfig.arm_SenhaWS = Arm_SenhaWS;
            InfConfig.arm_EmpWS = Arm_EmpWS;
            // Copies the fixed storage address so that it is written to the file along with the
            // other values.
            InfConfig.arm_UrlWS = Arm_UrlWS;
            InfConfig.arm_IntervaloWS = Arm_IntervaloWS;
            InfConfig.email_Utiliza = Email_Utiliza;
            InfConfig.email_Usuario = Email_Usuario;
            InfConfig.email_Senha = Email_Senha;
            InfConfig.email_Smtp = Email_Smtp;
            InfConfig.email_ResponderPara = Email_ResponderPara;
            InfConfig.email_Intervalo = Email_Intervalo;
            InfConfig.email_Porta = Email_Porta;
            InfConfig.email_RequerSegura = Email_RequerSegura;
            InfConfig.manifesto_Utiliza = Manifesto_Utiliza;
            InfConfig.fabricanteSat = FabricanteSat;
            InfConfig.codigoAtivacaoSat = CodigoAtivacaoSat;
            InfConfig.codigoUFSat = CodigoUFSat;
            InfConfig.descricaoUFSat = DescricaoUFSat;
            InfConfig.tipoCertificadoSat = TipoCertificadoSat;
            InfConfig.assinaturaDoAplicadoComercialSat = AssinaturaDoAplicadoComercialSat;
            InfConfig.ambienteDeTestesSAT = AmbienteDeTestesSAT;
            InfConfig.logRetornoSessaoSAT = LogRetornoSessaoSAT;
            InfConfig.csc = CSC;
            InfConfig.idTokem = IDTokem;
            InfConfig.descriminacaoItem = DescriminacaoItem;
            InfConfig.GravaDados();
        }

        /// <summary>
        /// Advances and saves the lot id. For example, IdLote "41" is written as "42" and then
        /// reloaded. A null IdLote converts to 0, so the first call gives "1"; any non-numeric text
        /// makes Convert.ToInt64 throw a FormatException.
        /// </summary>
        public static void IncIdLote()
        {
            ConfiguracaoEmpresa InfConfig = new ConfiguracaoEmpresa();
            InfConfig.idlote = Convert.ToString(Convert.ToInt64(IdLote) + 1);
            InfConfig.GravaDadosIdLote();
        }

        /// <summary>
        /// Moves the stored sync date forward by one day and saves it. If no date is stored yet,
        /// the start is two days before today, so the first saved date is yesterday. Each later
        /// call adds one more day to the stored date.
        /// </summary>
        public static void GeraDataSincManifesto()
        {
            ConfiguracaoEmpresa InfConfig = new ConfiguracaoEmpresa();
            if (Manifesto_DataSinc == "")
            {
                // This assigns the static directly. Before the reload overwrites it, the value is
                // written and parsed with the current culture's date format.
                Manifesto_DataSinc = DateTime.Now.AddDays(-2).Date.ToString();
            }
            // Convert.ToDateTime parses with the current culture. A value saved under a different
            // culture format can therefore throw a FormatException.
            DateTime DataSinc = Convert.ToDateTime(Manifesto_DataSinc);
            InfConfig.manifesto_DataSinc = DataSinc.AddDays(+1).Date.ToString();
            InfConfig.GravaDadosDataSincManif();
        }

        /// <summary>
        /// Saves the given NSU text as it is, and reloads it into Manifesto_NSU.
        /// </summary>
        public static void GeraNSUManifesto(string nsu)
        {
            ConfiguracaoEmpresa InfConfig = new ConfiguracaoEmpresa();
            InfConfig.manifesto_NSU = nsu;
            InfConfig.GravaDadosNSUManif();
        }

        /// <summary>
        /// Saves the given time zone text and reloads it into Fuso.
        /// </summary>
        public static void GravaFuso(string fuso)
        {
            ConfiguracaoEmpresa InfConfig = new ConfiguracaoEmpresa();
            InfConfig.fuso = fuso;
            InfConfig.GravaDadosFuso();
        }

        /// <summary>
        /// Public static suffix strings, grouped by kind of message: manifest and destination
        /// queries, events, lots and queries, service invoices, consumer invoices and Sat. They are
        /// fields, not constants, so any code can reassign them.
        /// </summary>
        public static string EXT_ENVEVENTMAN = "-ENV-EVENT-MAN";
        public static string EXT_RETEVENTMAN = "-RET-EVENT-MAN";

        public static string EXT_CONSDEST = "-ENV-CONSDEST";
        public static string EXT_RETCONDEST = "-RET-CONSDEST";
        public static string EXT_EVENTPEDDOW = "-ENV-DOW";
        public static string EXT_EVENTRETDOW = "-RET-DOW";

        public static string EXT_DPEC = "_DPEC";
        public static string EXT_RETDPEC = "_RETDPEC";
        public static string EXT_CONSRECIBODPEC = "_CONSRECIBODPEC";
        public static string EXT_PEDINU = "-PED-INU";
        public static string EXT_RETINU = "-RETINU";
        public static string EXT_ENVEVENT = "-ENV-EVENT";
        public static string EXT_RETEVENT = "-RET-EVENT";
        public static string EXT_ENVEPEC = "-ENV-EPEC";
        public static string EXT_RETEPEC = "-RET-EPEC";

        public static string EXT_EMISSAO = "_EMISSAO";
        public static string EXT_RETEMISSAO = "_RETEMISSAO";
        public static string EXT_CONSRECIBO = "_CONSRECIBO";
        public static string EXT_SVCRS = "-SVC-RS";
        public static string EXT_SVCAN = "-SVC-AN";
        public static string EXT_CONSNFE = "-CONS-NFE";
        public static string EXT_RETCONSNFE = "-RETCONS-NFE";
        public static string EXT_STATUS = "_STATUS";
        public static string EXT_RETSTATUS = "_RETSTATUS";
        public static string EXT_PEDCAN = "-PED-CAN";
        public static string EXT_RETCAN = "-RETCAN";

        public static string EXT_ENVNFSE = "_ENV_NFSE";
        public static string EXT_RETENVNFSE = "_RETENV_NFSE";
        public static string EXT_NFSECAN = "-NFSE-CAN";
        public static string EXT_RETNFSECAN = "-RETNFSE-CAN";
        public static string EXT_CONSNFSE = "-NFSE-CONS";
        public static string EXT_RETCONSNFSE = "-RETCONS-NFSE";
        public static string EXT_CONSPROTNFSE = "-CONS-PROT";

        public static string EXT_NFCE_ENV = "-NFCE-ENV";
        public static string EXT_NFCE_RETENV = "-NFCE-RETENV";
        public static string EXT_NFCE_CONSRECIBO = "-NFCE-CONSRECIBO";
        public static string EXT_NFCE_CONS = "-NFCE-CONS";
        public static string EXT_NFCE_RETCONS = "-NFCE-RETCONS";
        public static string EXT_NFCE_EVENT = "-NFCE-EVENT";
        public static string EXT_NFCE_RETEVENT = "-NFCE-RETEVENT";
        public static string EXT_NFCE_INU = "-NFCE-INU";
        public static string EXT_NFCE_RETINU = "-NFCE-RETINU";

        public static string EXT_SAT_ENV = "-SAT-ENV";
        public static string EXT_SAT_RETENV = "-SAT-RETENV";
        public static string EXT_SAT_EVENT = "-SAT-EVENT";
        public static string EXT_SAT_RETEVENT = "-SAT-RETEVENT";
        public static string EXT_SAT_RETMSG = "-SAT-RETMSG";

        /// <summary>
        /// Looks up a number in the text file named by CaminhoArqAIDF.
        /// </summary>
        public class LeituraArquivoAidf
        {
            /// <summary>
            /// Returns the text after position 21 of the first "AIDF1" line whose ten characters
            /// from position 11 equal the zero-padded number. The file is read again on every call.
            /// If the file is missing, the StreamReader constructor throws; if no line matches, an
            /// Exception naming the number and the path is thrown.
            /// </summary>
            public static string ReadArqAIDF(Int64 Numero)
            {
                // Copies the current static path, so a change to CaminhoArqAIDF takes effect on
                // the next call.
                string FilePathAIDF = string.Format("{0}", ConfiguracaoEmpresa.CaminhoArqAIDF);

                List<String> LstAIDF = new List<String>();
                // The number is padded to ten digits to match the fixed-width field. For example,
                // 123 becomes "0000000123".
                String numNota = Numero.ToString().PadLeft(10, '0');
                StreamReader objReader = new StreamReader(FilePathAIDF);
                if (objReader != null)
                {
                    string sLine;
                    while ((sLine = objReader.ReadLine()) != null)
                    {
                        // Only lines starting with "AIDF1" are kept; the length test stops
                        // Substring from throwing on lines shorter than five characters.
                        if (sLine.Length >= 5 && sLine.Substring(0, 5) == "AIDF1")
                        {
                            LstAIDF.Add(sLine);
                        }
                    }
                    objReader.Close();
                }

                // Both strings are ten characters long, so Contains is true only when they are
                // equal. Every kept line must have at least 21 characters, because Substring(11,
                // 10) throws ArgumentOutOfRangeException on a shorter one. The first match in file
                // order wins.
                String retorno = LstAIDF.Where(s => s.Substring(11, 10).Contains(numNota)).FirstOrDefault();

                if (retorno == null)
                {
                    throw new Exception(string.Format("Número {0} não encontrado no arquivo AIDF ({1})", numNota, ConfiguracaoEmpresa.CaminhoArqAIDF));
                }

                // The returned text starts at position 21, right after the number field. If the
                // matching line is exactly 21 characters long, the result is an empty string.
                return retorno.Substring(21);
            }
        }
    }
}
