/*
 * Downloads and applies application updates from a WinForms dialog. A button click asks for
 * confirmation unless Automatico is set. It then asks a web service whether the company's CNPJ may
 * update, fetches the server's version file and compares it with the local version. Only if the
 * server version is newer does it download the updater executable and every file listed in
 * UpdateAux.ArquivosUpdate. Downloads run on the UI thread, and errors collect in the shared Erro
 * field. If there are no errors, the version is newer and the service allows the update, the main
 * window closes and the updater starts; otherwise the staged copies are deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using APP.Framework.XMLLibrary;
using APP.Database.XMLDatabase;

using APP.BraneTo.MonitorNFe.Properties;
using APP.BraneTo.MonitorNFe.Forms.Base;
using APP.BraneTo.MonitorNFe.WS_App;

namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.Update
{
	public class frmUpdate : frmAPP
	{
		Stream strResponse;
		Stream strLocal;
		HttpWebRequest webRequest;
		HttpWebResponse webResponse;
		/// <summary>
		/// Static, so it keeps the last computed percentage, which the label still shows for a file
		/// whose size is unknown.
		/// </summary>
		static int PercProgress;
		private string URL = string.Empty;
		private string LocalArq;
		/// <summary>
		/// Collects the messages from every failed download in one run; it is cleared at the start
		/// of each click and must be empty before installing.
		/// </summary>
		private string Erro = string.Empty;
		/// <summary>
		/// When true, the confirmation prompt is skipped and messages go to the log instead of
		/// dialogs.
		/// </summary>
		public bool Automatico;
		private delegate void UpdateProgessCallback(System.Int64 BytesRead, System.Int64 TotalBytes, string fileName);
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar prgDownload;
		private System.Windows.Forms.Label lblProgresso;
		public System.Windows.Forms.Button btnAtualizar;
		public string UrlHom = string.Empty;
		public frmUpdate(string psUrlhom)
		{
			this.InitializeComponent();

			WindowState = FormWindowState.Normal;

			// The trailing backslash lets file names be appended directly by concatenation.
			this.LocalArq = Application.StartupPath + "\\";

			// Base address for downloads; file names are appended with plain string concatenation,
			// so it must end with a separator.
			URL = psUrlhom;
		}
		public frmUpdate()
		{
			this.InitializeComponent();
			WindowState = FormWindowState.Normal;

			this.LocalArq = Application.StartupPath + "\\";

			URL = "https://www.update-server.example/update/";
		}
		private void frmUpdate_Load(object sender, System.EventArgs e)
		{
			this.SetTitle("Update");
		}

		private void btnAtualizar_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (Automatico || MessageBox.Show("Após o download a aplicação será encerrada.\r\n\r\nDeseja continuar com a atualização?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					lblProgresso.Visible = true;
					// Lets the label paint before the blocking download starts.
					Application.DoEvents();
					Erro = string.Empty;

					LogApp.WriteMsg("ANTES DO DOWNLOAD");
					Download();
					WS_App.Default service = new WS_App.Default();

					if (ConfiguracaoEmpresa.WSApp.Trim() != "")
					{
						service.Url = ConfiguracaoEmpresa.WSApp.Trim();
					}

					// Permission is queried again here, separately from Download. If Download
					// logged and absorbed a service error, this call can throw and end in the
					// outer catch.
					bool UpdateLib = service.LiveUpdate_Liberado(Empresa.Cnpj);

					LogApp.WriteMsg("DEPOIS DO DOWNLOAD");

					// All three conditions are needed: a newer server version, no download error
					// and permission from the service.
					if (VerificaSeAtualiza() && Erro.Trim() == string.Empty && UpdateLib)
					{
						LogApp.WriteMsg("Atualizando Monitor NF-e");
						UpdateAux.IsUpdate = true;
						UpdateAux.Atualiza(LocalArq, this.mdipPrincipal.EmpresaLogada);

						LogApp.WriteMsg("Fecha Aplicação pra executar o LiveUpdate.exe");
						MdiParent.Close();

						// Waits two seconds after closing the main form, then starts the updater
						// with the application folder as its argument.
						System.Threading.Thread.Sleep(2000);

						LogApp.WriteMsg("Executa o LiveUpdate.exe");
						Process.Start(this.LocalArq + "APP.BraneTo.LiveUpdate.exe", this.LocalArq);

						LogApp.WriteMsg("LiveUpdate.exe executado com sucesso");
					}
					else
					{
						if (Automatico)
							LogApp.WriteMsg("Update não necessário");
						else
						{
							MessageBox.Show("Update não necessário");
							Close();
						}

						FileInfo fi = null;

						try
						{
							foreach (string file in UpdateAux.ArquivosUpdate)
							{
								// These names are relative, so they resolve against the process
								// working directory rather than LocalArq.
								fi = new FileInfo("new" + file);
								fi.Delete();
							}
						}
						catch (System.Exception ex)
						{ throw ex; }
						finally
						{ if (fi != null) { fi = null; } }
					}
				}
			}
			catch (System.Exception ex)
			{
				// Failures end here, including a missing newvs.txt or a version line that Version
				// cannot parse; the message is logged and is shown only in manual mode.
				LogApp.WriteMsg("Erro ao processar atualização: " + ex.Message);

				if (!Automatico)
					MessageBox.Show("Erro ao processar atualização: " + ex.Message);
			}
		}
		private bool VerificaSeAtualiza()
		{
			bool atualiza = false;

			// The reader is opened outside the try, so a missing file throws straight to the
			// caller.
			StreamReader strServerVersion = new StreamReader("newvs.txt");

			try
			{
				while (strServerVersion.EndOfStream == false)
				{
					string versionServer = strServerVersion.ReadLine();

					// The check compares Version objects, not strings: with local 1.2.3 and server
					// 1.2.10, 10 > 3 gives true. Any single newer line sets the result.
					if ((versionServer.Trim() != string.Empty) && (versionServer.Trim() != Resources.Versao) && (new Version(versionServer.Trim()) > new Version(Resources.Versao)))
					{
						atualiza = true;
					}
				}
			}
			finally
			{
				strServerVersion.Close();
				strServerVersion.Dispose();
				strServerVersion = null;
			}

			return atualiza;
		}

		private void Download()
		{
			LogApp.WriteMsg("Instanciando o WS");
			WS_App.Default service = new WS_App.Default();

			if (ConfiguracaoEmpresa.WSApp.Trim() != "")
			{
				service.Url = ConfiguracaoEmpresa.WSApp.Trim();
			}

			LogApp.WriteMsg("URL do WS: " + service.Url);
			try
			{
				var permissao = service.LiveUpdate_Liberado(Empresa.Cnpj);
				LogApp.WriteMsg("service.LiveUpdate_Liberado: " + permissao.ToString());

				if (permissao)
				{
					VerificaDownload();
				}
			}
			catch (System.Exception ex)
			{
				// The exception is logged and not rethrown, so nothing is downloaded and the
				// caller continues.
				LogApp.WriteMsg("Erro ao tentar se comunicar com o Web Service da Empresa Exemplo. ERRO: " + ex.Message + " - " + ex.InnerException);
				LogApp.WriteMsg("O Monitor Nfe executou a atualização sem a verificação de permissão.");
			}
		}

		private void VerificaDownload()
		{
			// vs.txt is saved as newvs.txt, the file that VerificaSeAtualiza reads.
			if (InvocaDownload(ref Erro, "vs.txt", "new"))
			{
				if (VerificaSeAtualiza())
				{
					// The updater gets an empty prefix and replaces the local copy, while the
					// listed files are staged beside the originals with the "new" prefix. Return
					// values are ignored; failures show only through Erro.
					InvocaDownload(ref Erro, "APP.BraneTo.LiveUpdate.exe", string.Empty);
					foreach (string file in APP.Framework.XMLLibrary.UpdateAux.ArquivosUpdate)
					{
						this.Refresh();
						InvocaDownload(ref Erro, file, "new");
					}
				}
			}

			if (!Erro.Equals(string.Empty))
			{
				LogApp.WriteMsg(Erro);

				if (!Automatico)
					MessageBox.Show(Erro);
			}
		}

		private bool InvocaDownload(ref string erro, string file, string temp)
		{
			bool download = false;

			using (WebClient cliente = new WebClient())
			{
				try
				{
					string url = URL + file;
					webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
					webRequest.Credentials = CredentialCache.DefaultCredentials;

					if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
						webRequest.Proxy = Proxy.DefinirProxy();

					webRequest.Timeout = 40000;

					// This response supplies only ContentLength, which is -1 when the server sends
					// no length.
					webResponse = (HttpWebResponse)webRequest.GetResponse();

					Int64 fileSize = webResponse.ContentLength;

					// The bytes come through a separate request made by cliente; the credentials
					// and proxy set on webRequest apply only to the size request.
					strResponse = cliente.OpenRead(url);

					// FileMode.Create overwrites any earlier copy of the file.
					strLocal = new FileStream(this.LocalArq + temp + file, FileMode.Create, FileAccess.Write, FileShare.None);

					int bytesSize = 0;

					byte[] downBuffer = new byte[2048];

					while ((bytesSize = strResponse.Read(downBuffer, 0, downBuffer.Length)) > 0)
					{
						strLocal.Write(downBuffer, 0, bytesSize);

						// strLocal.Length is the count of bytes written so far. The caller is
						// already on the UI thread, so Invoke runs UpdateProgress synchronously.
						this.Invoke(new UpdateProgessCallback(UpdateProgress), new object[] { strLocal.Length, fileSize, file });
					}

					this.Invoke(new UpdateProgessCallback(UpdateProgress), new object[] { fileSize, fileSize, file });

					download = true;
				}
				catch (IOException ioEx)
				{
					// Messages are appended to the ref string and the method returns false.
					erro = erro + "Ocorreu um erro ao tentar fazer o download do arquivo: " + file + ".\r\n\r\nErro: " + ioEx.Message + System.Environment.NewLine;
				}
				catch (WebException webEx)
				{
					erro = erro + "Ocorreu um erro ao tentar fazer o download do arquivo " + file + ".\r\n\r\nErro: " + webEx.Message + System.Environment.NewLine;
				}
				catch (System.Exception Ex)
				{
					erro = erro + "Ocorreu um erro ao tentar fazer o download do arquivo " + file + ".\r\n\r\nErro: " + Ex.Message + System.Environment.NewLine;
				}
				finally
				{
					if (strResponse != null)
					{
						strResponse.Close();
					}
					if (strLocal != null)
					{
						strLocal.Close();
					}

					webRequest.Abort();
				}
			}

			return download;
		}

		private void UpdateProgress(System.Int64 bytesRead, System.Int64 totalBytes, string fileName)
		{
			if (totalBytes > 0)
			{
				// The math is integer and stays in Int64 until the division: 1024 of 4096 bytes
				// gives 102400 / 4096 = 25.
				PercProgress = Convert.ToInt32((bytesRead * 100) / totalBytes);
				prgDownload.Value = PercProgress;
			}
			lblProgresso.Text = "Arquivo: " + fileName + " Baixado " + bytesRead + " de " + totalBytes + " (" + PercProgress + "%)";
			// Pumps messages so the form stays responsive while the download blocks the UI thread.
			Application.DoEvents();

			this.Refresh();
		}

		#region Código gerado pelo Windows Form Designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only when disposing is true.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.prgDownload = new System.Windows.Forms.ProgressBar();
			this.lblProgresso = new System.Windows.Forms.Label();
			this.btnAtualizar = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// prgDownload
			// 
			this.prgDownload.Location = new System.Drawing.Point(12, 12);
			this.prgDownload.Name = "prgDownload";
			this.prgDownload.Size = new System.Drawing.Size(505, 23);
			this.prgDownload.TabIndex = 5;
			// 
			// lblProgresso
			// 
			this.lblProgresso.AutoSize = true;
			this.lblProgresso.Location = new System.Drawing.Point(12, 39);
			this.lblProgresso.Name = "lblProgresso";
			this.lblProgresso.Size = new System.Drawing.Size(103, 13);
			this.lblProgresso.TabIndex = 4;
			this.lblProgresso.Text = "Download iniciado...";
			this.lblProgresso.Visible = false;
			// 
			// btnAtualizar
			// 
			this.btnAtualizar.Location = new System.Drawing.Point(390, 59);
			this.btnAtualizar.Name = "btnAtualizar";
			this.btnAtualizar.Size = new System.Drawing.Size(127, 23);
			this.btnAtualizar.TabIndex = 3;
			this.btnAtualizar.Text = "Iniciar a atualização";
			this.btnAtualizar.UseVisualStyleBackColor = true;
			this.btnAtualizar.Click += new System.EventHandler(this.btnAtualizar_Click);
			// 
			// frmUpdate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(529, 85);
			this.Controls.Add(this.prgDownload);
			this.Controls.Add(this.lblProgresso);
			this.Controls.Add(this.btnAtualizar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmUpdate";
			this.Load += new System.EventHandler(this.frmUpdate_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		} 
		#endregion
	}
}
