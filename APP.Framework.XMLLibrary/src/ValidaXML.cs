/*
 * Each method loads the file with XmlDocument to read its root element. The results are reported
 * through the three properties rather than as return values. Validar resets Retorno and
 * RetornoString on every call, so they describe only the last file validated.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Identifica o tipo de um arquivo XML pelo seu elemento raiz e valida os arquivos da NF-e contra o
    /// schema da versão configurada (ConfiguracaoEmpresa.PastaSchemaVersao\nfe.xsd).
    /// Retorno: 0 válido (ou sem schema), 1 inválido; RetornoString traz os erros.
    /// </summary>
    public class ValidaXML
    {
        private const string NamespaceNFe = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// The keys are root local names, and they count only when the root is in the NF-e
        /// namespace.
        /// </summary>
        private static readonly Dictionary<string, string> Tipos = new Dictionary<string, string>
        {
            { "NFe", "Nota Fiscal Eletrônica" },
            { "enviNFe", "Lote de NF-e" },
            { "consReciNFe", "Consulta do recibo do lote de NF-e" },
            { "consSitNFe", "Consulta da situação da NF-e" },
            { "consStatServ", "Consulta do status do serviço" },
            { "inutNFe", "Inutilização de numeração da NF-e" },
            { "envEvento", "Evento da NF-e" },
            { "consNFeDest", "Consulta das NF-e destinadas" },
            { "downloadNFe", "Download da NF-e" }
        };

        public int Retorno { get; private set; }
        public string RetornoString { get; private set; }
        public string RetornoTipArq { get; private set; }

        public void TipoArquivoXML(string arquivo)
        {
            XmlDocument documento = new XmlDocument();
            documento.Load(arquivo);
            XmlElement raiz = documento.DocumentElement;
            string descricao;
            // For example, an enviNFe root in the NF-e namespace gives "Lote de NF-e", while an
            // unknown root "foo" gives the no-validation text ending in "(foo)".
            this.RetornoTipArq = raiz.NamespaceURI == NamespaceNFe && Tipos.TryGetValue(raiz.LocalName, out descricao)
                ? descricao : "Arquivo XML sem validação de schema (" + raiz.LocalName + ")";
        }

        public void Validar(string arquivo)
        {
            this.Retorno = 0;
            this.RetornoString = string.Empty;
            try
            {
                XmlDocument documento = new XmlDocument();
                documento.Load(arquivo);
                // Files outside the NF-e namespace leave Retorno at 0 and RetornoString empty.
                if (documento.DocumentElement.NamespaceURI != NamespaceNFe)
                    return;

                XmlReaderSettings configuracao = new XmlReaderSettings();
                configuracao.ValidationType = ValidationType.Schema;
                // The schema is loaded here, so a missing or unreadable nfe.xsd lands in the catch
                // with Retorno 1.
                configuracao.Schemas.Add(NamespaceNFe, ConfiguracaoEmpresa.PastaSchemaVersao + @"\nfe.xsd");
                configuracao.ValidationEventHandler += this.RegistraErro;
                using (XmlReader leitor = XmlReader.Create(arquivo, configuracao))
                {
                    // Reading to the end is what drives the validation. Each problem goes to
                    // RegistraErro instead of stopping the read.
                    while (leitor.Read()) { }
                }
            }
            catch (Exception ex)
            {
                this.Retorno = 1;
                // No line break is added after an exception message, unlike the messages from
                // RegistraErro.
                this.RetornoString += ex.Message;
            }
        }

        private void RegistraErro(object sender, ValidationEventArgs e)
        {
            this.Retorno = 1;
            // Every reported message sets Retorno to 1 and is appended on its own line.
            this.RetornoString += e.Message + Environment.NewLine;
        }
    }
}
