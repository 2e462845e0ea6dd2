// Base dos substitutos (stand-ins) dos serviços web do fabricante do programa (armazenamento dos XML, permissão de
// update), que não podem ser alcançados daqui: SOAP 1.1 em http://tempuri.org/, métodos que devolvem um bool.
// Cada um atende no endereço do substituto da SEFAZ (Sefaz.Outros) os pedidos dos seus métodos.
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public abstract class ServicoFabricante
    {
        protected static readonly XNamespace Tempuri = "http://tempuri.org/";
        private readonly string[] metodos;

        protected ServicoFabricante(params string[] metodos)
        {
            this.metodos = metodos;
        }

        /// <summary>Decide o pedido (o elemento do método no corpo SOAP) e devolve o resultado do método.</summary>
        protected abstract bool Atende(string metodo, XElement chamada);

        public string Responde(HttpListenerRequest pedido, string corpo)
        {
            string metodo = (pedido.Headers["SOAPAction"] ?? string.Empty).Trim('"').Replace(Tempuri.NamespaceName, string.Empty);
            if (!this.metodos.Contains(metodo))
                return null;

            XDocument envelope = XDocument.Parse(corpo);
            XNamespace soap = envelope.Root.Name.Namespace;
            bool resultado = this.Atende(metodo, envelope.Root.Element(soap + "Body").Element(Tempuri + metodo));
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                    new XElement(soap + "Body", new XElement(Tempuri + (metodo + "Response"),
                        new XElement(Tempuri + (metodo + "Result"), resultado ? "true" : "false"))))).ToString();
        }
    }
}
