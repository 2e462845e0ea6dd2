/*
 * Checks three things about Empresa and ConfiguracaoEmpresa. Loading the sample files fills their
 * static properties. The web service method names and folders set during loading follow the state
 * and layout version. Saving and reloading gives back the same values, with the passwords written
 * encrypted. Each test first points AppDir and CodEmpresa at a fresh copy of the samples through
 * EmpresaExemplo.CriaPasta.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using APP.Database.XMLDatabase;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// All the tests in this collection work on the same static properties, and xUnit does not run
    /// tests of one collection in parallel, so one test cannot change values while another is
    /// checking them.
    /// </summary>
    [Collection("Estado global")]
    public class ConfiguracaoEmpresaTests
    {
        [Fact]
        public void CarregaDados_LeOsArquivosDeExemploEDerivaMetodosEPastas()
        {
            // An empty code makes the loaders read the files without a suffix, such as
            // APPNF-e_emp.xml.
            string pasta = EmpresaExemplo.CriaPasta("");
            Empresa.X509Certificado = null; // estático: o de um teste anterior ficaria

            new Empresa().CarregaDados();
            new ConfiguracaoEmpresa().CarregaDados();

            Assert.Equal("Empresa Exemplo Ltda", Empresa.RazaoSocial);
            Assert.Equal("11222333000181", Empresa.Cnpj);
            // Loading this sample leaves the certificate null after the reset above.
            Assert.Null(Empresa.X509Certificado);
            Assert.Equal("SP", ConfiguracaoEmpresa.Estado);
            Assert.Equal("Homologação", ConfiguracaoEmpresa.Ambiente);
            Assert.Equal("Normal", ConfiguracaoEmpresa.TipoEmissao);
            Assert.Equal("3.10", ConfiguracaoEmpresa.Versao);
            Assert.Equal("3.10", ConfiguracaoEmpresa.VersaoConsulta);
            Assert.Equal("nfeAutorizacaoLote", ConfiguracaoEmpresa.MetodoRecepcao);
            Assert.Equal("nfeRetAutorizacaoLote", ConfiguracaoEmpresa.MetodoRetRecepcao);
            Assert.Equal("nfeConsultaNF2", ConfiguracaoEmpresa.MetodoConsultaNF);
            Assert.Equal("nfeInutilizacaoNF2", ConfiguracaoEmpresa.MetodoInutilizacao);
            Assert.Equal("nfeCancelamentoNF2", ConfiguracaoEmpresa.MetodoCancelamento);
            // The expected paths join the folder and the subfolder with a backslash.
            Assert.Equal(pasta + @"\Envio", ConfiguracaoEmpresa.PastaEnvio);
            Assert.Equal(pasta + @"\Schema\3.10", ConfiguracaoEmpresa.PastaSchemaVersao);
            // Loading creates these folders on disk, not only their paths.
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaAssinados));
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizado));
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaErroSchema));
        }

        /// <summary>
        /// Each row is a state, a version and the three method names expected for that pair; for
        /// example, "SP" with "1.10" gives the names without the "2" suffix.
        /// </summary>
        [Theory]
        [InlineData("PR", "3.10", "nfeRetAutorizacao", "nfeConsultaNF", "nfeCancelamentoNF2")]
        [InlineData("GO", "3.10", "nfeRetAutorizacaoLote", "nfeConsultaNF2", "nfeRecepcaoEvento")]
        [InlineData("SP", "2.00", "nfeRetRecepcao2", "nfeConsultaNF2", "nfeCancelamentoNF2")]
        [InlineData("SP", "1.10", "nfeRetRecepcao", "nfeConsultaNF", "nfeCancelamentoNF")]
        public void CarregaDados_MetodosDependemDaVersaoEDoEstado(string estado, string versao, string retRecepcao, string consultaNF, string cancelamento)
        {
            string pasta = EmpresaExemplo.CriaPasta("7");
            string arquivo = Path.Combine(pasta, "APPNF-e_conf7.xml");
            // The copied conf7 file is edited as text, so the sample must contain exactly
            // "<Estado>SP</Estado>" and "<Versao>3.10</Versao>" for the row values to take effect.
            File.WriteAllText(arquivo, File.ReadAllText(arquivo)
                .Replace("<Estado>SP</Estado>", "<Estado>" + estado + "</Estado>")
                .Replace("<Versao>3.10</Versao>", "<Versao>" + versao + "</Versao>"));

            new ConfiguracaoEmpresa().CarregaDados();

            Assert.Equal(retRecepcao, ConfiguracaoEmpresa.MetodoRetRecepcao);
            Assert.Equal(consultaNF, ConfiguracaoEmpresa.MetodoConsultaNF);
            Assert.Equal(cancelamento, ConfiguracaoEmpresa.MetodoCancelamento);
            // With code "7", the data folders sit under Arquivos7.
            Assert.EndsWith(@"\Arquivos7\Envio", ConfiguracaoEmpresa.PastaEnvio);
        }

        /// <summary>Os valores das propriedades estáticas string da classe, por nome.</summary>
        private static string[] Valores(System.Type classe)
        {
            // Each entry is "Name=value", so comparing two arrays compares every public static
            // string property of the class at once.
            return classe.GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string))
                .Select(p => p.Name + "=" + p.GetValue(null)).ToArray();
        }

        [Fact]
        public void GravaECarrega_DevolvemOsMesmosValoresComAsSenhasCifradas()
        {
            string pasta = EmpresaExemplo.CriaPasta("5");
            new Empresa().CarregaDados();
            new ConfiguracaoEmpresa().CarregaDados();
            // These are set after loading so that the round trip also covers them, including three
            // passwords.
            Empresa.CpfCnpjEscritorioContabil = "12345678000199";
            ConfiguracaoEmpresa.SenhaProxy = "proxy-1";
            ConfiguracaoEmpresa.Arm_SenhaWS = "arm-2";
            ConfiguracaoEmpresa.Email_Senha = "mail-3";
            ConfiguracaoEmpresa.ArmazenaNFSe = "SIM";
            ConfiguracaoEmpresa.CodigoAtivacaoSat = "123456789";
            ConfiguracaoEmpresa.CSC = "CSC-4";
            string[] empresa = Valores(typeof(Empresa)), configuracao = Valores(typeof(ConfiguracaoEmpresa));

            // Como o cadastro da empresa: cada campo da instância com o valor da propriedade estática de mesmo nome.
            Empresa cadastro = new Empresa();
            // Every public string instance property needs a static property with the same name and
            // an uppercase first letter; if one is missing, GetProperty returns null and the loop
            // throws.
            foreach (PropertyInfo campo in typeof(Empresa).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string)))
                campo.SetValue(cadastro, typeof(Empresa).GetProperty(char.ToUpper(campo.Name[0]) + campo.Name.Substring(1)).GetValue(null));
            // The instance is saved, and Config runs before the static values are compared with
            // the snapshots taken above.
            cadastro.GravaDadados();
            ConfiguracaoEmpresa.Config();

            Assert.Equal(empresa, Valores(typeof(Empresa)));
            Assert.Equal(configuracao, Valores(typeof(ConfiguracaoEmpresa)));
            XElement arquivo = XElement.Load(Path.Combine(pasta, "APPNF-e_conf5.xml"));
            // Each stored password must equal a fresh encryption of its plain value, which holds
            // only if CryptRSA_RDL.Encrypt gives the same text for the same input every time.
            foreach (string senha in new[] { "SenhaProxy", "Arm_SenhaWS", "Email_Senha" })
                Assert.Equal(CryptRSA_RDL.Encrypt((string)typeof(ConfiguracaoEmpresa).GetProperty(senha).GetValue(null)), (string)arquivo.Element(senha));
        }
    }
}
