using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace APP.Database.XMLDatabase
{
    public class CryptRSA_RDL
    {
        // Chave Simetrica, onde bits só pode ser 128, 192 ou 256
        private static string pwd = "CHANGE_ME_ENCRYPTION_KEY";
        /// <summary>
        /// Also selects the derived key length: 128 gives 16 bytes, 192 gives 24, 256 gives 32; the
        /// IV is always 16 bytes.
        /// </summary>
        private static int bits = 256;

        public static byte[] Encrypt(byte[] inputData, byte[] pwd, byte[] value)
        {
            // Cria o Stream de destino
            MemoryStream mStream = new MemoryStream();

            // Cria um objeto utilizando o algoritmo Rijndael a ser utilizado na criptografia
            Rijndael rijndael = Rijndael.Create();
            rijndael.Key = pwd; // Modifica a chave com o valor inserido no parametro pwd
            rijndael.IV = value; // Semente de criptografia. deve ser informado o mesmo para criptografar e descriptografar
            CryptoStream cryptStream = new CryptoStream(mStream,
                rijndael.CreateEncryptor(), CryptoStreamMode.Write); // Modo de escrita com base nas chaves existentes na classe
            cryptStream.Write(inputData, 0, inputData.Length); // Escreve a mensagem para criptografar no CryptoStream
            // Closing flushes the final padded block; ToArray still works on the closed
            // MemoryStream.
            cryptStream.Close(); // Fecha a escrita

            return mStream.ToArray();
        }

        public static string Encrypt(string inputData)
        {
            // Converte os dados de entrada string para um Array de Bytes
            byte[] bytes = Encoding.Unicode.GetBytes(inputData);

            // Gera a chave e o vetor de inicialização 
            PasswordDeriveBytes pderivebytes = new PasswordDeriveBytes(pwd, new byte[16]);

            // Key bytes are taken before IV bytes from the same derivation stream, so Decrypt must
            // request them in the same order and sizes, or it gets a different key and IV.
            switch (bits)
            {
                case 128: return Convert.ToBase64String
                    (Encrypt(bytes, pderivebytes.GetBytes(16), pderivebytes.GetBytes(16)));
                case 192: return Convert.ToBase64String
                    (Encrypt(bytes, pderivebytes.GetBytes(24), pderivebytes.GetBytes(16)));
                case 256: return Convert.ToBase64String
                    (Encrypt(bytes, pderivebytes.GetBytes(32), pderivebytes.GetBytes(16)));
                // Any other size returns the number as text, not ciphertext.
                default: return bits + "";
            }
        }

        public static byte[] Decrypt(byte[] outputData, byte[] pwd, byte[] value)
        {
            MemoryStream mStream = new MemoryStream();

            Rijndael rijndael = Rijndael.Create();
            rijndael.Key = pwd; // Chave para descriptografar
            rijndael.IV = value; // Semente valor para ser descriptografado

            CryptoStream cryptStream = new CryptoStream(mStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
            cryptStream.Write(outputData, 0, outputData.Length); // Escreve a mensagem no CryptoStream
            // A wrong key, IV or truncated input usually surfaces here as a CryptographicException
            // when padding is removed.
            cryptStream.Close();

            return mStream.ToArray(); // Retorna a Mensagem Descriptografada
        }

        public static string Decrypt(string str)
        {
            // Throws FormatException if the input is not valid Base64.
            byte[] data = Convert.FromBase64String(str);

            PasswordDeriveBytes pderivebytes = new PasswordDeriveBytes(pwd, new byte[16]);

            switch (bits)
            {
                case 128:
                    byte[] by1 = Decrypt(data, pderivebytes.GetBytes(16), pderivebytes.GetBytes(16));
                    // UTF-16 decoding matches Encoding.Unicode used in Encrypt.
                    return Encoding.Unicode.GetString(by1);

                case 192:
                    byte[] by2 = Decrypt(data, pderivebytes.GetBytes(24), pderivebytes.GetBytes(16));
                    return Encoding.Unicode.GetString(by2);

                case 256:
                    byte[] by3 = Decrypt(data, pderivebytes.GetBytes(32), pderivebytes.GetBytes(16));
                    return Encoding.Unicode.GetString(by3);

                default:
                    return bits + "";
            }
        }
    }
}
