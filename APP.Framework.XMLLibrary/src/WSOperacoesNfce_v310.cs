/*
 * Chooses, for each web service operation this type exposes (NfeAutorizacao, NfeConsulta,
 * NfeInutilizacao, NfeRetAutorizacao, NfeStatusServico and RecepcaoEvento), which generated client
 * object and matching nfeCabecMsg header object the caller should use. Every method reads three
 * values from ConfiguracaoEmpresa in a fixed order: Ambiente picks the homologation or production
 * branch, then TipoEmissao can short-circuit to nulls, then Estado picks the state. Results come
 * back through two ref object parameters, so callers cast them to the concrete type they expect.
 * Most states reuse one shared client per operation, while a few get their own namespace types.
 * The BA cases in two methods also write a method name back into ConfiguracaoEmpresa.
 */
using System;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloDistribuicao;

namespace APP.Framework.XMLLibrary
{
	/// <summary>
	/// Declares no fields. Each method reads ConfiguracaoEmpresa when it is called, so a change to
	/// Ambiente, TipoEmissao or Estado after construction takes effect on the next call, yet only
	/// the constructor checks that Estado is non-empty.
	/// </summary>
	public class WSOperacoesNfce_v310 : WSOperacoesNfce
	{
		/// <summary>
		/// Fails fast with a plain Exception when Estado is null or empty. Without this check,
		/// Estado "" would match no switch case later, and each method would quietly hand back the
		/// caller's own ref values unchanged.
		/// </summary>
		public WSOperacoesNfce_v310()
		{
			if (string.IsNullOrEmpty(ConfiguracaoEmpresa.Estado))
			{
				throw new Exception("Configuração do parâmetro do estado inválida");
			}
		}

		/// <summary>
		/// Fills servico with an authorization client and cabecMsg with the header type from the
		/// same generated namespace, so the two always belong together. If Estado matches no case,
		/// for example "MG" or lower-case "sp", neither ref is written, and the caller gets back
		/// what it passed in.
		/// </summary>
		public void NFC_NfeAutorizacao(ref object servico, ref object cabecMsg)
		{
			// The shared client and header are built on every call, even on paths that return
			// nulls or hand out another state's type. The plain cases below return this very pair.
			NfceWebServices.SVRS_310_NfceAutorizacaoLote.NfeAutorizacao nfeAutorizacao = new NfceWebServices.SVRS_310_NfceAutorizacaoLote.NfeAutorizacao();
			NfceWebServices.SVRS_310_NfceAutorizacaoLote.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceAutorizacaoLote.nfeCabecMsg();
			// Calling ToUpper lets both "Homologação" and "HOMOLOGAÇÃO" select this branch, and
			// any other text, such as "Produção", goes to the else branch. A null Ambiente throws
			// NullReferenceException before either ref is touched.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// This check runs before the state switch, so a contingency mode overrides every
				// state. For example, TipoEmissao "Contingência (SCAN)" upper-cases to text
				// containing "(SCAN)", both refs become null, and callers must test for null
				// before using servico.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Gives the same null result as the SCAN check. A TipoEmissao containing both
				// markers already returned at the SCAN test.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				string estado = ConfiguracaoEmpresa.Estado;
				// The match is an ordinal, case-sensitive comparison against upper-case two-letter
				// codes, so Estado must be stored exactly in that form to find its case.
				switch (estado)
				{
					// The plain cases return the shared client with no Url assigned on this path,
					// so it keeps whatever address its type starts with.
					case "AC":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						// AM keeps the shared client and header types and only replaces the
						// address with its own homologation host.
						nfeAutorizacao.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES is given the same address string as the RS case further down, so on
						// this path ES and RS produce identical results.
						nfeAutorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// MS receives a separate client and header pair from a namespace specific
						// to homologation. No Url is set here, so the address is the one that type
						// carries.
						servico = new NfceWebServices.MS_310_NfceAutorizacao_Homologacao.NfeAutorizacao();
						cabecMsg = new NfceWebServices.MS_310_NfceAutorizacao_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						// MT, like AM and PE, keeps the shared types and gets a state host. The
						// ?wsdl suffix is part of the assigned string.
						nfeAutorizacao.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao?wsdl";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR uses the NfeAutorizacao3 type in both environments. Here it keeps its
						// type's address, while the production branch assigns one explicitly.
						servico = new NfceWebServices.PR_310_NfceAutorizacaoLote.NfeAutorizacao3();
						cabecMsg = new NfceWebServices.PR_310_NfceAutorizacaoLote.nfeCabecMsg();
						break;
					case "PE":
						nfeAutorizacao.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeAutorizacao?wsdl";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeAutorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP also switches to its own namespace pair, and, as with MS and PR on
						// this path, it sets no Url.
						servico = new NfceWebServices.SP_310_NfceAutorizacaoLote.NfeAutorizacao();
						cabecMsg = new NfceWebServices.SP_310_NfceAutorizacaoLote.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// The production branch repeats both contingency checks on its own, so any change
				// to the SCAN or DPEC rule has to be made in both branches of every method.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Sets the production default before the switch. Cases that assign their own Url
				// afterwards overwrite it, so the last assignment wins: Estado "RS" first gets
				// this address and then the RS-specific one.
				nfeAutorizacao.Url = "https://nfce.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					// AC and the other plain cases return the shared client, which still holds the
					// default production address set just above.
					case "AC":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeAutorizacao.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// In production ES moves to its own namespace instead of the shared client
						// it uses in homologation. The concrete type a caller receives for ES
						// therefore depends on Ambiente.
						servico = new NfceWebServices.ES_310_NfceAutorizacao.NfeAutorizacao();
						cabecMsg = new NfceWebServices.ES_310_NfceAutorizacao.nfeCabecMsg();
						break;
					case "GO":
						// GO also gets a dedicated pair only in production. In homologation it
						// falls under the plain shared case.
						servico = new NfceWebServices.GO_310_NfceAutorizacaoLote.NfeAutorizacao();
						cabecMsg = new NfceWebServices.GO_310_NfceAutorizacaoLote.nfeCabecMsg();
						break;
					case "MA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						servico = new NfceWebServices.MS_310_NfceAutorizacao.NfeAutorizacao();
						cabecMsg = new NfceWebServices.MS_310_NfceAutorizacao.nfeCabecMsg();
						break;
					case "MT":
						nfeAutorizacao.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao?wsdl";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR builds a fresh client and header in local variables and sets an
						// explicit production address on them, leaving the shared pair from the
						// top of the method untouched.
						NfceWebServices.PR_310_NfceAutorizacaoLote.NfeAutorizacao3 nfeAutorizacaoPR = new NfceWebServices.PR_310_NfceAutorizacaoLote.NfeAutorizacao3();
						NfceWebServices.PR_310_NfceAutorizacaoLote.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_NfceAutorizacaoLote.nfeCabecMsg();
						nfeAutorizacaoPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3?wsdl ";
						servico = nfeAutorizacaoPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						// PE has its own namespace only here. In homologation it reuses the shared
						// client with a PE address instead.
						NfceWebServices.PE_310_NfceAutorizacaoLote.NfeAutorizacao nfeAutorizacaoPE = new NfceWebServices.PE_310_NfceAutorizacaoLote.NfeAutorizacao();
						NfceWebServices.PE_310_NfceAutorizacaoLote.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_NfceAutorizacaoLote.nfeCabecMsg();
						nfeAutorizacaoPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeAutorizacao?wsdl";
						servico = nfeAutorizacaoPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeAutorizacao.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP follows the PR pattern: a new pair from its own namespace, with the
						// production address set before both refs are assigned.
						NfceWebServices.SP_310_NfceAutorizacaoLote.NfeAutorizacao nfeAutorizacaoSP = new NfceWebServices.SP_310_NfceAutorizacaoLote.NfeAutorizacao();
						NfceWebServices.SP_310_NfceAutorizacaoLote.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceAutorizacaoLote.nfeCabecMsg();
						nfeAutorizacaoSP.Url = "https://nfce.fazenda.sp.gov.br/ws/nfeautorizacao.asmx ";
						servico = nfeAutorizacaoSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}

		/// <summary>
		/// Picks the NfeConsulta client with the same Ambiente, TipoEmissao and Estado sequence as
		/// NFC_NfeAutorizacao. It also has a side effect: selecting BA, in either environment,
		/// writes MetodoConsultaNF in ConfiguracaoEmpresa. No other case here resets that value.
		/// </summary>
		public void NFC_NfeConsulta(ref object servico, ref object cabecMsg)
		{
			// NfeConsulta2 is the shared query client. Its header comes from the same
			// SVRS_310_NfceConsultaNF2 namespace, because each generated namespace declares its
			// own distinct nfeCabecMsg type.
			NfceWebServices.SVRS_310_NfceConsultaNF2.NfeConsulta2 nfeConsulta = new NfceWebServices.SVRS_310_NfceConsultaNF2.NfeConsulta2();
			NfceWebServices.SVRS_310_NfceConsultaNF2.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceConsultaNF2.nfeCabecMsg();
			// Uses the same case-insensitive comparison as the other methods. Only text equal to
			// "HOMOLOGAÇÃO" once upper-cased leads here.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// The contingency check comes before the state lookup, so the BA write further
				// down never happens for a SCAN or DPEC emission type.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				string estado = ConfiguracaoEmpresa.Estado;
				// A state missing from the cases leaves both refs as passed and does not write
				// MetodoConsultaNF.
				switch (estado)
				{
					case "AC":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeConsulta.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta2";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						// The shared configuration is written here, after both refs are set. The
						// value stays in ConfiguracaoEmpresa for later calls, whatever state they
						// use.
						ConfiguracaoEmpresa.MetodoConsultaNF = "nfeConsultaNF2";
						break;
					case "DF":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// In homologation ES points at the RS host address used by the RS case,
						// just as it does in the authorization method.
						nfeConsulta.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// The MS homologation pair comes from a namespace with a _Homologacao
						// suffix. No Url is set, so that type's address is used.
						servico = new NfceWebServices.MS_310_NfceConsulta_Homologacao.NfeConsulta2();
						cabecMsg = new NfceWebServices.MS_310_NfceConsulta_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						nfeConsulta.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeConsulta2?wsdl";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// For PR the query type is NfeConsulta3, declared in a namespace named
						// PR_310_NfceConsultarNF2. A caller casting servico for PR must expect
						// that type.
						servico = new NfceWebServices.PR_310_NfceConsultarNF2.NfeConsulta3();
						cabecMsg = new NfceWebServices.PR_310_NfceConsultarNF2.nfeCabecMsg();
						break;
					case "PE":
						nfeConsulta.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeConsulta2?wsdl";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeConsulta.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP returns its own NfeConsulta2 type, which is distinct from the shared
						// SVRS NfeConsulta2 even though the class names match.
						servico = new NfceWebServices.SP_310_NfceConsultaNF2.NfeConsulta2();
						cabecMsg = new NfceWebServices.SP_310_NfceConsultaNF2.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// The production path again clears both refs for SCAN or DPEC before any address
				// or configuration value is set.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// This is the default production query address for every plain case that does not
				// override it below.
				nfeConsulta.Url = "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					case "AC":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeConsulta.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta2";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						// Production BA writes the same MetodoConsultaNF value as homologation BA,
						// so the stored name does not depend on Ambiente.
						ConfiguracaoEmpresa.MetodoConsultaNF = "nfeConsultaNF2";
						break;
					case "DF":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES gets a dedicated production pair here but the shared client in
						// homologation, so its runtime type differs between the two environments.
						servico = new NfceWebServices.ES_310_NfceConsultaNF2.NfeConsulta2();
						cabecMsg = new NfceWebServices.ES_310_NfceConsultaNF2.nfeCabecMsg();
						break;
					case "GO":
						servico = new NfceWebServices.GO_310_NfceConsultaNF2.NfeConsulta2();
						cabecMsg = new NfceWebServices.GO_310_NfceConsultaNF2.nfeCabecMsg();
						break;
					case "MA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "MS":
						servico = new NfceWebServices.MS_310_NfceConsulta.NfeConsulta2();
						cabecMsg = new NfceWebServices.MS_310_NfceConsulta.nfeCabecMsg();
						break;
					case "MT":
						nfeConsulta.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeConsulta2?wsdl";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// The PR production client is built locally and given its own NFeConsulta3
						// address. The shared nfeConsulta keeps the default set above, but it is
						// not returned for PR.
						NfceWebServices.PR_310_NfceConsultarNF2.NfeConsulta3 nfeConsultaPR = new NfceWebServices.PR_310_NfceConsultarNF2.NfeConsulta3();
						NfceWebServices.PR_310_NfceConsultarNF2.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_NfceConsultarNF2.nfeCabecMsg();
						nfeConsultaPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeConsulta3?wsdl ";
						servico = nfeConsultaPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						// PE production uses its own NfeConsulta2 type with an explicit address.
						// In homologation the shared client carries the PE address instead.
						NfceWebServices.PE_310_NfceConsultarNF2.NfeConsulta2 nfeConsultaPE = new NfceWebServices.PE_310_NfceConsultarNF2.NfeConsulta2();
						NfceWebServices.PE_310_NfceConsultarNF2.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_NfceConsultarNF2.nfeCabecMsg();
						nfeConsultaPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeConsulta2?wsdl";
						servico = nfeConsultaPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RS":
						// RS overwrites the default production address just set on the shared
						// client, so the RS host is what the caller receives.
						nfeConsulta.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeConsulta;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP builds its own pair and sets its address before the refs are
						// assigned, so servico already holds the final Url when the method
						// returns.
						NfceWebServices.SP_310_NfceConsultaNF2.NfeConsulta2 nfeConsultaSP = new NfceWebServices.SP_310_NfceConsultaNF2.NfeConsulta2();
						NfceWebServices.SP_310_NfceConsultaNF2.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceConsultaNF2.nfeCabecMsg();
						nfeConsultaSP.Url = "https://nfce.fazenda.sp.gov.br/ws/nfeconsulta2.asmx ";
						servico = nfeConsultaSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}

		/// <summary>
		/// Picks the NfeInutilizacao client by the same steps. Here BA writes MetodoInutilizacao
		/// only on the production path, so in homologation that field keeps whatever value it held
		/// before.
		/// </summary>
		public void NFC_NfeInutilizacao(ref object servico, ref object cabecMsg)
		{
			// The shared client and header both come from SVRS_310_NfceInutilizacaoNF2 and are
			// returned together for every plain case.
			NfceWebServices.SVRS_310_NfceInutilizacaoNF2.NfeInutilizacao2 nfeInutilizacao = new NfceWebServices.SVRS_310_NfceInutilizacaoNF2.NfeInutilizacao2();
			NfceWebServices.SVRS_310_NfceInutilizacaoNF2.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceInutilizacaoNF2.nfeCabecMsg();
			// Ambiente decides between the homologation addresses and the production default. Any
			// value other than homologation counts as production.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// Returns both refs as null for SCAN before Estado is read, so a null Estado does
				// not matter on this path.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Gives the same null outcome for DPEC, so a caller cannot tell from the refs
				// alone which contingency marker caused it.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				string estado = ConfiguracaoEmpresa.Estado;
				// Estado is matched exactly. An unlisted state leaves the caller's servico and
				// cabecMsg untouched.
				switch (estado)
				{
					case "AC":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						// AM uses the shared inutilização client with its own homologation host.
						nfeInutilizacao.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao2";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES and RS share one homologation address here. Its path is all
						// lower-case, while the other methods use mixed-case paths.
						nfeInutilizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// MS returns its homologation-specific NfeInutilizacao2 pair, and that
						// type supplies the address.
						servico = new NfceWebServices.MS_310_NfceInutilizacao_Homologacao.NfeInutilizacao2();
						cabecMsg = new NfceWebServices.MS_310_NfceInutilizacao_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						nfeInutilizacao.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao2?wsdl";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR returns NfeInutilizacao3 rather than NfeInutilizacao2, so code
						// casting servico has to allow for that type when Estado is PR.
						servico = new NfceWebServices.PR_310_NfceInutilizacaoNF2.NfeInutilizacao3();
						cabecMsg = new NfceWebServices.PR_310_NfceInutilizacaoNF2.nfeCabecMsg();
						break;
					case "PE":
						nfeInutilizacao.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeInutilizacao2?wsdl";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeInutilizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP gets its own namespace pair and no explicit Url in homologation.
						servico = new NfceWebServices.SP_310_NfceInutilizacaoNF2.NfeInutilizacao2();
						cabecMsg = new NfceWebServices.SP_310_NfceInutilizacaoNF2.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// Production begins with the same contingency checks, which keep the production
				// default below from being applied for SCAN or DPEC.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Sets the default production address once. AM, MT and RS overwrite it in their
				// cases, and the plain cases keep it.
				nfeInutilizacao.Url = "https://nfce.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					case "AC":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeInutilizacao.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao2";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						// The configuration write happens only in this production BA case, after
						// servico and cabecMsg are set. Homologation BA returns the shared client
						// without touching MetodoInutilizacao.
						ConfiguracaoEmpresa.MetodoInutilizacao = "nfeInutilizacaoNF2";
						break;
					case "DF":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES production uses its own inutilização namespace rather than the shared
						// SVRS client.
						servico = new NfceWebServices.ES_310_NfceInutilizacaoNF2.NfeInutilizacao2();
						cabecMsg = new NfceWebServices.ES_310_NfceInutilizacaoNF2.nfeCabecMsg();
						break;
					case "GO":
						// GO also gets a dedicated pair only in production, with no Url assigned
						// here.
						servico = new NfceWebServices.GO_310_NfceInutilizacaoNF2.NfeInutilizacao2();
						cabecMsg = new NfceWebServices.GO_310_NfceInutilizacaoNF2.nfeCabecMsg();
						break;
					case "MA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// MS production switches from the _Homologacao namespace to
						// MS_310_NfceInutilizacao. Both keep the address defined by their own
						// type.
						servico = new NfceWebServices.MS_310_NfceInutilizacao.NfeInutilizacao2();
						cabecMsg = new NfceWebServices.MS_310_NfceInutilizacao.nfeCabecMsg();
						break;
					case "MT":
						nfeInutilizacao.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao2?wsdl";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR gets a new NfeInutilizacao3 client with an explicit production
						// address, separate from the shared client.
						NfceWebServices.PR_310_NfceInutilizacaoNF2.NfeInutilizacao3 nfeInutilizacaoPR = new NfceWebServices.PR_310_NfceInutilizacaoNF2.NfeInutilizacao3();
						NfceWebServices.PR_310_NfceInutilizacaoNF2.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_NfceInutilizacaoNF2.nfeCabecMsg();
						nfeInutilizacaoPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeInutilizacao3?wsdl ";
						servico = nfeInutilizacaoPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						// PE uses a dedicated production pair with its own address string.
						NfceWebServices.PE_310_NfceInutilizacaoNF2.NfeInutilizacao2 nfeInutilizacaoPE = new NfceWebServices.PE_310_NfceInutilizacaoNF2.NfeInutilizacao2();
						NfceWebServices.PE_310_NfceInutilizacaoNF2.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_NfceInutilizacaoNF2.nfeCabecMsg();
						nfeInutilizacaoPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeInutilizacao2?wsdl";
						servico = nfeInutilizacaoPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						// RS replaces the default with its own host, even though it reuses the
						// shared client type.
						nfeInutilizacao.Url = "https://nfce.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeInutilizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP creates its own pair and sets the address on the local client before
						// handing both back.
						NfceWebServices.SP_310_NfceInutilizacaoNF2.NfeInutilizacao2 nfeInutilizacaoSP = new NfceWebServices.SP_310_NfceInutilizacaoNF2.NfeInutilizacao2();
						NfceWebServices.SP_310_NfceInutilizacaoNF2.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceInutilizacaoNF2.nfeCabecMsg();
						nfeInutilizacaoSP.Url = "https://nfce.fazenda.sp.gov.br/ws/nfeinutilizacao2.asmx ";
						servico = nfeInutilizacaoSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}

		/// <summary>
		/// Picks the NfeRetAutorizacao client. Its routing matches NFC_NfeAutorizacao case by case:
		/// the same states get a state host, the same states get dedicated types, and no
		/// configuration value is written.
		/// </summary>
		public void NFC_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
		{
			// The shared client and header come from SVRS_310_NfceRetAutorizacaoLote and are
			// returned for all plain cases in both environments.
			NfceWebServices.SVRS_310_NfceRetAutorizacaoLote.NfeRetAutorizacao nfeRetAutorizacao = new NfceWebServices.SVRS_310_NfceRetAutorizacaoLote.NfeRetAutorizacao();
			NfceWebServices.SVRS_310_NfceRetAutorizacaoLote.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceRetAutorizacaoLote.nfeCabecMsg();
			// The same branch test as the other methods. A null Ambiente throws before either ref
			// is assigned.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// SCAN leaves both refs null, so a caller polling for a result gets no client
				// object to call.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// With no contingency marker present, Estado alone decides which client is
				// returned on this path.
				string estado = ConfiguracaoEmpresa.Estado;
				switch (estado)
				{
					case "AC":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeRetAutorizacao.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						nfeRetAutorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// MS uses its homologation-specific retorno pair rather than the shared
						// client.
						servico = new NfceWebServices.MS_310_NfceRetAutorizacao_Homologacao.NfeRetAutorizacao();
						cabecMsg = new NfceWebServices.MS_310_NfceRetAutorizacao_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						nfeRetAutorizacao.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao?wsdl";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR returns NfeRetAutorizacao3, in line with the "3" types PR uses in the
						// other methods.
						servico = new NfceWebServices.PR_310_NfceRetAutorizacaoLote.NfeRetAutorizacao3();
						cabecMsg = new NfceWebServices.PR_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						break;
					case "PE":
						nfeRetAutorizacao.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeRetAutorizacao?wsdl";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeRetAutorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						servico = new NfceWebServices.SP_310_NfceRetAutorizacaoLote.NfeRetAutorizacao();
						cabecMsg = new NfceWebServices.SP_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// The production contingency checks again run before the default address is
				// applied.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// This default applies to the plain cases. AM, MT and RS overwrite it in their own
				// cases.
				nfeRetAutorizacao.Url = "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					case "AC":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeRetAutorizacao.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES production has a dedicated retorno namespace, so its runtime type
						// differs from the one used in homologation.
						servico = new NfceWebServices.ES_310_NfceRetAutorizacao.NfeRetAutorizacao();
						cabecMsg = new NfceWebServices.ES_310_NfceRetAutorizacao.nfeCabecMsg();
						break;
					case "GO":
						servico = new NfceWebServices.GO_310_NfceRetAutorizacaoLote.NfeRetAutorizacao();
						cabecMsg = new NfceWebServices.GO_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						break;
					case "MA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "MS":
						servico = new NfceWebServices.MS_310_NfceRetAutorizacao.NfeRetAutorizacao();
						cabecMsg = new NfceWebServices.MS_310_NfceRetAutorizacao.nfeCabecMsg();
						break;
					case "MT":
						nfeRetAutorizacao.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao?wsdl";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR builds its own client and header, with the explicit production
						// address set before assignment.
						NfceWebServices.PR_310_NfceRetAutorizacaoLote.NfeRetAutorizacao3 nfeRetAutorizacaoPR = new NfceWebServices.PR_310_NfceRetAutorizacaoLote.NfeRetAutorizacao3();
						NfceWebServices.PR_310_NfceRetAutorizacaoLote.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						nfeRetAutorizacaoPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRetAutorizacao3?wsdl ";
						servico = nfeRetAutorizacaoPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						NfceWebServices.PE_310_NfceRetAutorizacaoLote.NfeRetAutorizacao nfeRetAutorizacaoPE = new NfceWebServices.PE_310_NfceRetAutorizacaoLote.NfeRetAutorizacao();
						NfceWebServices.PE_310_NfceRetAutorizacaoLote.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						nfeRetAutorizacaoPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeRetAutorizacao?wsdl";
						servico = nfeRetAutorizacaoPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RS":
						// RS replaces the default production address on the shared client with its
						// own host.
						nfeRetAutorizacao.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeRetAutorizacao;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP returns a freshly built pair from its own namespace, with the
						// production address already set.
						NfceWebServices.SP_310_NfceRetAutorizacaoLote.NfeRetAutorizacao nfeRetAutorizacaoSP = new NfceWebServices.SP_310_NfceRetAutorizacaoLote.NfeRetAutorizacao();
						NfceWebServices.SP_310_NfceRetAutorizacaoLote.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceRetAutorizacaoLote.nfeCabecMsg();
						nfeRetAutorizacaoSP.Url = "https://nfce.fazenda.sp.gov.br/ws/nferetautorizacao.asmx ";
						servico = nfeRetAutorizacaoSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}

		/// <summary>
		/// Picks the NfeStatusServico client by the same Ambiente, TipoEmissao and Estado steps. It
		/// writes nothing to ConfiguracaoEmpresa, so calling it only fills the two refs.
		/// </summary>
		public void NFC_NfeStatusServico(ref object servico, ref object cabecMsg)
		{
			// The shared status client and header come from SVRS_310_NfceStatusServicoNF2 and are
			// returned for every plain case.
			NfceWebServices.SVRS_310_NfceStatusServicoNF2.NfeStatusServico2 nfeStatusServico = new NfceWebServices.SVRS_310_NfceStatusServicoNF2.NfeStatusServico2();
			NfceWebServices.SVRS_310_NfceStatusServicoNF2.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceStatusServicoNF2.nfeCabecMsg();
			// Any Ambiente other than homologation, including empty text, takes the production
			// branch and its default address.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// A SCAN emission type gives null refs here too, so a status check yields nothing
				// to call in contingency.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				string estado = ConfiguracaoEmpresa.Estado;
				// The same exact, case-sensitive state match. An unknown code leaves the caller's
				// ref values in place.
				switch (estado)
				{
					case "AC":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeStatusServico.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico2";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "ES":
						nfeStatusServico.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "MS":
						servico = new NfceWebServices.MS_310_NfceStatusServico_Homologacao.NfeStatusServico2();
						cabecMsg = new NfceWebServices.MS_310_NfceStatusServico_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						nfeStatusServico.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeStatusServico2?wsdl";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR returns NfeStatusServico3 from its own namespace, keeping its type's
						// address in homologation.
						servico = new NfceWebServices.PR_310_NfceStatusServicoNF2.NfeStatusServico3();
						cabecMsg = new NfceWebServices.PR_310_NfceStatusServicoNF2.nfeCabecMsg();
						break;
					case "PE":
						nfeStatusServico.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeStatusServico2?wsdl";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeStatusServico.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "SP":
						servico = new NfceWebServices.SP_310_NfceStatusServicoNF2.NfeStatusServico2();
						cabecMsg = new NfceWebServices.SP_310_NfceStatusServicoNF2.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// Clears both refs for the contingency modes before the production default is set.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Sets the default production status address. Later case assignments overwrite it
				// for AM, MT and RS.
				nfeStatusServico.Url = "https://nfce.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					case "AC":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "AM":
						nfeStatusServico.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico2";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES production uses a dedicated namespace whose name has no NF2 suffix,
						// unlike the SVRS one.
						servico = new NfceWebServices.ES_310_NfceStatusServico.NfeStatusServico2();
						cabecMsg = new NfceWebServices.ES_310_NfceStatusServico.nfeCabecMsg();
						break;
					case "GO":
						servico = new NfceWebServices.GO_310_NfceStatusServicoNF2.NfeStatusServico2();
						cabecMsg = new NfceWebServices.GO_310_NfceStatusServicoNF2.nfeCabecMsg();
						break;
					case "MA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "MS":
						servico = new NfceWebServices.MS_310_NfceStatusServico.NfeStatusServico2();
						cabecMsg = new NfceWebServices.MS_310_NfceStatusServico.nfeCabecMsg();
						break;
					case "MT":
						nfeStatusServico.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeStatusServico2?wsdl";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR builds a local NfeStatusServico3 with an explicit production address.
						NfceWebServices.PR_310_NfceStatusServicoNF2.NfeStatusServico3 nfeStatusServicoPR = new NfceWebServices.PR_310_NfceStatusServicoNF2.NfeStatusServico3();
						NfceWebServices.PR_310_NfceStatusServicoNF2.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_NfceStatusServicoNF2.nfeCabecMsg();
						nfeStatusServicoPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeStatusServico3?wsdl ";
						servico = nfeStatusServicoPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						// PE gets its own NfeStatusServico2 type and address, distinct from the
						// shared SVRS class of the same name.
						NfceWebServices.PE_310_NfceStatusServicoNF2.NfeStatusServico2 nfeStatusServicoPE = new NfceWebServices.PE_310_NfceStatusServicoNF2.NfeStatusServico2();
						NfceWebServices.PE_310_NfceStatusServicoNF2.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_NfceStatusServicoNF2.nfeCabecMsg();
						nfeStatusServicoPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeStatusServico2?wsdl";
						servico = nfeStatusServicoPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RS":
						nfeStatusServico.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = nfeStatusServico;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP creates its own pair, sets the address, then assigns both refs.
						NfceWebServices.SP_310_NfceStatusServicoNF2.NfeStatusServico2 nfeStatusServicoSP = new NfceWebServices.SP_310_NfceStatusServicoNF2.NfeStatusServico2();
						NfceWebServices.SP_310_NfceStatusServicoNF2.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceStatusServicoNF2.nfeCabecMsg();
						nfeStatusServicoSP.Url = "https://nfce.fazenda.sp.gov.br/ws/nfestatusservico2.asmx ";
						servico = nfeStatusServicoSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}

		/// <summary>
		/// Picks the RecepcaoEvento client by the same steps. The dedicated namespaces for PR, PE
		/// and GO are named RecepcaoEvento without the Nfce prefix, so a caller casting servico
		/// must match those exact types.
		/// </summary>
		public void NFC_RecepcaoEvento(ref object servico, ref object cabecMsg)
		{
			// The shared event client and its header come from SVRS_310_NfceRecepcaoEvento and are
			// returned for the plain cases.
			NfceWebServices.SVRS_310_NfceRecepcaoEvento.RecepcaoEvento recepcaoEvento = new NfceWebServices.SVRS_310_NfceRecepcaoEvento.RecepcaoEvento();
			NfceWebServices.SVRS_310_NfceRecepcaoEvento.nfeCabecMsg cabecalho = new NfceWebServices.SVRS_310_NfceRecepcaoEvento.nfeCabecMsg();
			// The same environment test as elsewhere, decided by upper-cased exact equality.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// SCAN and DPEC return nulls before any event client is chosen, whatever Estado
				// holds.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				string estado = ConfiguracaoEmpresa.Estado;
				// The state lookup is exact, and a code with no case leaves both refs as the
				// caller passed them.
				switch (estado)
				{
					case "AC":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "AM":
						recepcaoEvento.Url = "https://homnfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "ES":
						// ES and RS share one homologation event address under the RS host.
						recepcaoEvento.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "GO":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "MA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "MS":
						// MS returns its homologation event pair with that type's own address.
						servico = new NfceWebServices.MS_310_NfceRecepcaoEvento_Homologacao.RecepcaoEvento();
						cabecMsg = new NfceWebServices.MS_310_NfceRecepcaoEvento_Homologacao.nfeCabecMsg();
						break;
					case "MT":
						recepcaoEvento.Url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento?wsdl";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR uses PR_310_RecepcaoEvento in both environments. Here it is not given
						// an explicit Url.
						servico = new NfceWebServices.PR_310_RecepcaoEvento.RecepcaoEvento();
						cabecMsg = new NfceWebServices.PR_310_RecepcaoEvento.nfeCabecMsg();
						break;
					case "PE":
						recepcaoEvento.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/RecepcaoEvento?wsdl";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RJ":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RS":
						recepcaoEvento.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "SP":
						servico = new NfceWebServices.SP_310_NfceRecepcaoEvento.RecepcaoEvento();
						cabecMsg = new NfceWebServices.SP_310_NfceRecepcaoEvento.nfeCabecMsg();
						break;
				}
			}
			else
			{
				// Production clears both refs for SCAN before any address is applied.
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				// Default production event address for the plain cases. AM, MT and RS overwrite
				// it.
				recepcaoEvento.Url = "https://nfce.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
				string estado2 = ConfiguracaoEmpresa.Estado;
				switch (estado2)
				{
					case "AC":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "AP":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "AM":
						recepcaoEvento.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "BA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "DF":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "ES":
						servico = new NfceWebServices.ES_310_NfceRecepcaoEvento.RecepcaoEvento();
						cabecMsg = new NfceWebServices.ES_310_NfceRecepcaoEvento.nfeCabecMsg();
						break;
					case "GO":
						// GO production returns a pair from GO_310_RecepcaoEvento, a namespace
						// without the Nfce prefix.
						servico = new NfceWebServices.GO_310_RecepcaoEvento.RecepcaoEvento();
						cabecMsg = new NfceWebServices.GO_310_RecepcaoEvento.nfeCabecMsg();
						break;
					case "MA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "MS":
						recepcaoEvento.Url = "https://nfce.fazenda.ms.gov.br/producao/services2/RecepcaoEvento";
						servico = new NfceWebServices.MS_310_NfceRecepcaoEvento.RecepcaoEvento();
						cabecMsg = new NfceWebServices.MS_310_NfceRecepcaoEvento.nfeCabecMsg();
						break;
					case "MT":
						recepcaoEvento.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento?wsdl";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PA":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PB":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "PR":
						// PR builds its own event client and gives it an explicit production
						// address.
						NfceWebServices.PR_310_RecepcaoEvento.RecepcaoEvento recepcaoEventoPR = new NfceWebServices.PR_310_RecepcaoEvento.RecepcaoEvento();
						NfceWebServices.PR_310_RecepcaoEvento.nfeCabecMsg cabecalhoPR = new NfceWebServices.PR_310_RecepcaoEvento.nfeCabecMsg();
						recepcaoEventoPR.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento?wsdl ";
						servico = recepcaoEventoPR;
						cabecMsg = cabecalhoPR;
						break;
					case "PE":
						// PE production uses PE_310_RecepcaoEvento with its own address, while in
						// homologation it uses the shared client.
						NfceWebServices.PE_310_RecepcaoEvento.RecepcaoEvento recepcaoEventoPE = new NfceWebServices.PE_310_RecepcaoEvento.RecepcaoEvento();
						NfceWebServices.PE_310_RecepcaoEvento.nfeCabecMsg cabecalhoPE = new NfceWebServices.PE_310_RecepcaoEvento.nfeCabecMsg();
						recepcaoEventoPE.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/RecepcaoEvento?wsdl";
						servico = recepcaoEventoPE;
						cabecMsg = cabecalhoPE;
						break;
					case "RJ":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RN":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RS":
						// RS replaces the default production address on the shared event client.
						recepcaoEvento.Url = "https://nfce.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RO":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "RR":
						servico = recepcaoEvento;
						cabecMsg = cabecalho;
						break;
					case "SP":
						// SP returns its own event client with the production address set before
						// both refs are assigned.
						NfceWebServices.SP_310_NfceRecepcaoEvento.RecepcaoEvento recepcaoEventoSP = new NfceWebServices.SP_310_NfceRecepcaoEvento.RecepcaoEvento();
						NfceWebServices.SP_310_NfceRecepcaoEvento.nfeCabecMsg cabecalhoSP = new NfceWebServices.SP_310_NfceRecepcaoEvento.nfeCabecMsg();
						recepcaoEventoSP.Url = "https://nfce.fazenda.sp.gov.br/ws/recepcaoevento.asmx ";
						servico = recepcaoEventoSP;
						cabecMsg = cabecalhoSP;
						break;
				}
			}
		}
	}
}
