/*
 * Extension methods that forward to AuxiliarNFSe.SerializeXml, so a list or any single object can
 * be serialized as value.SerializeXml().
 */
using System.Collections.Generic;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    /// <summary>As serializações de AuxiliarNFSe na forma de extensão (objeto.SerializeXml()).</summary>
    public static class AuxiliarNFSeExtensao
    {
        /// <summary>
        /// A List&lt;T&gt; gets this overload rather than the generic one below, because
        /// List&lt;T&gt; is more specific than a bare T.
        /// </summary>
        public static XmlDocument SerializeXml<T>(this List<T> parametros)
        {
            return AuxiliarNFSe.SerializeXml<T>(parametros);
        }

        public static XmlDocument SerializeXml<T>(this T parametro)
        {
            return AuxiliarNFSe.SerializeXml<T>(parametro);
        }
    }
}
