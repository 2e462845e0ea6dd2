/*
 * Runs the EnvioEmail step of OperacoesNFe against a real SMTP server started as a Python process.
 * The test writes a note's xml, pdf and conf files into the email folder and points the
 * configuration at the server's port. After sending, it reads the delivered messages from the
 * server's Maildir and checks which files remain in the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using MimeKit;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>O envio por e-mail das notas autorizadas (thread EnvioEmail) a um servidor SMTP de verdade em 127.0.0.1.</summary>
    [Collection("Estado global")]
    public class EnvioEmailTests
    {
        /// <summary>O servidor SMTP do pacote aiosmtpd (Debian: python3-aiosmtpd) numa porta livre, guardando o que recebe numa Maildir.</summary>
        private sealed class ServidorSmtp : IDisposable
        {
            /// <summary>
            /// EnvioEmail reaches the server through this port, which is copied into
            /// ConfiguracaoEmpresa.Email_Porta.
            /// </summary>
            public readonly int Porta;
            private readonly string maildir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
            private readonly Process processo;

            public ServidorSmtp()
            {
                // Binding to port 0 lets the system choose a free port, which is released again so
                // the server can bind it.
                TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                this.Porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
                // The Mailbox handler stores each received message as a file under maildir.
                this.processo = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + this.Porta + " -c aiosmtpd.handlers.Mailbox " + this.maildir) { UseShellExecute = false });
                // The loop polls every 100 ms until a connection succeeds; after 15 s, or once the
                // process has exited, the filter fails and the SocketException escapes the
                // constructor.
                for (Stopwatch relogio = Stopwatch.StartNew(); ; System.Threading.Thread.Sleep(100))
                {
                    try { using (new TcpClient("127.0.0.1", this.Porta)) return; }
                    catch (SocketException) when (relogio.Elapsed < TimeSpan.FromSeconds(15) && !this.processo.HasExited) { }
                }
            }

            public MimeMessage[] Mensagens
            {
                // Only the "new" subfolder is read, because that is where the Maildir keeps newly
                // received messages.
                get { return Directory.GetFiles(Path.Combine(this.maildir, "new")).Select(m => MimeMessage.Load(m)).ToArray(); }
            }

            public void Dispose()
            {
                // The process is killed and then waited for, so the server is gone before the test
                // ends.
                this.processo.Kill();
                this.processo.WaitForExit();
                this.processo.Dispose();
            }
        }

        [Fact]
        public void ConfDaNotaEmEmail_EnviadoACadaDestinatarioComOXmlEOPdfEGuardadoEmEnviados()
        {
            EmpresaExemplo.Carrega();
            // The conf, xml and pdf files share one base name: the key plus "_EMISSAO".
            string chave = EmpresaExemplo.Chave(303), nome = chave + "_EMISSAO", pasta = ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail;
            File.WriteAllText(Path.Combine(pasta, nome + ".xml"), "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + EmpresaExemplo.NFe(303) + "</nfeProc>");
            File.WriteAllBytes(Path.Combine(pasta, nome + ".pdf"), new byte[] { 0x25, 0x50, 0x44, 0x46 });
            // The conf file holds the summary used in the message text and one email element per
            // recipient.
            File.WriteAllText(Path.Combine(pasta, nome + ".conf"), "<conf><resumo><chave>" + chave + "</chave><emitente>Empresa Exemplo Ltda</emitente><numerodoc>303</numerodoc>" +
                "<seriedoc>1</seriedoc><dataemissao>10/01/2025</dataemissao><valortotal>10,00</valortotal><cnpjemitente>11222333000181</cnpjemitente>" +
                "<destinatario>Cliente Exemplo</destinatario><cnpjdestinatario>99888777000166</cnpjdestinatario></resumo>" +
                "<emails><email>compras@cliente.example</email><email>fiscal@cliente.example</email></emails></conf>");

            using (ServidorSmtp smtp = new ServidorSmtp())
            {
                // These are set after Carrega so that loading does not overwrite them.
                ConfiguracaoEmpresa.Email_Utiliza = "SIM";
                ConfiguracaoEmpresa.Email_Porta = smtp.Porta.ToString();
                new OperacoesNFe { XMLNFeDados = Path.Combine(pasta, nome + ".conf") }.EnvioEmail();

                // Sorting by recipient makes the order match the expected array whatever order the
                // messages were delivered in.
                MimeMessage[] mensagens = smtp.Mensagens.OrderBy(m => m.To.ToString()).ToArray();
                Assert.Equal(new[] { "compras@cliente.example", "fiscal@cliente.example" }, mensagens.Select(m => m.To.Mailboxes.Single().Address));
                foreach (MimeMessage mensagem in mensagens)
                {
                    // The subject and the body text come from the conf summary; the sender address
                    // is not in the conf file.
                    Assert.Equal("Nota Fiscal Eletrônica Nº 303 - (EMISSÃO)", mensagem.Subject);
                    Assert.Equal("nfe@empresa-exemplo.example", mensagem.From.Mailboxes.Single().Address);
                    Assert.Contains("<br /><br />" + chave + "<br /><br />emitida por Empresa Exemplo Ltda", mensagem.HtmlBody);
                    Assert.Contains("<br />Número Documento: 303<br />Série: 1", mensagem.HtmlBody);
                    Assert.Equal(new[] { nome + ".pdf", nome + ".xml" }, mensagem.Attachments.Select(a => a.ContentDisposition.FileName).OrderBy(n => n));
                }
            }
            // After sending, all three files are in Enviados, while the xml also stays in the
            // original folder.
            Assert.Equal(new[] { nome + ".conf", nome + ".pdf", nome + ".xml" }, Directory.GetFiles(Path.Combine(pasta, "Enviados")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { nome + ".xml" }, Directory.GetFiles(pasta).Select(Path.GetFileName));
        }
    }
}
