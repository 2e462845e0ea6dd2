/*
 * Drives the main window end to end and checks where a dropped file ends up. LargaEmEnvio writes
 * the test certificate's subject into the company register, opens mdipPrincipal, writes the file
 * into the Envio folder, and pumps window messages until the expected output path exists. The
 * signing test then verifies the XML signature against the company certificate. The schema test
 * adds unknown elements after infNFe, then checks the error folder and the return file filed under
 * today's date.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using APP.Database.XMLDatabase;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>O monitor que a janela principal inicia: o arquivo largado em Envio é assinado ou registrado com a falha de schema.</summary>
    [Collection("Estado global")]
    public class MonitorTests
    {
        /// <summary>
        /// Prepara a pasta do programa como Program.Main (empresa sem código, certificado de teste no cadastro),
        /// abre a janela principal, larga o arquivo em Envio e espera, com a janela aberta, até que exista o arquivo esperado.
        /// </summary>
        private static void LargaEmEnvio(string nome, string conteudo, Func<string> esperado)
        {
            string pasta = EmpresaExemplo.CriaPasta("");
            using (CertificadoNaLoja certificado = new CertificadoNaLoja())
            {
                string cadastro = Path.Combine(pasta, "APPNF-e_emp.xml");
                // Rewrites the register in place so that its empty Certificado element holds the
                // subject of the certificate just placed in the store. The replace only matches an
                // element written empty, as EmpresaExemplo leaves it.
                File.WriteAllText(cadastro, File.ReadAllText(cadastro).Replace("<Certificado></Certificado>", "<Certificado>" + certificado.Assunto + "</Certificado>"));
                FormularioTeste.Roda(() =>
                {
                    using (var principal = new mdipPrincipal())
                    {
                        FormularioTeste.Mostra(principal);
                        // Written only after the window is shown, and while the using block keeps
                        // it open, so the monitor the window starts is already running when the
                        // file appears.
                        File.WriteAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnvio, nome), conteudo);
                        Stopwatch relogio = Stopwatch.StartNew();
                        // esperado is called again on every pass, so a test's lambda can capture
                        // the path as a side effect. DoEvents keeps the window's messages flowing
                        // while the thread polls every 100 ms. After 20 seconds the loop ends
                        // without throwing, and the asserts report the missing file.
                        while (!File.Exists(esperado()) && relogio.Elapsed < TimeSpan.FromSeconds(20))
                        {
                            Application.DoEvents();
                            Thread.Sleep(100);
                        }
                    }
                });
            }
        }

        [Fact]
        public void ArquivoEmEnvio_AssinadoComOCertificadoDaEmpresaEmAssinados()
        {
            string assinado = null;
            // The lambda assigns assinado as a side effect, so the path is set on the wait loop's
            // first call and is ready for Load below.
            LargaEmEnvio("123_EMISSAO.XML", EmpresaExemplo.NFe(123), () => assinado = Path.Combine(ConfiguracaoEmpresa.PastaAssinados, "123_EMISSAO.XML"));

            Assert.False(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnvio, "123_EMISSAO.XML")));
            // PreserveWhitespace keeps the text exactly as the monitor wrote it. The digest is
            // checked over the signed element's text, so reformatting it would make CheckSignature
            // fail.
            XmlDocument documento = new XmlDocument { PreserveWhitespace = true };
            documento.Load(assinado);
            SignedXml assinatura = new SignedXml(documento);
            assinatura.LoadXml((XmlElement)documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // The signature must carry exactly one reference, pointing at the id made of NFe plus
            // the key for number 123. With zero or several references the expression yields null
            // and the Equal fails.
            Assert.Equal("#NFe" + EmpresaExemplo.Chave(123), assinatura.SignedInfo.References.Count == 1 ? ((Reference)assinatura.SignedInfo.References[0]).Uri : null);
            // Passing true checks only the signature value against the certificate's key and skips
            // chain validation, which a test certificate would not pass.
            Assert.True(assinatura.CheckSignature(Empresa.X509Certificado, true));
        }

        [Fact]
        public void ArquivoForaDoSchema_VaiParaErroSchemaComORetornoDaFalha()
        {
            // Three unknown sibling elements after infNFe break the note's schema, so validation
            // fails instead of signing.
            string nfe = EmpresaExemplo.NFe(124).Replace("</infNFe>", "</infNFe><a/><b/><c/>");
            LargaEmEnvio("124_EMISSAO.XML", nfe, () => Path.Combine(ConfiguracaoEmpresa.PastaErroSchema, "124_EMISSAO.XML"));

            Assert.False(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnvio, "124_EMISSAO.XML")));
            // The return file sits in a subfolder named by today's date as yyyy-MM-dd, under the
            // RETEMISSAO name that the monitor derives from 124_EMISSAO.
            string retorno = File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"), "124_RETEMISSAO.XML"));
            Assert.Contains("<chNFe>" + EmpresaExemplo.Chave(124) + "</chNFe>", retorno);
            Assert.Contains("<cStat>225</cStat>", retorno);
            Assert.Contains("Falha no schema XML da NFe: Arquivo não validado", retorno);
        }
    }
}
