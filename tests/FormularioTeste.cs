using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Roda um teste de formulário numa thread STA e fecha as caixas de mensagem que ele abrir,
    /// guardando o texto de cada uma; responde Sim à pergunta cujo texto contém confirma.
    /// </summary>
    static class FormularioTeste
    {
        public static List<string> Roda(Action acao, string confirma = null)
        {
            var mensagens = new List<string>();
            Exception erro = null;
            var thread = new Thread(() =>
            {
                // A WinForms Timer ticks on this thread's message loop, so it runs only while the
                // action pumps messages, such as inside a modal message box.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // The list is copied first, because closing a form changes OpenForms during
                    // the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Message boxes are recognised only by their type name.
                        if (form.GetType().Name.Contains("MessageBox"))
                        {
                            mensagens.Add(TextoDe(form));
                            // Setting DialogResult closes the modal box with that answer.
                            if (confirma != null && mensagens.Last().Contains(confirma))
                                form.DialogResult = DialogResult.Yes;
                            else
                                form.Close();
                        }
                    }
                };
                timer.Start();
                // The exception is kept and rethrown on the caller's thread. Left unhandled here,
                // it would end the test process.
                try { acao(); }
                catch (Exception ex) { erro = ex; }
                finally { timer.Dispose(); }
            });
            // WinForms needs an STA thread, set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (erro != null)
                throw new Exception("Falha no formulário", erro);
            return mensagens;
        }

        /// <summary>
        /// Mostra a janela principal, que carrega a empresa e inicia as threads do monitor. Como no programa elas
        /// terminam com a janela, aqui terminam quando a janela é descartada.
        /// </summary>
        public static void Mostra(mdipPrincipal principal)
        {
            principal.Disposed += (s, e) =>
            {
                // Reads the private "monitor" list. Each thread is aborted and joined so none is
                // left running into the next test.
                foreach (Thread thread in Campo<List<Thread>>(principal, "monitor"))
                {
                    thread.Abort();
                    thread.Join();
                }
            };
            principal.Show();
        }

        /// <summary>Mostra a janela principal e abre um formulário pelo menu Utilidades.</summary>
        public static T AbrePeloMenu<T>(mdipPrincipal principal, string item) where T : Form
        {
            Mostra(principal);
            // The first menu item is assumed to be Utilidades.
            ToolStripMenuItem utilidades = (ToolStripMenuItem)principal.MainMenuStrip.Items[0];
            utilidades.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
            // Single fails unless the click opened exactly one child of type T.
            return principal.MdiChildren.OfType<T>().Single();
        }

        public static T Campo<T>(object form, string nome)
        {
            return (T)form.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static string TextoDe(Form caixa)
        {
            // Joins every string field of the box, text and caption included, in reflection order.
            return string.Join(" | ", caixa.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => f.FieldType == typeof(string))
                .Select(f => (string)f.GetValue(caixa)));
        }
    }
}
