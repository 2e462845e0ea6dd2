/*
 * Splits one XML document holding several det item elements into separate files, one per item,
 * saved in the source folder as SAT-1.xml, SAT-2.xml and so on. The folder button puts the chosen
 * path in the text box. The split button reads the items from one loaded copy. For each item it
 * loads a fresh copy with every det removed, inserts that item as the only det before total, and
 * overwrites vNF, vProd and vpag with the item's vProd. Every load re-reads the path in the text
 * box.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using APP.Framework.XMLLibrary;
using APP.Database.XMLDatabase;
using APP.BraneTo.MonitorNFe.Forms.Base;

namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT
{
    public partial class frmSeparaSAT : frmAPP
    {
        public frmSeparaSAT()
        {
            InitializeComponent();

        }

        private void btnAbreArquivo_Click(object sender, EventArgs e)
        {
            
            ofdXML.FileName = "";
            ofdXML.RestoreDirectory = true;
            ofdXML.Filter = "Arquivos XML|*.xml";
            if (ofdXML.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBox_arqxml.Text = ofdXML.FileName;
            }


        }

        private void tsbSepara_Click(object sender, EventArgs e)
        {
            if (textBox_arqxml.Text.Trim().Equals(""))
            {
                MessageBox.Show("Não foi selecionado o arquivo para ser separado!", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Output number of the current item, raised once per item, so item n is written to
            // SAT-n.xml, overwriting any file of that name.
            int cont = 1;
            foreach (XmlNode item in retornaItens())
            {
                DadosProduto produto = new DadosProduto();
                
                XmlElement itemXML = (XmlElement)item;
                // If an item has several prod elements, the last one's vProd is kept, as text.
                foreach (object node in itemXML.GetElementsByTagName("prod"))
                {
                    XmlElement noParticular = (XmlElement)node;
                    produto.valor = noParticular.GetElementsByTagName("vProd")[0].InnerText;
                }

                // A fresh copy is loaded for each item because the det inserted below stays in the
                // document, and reusing one copy would pile up items.
                XmlDocument documentoXML = removeNoItens();
                
                foreach (object node in documentoXML.GetElementsByTagName("infNFe"))
                {
                    XmlElement noParticular = (XmlElement)node;
                    XmlElement det = documentoXML.CreateElement("det", noParticular.NamespaceURI);
                    
                    // Each output file numbers its single item 1.
                    det.SetAttribute("nItem", "1");
                    // Only prod and imposto are copied; any other children of the original det are
                    // dropped.
                    det.InnerXml = itemXML["prod"].OuterXml + itemXML["imposto"].OuterXml;

                    noParticular.InsertBefore(det, noParticular["total"]);
                    
                    foreach (object no in noParticular.GetElementsByTagName("total"))
                    {
                        foreach (object node2 in ((XmlElement)no).GetElementsByTagName("ICMSTot"))
                        {
                            XmlElement noParticular2 = (XmlElement)node2;
                            noParticular2.GetElementsByTagName("vNF")[0].InnerText = produto.valor;
                            noParticular2.GetElementsByTagName("vProd")[0].InnerText = produto.valor;
                        }
                    }

                    foreach (object nodePag in noParticular.GetElementsByTagName("pag"))
                    {
                        XmlElement noParticular2 = (XmlElement)nodePag;
                        // Only vpag gets commas turned into dots, so "10,50" becomes "10.50"; vNF
                        // and vProd keep the text as read.
                        noParticular2.GetElementsByTagName("vpag")[0].InnerText = produto.valor.Replace(",",".");
                    }

                    string filename = OperacoesArquivo.ExtrairDiretorio(textBox_arqxml.Text) + "\\" + "SAT-" + cont + ".xml";
                    documentoXML.Save(filename);
                }
                
                cont++;
            }
            MessageBox.Show("Arquivos gerados em "+OperacoesArquivo.ExtrairDiretorio(textBox_arqxml.Text), "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private XmlDocument removeNoItens()
        {
            XmlDocument documentoXML = carregaXML();
            XmlNodeList elements = documentoXML.GetElementsByTagName("det");
            
            // The list is live, so removing element 0 shrinks it and the loop ends once no det
            // remains.
            while (elements.Count > 0)
            {
                XmlNode element = elements[0];
                element.ParentNode.RemoveChild(element);
            }
            return documentoXML;
        }

        /// <summary>
        /// The list belongs to its own loaded document, so the removals done per item in
        /// removeNoItens don't change it.
        /// </summary>
        private XmlNodeList retornaItens()
        {
            XmlDocument documentoXML = carregaXML();
            XmlNodeList elements = documentoXML.GetElementsByTagName("det");


            return elements;
        }

        private XmlDocument carregaXML()
        {
            XmlDocument documentoXML = new XmlDocument();

            documentoXML.Load(textBox_arqxml.Text);
            return documentoXML;
        }
    }
}
