using System;
using System.Runtime.InteropServices;

namespace APP.Framework.XMLLibrary.Dimep
{
    /// <summary>
    /// Abstract base that declares the entry points of the Dimep SAT library. Every import is Cdecl
    /// and returns IntPtr rather than string, so the marshaler never tries to free the native reply
    /// buffer. Callers must read the text from the pointer themselves.
    /// </summary>
    public abstract class CFeDllImportDimepAbstrata : CFeDllImportAbstrata
    {
        // essa constante indica o nome da dll que será carregada
        private const string _satDllDimep = @"\Dimep\dllsat.dll";
        // As cadeias vão como LPStr (char*, o que as funções nativas leem); o Mono não converte AnsiBStr.

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ConsultarSAT(int numeroSessao);

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ConsultarStatusOperacional(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao
            );

        /// <summary>
        /// subComando and cUF go as plain ints; the activation code and the CNPJ go as char*
        /// strings.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr AtivarSAT(
            int numeroSessao,
            int subComando,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string CNPJ,
            int cUF
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr TesteFimAFim(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string dadosVenda
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr EnviarDadosVenda(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string dadosVenda
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr CancelarUltimaVenda(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string chave,
            [MarshalAs(UnmanagedType.LPStr)]string dadosCancelamento
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr AssociarAssinatura(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string CNPJ,
            [MarshalAs(UnmanagedType.LPStr)]string assinaturaCNPJ
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ConfigurarInterfaceDeRede(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string dadosConfiguracao
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ComunicarCertificadoICPBRASIL(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            [MarshalAs(UnmanagedType.LPStr)]string certificado
            );

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr TrocarCodigoDeAtivacao(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            int opcao,
            [MarshalAs(UnmanagedType.LPStr)]string novoCodigo,
            [MarshalAs(UnmanagedType.LPStr)]string confNovoCodigo
            );

        /// <summary>
        /// The serial functions take no session number or activation code, unlike every other
        /// command here.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr CloseSerial();

        /// <summary>
        /// Port, baud rate, data bits, parity and stop bits pass straight through as ints, in
        /// whatever encoding the native library expects.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr AbreSerialSAT(int commPort, int baud, int nBits, int paridade, int nStops);

        /// <summary>
        /// numeroSessao identifies this command; numeroSessaoConsultada is the earlier session
        /// whose result is being asked for.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ConsultarNumeroSessao(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao,
            int numeroSessaoConsultada
            );

        /// <summary>
        /// Método disponível somente na homologação, efetua a atualização do SAT por versões mais novas do firmware, efetua a leitura do arquivo AtualizadorSAT.Dcbin, realiza a atualização do firmware fica agregado as funcionalidades do SAT.
        /// Pré-condições: Método disponível somente na homologação.
        /// Parâmetros: Código de ativação de 8 dígitos
        /// Retorno: “EEEEE|RRRRRR|MMMMMMM|VVVVVVVV|LLLLLLLL|NNNNN”, onde – EEEEE: Numero de sessão do comando – RRRRRR: Número sequencial RESERVADO do SAT – MMMMMMM: Código da mensagem de retorno – VVVVVVVV: Versão do firmware – LLLLLLLL: Versão do executável – NNNNN: Informações complementares ao retorno.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr AtualizarSoftwareSAT(int numeroSessao, [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao);

        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr ExtrairLogs(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao
            );

        /// <summary>
        /// Método disponível somente na homologação, faz com que o SAT deixe de ser válido.
        /// Pré-condições: Método disponível somente na homologação.
        /// Parâmetros: Código de ativação de 8 dígitos
        /// Retorno: “EEEEE|RRRRRR|MMMMMMM|VVVVVVVV|LLLLLLLL|NNNNN”, onde – EEEEE: Numero de sessão do comando – RRRRRR: Número sequencial RESERVADO do SAT – MMMMMMM: Código da mensagem de retorno – VVVVVVVV: Versão do firmware – LLLLLLLL: Versão do executável – NNNNN: Informações complementares ao retorno.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr BloquearSAT(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao
            );

        /// <summary>
        /// Método disponível somente na homologação, reativa o SAT no caso de este estar bloqueado pelo item 12.1.
        /// Pré-condições: Método disponível somente na homologação.
        /// Parâmetros: Código de ativação de 8 dígitos
        /// Retorno: “EEEEE|RRRRRR|MMMMMMM|VVVVVVVV|LLLLLLLL|NNNNN”, onde – EEEEE: Numero de sessão do comando – RRRRRR: Número sequencial RESERVADO do SAT – MMMMMMM: Código da mensagem de retorno – VVVVVVVV: Versão do firmware – LLLLLLLL: Versão do executável – NNNNN: Informações complementares ao retorno.
        /// </summary>
        [DllImport(_satDllDimep, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr DesbloquearSAT(
            int numeroSessao,
            [MarshalAs(UnmanagedType.LPStr)]string codigoDeAtivacao
            );

        /// <summary>
        /// The DllImport path is a compile-time constant, so the native binding always uses that
        /// relative path. This constructor only hands the same path to the base.
        /// </summary>
        public CFeDllImportDimepAbstrata()
            : base(_satDllDimep)
        {
        }
        /// <summary>
        /// The base also receives a caller-chosen path along with the fixed relative name. The
        /// DllImport attributes above do not change with it.
        /// </summary>
        public CFeDllImportDimepAbstrata(string caminhoSATDll)
            : base(caminhoSATDll, _satDllDimep)
        {
        }
    }
}
