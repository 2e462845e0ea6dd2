/*
 * Loads a native library from a given folder and gives subclasses two helpers: a random session
 * number and a reader that turns a native null-terminated UTF-8 pointer into a string. The
 * two-argument constructor stores the folder and file name and calls Inicializar at once.
 * Inicializar changes the process current directory to that folder and calls LoadLibrary on the
 * combined full path. The one-argument constructor only stores the file name and loads nothing, so
 * a subclass has to call the protected Inicializar itself if it needs the library loaded from a
 * folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace APP.Framework.XMLLibrary.Dimep
{
    public abstract class CFeDllImportAbstrata
    {
        // essa constante indica o nome da dll no Windows
        private const string _kernel32Dll = "kernel32.dll";

        [DllImport(_kernel32Dll, CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        protected string _caminhoSATDll = string.Empty;
        protected string _arquivoSATDll = string.Empty;

        public CFeDllImportAbstrata(string arquivoSATDll)
        {
            this._arquivoSATDll = arquivoSATDll;
            this._caminhoSATDll = string.Empty;
        }
        public CFeDllImportAbstrata(string caminhoSATDll, string arquivoSATDll)
        {
            this._caminhoSATDll = caminhoSATDll;
            this._arquivoSATDll = arquivoSATDll;
            this.Inicializar();
        }

        protected void Inicializar()
        {
            try
            {
                // The trailing backslash makes GetDirectoryName return the folder itself instead
                // of its parent, e.g. "C:\sat" becomes "C:\sat\" and yields "C:\sat".
                if (!this._caminhoSATDll.EndsWith("\\"))
                {
                    this._caminhoSATDll += "\\";
                }

                // Setting Environment.CurrentDirectory affects the whole process, not only this
                // instance.
                Environment.CurrentDirectory = Path.GetDirectoryName(this._caminhoSATDll);

                this._caminhoSATDll = Path.GetFullPath(this._caminhoSATDll + this._arquivoSATDll);
                LoadLibrary(this._caminhoSATDll);
            }
            catch (Exception ex)
            {
                // The message carries the path as it stood when the failure happened, which before
                // the GetFullPath step is still only the folder.
                throw new Exception(this._caminhoSATDll + " - " + ex.Message);
            }
        }

        public virtual int NumeroSessao
        {
            get
            {
                // A new Random is created on each read; the upper bound of Next is exclusive, so
                // values run from 1 to 999998.
                Random rnd = new Random();
                return rnd.Next(1, 999999);
            }
        }

        public string PtrToStringUTF8(IntPtr ptr)
        {
            byte[] data = null;
            int size = 0;
            if (ptr == IntPtr.Zero)
                return string.Empty;
            // Scans one byte at a time up to the zero terminator, so size counts bytes, not
            // characters.
            while (Marshal.ReadByte(ptr, size) != 0x00)
                ++size;
            if (size == 0)
                return string.Empty;
            data = new byte[size];
            Marshal.Copy(ptr, data, 0, size);
            return Encoding.UTF8.GetString(data);
        }
    }
}
