/*
 * Lists the kinds of operation the library distinguishes, as a plain enum with no explicit values.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using NFeWS = APP.Framework.NfceWebServices;
using NFeWSHomologa = APP.Framework.HomologaWebServices;
using APP.Framework.WebServices;
using System.Security;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Security.Principal;

using APP.Framework.XMLLibrary.Sat;
using APP.Framework.XMLLibrary.Dimep;

using System.Windows.Forms.VisualStyles;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Values run in declaration order, from 0 for EnvioNFe to 13 for ConsultarProtocoloNFSe.
    /// Inserting or reordering members renumbers every later one wherever the values are stored or
    /// compared as integers.
    /// </summary>
    public enum OperacoesBraneToEnum
    {
        EnvioNFe,
        EnvioNFSe,
        AssinaXml,
        LeRetornoEnvio,
        LeRetornoDPEC,
        ArmazenaXml,
        EnvioEmail,
        LeRetornoNFSe,
        LimpezaXML,
        Certificado,
        ConsultaNFEDest,
        Sat,
        EnvioNFCe,
        ConsultarProtocoloNFSe
    }
}
