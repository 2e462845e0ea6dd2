/*
 * Appends timestamped lines to hourly text log files and reads them back, either as text or into a
 * grid. Every public method first calls a StartDir overload, which builds the folder path, creates
 * missing folders and stores the target file in the shared static Arq. The writes and reads that
 * follow use whatever Arq then holds. Application logs live in a yyyy-MM-dd folder under
 * AppDir\logs, with the company code and hour in the file name; the overload that takes a base
 * path writes a separate update log. Each line is the time, then " :-> ", then the message, and
 * the grid reader splits on that marker.
 */
using System;
using System.IO;
using System.Windows.Forms;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class LogApp
    {
        /// <summary>
        /// Path of the file that the next read or write uses. Only StartDir sets it, so StartDir
        /// must run first.
        /// </summary>
        static string Arq; // o arquivo
        public static void WriteMsg(string caminho, string msg)
        {
            // Folder and file preparation runs outside the retry loop, so an error there reaches
            // the caller instead of being retried.
            StartDir(caminho);
            // Up to five tries. Any failure in opening or writing is swallowed and retried at
            // once. After the fifth failure the message is dropped without notice.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    //garante que o arquivo foi criado
                    FileStream fW = new FileStream(Arq, FileMode.OpenOrCreate);
                    // Opening with OpenOrCreate and closing at once makes sure the file exists
                    // before the appending writer opens it.
                    fW.Close();
                    StreamWriter sw = null;
                    try
                    {
                        // The writer appends, because the second argument is true. The timestamp
                        // format and the " :-> " marker must stay in step with the split in
                        // ReadMsgGrid.
                        sw = new StreamWriter(Arq, true);
                        sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " :-> " + msg);
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Flush();
                            sw.Close();
                            sw.Dispose();
                            sw = null;
                        }
                    }
                }
                catch
                {
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Same retry logic as the overload above, but it writes to the application log chosen by
        /// StartDir().
        /// </summary>
        public static void WriteMsg(string msg)
        {
            StartDir();
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    //garante que o arquivo foi criado
                    FileStream fW = new FileStream(Arq, FileMode.OpenOrCreate);
                    fW.Close();
                    StreamWriter sw = null;
                    try
                    {
                        sw = new StreamWriter(Arq, true);
                        sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " :-> " + msg);
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Flush();
                            sw.Close();
                            sw.Dispose();
                            sw = null;
                        }
                    }
                }
                catch
                {
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// For example, CodEmpresa "7" at 14h gives AppDir\logs\&lt;today as
        /// yyyy-MM-dd&gt;\log7-14.txt. Each company therefore gets a new file every hour, and a new
        /// file starts with an "INÍCIO" line.
        /// </summary>
        private static void StartDir()
        {
            // define o caminho de gravação
            string caminho = ConfiguracaoEmpresa.AppDir + @"\logs\" + DateTime.Now.ToString("yyyy-MM-dd");

            // verificar se o diretorio não existe -> cria ele
            if (!Directory.Exists(ConfiguracaoEmpresa.AppDir + @"\logs"))
            {
                Directory.CreateDirectory(ConfiguracaoEmpresa.AppDir + @"\logs");
            }
            if (!Directory.Exists(caminho)) Directory.CreateDirectory(caminho);

            Arq = caminho + @"\" + string.Format(@"log{0}-{1}.txt", ConfiguracaoEmpresa.CodEmpresa, DateTime.Now.ToString("HH"));
            // Verificar o Arquivo não existir, cria ele
            if (!File.Exists(Arq))
            {
                StreamWriter stw = null;
                try
                {
                    stw = new StreamWriter(Arq, true);
                    stw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " :-> INÍCIO");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (stw != null)
                    {
                        stw.Flush();
                        stw.Close();
                        stw.Dispose();
                        stw = null;
                    }
                }
            }
        }

        /// <summary>
        /// Writes under the given base path instead of AppDir, to "log Atualização HH.txt" with no
        /// company code, so these entries stay apart from the application log.
        /// </summary>
        private static void StartDir(string caminho)
        {
            // define o caminho de gravação
            string caminhoG = caminho + @"\logs\" + DateTime.Now.ToString("yyyy-MM-dd");

            // verificar se o diretorio não existe -> cria ele
            if (!Directory.Exists(caminho + @"\logs"))
            {
                Directory.CreateDirectory(caminho + @"\logs");
            }
            if (!Directory.Exists(caminhoG)) Directory.CreateDirectory(caminhoG);

            Arq = caminhoG + @"\" + string.Format(@"log Atualização {0}.txt", DateTime.Now.ToString("HH"));
            // Verificar o Arquivo não existir, cria ele
            if (!File.Exists(Arq))
            {
                StreamWriter stw = null;
                try
                {
                    stw = new StreamWriter(Arq, true);
                    stw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " :-> INÍCIO");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (stw != null)
                    {
                        stw.Flush();
                        stw.Close();
                        stw.Dispose();
                        stw = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the path the same way as StartDir() but uses the folder of the given day. It
        /// creates folders only, not the file, and writes no INÍCIO line.
        /// </summary>
        private static void StartDir(DateTime dia)
        {
            // define o caminho de gravação
            string caminho = ConfiguracaoEmpresa.AppDir + @"\logs\" + dia.ToString("yyyy-MM-dd");

            // verificar se o diretorio não existe -> cria ele
            if (!Directory.Exists(ConfiguracaoEmpresa.AppDir + @"\logs"))
            {
                Directory.CreateDirectory(ConfiguracaoEmpresa.AppDir + @"\logs");
            }
            if (!Directory.Exists(caminho)) Directory.CreateDirectory(caminho);

            Arq = caminho + @"\" + string.Format(@"log{0}-{1}.txt", ConfiguracaoEmpresa.CodEmpresa, DateTime.Now.ToString("HH"));
        }

        /// <summary>
        /// Returns the whole current-hour application log. StartDir() creates the file with an
        /// INÍCIO line when it is missing, so a fresh hour yields just that line.
        /// </summary>
        public static string ReadMsg()
        {
            StartDir();
            StreamReader sr = null;
            string str = "";
            try
            {
                sr = new StreamReader(Arq);
                str = sr.ReadToEnd();
            }
            finally
            {
                sr.Close();
                sr.Dispose();
                sr = null;
            }
            return str;
        }

        /// <summary>
        /// Loads one log file into two columns, time and message. When filter is set, it keeps only
        /// messages that contain it, ignoring case. The grid stays hidden while rows are added.
        /// </summary>
        public static void ReadMsgGrid(DataGridView dgv, string filter, DateTime dia)
        {
            dgv.Visible = false;
            dgv.Rows.Clear();
            // Only an exact match with the current instant takes the StartDir() path, which also
            // creates the file. Any other value goes through StartDir(dia).
            if (dia == DateTime.Now)
            {
                StartDir();
            }
            else
            {
                StartDir(dia);
            }
            // StartDir(dia) creates no file, so when the file is missing the grid is left empty
            // and made visible again.
            if (!File.Exists(Arq))
            {
                dgv.Visible = true;
                return;
            }
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(Arq);
                while (!sr.EndOfStream)
                {
                    // Lines without the marker, such as continuation lines of a multi-line
                    // message, are skipped. If a message itself contains ":->", only the text
                    // before it is shown.
                    string[] linha = sr.ReadLine().Split(new[] { ":->" }, StringSplitOptions.None);
                    if (linha.Length > 1)
                    {
                        if (string.IsNullOrEmpty(filter) || linha[1].ToUpper().Contains(filter.ToUpper()))
                        {
                            dgv.Rows.Add(linha[0], linha[1]);
                        }
                    }
                }
            }
            finally
            {
                sr.Close();
                sr.Dispose();
                sr = null;
                // After loading, the grid scrolls to the last row, which is the most recent entry.
                if (dgv.RowCount > 0)
                {
                    dgv.FirstDisplayedCell = dgv.Rows[dgv.RowCount - 1].Cells[0];
                }
                dgv.Visible = true;
            }
        }
    }
}
