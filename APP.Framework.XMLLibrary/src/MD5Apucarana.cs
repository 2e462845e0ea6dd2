using System.Security.Cryptography;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class MD5Apucarana
    {
        /// <summary>
        /// Lowercase 32-character hex MD5 of the text in Encoding.Default. It matches getMD5Hash
        /// only for ASCII input, ignoring letter case.
        /// </summary>
        public static string GetMD5Hash(string Senha)
        {
            // Cria um novo byte da chave em cima da string Key.
            byte[] byteKey = Encoding.Default.GetBytes(Senha);
            var md5 = MD5.Create();

            // Cria um novo hash MD5.
            byte[] hashValue = md5.ComputeHash(byteKey);

            // Converte o hashValue em uma string
            StringBuilder strBuilder = new StringBuilder();

            for (var c = 0; c < hashValue.Length; c++)
            {
                strBuilder.Append(hashValue[c].ToString("x2"));
            }

            return strBuilder.ToString();
        }
}
}
