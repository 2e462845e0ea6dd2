namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT
{
    partial class frmSeparaSAT
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsValida = new System.Windows.Forms.ToolStrip();
            this.tsbSepara = new System.Windows.Forms.ToolStripButton();
            this.textBox_arqxml = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAbreArquivo = new System.Windows.Forms.Button();
            this.ofdXML = new System.Windows.Forms.OpenFileDialog();
            this.tsValida.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsValida
            // 
            this.tsValida.AutoSize = false;
            this.tsValida.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsValida.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSepara});
            this.tsValida.Location = new System.Drawing.Point(0, 0);
            this.tsValida.Name = "tsValida";
            this.tsValida.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.tsValida.Size = new System.Drawing.Size(386, 69);
            this.tsValida.TabIndex = 15;
            this.tsValida.Text = "toolStrip1";
            // 
            // tsbSepara
            // 
            this.tsbSepara.AutoSize = false;
            this.tsbSepara.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSepara.Image = global::APP.BraneTo.MonitorNFe.Properties.Resources.confirm6464;
            this.tsbSepara.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSepara.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSepara.Name = "tsbSepara";
            this.tsbSepara.Size = new System.Drawing.Size(68, 68);
            this.tsbSepara.Click += new System.EventHandler(this.tsbSepara_Click);
            // 
            // textBox_arqxml
            // 
            this.textBox_arqxml.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_arqxml.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox_arqxml.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.textBox_arqxml.Location = new System.Drawing.Point(15, 85);
            this.textBox_arqxml.Name = "textBox_arqxml";
            this.textBox_arqxml.Size = new System.Drawing.Size(326, 20);
            this.textBox_arqxml.TabIndex = 16;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 69);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "Arquivo XML a ser separado:";
            // 
            // btnAbreArquivo
            // 
            this.btnAbreArquivo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbreArquivo.Image = global::APP.BraneTo.MonitorNFe.Properties.Resources.smartfolder1616;
            this.btnAbreArquivo.Location = new System.Drawing.Point(347, 82);
            this.btnAbreArquivo.Name = "btnAbreArquivo";
            this.btnAbreArquivo.Size = new System.Drawing.Size(27, 24);
            this.btnAbreArquivo.TabIndex = 18;
            this.btnAbreArquivo.UseVisualStyleBackColor = true;
            this.btnAbreArquivo.Click += new System.EventHandler(this.btnAbreArquivo_Click);
            // 
            // ofdXML
            // 
            this.ofdXML.FileName = "openFileDialog1";
            // 
            // frmSeparaSAT
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 124);
            this.Controls.Add(this.btnAbreArquivo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_arqxml);
            this.Controls.Add(this.tsValida);
            this.Name = "frmSeparaSAT";
            this.Text = "Separa SAT";
            this.tsValida.ResumeLayout(false);
            this.tsValida.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip tsValida;
        private System.Windows.Forms.ToolStripButton tsbSepara;
        private System.Windows.Forms.TextBox textBox_arqxml;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnAbreArquivo;
        private System.Windows.Forms.OpenFileDialog ofdXML;






    }
}
