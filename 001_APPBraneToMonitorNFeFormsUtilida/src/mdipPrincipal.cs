using System;
using System.Windows.Forms;
using APP.Database.XMLDatabase;
using APP.BraneTo.MonitorNFe.Forms.Base;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT;
using APP.BraneTo.MonitorNFe.Properties;

namespace APP.BraneTo.MonitorNFe
{
    /// <summary>
    /// Janela principal (MDI): carrega a empresa e a sua configuração e abre os formulários de utilidades.
    /// </summary>
    public class mdipPrincipal : Form
    {
        private MenuStrip mnsPrincipal;
        private ToolStripMenuItem mniUtilidades;
        private ToolStripMenuItem mniSeparaSAT;
        private ToolStripMenuItem mniConsultaSituacao;
        private StatusStrip stsPrincipal;
        private ToolStripStatusLabel tslEmpresa;

        public string EmpresaLogada { get; private set; }

        public mdipPrincipal()
        {
            this.mniSeparaSAT = new ToolStripMenuItem("Separa SAT", null, this.mniSeparaSAT_Click);
            this.mniConsultaSituacao = new ToolStripMenuItem("Consulta Situação", null, this.mniConsultaSituacao_Click);
            this.mniUtilidades = new ToolStripMenuItem("Utilidades", null, this.mniSeparaSAT, this.mniConsultaSituacao);
            this.mnsPrincipal = new MenuStrip();
            this.mnsPrincipal.Items.Add(this.mniUtilidades);
            this.tslEmpresa = new ToolStripStatusLabel();
            this.stsPrincipal = new StatusStrip();
            this.stsPrincipal.Items.Add(this.tslEmpresa);

            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnsPrincipal;
            this.Controls.Add(this.stsPrincipal);
            this.Controls.Add(this.mnsPrincipal);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Text = "Monitor NF-e";
            this.Load += new EventHandler(this.mdipPrincipal_Load);
        }

        private void mdipPrincipal_Load(object sender, EventArgs e)
        {
            try
            {
                new Empresa().CarregaDados();
                new ConfiguracaoEmpresa().CarregaDados();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Monitor NF-e", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.EmpresaLogada = Empresa.CodEmpresa;
            this.Text = "Monitor NF-e " + Resources.Versao + " - " + Empresa.RazaoSocial;
            this.tslEmpresa.Text = "Empresa logada: " + Empresa.RazaoSocial + " - CNPJ " + Empresa.Cnpj;
        }

        private void mniSeparaSAT_Click(object sender, EventArgs e)
        {
            this.AbreFormulario(new frmSeparaSAT());
        }

        private void mniConsultaSituacao_Click(object sender, EventArgs e)
        {
            this.AbreFormulario(new frmConsultaSituacao());
        }

        private void AbreFormulario(frmAPP formulario)
        {
            formulario.MdiParent = this;
            formulario.Show();
        }
    }
}
