using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{ 
    /// <summary>
    /// CLASSE RESPONSAVEL PELO GERENCIAMENTO DE ARQUIVOS
    /// </summary>
    public class OperacoesArquivo
    {
        /// <summary>
        /// Copiar arquivo de uma pasta origem para o destino
        /// </summary>
        /// <param name="origem">Arquivo Origem</param>
        /// <param name="destino">Pasta Destino</param>
        /// <returns>Retorna se o arquivo foi copiado no destino ou não</returns>
        public static bool Copia(string origem, string destino)
        {
            FileInfo info = null;
            try
            {
                info = new FileInfo(origem);

                // CopyTo does not overwrite, so any existing copy is deleted first. If that delete
                // fails, CopyTo throws and the method returns false.
                Deleta(destino + info.Name);
                try
                {
                    if (!Directory.Exists(destino))
                    {
                        Directory.CreateDirectory(destino);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                info.CopyTo(destino + info.Name);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return true;
        }

        /// <summary>
        /// Move arquivo de uma pasta origem para o destino
        /// </summary>
        /// <param name="origem">Arquivo Origem</param>
        /// <param name="destino">Pasta Destino</param>
        /// <returns>Retorna se o arquivo foi movido no destino ou não</returns>
        public static bool Move(string origem, string destino)
        {
            // destino must end with a separator. An existing target is deleted first because
            // MoveTo throws when the target exists.
            FileInfo info = null;
            try
            {
                info = new FileInfo(origem);

                Deleta(destino + info.Name);
                try
                {
                    if (!Directory.Exists(destino))
                        Directory.CreateDirectory(destino);
                }
                catch (Exception)
                {
                    throw;
                }
                info.MoveTo(destino + info.Name);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return true;
        }

        /// <summary>
        /// Deletar arquivo de uma pasta
        /// </summary>
        /// <param name="arquivo">Arquivo a ser deletado</param>
        /// <returns>Retorna se o arquivo foi deletado do diretório</returns>
        public static bool Deleta(string arquivo)
        {
            FileInfo info = null;
            try
            {
                if (File.Exists(arquivo))
                {
                    info = new FileInfo(arquivo);
                    info.Delete();
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return true;
        }

        /// <summary>
        /// Renomear arquivo de uma pasta 
        /// </summary>
        /// <param name="origem">Arquivo a ser usado como base</param>
        /// <param name="destino">Nome novo do arquivo</param>
        /// <returns>Retorna se o arquivo foi renomeado</returns>
        public static bool Renomeia(string origem, string destino)
        {
            FileInfo info = null;
            try
            {
                info = new FileInfo(origem);
                string aux = origem.Replace(info.Name, "") + destino;
                Deleta(aux);
                info.MoveTo(aux);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return true;
        }

        /// <summary>
        /// Extrair apenas o diretório sem o nome do arquivo
        /// </summary>
        /// <param name="arquivo">Nome do Arquivo para verificar o diretório</param>
        /// <returns>Retorna com o nome do diretorio que encontra no nome do arquivo passado.</returns>
        public static string ExtrairDiretorio(string arquivo)
        {
            string aux = string.Empty;
            FileInfo info = null;
            try
            {
                info = new FileInfo(arquivo);
                aux = arquivo.Replace(info.Name, "");
            }
            catch
            {
                return aux;
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return aux;
        }

        /// <summary>
        /// Extrair apenas o nome do arquivo sem o caminho do diretório e nem a extensão do arquivo
        /// </summary>
        /// <param name="pastaArq">Nome do Arquivo</param>
        /// <param name="finalArq">Final do Arquivo caso exista</param>
        /// <returns>Retorna com o nome do arquivo sem o final passado.</returns>
        public static string ExtraiNomeArq(string pastaArq, string finalArq)
        {
            string aux = string.Empty;
            FileInfo info = null;
            try
            {
                info = new FileInfo(pastaArq);
                aux = info.Name;
                aux = aux.Substring(0, aux.Length - finalArq.Length);
            }
            finally
            {
                if (info != null)
                    info = null;
            }
            return aux;
        }

        /// <summary>
        /// Cria um arquivo com o conteudo passado
        /// </summary>
        /// <param name="arquivo">Caminho do diretório e nome do Arquivo</param>
        /// <param name="conteudo">Texto a ser lançado dentro do arquivo</param>
        public static void CriaArquivo(string arquivo, string conteudo)
        {
            StreamWriter writer = null;

            try
            {
                //Verificar se arquivo existe e deletar
                Deleta(arquivo);

                //Cria o arquivo com o nome digitado
                writer = new StreamWriter(arquivo, true);

                writer.WriteLine(conteudo);
                return;
            }
            catch (System.Xml.XmlException xe)
            {
                throw new Exception("CriarArquivo(string arquivo, string conteudo) -> " + xe.Message);
            }
            catch (Exception e)
            {
                throw new Exception("CriarArquivo(string arquivo, string conteudo) -> " + e.Message);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Busca todos os Xml que estiverem na pasta passada.
        /// </summary>
        /// <param name="pasta">Pasta do diretório</param>
        /// <returns>Retorna com o arquivo xml do diretório.</returns>
        public static List<string> BuscaArquivosXml(string pasta, string mascara)
        {
            List<string> arquivos = new List<string>();
            if (pasta.Trim() != "" && Directory.Exists(pasta))
            {
                string aux = "";
                try
                {
                    //A máscara vale sem distinguir maiúsculas, como no Windows (o Mono as distingue)
                    Regex regra = new Regex("^" + Regex.Escape(mascara).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
                    foreach (string str in Directory.GetFiles(pasta))
                        if (regra.IsMatch(Path.GetFileName(str)))
                            arquivos.Add(str);
                }
                catch (IOException m)
                {
                    aux = (m.InnerException != null) ? m.InnerException.Message : m.Message;
                }
                catch (Exception e)
                {
                    aux = (e.InnerException != null) ? e.InnerException.Message : e.Message;
                }

                if (!String.IsNullOrEmpty(aux))
                {
                    LogApp.WriteMsg("Erro na função BuscaArquivosXml(): " + aux);
                    arquivos.Clear();
                }
            }
            return arquivos;
        }

        /// <summary>
        /// The file goes into a subfolder of PastaRetorno named by the current date (yyyy-MM-dd).
        /// </summary>
        public static void MoveParaRetorno(string arqRet)
        {
            string dirRetorno = ConfiguracaoEmpresa.PastaRetorno + "\\" +
                                DateTime.Now.ToString("yyyy-MM-dd") + "\\";

            if (!Directory.Exists(dirRetorno))
                Directory.CreateDirectory(dirRetorno);

            Move(arqRet, dirRetorno);
        }

        /// <summary>
        /// Gravar arquivo para backup
        /// </summary>
        /// <param name="arquivo">Caminho do arquivo a ser gravado</param>
        /// <param name="nomePasta">Nome da Pasta Thread</param>
        public static void GravaBackup(string arquivo, string nomePasta = "")
        {
            try
            {
                string pastaBackup = ConfiguracaoEmpresa.PastaBackupEnvio + "\\";

                // The empty suffix keeps the full file name, extension included, so this path
                // matches the copy made by the next line.
                string arqCopiaBackup = pastaBackup + ExtraiNomeArq(arquivo, "");
                Copia(arquivo, pastaBackup);

                pastaBackup += DateTime.Now.ToString("yyyy-MM-dd") + "\\";

                if (!Directory.Exists(pastaBackup))
                {
                    Directory.CreateDirectory(pastaBackup);
                }

                // The last 4 characters are dropped whatever they are, and the timestamp pattern
                // is appended, as in "NOTA__(yyyy-MM-dd_HH-mm-ss).xml".
                string arquivoRenomea = ExtraiNomeArq(arquivo, ".XML") + DateTime.Now.ToString("__(yyyy-MM-dd_HH-mm-ss)") + ".xml";

                Renomeia(arqCopiaBackup, arquivoRenomea);
                
                // A thread without a name adds nothing, which leaves only nomePasta.
                pastaBackup += "\\" + Thread.CurrentThread.Name + nomePasta + "\\";

                if (!Directory.Exists(pastaBackup))
                    Directory.CreateDirectory(pastaBackup);

                Move(ConfiguracaoEmpresa.PastaBackupEnvio + "\\" + arquivoRenomea, pastaBackup);
            }
            catch
            { //Apenas retorna
            }
        }
    }
}
