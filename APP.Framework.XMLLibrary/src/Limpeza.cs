/*
 * Deletes old files from the company's working folders and its logs folder. LimpaXML walks each
 * configured folder once and then blocks its thread for 24 hours. LimpaArqDir removes .xml, .pdf,
 * .conf and .txt files created 60 or more days before today, then recurses into subfolders and
 * removes those left empty and old enough.
 */
using APP.Database.XMLDatabase;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    public class Limpeza
    {

        public void LimpaXML(object operacoes)
        {
            LimpaArqDir(ConfiguracaoEmpresa.PastaBackupEnvio);

            LimpaArqDir(ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenadosImportados);

            LimpaArqDir(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmailEnviados);

            LimpaArqDir(ConfiguracaoEmpresa.PastaEnviadoDenegado);

            LimpaArqDir(ConfiguracaoEmpresa.PastaEnviadoProcessamento);

            LimpaArqDir(ConfiguracaoEmpresa.PastaErroEnvio);

            LimpaArqDir(ConfiguracaoEmpresa.PastaRetorno);

            LimpaArqDir(ConfiguracaoEmpresa.PastaEnviadoAutorizado);

            LimpaArqDir(ConfiguracaoEmpresa.AppDir + "\\logs");
            
            // 86,400,000 ms is 24 hours; the method makes one pass and then sleeps, without
            // looping itself.
            Thread.Sleep(86400000); // 24 Horas Dormindo
        }

        private void LimpaArqDir(string diretorio)
        {
            //Faz a limpeza da pasta informada
            //Deleta os arquivos com data menor que 60 dias

            if (string.IsNullOrEmpty(diretorio) || !Directory.Exists(diretorio))
            {
                return;
            }

            var arquivos = OperacoesArquivo.BuscaArquivosXml(diretorio, "*.xml");

            arquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(diretorio, "*.pdf"));
            arquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(diretorio, "*.conf"));
            arquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(diretorio, "*.txt"));

            foreach (string arquivo in arquivos)
            {
                try
                {
                    // Opening the file acts as a probe: a file that cannot be opened, such as one
                    // held by another process, is skipped rather than deleted.
                    using (var f = new FileStream(arquivo, FileMode.OpenOrCreate))
                    { f.Close(); }
                }
                catch
                {
                    continue;
                }

                var fi = new FileInfo(arquivo);


                // Compares dates only: a file created exactly 60 days before today is deleted,
                // while one created 59 days ago is kept.
                if (fi.CreationTime.Date <= DateTime.Today.AddDays(-60))
                {
                    fi.Delete();
                }
                fi = null;
            }

            var diretorios = Directory.GetDirectories(diretorio);

            foreach (var subdiretorio in diretorios)
            {
                // Data lida antes da limpeza: no Mono a criação é a última mudança da pasta, que apagar um arquivo renova
                var criacao = new DirectoryInfo(subdiretorio).CreationTime.Date;

                // Depth-first, so the children are cleaned before the emptiness check below looks
                // at this folder.
                LimpaArqDir(subdiretorio);

                var di = new DirectoryInfo(subdiretorio);

                // A folder is removed only if it is both old enough and completely empty after its
                // own cleanup.
                if ((criacao <= DateTime.Today.AddDays(-60)) && (di.GetFiles().Count() == 0) && (di.GetDirectories().Count() == 0))
                {
                    Directory.Delete(subdiretorio);
                }
            }
        }
    }
}
