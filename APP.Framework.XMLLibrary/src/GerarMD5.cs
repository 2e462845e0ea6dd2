/*
 * Returns the MD5 of the text's ASCII bytes as 32 uppercase hex characters; non-ASCII characters
 * are encoded as '?' first, so they hash alike.
 */
using System.Security.Cryptography;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class GerarMD5
    {
        public static string getMD5Hash(string Senha)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();

            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Senha);
            byte[] hashvalue = md5.ComputeHash(bytes);

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hashvalue.Length; i++)
            {
                sBuilder.Append(hashvalue[i].ToString("X2"));
            }
            return sBuilder.ToString();
        }
    }
}
