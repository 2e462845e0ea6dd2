using System.IO;
using APP.Database.XMLDatabase;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class ConfiguracaoEmpresaTests
    {
        [Fact]
        public void CarregaDados_LeOsArquivosDeExemploEDerivaMetodosEPastas()
        {
            string pasta = EmpresaExemplo.CriaPasta("");
            Empresa.X509Certificado = null; // estático: o de um teste anterior ficaria

            new Empresa().CarregaDados();
            new ConfiguracaoEmpresa().CarregaDados();

            Assert.Equal("Empresa Exemplo Ltda", Empresa.RazaoSocial);
            Assert.Equal("11222333000181", Empresa.Cnpj);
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
            Assert.Equal(pasta + @"\Envio", ConfiguracaoEmpresa.PastaEnvio);
            Assert.Equal(pasta + @"\Schema\3.10", ConfiguracaoEmpresa.PastaSchemaVersao);
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaAssinados));
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizado));
            Assert.True(Directory.Exists(ConfiguracaoEmpresa.PastaErroSchema));
        }

        [Theory]
        [InlineData("PR", "3.10", "nfeRetAutorizacao", "nfeConsultaNF", "nfeCancelamentoNF2")]
        [InlineData("GO", "3.10", "nfeRetAutorizacaoLote", "nfeConsultaNF2", "nfeRecepcaoEvento")]
        [InlineData("SP", "2.00", "nfeRetRecepcao2", "nfeConsultaNF2", "nfeCancelamentoNF2")]
        [InlineData("SP", "1.10", "nfeRetRecepcao", "nfeConsultaNF", "nfeCancelamentoNF")]
        public void CarregaDados_MetodosDependemDaVersaoEDoEstado(string estado, string versao, string retRecepcao, string consultaNF, string cancelamento)
        {
            string pasta = EmpresaExemplo.CriaPasta("7");
            string arquivo = Path.Combine(pasta, "APPNF-e_conf7.xml");
            File.WriteAllText(arquivo, File.ReadAllText(arquivo)
                .Replace("<Estado>SP</Estado>", "<Estado>" + estado + "</Estado>")
                .Replace("<Versao>3.10</Versao>", "<Versao>" + versao + "</Versao>"));

            new ConfiguracaoEmpresa().CarregaDados();

            Assert.Equal(retRecepcao, ConfiguracaoEmpresa.MetodoRetRecepcao);
            Assert.Equal(consultaNF, ConfiguracaoEmpresa.MetodoConsultaNF);
            Assert.Equal(cancelamento, ConfiguracaoEmpresa.MetodoCancelamento);
            Assert.EndsWith(@"\Arquivos7\Envio", ConfiguracaoEmpresa.PastaEnvio);
        }
    }
}
