/*
 * Exposes the Dimep SAT library to COM clients through CFeDllImportDimepAbstrata, as
 * string-returning methods with the same shapes as the Bematech client. Each method forwards its
 * arguments to one native function and converts the returned pointer with PtrToStringUTF8. Any
 * exception is swallowed, and its Message is returned instead. Sale test, sale and cancellation
 * payloads are decoded from Base64 as UTF-8 when possible and passed raw otherwise. Two methods
 * differ from the Bematech client: the session-number query returns a fixed code without calling
 * the library, and the cancellation-message helper returns the message as given.
 */
using APP.Framework.XMLLibrary.Sat.Interfaces;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace APP.Framework.XMLLibrary.Dimep
{
    /// <summary>
    /// Registered for COM under its own ProgId. The public methods are virtual, so one operation
    /// can be overridden without copying the error handling.
    /// </summary>
    [Guid("DA64B521-7265-470d-8499-29219D2BB828")]
    [ProgId("BRAVIVO.SAT.CFe.CFeDllClienteDimep")]
    [ComVisible(true)]
    public class CFeDllClienteDimep : CFeDllImportDimepAbstrata, ISat
    {
        /// <summary>
        /// COM activation by ProgId uses this parameterless constructor, so any library path has to
        /// be set later through CaminhoSATDll.
        /// </summary>
        public CFeDllClienteDimep() : base() { }

        public CFeDllClienteDimep(string caminhoSATDll) : base(caminhoSATDll) { }

        /// <summary>
        /// Stores the new path first and only then runs Inicializar, so the re-initialisation sees
        /// the updated _caminhoSATDll.
        /// </summary>
        public void CaminhoSATDll(string caminhoSATDLL)
        {
            _caminhoSATDll = caminhoSATDLL;
            Inicializar();
        }

        /// <summary>
        /// PtrToStringUTF8 reads the returned pointer only after the native call returns normally.
        /// If the call throws, the catch below supplies the result instead.
        /// </summary>
        public virtual string CFeConsultarSat(int numeroSessao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(ConsultarSAT(numeroSessao));
            }
            catch (Exception ex)
            {
                // Returning ex.Message means a missing or unloadable Dimep library shows up as an
                // ordinary string result, not an exception. Callers that parse the reply must
                // expect free text here.
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeConsultarStatusOperacional(int numeroSessao, string codigoDeAtivacao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(ConsultarStatusOperacional(numeroSessao, codigoDeAtivacao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeAtivarSat(int numeroSessao, int subComando, string codigoDeAtivacao, string CNPJ, int cUF)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(AtivarSAT(numeroSessao, subComando, codigoDeAtivacao, CNPJ, cUF));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Each step has its own try. A payload that is not Base64 still reaches the device, and
        /// only a failure in the native call turns into the returned message.
        /// </summary>
        public virtual string CFeTesteFimAFim(int numeroSessao, string codigoDeAtivacao, string dadosVenda)
        {
            string retorno = string.Empty;
            string dados = string.Empty;
            try
            {
                // Decoding goes from Base64 to bytes and then from bytes to text as UTF-8; for
                // example, "w6k=" becomes the single character "é".
                dados = Encoding.UTF8.GetString(Convert.FromBase64String(dadosVenda));
            }
            catch
            {
                // Any exception from decoding, including one from null input, keeps the payload as
                // it was received.
                dados = dadosVenda;
            }

            try
            {
                retorno = PtrToStringUTF8(TesteFimAFim(numeroSessao, codigoDeAtivacao, dados));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Same two-stage handling as the sale test: decode the payload when it is Base64,
        /// otherwise send it as is, then wrap the native reply.
        /// </summary>
        public virtual string CFeEnviarDadosVenda(int numeroSessao, string codigoDeAtivacao, string dadosVenda)
        {
            string retorno = string.Empty;
            string dados = string.Empty;
            try
            {
                dados = Encoding.UTF8.GetString(Convert.FromBase64String(dadosVenda));
            }
            catch
            {
                dados = dadosVenda;
            }

            try
            {
                retorno = PtrToStringUTF8(EnviarDadosVenda(numeroSessao, codigoDeAtivacao, dados));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// The cancellation key chave is never decoded. Only dadosCancelamento goes through the
        /// Base64 attempt before the four arguments reach CancelarUltimaVenda.
        /// </summary>
        public virtual string CFeCancelarUltimaVenda(int numeroSessao, string codigoDeAtivacao, string chave, string dadosCancelamento)
        {
            string retorno = string.Empty;
            string dados = string.Empty;
            try
            {
                dados = Encoding.UTF8.GetString(Convert.FromBase64String(dadosCancelamento));
            }
            catch
            {
                dados = dadosCancelamento;
            }

            try
            {
                retorno = PtrToStringUTF8(CancelarUltimaVenda(numeroSessao, codigoDeAtivacao, chave, dados));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeAssociarAssinatura(int numeroSessao, string codigoDeAtivacao, string CNPJ, string assinaturaCNPJ)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(AssociarAssinatura(numeroSessao, codigoDeAtivacao, CNPJ, assinaturaCNPJ));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeConfigurarInterfaceDeRede(int numeroSessao, string codigoDeAtivacao, string dadosConfiguracao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(ConfigurarInterfaceDeRede(numeroSessao, codigoDeAtivacao, dadosConfiguracao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeComunicarCertificadoICPBRASIL(int numeroSessao, string codigoDeAtivacao, string certificado)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(ComunicarCertificadoICPBRASIL(numeroSessao, codigoDeAtivacao, certificado));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeTrocarCodigoDeAtivacao(int numeroSessao, string codigoDeAtivacao, int opcao, string novoCodigo, string confNovoCodigo)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(TrocarCodigoDeAtivacao(numeroSessao, codigoDeAtivacao, opcao, novoCodigo, confNovoCodigo));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeCloseSerial()
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(CloseSerial());
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Port, speed, data bits, parity and stop bits are forwarded unchanged and in this order,
        /// with no checks made here.
        /// </summary>
        public virtual string CFeAbreSerialSAT(int commPort, int baud, int nBits, int paridade, int nStops)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(AbreSerialSAT(commPort, baud, nBits, paridade, nStops));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Unlike the Bematech client, this never calls the native library or looks at its
        /// arguments. Every call returns the same code string "11003", whatever session is asked
        /// about.
        /// </summary>
        public virtual string CFeConsultarNumeroSessao(
            int numeroSessao,
            [MarshalAs(UnmanagedType.AnsiBStr)] string codigoDeAtivacao,
            int numeroSessaoConsultada
        )
        {
            return "11003";
        }

        public virtual string CFeAtualizarSoftwareSAT(int numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] string codigoDeAtivacao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(AtualizarSoftwareSAT(numeroSessao, codigoDeAtivacao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeBloquearSAT(int numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] string codigoDeAtivacao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(BloquearSAT(numeroSessao, codigoDeAtivacao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeDesbloquearSAT(int numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] string codigoDeAtivacao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(DesbloquearSAT(numeroSessao, codigoDeAtivacao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        public virtual string CFeExtrairLogs(int numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] string codigoDeAtivacao)
        {
            string retorno = string.Empty;
            try
            {
                retorno = PtrToStringUTF8(ExtrairLogs(numeroSessao, codigoDeAtivacao));
            }
            catch (Exception ex)
            {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Reads the session number kept by the base class; nothing in this class assigns it.
        /// </summary>
        public int CFeNumeroSessao()
        {
            return NumeroSessao;
        }
        /// <summary>
        /// Returns mensagemErro unchanged for every codigoErro. A caller going through ISat
        /// therefore gets the bare message from Dimep, where the Bematech client may add a note
        /// about the 30-minute cancellation window.
        /// </summary>
        public string CFeTrataRetornoInconclusivoCancelamento(string codigoErro, string mensagemErro)
        {
            return mensagemErro;
        }
    }
}
