using System.IO;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Estado do update do Monitor NF-e, partilhado entre o formulário de update e as threads do monitor.
    /// </summary>
    public static class UpdateAux
    {
        /// <summary>
        /// Ligado pelo formulário de update logo antes de o programa fechar para ser atualizado:
        /// cada thread do monitor (Servicos.BuscaXML) o lê e termina.
        /// </summary>
        public static bool IsUpdate { get; set; }

        /// <summary>
        /// Arquivos que o update baixa na pasta do programa com o prefixo "new" (o "vs.txt" traz a versão),
        /// postos no lugar dos do programa pelo APP.BraneTo.LiveUpdate.exe.
        /// </summary>
        public static readonly string[] ArquivosUpdate =
        {
            "vs.txt",
            "APP.BraneTo.MonitorNFe.exe",
            "APP.Database.XMLDatabase.dll",
            "APP.Framework.ModeloDistribuicao.dll",
            "APP.Framework.ModeloNFSe.dll",
            "APP.Framework.ModeloSat.dll",
            "APP.Framework.WSProducaoNFSe.dll",
            "APP.Framework.WSHomologacaoNFSe.dll",
            "APP.Framework.WebServices.dll",
            "APP.Framework.HomologaWebServices.dll",
            "APP.Framework.NfceWebServices.dll",
            "APP.Framework.ArmazenaXML.dll",
            "APP.Framework.XMLLibrary.dll"
        };

        /// <summary>
        /// Chamado depois dos downloads, antes de o programa fechar e o APP.BraneTo.LiveUpdate.exe rodar:
        /// deixa na pasta do programa a empresa logada, com que o monitor volta a ser aberto.
        /// </summary>
        public static void Atualiza(string pasta, string empresa)
        {
            File.WriteAllText(Path.Combine(pasta, "LiveUpdate.txt"), empresa ?? string.Empty);
        }
    }
}
