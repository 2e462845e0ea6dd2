using System.Text;

namespace APP.Framework.XMLLibrary
{
    /// <summary>Hash FNV-1a de 32 ou 64 bits de um texto (usado para montar Ids numéricos).</summary>
    public class FnvHash
    {
        public static ulong GetHash(string valor, int bits)
        {
            // Any bits value other than 32 yields the 64-bit variant. 32-bit results are masked
            // after each multiply so they stay below 2^32.
            bool hash32 = bits == 32;
            ulong hash = hash32 ? 2166136261UL : 14695981039346656037UL;
            ulong primo = hash32 ? 16777619UL : 1099511628211UL;

            foreach (byte b in Encoding.UTF8.GetBytes(valor))
            {
                hash = (hash ^ b) * primo;
                if (hash32)
                    hash &= 0xFFFFFFFFUL;
            }
            return hash;
        }
    }
}
