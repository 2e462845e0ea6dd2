using System.Drawing;

namespace APP.BraneTo.MonitorNFe.Properties
{
    /// <summary>
    /// Recursos do programa: a versão e as imagens dos botões (imagens em branco, de mesmo tamanho).
    /// </summary>
    internal class Resources
    {
        internal static string Versao
        {
            // frmUpdate.VerificaSeAtualiza compares this with the server list, so it must parse as
            // System.Version.
            get { return "1.0.0"; }
        }

        internal static Bitmap confirm6464
        {
            // Each read returns a new bitmap, owned by the caller.
            get { return new Bitmap(64, 64); }
        }

        internal static Bitmap update6464
        {
            get { return new Bitmap(64, 64); }
        }

        internal static Bitmap smartfolder1616
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
