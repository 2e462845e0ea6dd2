/*
 * Opens the update form from the menu with a substitute SEFAZ service at Monitora.Endereco and
 * clicks Atualizar. It then checks that the run ends with an error message, leaves a log entry for
 * the permission, and downloads nothing.
 */
using System.IO;
using System.Windows.Forms;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.Update;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>O formulário de update aberto pelo menu Utilidades: a permissão do fabricante (LiveUpdate_Liberado) é sempre recusada.</summary>
    [Collection("Estado global")]
    public class UpdateTests
    {
        [Fact]
        public void IniciarAtualizacao_ParaNaPermissaoRecusadaSemBaixarNada()
        {
            string pasta = EmpresaExemplo.CriaPasta("");
            // The substitute stays alive through the asserts, which read the requests it recorded.
            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                var mensagens = FormularioTeste.Roda(() =>
                {
                    using (var principal = new mdipPrincipal())
                        FormularioTeste.AbrePeloMenu<frmUpdate>(principal, "Update").btnAtualizar.PerformClick();
                }, confirma: "Deseja continuar com a atualização?");

                // The service must be asked twice, both times with the company's CNPJ, and exactly
                // two messages must be shown, the second being the file-not-found error.
                Assert.Equal(new[] { Empresa.Cnpj, Empresa.Cnpj }, ArmazenaXmlTests.Substituto<Atualizacao>(sefaz).Pedidos);
                Assert.Equal(2, mensagens.Count);
                Assert.StartsWith("Erro ao processar atualização: Could not find file", mensagens[1]);
                // The first file found under logs must record the refused permission. The update
                // flag and each of the three downloadable files must stay absent.
                Assert.Contains("service.LiveUpdate_Liberado: False", File.ReadAllText(Directory.GetFiles(Path.Combine(pasta, "logs"), "*", SearchOption.AllDirectories)[0]));
                Assert.False(UpdateAux.IsUpdate);
                foreach (string baixado in new[] { "newvs.txt", "APP.BraneTo.LiveUpdate.exe", "LiveUpdate.txt" })
                    Assert.False(File.Exists(Path.Combine(Application.StartupPath, baixado)));
            }
        }
    }
}
