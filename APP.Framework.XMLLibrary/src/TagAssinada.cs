/*
 * Enumerates tag names, numbered 0 to 14 in declaration order; ToString gives each name with its
 * exact casing.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Xml.Schema;
using APP.Framework.ModeloNFSe;
using System.Security.Policy;
using NFeWS = APP.Framework.NfceWebServices;
using NFeWSHomologa = APP.Framework.HomologaWebServices;
using APP.Framework.WebServices;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using System.Security.AccessControl;
using System.Security.Principal;

using APP.Framework.XMLLibrary.Sat;
using APP.Framework.XMLLibrary.Dimep;
using APP.Database.XMLDatabase;


namespace APP.Framework.XMLLibrary
{
    public enum TagAssinada
    {
        infNFe,
        infCanc,
        infInut,
        infDPEC,
        infEvento,
        LoteRps,
        InfPedidoCancelamento,
        Protocolo,
        NumeroNfse,
        InfDeclaracaoPrestacaoServico,
        /// <summary>
        /// infRps and InfRps further down are distinct members because C# is case-sensitive. A
        /// case-insensitive Enum.Parse cannot tell them apart.
        /// </summary>
        infRps,
        nfd,
        Lote,
        InfRps,
        Assinatura
    }
}
