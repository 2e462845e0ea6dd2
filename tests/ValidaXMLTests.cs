/*
 * Writes small XML files into the sample company folder and runs ValidaXML on them, checking the
 * return code, the error text and the detected file type. A consSitNFe 3.10 query is checked
 * against its schema, and an ABRASF NFS-e batch is recognized but gets no schema check. A
 * truncated file fails outright.
 */
using System.IO;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class ValidaXMLTests
    {
        /// <summary>
        /// The access key is placed at {0}, so the query cases differ only in chNFe.
        /// </summary>
        private const string Consulta = "<consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chNFe>{0}</chNFe></consSitNFe>";

        /// <summary>
        /// The 44-digit key passes with Retorno 0 and empty text. The four-digit "3514" fails with
        /// Retorno 1 and a message naming chNFe.
        /// </summary>
        [Theory]
        [InlineData(Consulta, "35141211222333000181550010000001231123456789", 0, "", "Consulta da situação da NF-e")]
        [InlineData(Consulta, "3514", 1, "chNFe", "Consulta da situação da NF-e")]
        [InlineData("<EnviarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">{0}</EnviarLoteRpsEnvio>", "x", 0, "", "Arquivo XML sem validação de schema (EnviarLoteRpsEnvio)")]
        public void Validar_ConfereAsMensagensDaNFeContraOSchemaDaVersao(string modelo, string valor, int retorno, string erro, string tipo)
        {
            string arquivo = Path.Combine(EmpresaExemplo.Carrega(), "pedido.xml");
            File.WriteAllText(arquivo, string.Format(modelo, valor));
            ValidaXML validador = new ValidaXML();

            validador.Validar(arquivo);
            validador.TipoArquivoXML(arquivo);

            Assert.Equal(retorno, validador.Retorno);
            Assert.Contains(erro, validador.RetornoString);
            // Retorno 0 and an empty RetornoString must occur together, and a failure must always
            // carry text.
            Assert.Equal(retorno == 0, validador.RetornoString == string.Empty);
            Assert.Equal(tipo, validador.RetornoTipArq);
        }

        [Fact]
        public void Validar_ArquivoQueNaoEXml_Falha()
        {
            string arquivo = Path.Combine(EmpresaExemplo.Carrega(), "pedido.xml");
            // The content is an unclosed start tag, so the file cannot be parsed at all.
            File.WriteAllText(arquivo, "<consSitNFe");
            ValidaXML validador = new ValidaXML();

            validador.Validar(arquivo);

            Assert.Equal(1, validador.Retorno);
            Assert.NotEmpty(validador.RetornoString);
        }
    }
}
