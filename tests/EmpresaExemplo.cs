using System;
using System.IO;
using APP.Database.XMLDatabase;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Pasta temporária do programa com os arquivos de exemplo de empresa e configuração.</summary>
    static class EmpresaExemplo
    {
        public static string CriaPasta(string codEmpresa)
        {
            string pasta = Path.Combine(Path.GetTempPath(), "monitornfe-" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(pasta);
            string origem = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(origem, "APPNF-e_emp.xml"), Path.Combine(pasta, "APPNF-e_emp" + codEmpresa + ".xml"));
            File.Copy(Path.Combine(origem, "APPNF-e_conf.xml"), Path.Combine(pasta, "APPNF-e_conf" + codEmpresa + ".xml"));
            Empresa.AppDir = ConfiguracaoEmpresa.AppDir = pasta;
            Empresa.CodEmpresa = ConfiguracaoEmpresa.CodEmpresa = codEmpresa;
            return pasta;
        }
    }
}
