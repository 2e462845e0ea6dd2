/*
 * Checks which NFS-e operations class the factory returns for a configured state, city and Varitus
 * flag, and that a city with no entry throws. Each case loads the sample company first and then
 * overwrites the static ConfiguracaoEmpresa fields, so the values under test are the last ones
 * written before the factory is called.
 */
using System;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// xUnit runs the classes of one named collection one after another, which these tests need
    /// because they all write the same static ConfiguracaoEmpresa fields.
    /// </summary>
    [Collection("Estado global")]
    public class OperacoesNFSeFactTests
    {
        /// <summary>
        /// The third case uses lower-case state and city and still expects the Valentim Gentil
        /// class. The fourth shows Varitus "SIM" taking precedence over the city: Assis then gives
        /// OperacoesNFSeVaritus instead of OperacoesNFSeAssis.
        /// </summary>
        [Theory]
        [InlineData("SP", "Assis", "", typeof(OperacoesNFSeAssis))]
        [InlineData("MG", "Araguari", "", typeof(OperacoesNFSePresidentePrudente))]
        [InlineData("sp", "valentim gentil", "", typeof(OperacoesNFseValentimGentil))]
        [InlineData("SP", "Assis", "SIM", typeof(OperacoesNFSeVaritus))]
        public void NFSeOperacaoes_DaAClasseDaCidadeConfigurada(string estado, string cidade, string varitus, Type esperada)
        {
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Estado = estado;
            ConfiguracaoEmpresa.Cidade = cidade;
            ConfiguracaoEmpresa.Varitus = varitus;

            Assert.IsType(esperada, new OperacoesNFSeFact().NFSeOperacaoes());
        }

        [Fact]
        public void CidadeNaoAtendida_NaoTemOperacoes()
        {
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Cidade = "Cidade Inexistente";

            // Assert.Throws matches only the exact Exception type, and both the main and the
            // additional operations must fail with the same message.
            Assert.Equal("Cidade não configurada", Assert.Throws<Exception>(() => new OperacoesNFSeFact().NFSeOperacaoes()).Message);
            Assert.Equal("Cidade não configurada", Assert.Throws<Exception>(() => new OperacoesNFSeFact().NFSeOperacaoesAdicionais()).Message);
        }

        [Fact]
        public void Varginha_TemAsOperacoesAdicionais()
        {
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Estado = "MG";
            ConfiguracaoEmpresa.Cidade = "Varginha";

            Assert.IsType<OperacoesNFSeVarginha>(new OperacoesNFSeFact().NFSeOperacaoesAdicionais());
        }
    }
}
