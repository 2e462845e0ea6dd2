// Substituto (stand-in) do serviço web de armazenamento dos XML autorizados, o servidor do fabricante
// (ServiceNFe: APPXML_Armazena e APPXML_ArmazenaModelo2, SOAP 1.1 em http://tempuri.org/), que não pode ser
// alcançado daqui. Atende no endereço do substituto da SEFAZ (Sefaz.Outros). Guarda cada documento recebido,
// por empresa e chave, e responde se pôde guardá-lo: recusa (false) o pedido sem usuário ou empresa e o
// documento que não é o XML de distribuição do método chamado (modelo 1: nfeProc/proc* com o protocolo da
// SEFAZ, nProt, e a chave; modelo 2: procIntegracaoFiscal com ChaveDocto e ArquivoDist).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public class Armazenamento : ServicoFabricante
    {
        /// <summary>Os documentos guardados, por empresa e chave.</summary>
        public readonly Dictionary<int, Dictionary<string, XElement>> Guardados = new Dictionary<int, Dictionary<string, XElement>>();

        public Armazenamento() : base("APPXML_Armazena", "APPXML_ArmazenaModelo2")
        {
        }

        protected override bool Atende(string metodo, XElement chamada)
        {
            int empresa;
            int.TryParse((string)chamada.Element(Tempuri + "empresa"), out empresa);
            XElement xml = chamada.Element(Tempuri + "xml");
            XElement documento = xml == null ? null : xml.Elements().FirstOrDefault();
            string chave = metodo == "APPXML_Armazena" ? ChaveModelo1(documento) : ChaveModelo2(documento);
            if (string.IsNullOrEmpty((string)chamada.Element(Tempuri + "usuario")) || empresa <= 0 || string.IsNullOrEmpty(chave))
                return false;

            if (!this.Guardados.ContainsKey(empresa))
                this.Guardados[empresa] = new Dictionary<string, XElement>();
            this.Guardados[empresa][chave] = documento;
            return true;
        }

        /// <summary>A chave do documento de distribuição com o protocolo da SEFAZ (a da nota ou do evento; o Id na inutilização), ou null.</summary>
        private static string ChaveModelo1(XElement documento)
        {
            if (documento == null || !(documento.Name.LocalName == "nfeProc" || documento.Name.LocalName.StartsWith("proc")))
                return null;
            XElement protocolo = documento.Elements().FirstOrDefault(e => e.Descendants().Any(d => d.Name.LocalName == "nProt"));
            if (protocolo == null)
                return null;
            XElement chave = protocolo.Descendants().FirstOrDefault(d => d.Name.LocalName == "chNFe");
            XElement inutilizacao = protocolo.Descendants().FirstOrDefault(d => d.Name.LocalName == "infInut");
            return chave != null ? chave.Value : inutilizacao != null ? (string)inutilizacao.Attribute("Id") : null;
        }

        private static string ChaveModelo2(XElement documento)
        {
            if (documento == null || documento.Name.LocalName != "procIntegracaoFiscal" || !documento.Elements("ArquivoDist").Any(a => a.HasElements || a.Value.Trim() != string.Empty))
                return null;
            return (string)documento.Element("ChaveDocto");
        }
    }
}
