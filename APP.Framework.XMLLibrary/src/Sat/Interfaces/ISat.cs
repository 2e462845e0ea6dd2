/*
 * Declares the contract for driving a SAT device, with one method per operation. Each returns the
 * device's reply as a String, except CFeNumeroSessao, which returns an Int32 (the type every
 * numeroSessao parameter takes), and CaminhoSATDll, which returns nothing. Most calls pass a
 * session number first and an activation code second.
 */
using System;
using System.Runtime.InteropServices;

namespace APP.Framework.XMLLibrary.Sat.Interfaces
{
    public interface ISat
    {
        void CaminhoSATDll(String caminhoSATDLL);
        String CFeConsultarSat(Int32 numeroSessao);
        String CFeConsultarStatusOperacional(Int32 numeroSessao, String codigoDeAtivacao);
        String CFeAtivarSat(Int32 numeroSessao, Int32 subComando, String codigoDeAtivacao, String CNPJ, Int32 cUF);
        String CFeTesteFimAFim(Int32 numeroSessao, String codigoDeAtivacao, String dadosVenda);
        String CFeEnviarDadosVenda(Int32 numeroSessao, String codigoDeAtivacao, String dadosVenda);
        String CFeCancelarUltimaVenda(Int32 numeroSessao, String codigoDeAtivacao, String chave, String dadosCancelamento);
        String CFeAssociarAssinatura(Int32 numeroSessao, String codigoDeAtivacao, String CNPJ, String assinaturaCNPJ);
        String CFeConfigurarInterfaceDeRede(Int32 numeroSessao, String codigoDeAtivacao, String dadosConfiguracao);
        String CFeComunicarCertificadoICPBRASIL(Int32 numeroSessao, String codigoDeAtivacao, String certificado);
        String CFeTrocarCodigoDeAtivacao(Int32 numeroSessao, String codigoDeAtivacao, Int32 opcao, String novoCodigo, String confNovoCodigo);
        String CFeCloseSerial();
        /// <summary>
        /// Serial settings are plain integers for port, baud rate, data bits, parity and stop bits,
        /// with no enum to restrict their ranges.
        /// </summary>
        String CFeAbreSerialSAT(Int32 commPort, Int32 baud, Int32 nBits, Int32 paridade, Int32 nStops);
        /// <summary>
        /// Only these five methods mark the activation code for ANSI BSTR marshalling, which takes
        /// effect when the interface is called through COM interop; the other string parameters
        /// keep the default marshalling.
        /// </summary>
        String CFeConsultarNumeroSessao(Int32 numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] String codigoDeAtivacao, Int32 numeroSessaoConsultada);
        String CFeAtualizarSoftwareSAT(Int32 numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] String codigoDeAtivacao);
        String CFeBloquearSAT(Int32 numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] String codigoDeAtivacao);
        String CFeDesbloquearSAT(Int32 numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] String codigoDeAtivacao);
        String CFeExtrairLogs(Int32 numeroSessao, [MarshalAs(UnmanagedType.AnsiBStr)] String codigoDeAtivacao);
        Int32 CFeNumeroSessao();
        String CFeTrataRetornoInconclusivoCancelamento(String codigoErro, String mensagemErro);
    }
}
