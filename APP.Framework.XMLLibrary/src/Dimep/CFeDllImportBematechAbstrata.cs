/*
 * Declares the Bematech SAT library's native entry points for the client class to call, and passes
 * the library's relative path to the shared base constructor. Every import uses the Cdecl
 * convention, returns a raw IntPtr and marshals its text arguments as LPStr. The caller turns each
 * returned pointer into a string.
 */
using APP.Framework.XMLLibrary.Sat.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace APP.Framework.XMLLibrary.Dimep
{
    public abstract class CFeDllImportBematechAbstrata : CFeDllImportAbstrata
    {
        /// <summary>
        /// DllImport needs a compile-time constant, so the path is a const. Every import below
        /// binds to this same library name, and both constructors pass it on to the base class.
        /// </summary>
        private const string _satDllBematech = "\\Bematech\\BemaSAT.dll";
        // As cadeias vão como LPStr (char*, o que as funções nativas leem); o Mono não converte AnsiBStr.

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ConsultarSAT(int numeroSessao);

        /// <summary>
        /// Returning IntPtr rather than string stops the marshaller from freeing the reply buffer
        /// with CoTaskMemFree and from reading it in the ANSI code page. That leaves decoding to
        /// the caller and the memory with the native library.
        /// </summary>
        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ConsultarStatusOperacional(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao
        );

        /// <summary>
        /// With Cdecl the caller cleans the stack, so the parameter list and its order must match
        /// the native function exactly. A mismatch here garbles arguments at call time rather than
        /// failing when the library loads.
        /// </summary>
        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr AtivarSAT(int numeroSessao, int subComando, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string CNPJ, int cUF);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr TesteFimAFim(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string dadosVenda);

        /// <summary>
        /// The runtime chooses the encoding of an LPStr char*: the system ANSI code page on .NET
        /// for Windows, UTF-8 on Mono. On Windows, characters of a decoded sale payload that the
        /// code page lacks may be altered before they reach the device.
        /// </summary>
        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr EnviarDadosVenda(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string dadosVenda);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr CancelarUltimaVenda(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string chave, [MarshalAs(UnmanagedType.LPStr)] string dadosCancelamento);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr AssociarAssinatura(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string CNPJ, [MarshalAs(UnmanagedType.LPStr)] string assinaturaCNPJ);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ConfigurarInterfaceDeRede(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string dadosConfiguracao);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ComunicarCertificadoICPBRASIL(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, [MarshalAs(UnmanagedType.LPStr)] string certificado);

        /// <summary>
        /// opcao sits between the strings as an int to match the native order; moving it would
        /// shift every argument after it.
        /// </summary>
        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr TrocarCodigoDeAtivacao(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, int opcao, [MarshalAs(UnmanagedType.LPStr)] string novoCodigo, [MarshalAs(UnmanagedType.LPStr)] string confNovoCodigo);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr CloseSerial();

        /// <summary>
        /// Takes only integers, so opening the serial link involves no string marshalling.
        /// </summary>
        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr AbreSerialSAT(int commPort, int baud, int nBits, int paridade, int nStops);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ConsultarNumeroSessao(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao, int numeroSessaoConsultada);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr AtualizarSoftwareSAT(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr ExtrairLogs(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr BloquearSAT(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao);

        [DllImport(_satDllBematech, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected extern static IntPtr DesbloquearSAT(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)] string codigoDeAtivacao);

        /// <summary>
        /// The parameterless form passes just the library name. The other passes the caller's path
        /// together with that name, and the base class decides what to do with each.
        /// </summary>
        public CFeDllImportBematechAbstrata() : base(_satDllBematech) { }
        public CFeDllImportBematechAbstrata(string caminhoSATDll) : base(caminhoSATDll, _satDllBematech) { }
    }
}
