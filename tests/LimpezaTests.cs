using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using APP.Database.XMLDatabase;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>A limpeza (thread LimpezaXML) que a janela principal inicia: apaga o que tem mais de 60 dias.</summary>
    [Collection("Estado global")]
    public class LimpezaTests
    {
        /// <summary>
        /// Cria o arquivo com 70 dias. No Mono a data de criação é a mais antiga entre a da modificação e a da mudança
        /// (File.SetCreationTime não tem efeito); por isso recua a da modificação, do arquivo e da sua pasta.
        /// </summary>
        private static string Antigo(string pasta, string nome)
        {
            Directory.CreateDirectory(pasta);
            string arquivo = Path.Combine(pasta, nome);
            File.WriteAllText(arquivo, "<a/>");
            File.SetLastWriteTime(arquivo, DateTime.Now.AddDays(-70));
            Directory.SetLastWriteTime(pasta, DateTime.Now.AddDays(-70));
            return arquivo;
        }

        [Fact]
        public void NoInicioDoPrograma_ApagaArquivosEPastasDeMaisDe60DiasEGuardaOsNovos()
        {
            EmpresaExemplo.CriaPasta("");
            new ConfiguracaoEmpresa().CarregaDados();
            // The paths are read only after CarregaDados, so they point into the folder that
            // CriaPasta set up.
            string antigo = Antigo(Path.Combine(ConfiguracaoEmpresa.PastaBackupEnvio, "2020-01-10"), "1_EMISSAO.XML");
            string novo = Path.Combine(ConfiguracaoEmpresa.PastaBackupEnvio, "2_EMISSAO.XML");
            File.WriteAllText(novo, "<a/>");
            string pastaNova = Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Today.ToString("yyyy-MM-dd"));
            string antigoEmPastaNova = Antigo(pastaNova, "3_RETEMISSAO.XML");
            // The folder is made recent again after the old file was written inside it. This
            // checks that an old file inside a recent folder is deleted while the folder itself
            // stays.
            Directory.SetLastWriteTime(pastaNova, DateTime.Now);

            FormularioTeste.Roda(() =>
            {
                using (var principal = new mdipPrincipal())
                {
                    FormularioTeste.Mostra(principal);
                    // DoEvents keeps the window pumping messages while the cleanup thread runs.
                    // After 20 seconds it gives up, and the asserts below report the failure.
                    for (Stopwatch relogio = Stopwatch.StartNew(); File.Exists(antigoEmPastaNova) && relogio.Elapsed < TimeSpan.FromSeconds(20); Thread.Sleep(100))
                        Application.DoEvents();
                }
            });

            Assert.False(File.Exists(antigo));
            Assert.False(Directory.Exists(Path.GetDirectoryName(antigo)));
            Assert.False(File.Exists(antigoEmPastaNova));
            Assert.True(Directory.Exists(pastaNova));
            Assert.True(File.Exists(novo));
        }
    }
}
