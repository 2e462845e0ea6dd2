// Substituto (stand-in) do web service do fabricante do SAT que assina o CNPJ do aplicativo comercial
// (ServiceSAT.ServiceSat.Assina, que OperacoesSAT.Assinatura chama), servidor do fabricante que não pode ser
// alcançado daqui. Atende no endereço do substituto da SEFAZ (Sefaz.Outros) a operação SOAP Assina
// (http://tempuri.org/): devolve a assinatura RSA-SHA256, em base64, de cnpjSoftwareHouse + cnpjContribuinte
// com a sua própria chave (RSA de 2048 bits, criada ao iniciar), no formato do signAC do SAT (344 caracteres).
// Recusa com um SOAP Fault o CNPJ que não tem 14 dígitos com os dígitos verificadores certos.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public class AssinaturaSat
    {
        private static readonly XNamespace Tempuri = "http://tempuri.org/";
        private readonly RSA chave = new RSACryptoServiceProvider(2048);

        /// <summary>A resposta SOAP ao pedido Assina, ou null se o pedido não é deste serviço.</summary>
        public string Responde(HttpListenerRequest pedido, string corpo)
        {
            if ((pedido.Headers["SOAPAction"] ?? string.Empty).Trim('"') != Tempuri.NamespaceName + "Assina")
                return null;
            XDocument envelope = XDocument.Parse(corpo);
            XNamespace soap = envelope.Root.Name.Namespace;
            XElement assina = envelope.Descendants(Tempuri + "Assina").First();
            string softwareHouse = (string)assina.Element(Tempuri + "cnpjSoftwareHouse") ?? string.Empty;
            string contribuinte = (string)assina.Element(Tempuri + "cnpjContribuinte") ?? string.Empty;
            XElement resposta;
            string invalido = new[] { softwareHouse, contribuinte }.FirstOrDefault(cnpj => !CnpjValido(cnpj));
            if (invalido != null)
                resposta = new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "CNPJ inválido: " + invalido));
            else
                resposta = new XElement(Tempuri + "AssinaResponse", new XElement(Tempuri + "AssinaResult", Convert.ToBase64String(
                    this.chave.SignData(Encoding.ASCII.GetBytes(softwareHouse + contribuinte), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))));
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", resposta))).ToString();
        }

        private static bool CnpjValido(string cnpj)
        {
            if (cnpj.Length != 14 || !cnpj.All(char.IsDigit))
                return false;
            Func<int, int> digito = n =>
            {
                int soma = 0;
                for (int i = n - 1, peso = 2; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                    soma += (cnpj[i] - '0') * peso;
                return soma % 11 < 2 ? 0 : 11 - soma % 11;
            };
            return digito(12) == cnpj[12] - '0' && digito(13) == cnpj[13] - '0';
        }
    }
}
