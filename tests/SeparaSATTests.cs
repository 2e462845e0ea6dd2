/*
 * Drives the Separa SAT form through the main window's menu and checks how it splits a SAT XML
 * with several items into one file per item. Each output file must keep a single item, renumbered
 * as item 1. That item's value must become the product total, the note total and the payment
 * value. A second case clicks the button with no file chosen and expects only a warning.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class SeparaSATTests
    {
        /// <summary>
        /// This is a model 59 sale with three det items of 10.50, 20.00 and 7.25. Their sum, 37.75,
        /// appears in ICMSTot vProd, vNF and pag vpag, and each output must replace it with its own
        /// item's value.
        /// </summary>
        private const string XmlSat =
            "<NFe><infNFe versao=\"3.10\"><ide><mod>59</mod></ide><emit><CNPJ>11222333000181</CNPJ></emit>" +
            "<det nItem=\"1\"><prod><cProd>A</cProd><vProd>10.50</vProd></prod><imposto><vTotTrib>1</vTotTrib></imposto></det>" +
            "<det nItem=\"2\"><prod><cProd>B</cProd><vProd>20.00</vProd></prod><imposto><vTotTrib>2</vTotTrib></imposto></det>" +
            "<det nItem=\"3\"><prod><cProd>C</cProd><vProd>7.25</vProd></prod><imposto><vTotTrib>3</vTotTrib></imposto></det>" +
            "<total><ICMSTot><vProd>37.75</vProd><vNF>37.75</vNF></ICMSTot></total>" +
            "<pag><tpag>01</tpag><vpag>37.75</vpag></pag></infNFe></NFe>";

        [Fact]
        public void SeparaSAT_PeloMenu_GeraUmArquivoPorItemComSeuTotal()
        {
            string pasta = EmpresaExemplo.CriaPasta("");
            string arquivo = Path.Combine(pasta, "venda.xml");
            File.WriteAllText(arquivo, XmlSat);

            // Roda runs the form code and returns the messages shown during the run, which the
            // asserts below search.
            var mensagens = FormularioTeste.Roda(() =>
            {
                using (var principal = new mdipPrincipal())
                {
                    frmSeparaSAT separa = FormularioTeste.AbrePeloMenu<frmSeparaSAT>(principal, "Separa SAT");
                    // The form opened from the menu must keep a reference to the same main window
                    // that opened it.
                    Assert.Same(principal, separa.mdipPrincipal);
                    FormularioTeste.Campo<TextBox>(separa, "textBox_arqxml").Text = arquivo;
                    FormularioTeste.Campo<ToolStripButton>(separa, "tsbSepara").PerformClick();
                }
            });

            Assert.Contains(mensagens, m => m.Contains("Arquivos gerados em"));
            string[] valores = { "10.50", "20.00", "7.25" };
            // Output files are numbered from 1 in item order, in the input's folder: SAT-1 holds
            // 10.50, SAT-2 holds 20.00 and SAT-3 holds 7.25.
            for (int i = 0; i < 3; i++)
            {
                var doc = new XmlDocument();
                doc.Load(Path.Combine(pasta, "SAT-" + (i + 1) + ".xml"));
                XmlNodeList dets = doc.GetElementsByTagName("det");
                Assert.Equal(1, dets.Count);
                Assert.Equal("1", ((XmlElement)dets[0]).GetAttribute("nItem"));
                Assert.Equal(valores[i], dets[0]["prod"]["vProd"].InnerText);
                // The kept det must come right after emit, which is where the first item sat in
                // the source.
                Assert.Equal("emit", dets[0].PreviousSibling.Name);
                Assert.Equal(valores[i], doc.SelectSingleNode("//ICMSTot/vNF").InnerText);
                Assert.Equal(valores[i], doc.SelectSingleNode("//ICMSTot/vProd").InnerText);
                Assert.Equal(valores[i], doc.SelectSingleNode("//pag/vpag").InnerText);
            }
            // Three items give exactly three files, so no SAT-4 may appear.
            Assert.False(File.Exists(Path.Combine(pasta, "SAT-4.xml")));
        }

        [Fact]
        public void SeparaSAT_SemArquivo_AvisaENaoGeraNada()
        {
            string pasta = EmpresaExemplo.CriaPasta("");

            var mensagens = FormularioTeste.Roda(() =>
            {
                using (var principal = new mdipPrincipal())
                {
                    frmSeparaSAT separa = FormularioTeste.AbrePeloMenu<frmSeparaSAT>(principal, "Separa SAT");
                    FormularioTeste.Campo<ToolStripButton>(separa, "tsbSepara").PerformClick();
                }
            });

            // Without a file the form only warns, and the folder gets no SAT-*.xml files.
            Assert.Contains(mensagens, m => m.Contains("Não foi selecionado o arquivo para ser separado!"));
            Assert.Empty(Directory.GetFiles(pasta, "SAT-*.xml"));
        }
    }
}
