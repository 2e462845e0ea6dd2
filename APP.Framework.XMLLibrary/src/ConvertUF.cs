using System;
using APP.Framework.ModeloDistribuicao;

namespace APP.Framework.XMLLibrary
{
    /// <summary>Converte a sigla da UF no seu código IBGE (enum Estados).</summary>
    public class ConvertUF
    {
        /// <summary>
        /// The enum Description must equal the abbreviation exactly, case included. No match, or a
        /// null uf, returns an empty string.
        /// </summary>
        public static string returnCodigoUF(string uf)
        {
            foreach (Estados estado in Enum.GetValues(typeof(Estados)))
            {
                if (Auxiliar.GetEnumDescription(estado) == uf)
                    return ((int)estado).ToString();
            }
            return string.Empty;
        }
    }
}
