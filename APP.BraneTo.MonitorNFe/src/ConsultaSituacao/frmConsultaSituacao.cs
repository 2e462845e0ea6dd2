/*
 * Lets the user pick an XML file, shows its detected type, sends a situation query for it to a web
 * service and renders the reply as indented, colored tags. btnAbreArquivo_Click fills the path and
 * type boxes. tsbConsulta_Click builds a query file in the temp folder, invokes the service and
 * keeps the raw reply in Retorno. For some replies it also checks the event sequence, then prints
 * the retConsSitNFe part through LeNoRetorno. tsbGeraRet_Click depends on that stored reply: it
 * writes it as a return file, places a renamed copy of the selected file next to it, and hands
 * both to Auxiliar.TrataRetornoConsultaNF.
 */
namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.ConsultaSituacao
{
    using APP.BraneTo.MonitorNFe.Forms.Base;
    using APP.BraneTo.MonitorNFe.Properties;
    using APP.Database.XMLDatabase;
    using APP.Framework.XMLLibrary;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public partial class frmConsultaSituacao : frmAPP
    {
        /// <summary>
        /// Current indentation prefix for LeNoRetorno. It grows by six spaces per nesting level and
        /// shrinks back after each child list, so it is empty again after a full render.
        /// </summary>
        private string Espace = string.Empty;
        /// <summary>
        /// Raw XML reply from the last query. It is reset at the start of each query and on any
        /// query failure, and tsbGeraRet_Click refuses to run while it is empty.
        /// </summary>
        private string Retorno = string.Empty;
        /// <summary>
        /// TipoArquivoXML stores its result in RetornoTipArq, which is read right after the call.
        /// </summary>
        ValidaXML ValidarXML = new ValidaXML();

        public frmConsultaSituacao()
        {
            this.InitializeComponent();
        }

        private void btnAbreArquivo_Click(object sender, EventArgs e)
        {
            // Clearing FileName stops the designer default name from being offered in the dialog.
            this.ofdXML.FileName = "";
            this.ofdXML.RestoreDirectory = true;
            this.ofdXML.Filter = "Arquivos XML|*.xml";
            if (this.ofdXML.ShowDialog() == DialogResult.OK)
            {
                this.txbArqXml.Text = this.ofdXML.FileName;
                this.ValidarXML.TipoArquivoXML(this.txbArqXml.Text);
                this.txbTipoArq.Text = this.ValidarXML.RetornoTipArq;
            }
            // Runs even when the dialog is cancelled, so the old result disappears from view while
            // Retorno still holds it.
            this.rtbMsg.Text = "";
        }

        private void frmConsultaSituacao_Load(object sender, EventArgs e)
        {
            base.SetTitle("Consulta Situação de Nota Fiscal Eletrônica");
        }

        /// <summary>
        /// Elements at this level are written as tags, with names in navy italic; text nodes,
        /// comments and whitespace are skipped.
        /// </summary>
        private void LeNoRetorno(XmlNodeList xmlNodeList)
        {
            foreach (XmlNode node in xmlNodeList)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement xe = (XmlElement)node;
                    Font F = new Font("Tahoma", (float)8, FontStyle.Italic);
                    this.rtbMsg.SelectionFont = F;
                    this.rtbMsg.SelectionColor = Color.Navy;
                    this.rtbMsg.AppendText(this.Espace + "<" + xe.Name + ">");
                    // A leaf has exactly one text child and prints on one line, e.g.
                    // <xMotivo>texto</xMotivo>. Any other element prints its open tag, then its
                    // children six spaces deeper, then its close tag at the original indent. An
                    // empty element takes the else branch and prints open and close tags on
                    // separate lines.
                    if ((node.ChildNodes.Count == 1) && (node.FirstChild.NodeType == XmlNodeType.Text))
                    {
                        F = new Font("Tahoma", (float)8, FontStyle.Bold);
                        this.rtbMsg.SelectionFont = F;
                        this.rtbMsg.SelectionColor = Color.Red;
                        this.rtbMsg.AppendText(node.InnerText);
                        F = new Font("Tahoma", (float)8, FontStyle.Italic);
                        this.rtbMsg.SelectionFont = F;
                        this.rtbMsg.SelectionColor = Color.Navy;
                        this.rtbMsg.AppendText("</" + xe.Name + ">" + Environment.NewLine);
                    }
                    else
                    {
                        this.rtbMsg.AppendText(Environment.NewLine);
                        this.Espace = this.Espace + "      ";
                        this.LeNoRetorno(node.ChildNodes);
                        // The recursive call hands back the prefix it received, so the six
                        // characters added above are always there to remove; the guard only keeps
                        // Remove from throwing on an empty prefix.
                        if (this.Espace.Length > 0)
                        {
                            this.Espace = this.Espace.Remove(0, 6);
                        }
                        F = new Font("Tahoma", (float)8, FontStyle.Italic);
                        this.rtbMsg.SelectionFont = F;
                        this.rtbMsg.SelectionColor = Color.Navy;
                        this.rtbMsg.AppendText(this.Espace + "</" + xe.Name + ">" + Environment.NewLine);
                    }
                }
            }
        }

        private void tsbConsulta_Click(object sender, EventArgs e)
        {
            // Resetting both display and stored reply keeps a failed query from leaving a stale
            // reply for tsbGeraRet_Click.
            this.rtbMsg.Text = "";
            this.Retorno = "";
            // Only an empty path is rejected here; whether the file exists is not checked at this
            // point.
            if (this.txbArqXml.Text == "")
            {
                this.rtbMsg.Text = "Arquivo não encontrado.";
            }
            else
            {
                try
                {
                    // NfeConsultaNF fills servico and cabecMsg by reference, and they are passed
                    // on unchanged to Invocar.
                    WSOperacoes ws = WSOperacoesFact.CriaWsOperacoes();
                    object servico = null;
                    object cabecMsg = null;
                    InvocaWebMetodo invocaWebMetodo = WSOperacoesFact.CriaInvocaWebMetodo();
                    ws.NfeConsultaNF(ref servico, ref cabecMsg);
                    // The request is written to the temp folder under a name taken from the
                    // selected path, not over the selected file itself.
                    string ConsNFArqEmpresa = System.IO.Path.GetTempPath() + OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, string.Empty);
                    Auxiliar auxiliar = new Auxiliar();
                    auxiliar.MontaConsultaNF(this.txbArqXml.Text, ConsNFArqEmpresa, false);
                    XmlDocument xmld = new XmlDocument();
                    this.Retorno = invocaWebMetodo.Invocar(this,ConfiguracaoEmpresa.VersaoConsulta,servico,cabecMsg, ConfiguracaoEmpresa.MetodoConsultaNF, ConsNFArqEmpresa);
                    XmlDocument xmlRetorno = new XmlDocument();
                    xmlRetorno.LoadXml(this.Retorno);
                    // The check runs only when the reply has procEventoNFe and its first tpEvento
                    // is none of the four listed codes. It saves the reply and a copy of the
                    // selected file into PastaBackupEnvio, reloads that copy to read the sent
                    // tpEvento and nSeqEvento, then throws if any returned event of the same type
                    // has a higher sequence. Example: a sent nSeqEvento of 1 against a returned 2
                    // of the same type throws. A non-numeric sequence makes ToInt32 throw, which
                    // the outer catch also reports.
                    XmlNodeList evento = xmlRetorno.GetElementsByTagName("procEventoNFe");
                    if ((evento.Count > 0) && ((((xmlRetorno.GetElementsByTagName("tpEvento")[0].InnerText != "210200") 
                                        && (xmlRetorno.GetElementsByTagName("tpEvento")[0].InnerText != "210210")) 
                                        && (xmlRetorno.GetElementsByTagName("tpEvento")[0].InnerText != "210220")) 
                                        && (xmlRetorno.GetElementsByTagName("tpEvento")[0].InnerText != "210240")))
                    {
                        string _ArqRetNFe = OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, "");
                        _ArqRetNFe = ConfiguracaoEmpresa.PastaRetorno + @"\" + _ArqRetNFe + ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML";
                        OperacoesArquivo.CriaArquivo(_ArqRetNFe, this.Retorno);
                        OperacoesArquivo.Move(_ArqRetNFe, @ConfiguracaoEmpresa.PastaBackupEnvio + @"\");
                        string _ArqEnvNFe = ConfiguracaoEmpresa.PastaBackupEnvio + @"\" + OperacoesArquivo.ExtraiNomeArq(_ArqRetNFe, "");
                        OperacoesArquivo.Copia(this.txbArqXml.Text, System.IO.Path.GetTempPath());
                        OperacoesArquivo.Renomeia(System.IO.Path.GetTempPath() + OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, ""), OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, "") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML");
                        OperacoesArquivo.Move(System.IO.Path.GetTempPath() + OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, "") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", @ConfiguracaoEmpresa.PastaBackupEnvio + @"\");
                        // The backup path is derived from the return file name and must name the
                        // copy moved just above, or Load fails.
                        string _ArqEnvEvent = OperacoesArquivo.ExtraiNomeArq(_ArqEnvNFe, ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML") + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML";
                        _ArqEnvEvent = ConfiguracaoEmpresa.PastaBackupEnvio + @"\" + _ArqEnvEvent;
                        XmlDocument _ArqEnvEventoXML = new XmlDocument();
                        _ArqEnvEventoXML.Load(_ArqEnvEvent);
                        string _tpEventoEnv = _ArqEnvEventoXML.GetElementsByTagName("tpEvento")[0].InnerText;
                        string _nSeqEvento = _ArqEnvEventoXML.GetElementsByTagName("nSeqEvento")[0].InnerText;
                        foreach (XmlElement elem in evento)
                        {
                            XmlNodeList retorno = elem.GetElementsByTagName("retEvento");
                            string tpEvento = elem.GetElementsByTagName("tpEvento")[0].InnerText;
                            string nSeqEvento = elem.GetElementsByTagName("nSeqEvento")[0].InnerText;
                            if ((tpEvento == _tpEventoEnv) && (System.Convert.ToInt32(_nSeqEvento) < System.Convert.ToInt32(nSeqEvento)))
                            {
                                throw new Exception("Está sendo utilizado o envento incorreto para consulta." + Environment.NewLine + "Verifique o XML selecionado." + Environment.NewLine);
                            }
                        }
                    }
                    try
                    {
                        xmld.LoadXml(this.Retorno);
                    }
                    catch
                    {
                        throw new Exception("Problemas ao utilizar o webservice de consulta situação da nota." + Environment.NewLine + "É possível que o método esteja indisponível no momento, tente mais tarde." + Environment.NewLine);
                    }
                    // A reply without a retConsSitNFe element leaves the display empty and raises
                    // no error.
                    this.LeNoRetorno(xmld.GetElementsByTagName("retConsSitNFe"));
                }
                catch (Exception erro)
                {
                    // Clearing Retorno here blocks tsbGeraRet_Click from using a reply that failed
                    // to parse or was rejected by the event check.
                    this.Retorno = string.Empty;
                    this.rtbMsg.Text = erro.Message;
                }
            }
        }

        private void tsbGeraRet_Click(object sender, EventArgs e)
        {
            try
            {
                Auxiliar auxiliar = new Auxiliar();
                string _TipoArq = string.Empty;
                // Enforces call order: a query must have succeeded since the last reset.
                if (string.IsNullOrEmpty(this.Retorno))
                {
                    throw new Exception("Nenhum retorno de consulta disponível. Execute a consulta antes de gerar o retorno.");
                }
                // The first suffix that matches, in this order, wins, and _TipoArq stays empty if
                // none does. Only the path is uppercased, so a configured suffix with lowercase
                // letters can never match.
                if (this.txbArqXml.Text.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML"))
                {
                    _TipoArq = ConfiguracaoEmpresa.EXT_CONSNFE + ".XML";
                }
                else if (this.txbArqXml.Text.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDCAN + ".XML"))
                {
                    _TipoArq = ConfiguracaoEmpresa.EXT_PEDCAN + ".XML";
                }
                else if (this.txbArqXml.Text.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML"))
                {
                    _TipoArq = ConfiguracaoEmpresa.EXT_EMISSAO + ".XML";
                }
                else if (this.txbArqXml.Text.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML"))
                {
                    _TipoArq = ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML";
                }

                /* Cria arquivo de retorno no PastaRetorno e move para PastaEnviadoProcessamento */
                string _ArqRetNFe = OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, _TipoArq);
                _ArqRetNFe = ConfiguracaoEmpresa.PastaRetorno + @"\" + _ArqRetNFe + ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML";
                OperacoesArquivo.CriaArquivo(_ArqRetNFe, this.Retorno);
                OperacoesArquivo.Move(_ArqRetNFe, ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\");

                /* Copia o arquivo selecionado na pasta EnviadoProcessamento com nome que o sistema reconhece quando ler no diretório */
                string _ArqEnvNFe = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(_ArqRetNFe, "");
                // The copy passes through the temp folder so it can be renamed before reaching
                // PastaEnviadoProcessamento. The name given to Renomeia and the path moved next
                // are built the same way and must stay in step.
                OperacoesArquivo.Copia(this.txbArqXml.Text, System.IO.Path.GetTempPath());
                OperacoesArquivo.Renomeia(System.IO.Path.GetTempPath() + OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, ""),
                    OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, _TipoArq) + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML");
                OperacoesArquivo.Move(System.IO.Path.GetTempPath() + OperacoesArquivo.ExtraiNomeArq(this.txbArqXml.Text, _TipoArq) + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML",
                    ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\");

                // Gets the return file's path in PastaEnviadoProcessamento, so it must run after
                // both moves have placed their files there.
                auxiliar.TrataRetornoConsultaNF(_ArqEnvNFe, true);
                MessageBox.Show("Retorno gerado com sucesso", "Consulta NF-e", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception erro)
            {
                // Retorno is kept on failure, so generation can be retried without querying again.
                this.rtbMsg.Text = "Problemas ao gerar o retorno: " + erro.Message;
            }
        }
    }
}
