namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using APP.BraneTo.MonitorNFe.Forms.Base;
    using APP.BraneTo.MonitorNFe.Properties;
    using APP.Database.XMLDatabase;
    using APP.Framework.XMLLibrary;

    public partial class frmConsultaSituacao
    {
        private System.ComponentModel.IContainer components;
        private ToolStrip tsValida;
        private ToolStripButton tsbConsulta;
        private OpenFileDialog ofdXML;
        private Label label3;
        private Label label2;
        private TextBox txbTipoArq;
        private Button btnAbreArquivo;
        private Label label1;
        private TextBox txbArqXml;
        private ToolStripButton tsbGeraRet;
        private RichTextBox rtbMsg;
 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsValida = new System.Windows.Forms.ToolStrip();
            this.tsbConsulta = new System.Windows.Forms.ToolStripButton();
            this.tsbGeraRet = new System.Windows.Forms.ToolStripButton();
            this.ofdXML = new System.Windows.Forms.OpenFileDialog();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txbTipoArq = new System.Windows.Forms.TextBox();
            this.btnAbreArquivo = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txbArqXml = new System.Windows.Forms.TextBox();
            this.rtbMsg = new System.Windows.Forms.RichTextBox();
            this.tsValida.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsValida
            // 
            this.tsValida.AutoSize = false;
            this.tsValida.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsValida.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbConsulta,
            this.tsbGeraRet});
            this.tsValida.Location = new System.Drawing.Point(0, 0);
            this.tsValida.Name = "tsValida";
            this.tsValida.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.tsValida.Size = new System.Drawing.Size(634, 69);
            this.tsValida.TabIndex = 22;
            this.tsValida.Text = "toolStrip1";
            // 
            // tsbConsulta
            // 
            this.tsbConsulta.AutoSize = false;
            this.tsbConsulta.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbConsulta.Image = global::APP.BraneTo.MonitorNFe.Properties.Resources.confirm6464;
            this.tsbConsulta.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbConsulta.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbConsulta.Name = "tsbConsulta";
            this.tsbConsulta.Size = new System.Drawing.Size(68, 68);
            this.tsbConsulta.Text = "Consulta";
            this.tsbConsulta.Click += new System.EventHandler(this.tsbConsulta_Click);
            // 
            // tsbGeraRet
            // 
            this.tsbGeraRet.AutoSize = false;
            this.tsbGeraRet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGeraRet.Image = global::APP.BraneTo.MonitorNFe.Properties.Resources.update6464;
            this.tsbGeraRet.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbGeraRet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbGeraRet.Name = "tsbGeraRet";
            this.tsbGeraRet.Size = new System.Drawing.Size(68, 68);
            this.tsbGeraRet.Text = "Gera retorno";
            this.tsbGeraRet.Click += new System.EventHandler(this.tsbGeraRet_Click);
            // 
            // ofdXML
            // 
            this.ofdXML.FileName = "openFileDialog1";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 174);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "Resultado da consulta:";

            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 126);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Tipo do arquivo:";
            // 
            // txbTipoArq
            // 
            this.txbTipoArq.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txbTipoArq.Location = new System.Drawing.Point(12, 142);
            this.txbTipoArq.Name = "txbTipoArq";
            this.txbTipoArq.ReadOnly = true;
            this.txbTipoArq.Size = new System.Drawing.Size(612, 20);
            this.txbTipoArq.TabIndex = 19;
            // 
            // btnAbreArquivo
            // 
            this.btnAbreArquivo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbreArquivo.Image = APP.BraneTo.MonitorNFe.Properties.Resources.smartfolder1616;
            this.btnAbreArquivo.Location = new System.Drawing.Point(597, 95);
            this.btnAbreArquivo.Name = "btnAbreArquivo";
            this.btnAbreArquivo.Size = new System.Drawing.Size(27, 24);
            this.btnAbreArquivo.TabIndex = 17;
            this.btnAbreArquivo.UseVisualStyleBackColor = true;
            this.btnAbreArquivo.Click += new System.EventHandler(this.btnAbreArquivo_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Arquivo XML a ser consultado:";
            // 
            // txbArqXml
            // 
            this.txbArqXml.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txbArqXml.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txbArqXml.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txbArqXml.Location = new System.Drawing.Point(12, 98);
            this.txbArqXml.Name = "txbArqXml";
            this.txbArqXml.Size = new System.Drawing.Size(579, 20);
            this.txbArqXml.TabIndex = 15;
            // 
            // rtbMsg
            // 
            this.rtbMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbMsg.BackColor = System.Drawing.Color.AliceBlue;
            this.rtbMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtbMsg.ForeColor = System.Drawing.SystemColors.ControlText;
            this.rtbMsg.Location = new System.Drawing.Point(12, 190);
            this.rtbMsg.Name = "rtbMsg";
            this.rtbMsg.ReadOnly = true;
            this.rtbMsg.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.rtbMsg.Size = new System.Drawing.Size(610, 259);
            this.rtbMsg.TabIndex = 23;
            this.rtbMsg.Text = "";
            // 
            // frmConsultaSituacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 453);
            this.Controls.Add(this.rtbMsg);
            this.Controls.Add(this.tsValida);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txbTipoArq);
            this.Controls.Add(this.btnAbreArquivo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txbArqXml);
            this.Name = "frmConsultaSituacao";
            this.Text = "frmConsultaSituacao";
            this.Load += new System.EventHandler(this.frmConsultaSituacao_Load);
            this.tsValida.ResumeLayout(false);
            this.tsValida.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
