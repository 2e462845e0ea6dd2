using System;
using System.Windows.Forms;
using APP.Database.XMLDatabase;

namespace APP.BraneTo.MonitorNFe
{
    static class Program
    {
        /// <summary>
        /// Início do Monitor NF-e. O primeiro argumento, se houver, é o código da empresa
        /// (arquivos APPNF-e_emp{cod}.xml e APPNF-e_conf{cod}.xml na pasta do programa).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Empresa and ConfiguracaoEmpresa each keep their own copy. Both must be set before
            // mdipPrincipal loads the data.
            Empresa.AppDir = ConfiguracaoEmpresa.AppDir = Application.StartupPath;
            // No argument gives an empty company code.
            Empresa.CodEmpresa = ConfiguracaoEmpresa.CodEmpresa = args.Length > 0 ? args[0] : "";

            Application.Run(new mdipPrincipal());
        }
    }
}
