using System.Windows.Forms;

namespace APP.BraneTo.MonitorNFe.Forms.Base
{
    /// <summary>
    /// Base dos formulários de utilidades, abertos como filhos MDI da janela principal.
    /// </summary>
    public class frmAPP : Form
    {
        public mdipPrincipal mdipPrincipal
        {
            // Null when the form has no MDI parent; the cast throws if the parent is any form
            // other than mdipPrincipal.
            get { return (mdipPrincipal)this.MdiParent; }
        }

        public void SetTitle(string titulo)
        {
            this.Text = titulo;
        }
    }
}
