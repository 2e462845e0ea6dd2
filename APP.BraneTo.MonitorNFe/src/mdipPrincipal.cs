/*
 * Runs the program's main window. It builds its menu and status bar in code, and on Load it fills
 * the static Empresa data and the ConfiguracaoEmpresa settings for the company code that Program
 * set before Application.Run. Only when all of that loads does it start one background thread per
 * OperacoesBraneToEnum value except Certificado, each with its own worker object. After that, the
 * title and status bar are filled from Empresa. Each Utilidades menu click opens a new
 * frmAPP-derived form as an MDI child, and that form reaches this window back through its
 * MdiParent cast.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using APP.BraneTo.MonitorNFe.Forms.Base;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.Update;
using APP.BraneTo.MonitorNFe.Properties;

namespace APP.BraneTo.MonitorNFe
{
    /// <summary>
    /// Janela principal (MDI): carrega a empresa e a sua configuração, inicia o monitor das pastas
    /// e abre os formulários de utilidades.
    /// </summary>
    public class mdipPrincipal : Form
    {
        private MenuStrip mnsPrincipal;
        private ToolStripMenuItem mniUtilidades;
        private ToolStripMenuItem mniSeparaSAT;
        private ToolStripMenuItem mniConsultaSituacao;
        private ToolStripMenuItem mniUpdate;
        private StatusStrip stsPrincipal;
        private ToolStripStatusLabel tslEmpresa;
        /// <summary>
        /// Holds each thread that IniciaMonitor starts, in the order of the enumeration values;
        /// Certificado never gets an entry.
        /// </summary>
        private readonly List<Thread> monitor = new List<Thread>();

        /// <summary>
        /// Company code in use, copied from Empresa.CodEmpresa at the end of Load whether or not
        /// loading succeeded; with no command-line argument it is the empty string.
        /// </summary>
        public string EmpresaLogada { get; private set; }

        public mdipPrincipal()
        {
            this.mniSeparaSAT = new ToolStripMenuItem("Separa SAT", null, this.mniSeparaSAT_Click);
            this.mniConsultaSituacao = new ToolStripMenuItem("Consulta Situação", null, this.mniConsultaSituacao_Click);
            this.mniUpdate = new ToolStripMenuItem("Update", null, this.mniUpdate_Click);
            // The params overload makes the three items the dropdown of Utilidades, in the order
            // given here.
            this.mniUtilidades = new ToolStripMenuItem("Utilidades", null, this.mniSeparaSAT, this.mniConsultaSituacao, this.mniUpdate);
            this.mnsPrincipal = new MenuStrip();
            this.mnsPrincipal.Items.Add(this.mniUtilidades);
            this.tslEmpresa = new ToolStripStatusLabel();
            this.stsPrincipal = new StatusStrip();
            this.stsPrincipal.Items.Add(this.tslEmpresa);

            // Needs to be true before any child opens, because AbreFormulario assigns this form as
            // MdiParent and WinForms rejects a parent that is not an MDI container.
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnsPrincipal;
            this.Controls.Add(this.stsPrincipal);
            this.Controls.Add(this.mnsPrincipal);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Text = "Monitor NF-e";
            // Loading runs in the Load handler, so it happens on the UI thread when
            // Application.Run first shows the window, not during construction.
            this.Load += new EventHandler(this.mdipPrincipal_Load);
        }

        private void mdipPrincipal_Load(object sender, EventArgs e)
        {
            // Any failure in loading or starting the monitor is shown in a message box and then
            // swallowed. If one CarregaDados call throws, the later loads and IniciaMonitor are
            // skipped, so no monitor thread runs.
            try
            {
                new Empresa().CarregaDados();
                ConfiguracaoEmpresa configuracao = new ConfiguracaoEmpresa();
                configuracao.CarregaDados();
                configuracao.CarregaDadosIdLote();
                configuracao.CarregaDadosDataSincManif();
                configuracao.CarregaDadosNSUManif();
                configuracao.CarregaDadosFuso();
                // Called last, so every thread starts only after the company and all of its
                // settings have loaded.
                this.IniciaMonitor();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Monitor NF-e", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // These lines sit outside the try, so the title and status bar are set even after a
            // failure, using whatever Empresa holds at that point.
            this.EmpresaLogada = Empresa.CodEmpresa;
            this.Text = "Monitor NF-e " + Resources.Versao + " - " + Empresa.RazaoSocial;
            this.tslEmpresa.Text = "Empresa logada: " + Empresa.RazaoSocial + " - CNPJ " + Empresa.Cnpj;
        }

        /// <summary>
        /// Uma thread em segundo plano por operação do monitor: a limpeza, o manifesto e, para as demais,
        /// o laço de Servicos sobre a pasta da operação. Fecham com o programa.
        /// </summary>
        private void IniciaMonitor()
        {
            // Enum.GetValues yields the values sorted by numeric value, so threads start in that
            // order. For example, LimpezaXML runs Limpeza.LimpaXML, ConsultaNFEDest runs
            // Manifesto.geraXML, and every other value except Certificado runs Servicos.BuscaXML.
            foreach (OperacoesBraneToEnum operacao in Enum.GetValues(typeof(OperacoesBraneToEnum)))
            {
                // ParameterizedThreadStart lets one method such as BuscaXML serve several
                // operations, because each thread learns its operation from the object passed to
                // Start.
                ParameterizedThreadStart metodo;
                if (operacao == OperacoesBraneToEnum.Certificado)
                    continue;
                else if (operacao == OperacoesBraneToEnum.LimpezaXML)
                    metodo = new Limpeza().LimpaXML;
                else if (operacao == OperacoesBraneToEnum.ConsultaNFEDest)
                    metodo = new Manifesto().geraXML;
                else
                    metodo = new Servicos().BuscaXML;

                // Each thread gets a new instance of its worker class, so the threads share no
                // instance state through these objects. IsBackground lets the process end when the
                // main window closes without waiting for these loops, and the thread name is the
                // operation's enum name.
                Thread thread = new Thread(metodo) { IsBackground = true, Name = operacao.ToString() };
                this.monitor.Add(thread);
                // The enum value is boxed here; the worker receives it as object and has to cast
                // it back to learn its operation.
                thread.Start(operacao);
            }
        }

        private void mniSeparaSAT_Click(object sender, EventArgs e)
        {
            this.AbreFormulario(new frmSeparaSAT());
        }

        private void mniConsultaSituacao_Click(object sender, EventArgs e)
        {
            this.AbreFormulario(new frmConsultaSituacao());
        }

        private void mniUpdate_Click(object sender, EventArgs e)
        {
            this.AbreFormulario(new frmUpdate());
        }

        /// <summary>
        /// MdiParent is set before Show so the form opens inside this window. Each menu click
        /// builds a new form, so repeated clicks open separate copies.
        /// </summary>
        private void AbreFormulario(frmAPP formulario)
        {
            formulario.MdiParent = this;
            formulario.Show();
        }
    }
}
