/*
 * Returns, through two ref parameters, a generated SOAP client and its matching header object for
 * one NF-e operation, chosen from the shared company settings in XMLDatabase.ConfiguracaoEmpresa.
 * Most operation methods decide in the same order. Ambiente picks the HomologaWebServices or the
 * WebServices family. A "(SCAN)" or "(DPEC)" marker in TipoEmissao can pick a contingency client.
 * Otherwise the two-letter Estado picks a state client, sometimes a shared client type pointed at
 * that state's Url. The instance keeps no state of its own, every call rereads the static
 * settings, and most methods end by throwing when servico is still null.
 */
using APP.Database;
using XMLDatabase = APP.Database.XMLDatabase;
using System;

namespace APP.Framework.XMLLibrary
{
	/// <summary>
	/// Implements WSOperacoes with one method per operation. The client types it builds mostly come
	/// from namespaces marked _200_, while the SVC_ methods near the end use namespaces marked
	/// _310_. Each method is independent of the others, so the order of calls does not matter.
	/// </summary>
	public class WSOperacoes_v200 : WSOperacoes
	{
		/// <summary>
		/// Refuses to create an instance when Estado is missing, so a company with no state fails
		/// here rather than later with a not-implemented message. Each method reads Estado again on
		/// every call, so a value changed after construction is not rechecked by this guard.
		/// </summary>
		public WSOperacoes_v200()
		{
			// IsNullOrEmpty rejects both null and "", but a whitespace-only value such as " "
			// passes this test and later matches no state case in any switch.
			if (string.IsNullOrEmpty(XMLDatabase.ConfiguracaoEmpresa.Estado))
			{
				// This is the base Exception type, the same type as the not-implemented errors
				// thrown by the methods, so callers can only tell the two apart by the message
				// text.
				throw new Exception("Configuração do parâmetro do estado inválida");
			}
		}

		/// <summary>
		/// Resolves the registry query client. In homologation every path sets null, so any listed
		/// state ends in the exception. In production only MT, PE, RS and SP get a client and
		/// header. Example: Ambiente "Produção", TipoEmissao "Normal" and Estado "RS" select the
		/// RS_200_P pair and return normally, while Estado "BA" sets both outputs to null and
		/// throws a message ending in "(BA)".
		/// </summary>
		public void ConsultaCadastro(ref object servico, ref object cabecMsg)
		{
			string estado;
			// Ambiente is upper-cased before the exact comparison, so "Homologação" and
			// "HOMOLOGAÇÃO" both match. A null Ambiente throws NullReferenceException here. A
			// value that matches neither environment skips both branches and assigns nothing.
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// The contingency marker is found by a substring test on the upper-cased
				// TipoEmissao, so any text containing "(scan)", in any case, takes this branch
				// before Estado is looked at.
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					// Estado is read only when no contingency marker matched, so under SCAN an
					// invalid state code makes no difference to the outcome.
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					// A null Estado skips the switch and leaves both ref values exactly as the
					// caller passed them.
					if (estado != null)
					{
						// The switch compares strings exactly and is case-sensitive, so "rs" or "
						// RS" matches no case and leaves servico untouched, just like a code
						// outside the list.
						switch (estado)
						{
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "BA":
							case "CE":
							case "DF":
							case "ES":
							case "GO":
							case "MA":
							case "MG":
							case "MS":
							case "MT":
							case "PA":
							case "PB":
							case "PR":
							case "PE":
							case "PI":
							case "RJ":
							case "RN":
							case "RS":
							case "RO":
							case "RR":
							case "SC":
							case "SP":
							case "SE":
							case "TO":
							{
								// No state has a homologation registry query client, so this whole
								// group sets both outputs to null and the check at the end raises
								// the exception.
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Only these four production states have a registry query client. The
							// header is always built from the same namespace as the client, which
							// keeps the pair consistent.
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeConsultaCadastro.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeConsultaCadastro.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeConsultaCadastro.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeConsultaCadastro.CadConsultaCadastro2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeConsultaCadastro.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "BA":
							case "CE":
							case "DF":
							case "ES":
							case "GO":
							case "MA":
							case "MG":
							case "MS":
							case "PA":
							case "PB":
							case "PR":
							case "PI":
							case "RJ":
							case "RN":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								// The remaining twenty-three production states are set to null,
								// which the final check turns into the not-implemented exception
								// naming the state.
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			// This check relies on servico arriving as null. A branch that matches nothing assigns
			// nothing, so a non-null value passed in by the caller comes back unchanged and no
			// error is raised.
			if (servico == null)
			{
				// The message includes the configured Estado, for example "(PB)", so the text
				// shows which state had no client for the chosen environment.
				throw new Exception(string.Concat("Método ConsultaCadastro não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the NF-e submission client. It covers all twenty-seven listed states in
		/// homologation. In both environments it has a DPEC branch, which switches to the
		/// SCERecepcaoRFB service with an sceCabecMsg header in place of the nfeCabecMsg pair.
		/// </summary>
		public void NfeRecepcao(ref object servico, ref object cabecMsg)
		{
			// This local is reused for each homologation case that needs a non-default endpoint.
			// The SVRS client type is created with Url replaced, so one generated contract is
			// pointed at the SCAN, AM, BA, shared virtual, ES, MG, RS or SP endpoints.
			APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2 nfeRecepcao2;
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					// Homologation SCAN has no client type of its own here. It takes the SVRS type
					// and replaces Url, and the header still comes from the SVRS namespace so that
					// it matches the client.
					nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
					{
						Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRecepcao2/NfeRecepcao2.asmx"
					};
					servico = nfeRecepcao2;
					cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					// DPEC is tested only after SCAN, so a TipoEmissao containing both markers is
					// treated as SCAN.
					servico = new APP.Framework.HomologaWebServices.DPEC_200_H_RecepcaoDPEC.SCERecepcaoRFB();
					cabecMsg = new APP.Framework.HomologaWebServices.DPEC_200_H_RecepcaoDPEC.sceCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						// Every one of the twenty-seven codes has a homologation client in this
						// switch, so for a listed state the final check never throws.
						switch (estado)
						{
							case "AC":
							case "AL":
							case "AP":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								// These ten states use the SVRS client at whatever Url the
								// generated type carries by default, because no override is set.
								servico = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// AM has no namespace of its own in homologation. It gets the SVRS
							// client with its own Url, and the header type stays paired with the
							// client.
							case "AM":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRecepcao2"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// BA follows the same pattern as AM: the SVRS type with a BA-specific
							// Url.
							case "BA":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeRecepcao2.asmx"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// CE has a dedicated homologation namespace, so neither the client nor
							// the header needs a Url override.
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// These five states share one virtual-service endpoint in
							// homologation. In production DF moves to the default SVRS group,
							// while MA, PA, PI and RN use the SVAN client.
							case "DF":
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// Example: Ambiente "Homologação", TipoEmissao "Normal" and Estado
							// "ES" produce an SVRS_200_H client whose Url is replaced with ES's
							// address, together with an SVRS header.
							case "ES":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// GO, MS, MT, PR and PE, like CE, have dedicated homologation
							// namespaces and use their generated default Url.
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "MG":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "http://teste.example"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// RS and SP, like ES, reuse the SVRS type with an explicit Url.
							// Regenerating the SVRS homologation client therefore affects all of
							// these states at once.
							case "RS":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								nfeRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeRecepcao2.asmx"
								};
								servico = nfeRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				// Production SCAN and DPEC have dedicated client types, so these paths need no Url
				// override and always build a non-null client.
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeRecepcao.NfeRecepcao2();
					cabecMsg = new APP.Framework.WebServices.SCAN_200_P_NfeRecepcao.nfeCabecMsg();
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = new APP.Framework.WebServices.DPEC_200_P_NfeRecepcaoDPEC.SCERecepcaoRFB();
					cabecMsg = new APP.Framework.WebServices.DPEC_200_P_NfeRecepcaoDPEC.sceCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Eleven states, DF among them, use the production SVRS client at its
							// default Url.
							case "AC":
							case "AL":
							case "AP":
							case "DF":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.WebServices.SVRS_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SVRS_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// AM is mapped to null in production, so a production submission for
							// AM always ends in the exception below.
							case "AM":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
							// BA and CE have their own production namespaces and keep the
							// generated default Url.
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// ES gets the SVRS production type with an explicit Url. The local is
							// declared inside the case block so that each case can hold a client
							// of its own type under the same name.
							case "ES":
							{
								APP.Framework.WebServices.SVRS_200_P_NfeRecepcao.NfeRecepcao2 nfeRecepcao2Producao = new APP.Framework.WebServices.SVRS_200_P_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx"
								};
								servico = nfeRecepcao2Producao;
								cabecMsg = new APP.Framework.WebServices.SVRS_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// These four states share the SVAN production client, at its default
							// Url.
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// MG has no production namespace here. It borrows the RS production
							// type with its own Url, and the header comes from the RS namespace so
							// that it matches.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeRecepcao.NfeRecepcao2 nfeRecepcao2Producao = new APP.Framework.WebServices.RS_200_P_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRecepcao2"
								};
								servico = nfeRecepcao2Producao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao.NfeRecepcao2 nfeRecepcao2Producao = new APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao.NfeRecepcao2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2?wsdl"
								};
								servico = nfeRecepcao2Producao;
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao.nfeCabecMsg();
								break;
							}
							// PE, RS and SP use their own production namespaces at their default
							// Url.
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeRecepcao.NfeRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeRecepcao.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			// SCAN and DPEC always construct a client, and every homologation state gets one. So
			// the only way to reach this throw is AM in production, or an unmatched case in which
			// servico was passed in as null.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the client that fetches the result of an earlier submission. It keeps
		/// NfeRecepcao's layout of environments, contingencies and states. Its DPEC branch picks
		/// the SCEConsultaRFB query service in place of the reception service.
		/// </summary>
		public void NfeRetRecepcao(ref object servico, ref object cabecMsg)
		{
			// This local holds the SVRS homologation client for the states that need their Url
			// replaced. The set of states matches NfeRecepcao, with each pointed at its retrieval
			// endpoint.
			APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2 nfeRetRecepcao2;
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
					{
						Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRetRecepcao2/NfeRetRecepcao2.asmx"
					};
					servico = nfeRetRecepcao2;
					cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = new APP.Framework.HomologaWebServices.DPEC_200_H_ConsultaDPEC.SCEConsultaRFB();
					cabecMsg = new APP.Framework.HomologaWebServices.DPEC_200_H_ConsultaDPEC.sceCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// These ten states use the SVRS retrieval client at its default Url.
							case "AC":
							case "AL":
							case "AP":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "AM":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRetRecepcao2"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "BA":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							// DF, MA, PA, PI and RN share the virtual-service retrieval endpoint
							// in homologation.
							case "DF":
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "ES":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							// MG has no homologation retrieval client and ends in the exception,
							// whereas NfeRecepcao does give MG a client.
							case "MG":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								nfeRetRecepcao2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeRetRecepcao.NfeRetRecepcao2();
					cabecMsg = new APP.Framework.WebServices.SCAN_200_P_NfeRetRecepcao.nfeCabecMsg();
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = new APP.Framework.WebServices.DPEC_200_P_NfeConsultaDPEC.SCEConsultaRFB();
					cabecMsg = new APP.Framework.WebServices.DPEC_200_P_NfeConsultaDPEC.sceCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// The production grouping matches NfeRecepcao. Eleven states use the
							// SVRS defaults, AM gets null, and MA, PA, PI and RN use SVAN.
							case "AC":
							case "AL":
							case "AP":
							case "DF":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.WebServices.SVRS_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SVRS_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "AM":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "ES":
							{
								APP.Framework.WebServices.SVRS_200_P_NfeRetRecepcao.NfeRetRecepcao2 nfeRetRecepcao2Producao = new APP.Framework.WebServices.SVRS_200_P_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx"
								};
								servico = nfeRetRecepcao2Producao;
								cabecMsg = new APP.Framework.WebServices.SVRS_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							// MG again borrows the RS production type with an overridden Url, and
							// takes its header from the RS namespace.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeRetRecepcao.NfeRetRecepcao2 nfeRetRecepcao2Producao = new APP.Framework.WebServices.RS_200_P_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRetRecepcao2"
								};
								servico = nfeRetRecepcao2Producao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							// PR uses its own production type here but still sets Url explicitly,
							// so its generated default address is not used.
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NfeRetRecepcao.NfeRetRecepcao2 nfeRetRecepcao2Producao = new APP.Framework.WebServices.PR_200_P_NfeRetRecepcao.NfeRetRecepcao2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2?wsdl"
								};
								servico = nfeRetRecepcao2Producao;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeRetRecepcao.NfeRetRecepcao2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeRetRecepcao.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			// In this method both AM in production and MG in homologation reach this throw.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRetRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the cancellation client. There is no DPEC branch, so a DPEC TipoEmissao falls
		/// through to the Estado switch like normal emission, in both environments.
		/// </summary>
		public void NfeCancelamento(ref object servico, ref object cabecMsg)
		{
			// This local is the shared SVRS homologation client used for the Url-override cases,
			// as in NfeRecepcao.
			APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2 nfeCancelamento2;
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
					{
						Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeCancelamento2/NfeCancelamento2.asmx"
					};
					servico = nfeCancelamento2;
					cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// The homologation layout matches NfeRetRecepcao: ten states at the
							// SVRS default, and AM, BA, the five virtual-service states, ES, RS
							// and SP through Url overrides.
							case "AC":
							case "AL":
							case "AP":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "AM":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeCancelamento2"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "BA":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeCancelamento2.asmx"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "DF":
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "ES":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "MG":
							{
								// MG has no homologation cancellation client, so it throws.
								servico = null;
								cabecMsg = null;
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								nfeCancelamento2 = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeCancelamento2.asmx"
								};
								servico = nfeCancelamento2;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeCancelamento.NfeCancelamento2();
					cabecMsg = new APP.Framework.WebServices.SCAN_200_P_NfeCancelamento.nfeCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// In production ES joins the SVRS default group here, whereas
							// NfeRecepcao and NfeRetRecepcao give ES an explicit Url. Twelve
							// states end up on this client.
							case "AC":
							case "AL":
							case "AP":
							case "DF":
							case "ES":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							// AM is again null in production and throws.
							case "AM":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							// MG borrows the RS production type with its own Url, and PR below
							// uses its own type with an explicit Url.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeCancelamento.NfeCancelamento2 nfeCancelamento2Producao = new APP.Framework.WebServices.RS_200_P_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeCancelamento2"
								};
								servico = nfeCancelamento2Producao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NfeCancelamento.NfeCancelamento2 nfeCancelamento2Producao = new APP.Framework.WebServices.PR_200_P_NfeCancelamento.NfeCancelamento2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeCancelamento2?wsdl"
								};
								servico = nfeCancelamento2Producao;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeCancelamento.NfeCancelamento2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeCancelamento.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			// Same guard as in the methods above. For this method it fires for MG in homologation
			// and AM in production.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeCancelamento não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the NfeInutilizacao client. In homologation only CE, GO, MS, MT, PR and PE have
		/// clients. Production covers fourteen states plus SCAN, and every other listed state is
		/// mapped to null, which throws.
		/// </summary>
		public void NfeInutilizacao(ref object servico, ref object cabecMsg)
		{
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					// SCAN has no homologation client for this operation, so this path always
					// throws.
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Each of these six states has its own homologation namespace. The
							// remaining twenty-one codes are listed below and mapped to null.
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "BA":
							case "DF":
							case "ES":
							case "MA":
							case "MG":
							case "PA":
							case "PB":
							case "PI":
							case "RJ":
							case "RN":
							case "RS":
							case "RO":
							case "RR":
							case "SC":
							case "SP":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					// Production SCAN sets only servico and returns a null cabecMsg. The final
					// check looks only at servico, so no exception is raised and the caller gets a
					// client with no header object.
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeInutilizacao.NfeInutilizacao2();
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Fourteen production states get a client here. The thirteen listed at
							// the end of the switch get null and throw.
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							// MG borrows the RS type with its own Url. PR below uses its own type
							// but also sets Url.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeInutilizacao.NfeInutilizacao2 nfeInutilizacao2 = new APP.Framework.WebServices.RS_200_P_NfeInutilizacao.NfeInutilizacao2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeInutilizacao2"
								};
								servico = nfeInutilizacao2;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NfeInutilizacao.NfeInutilizacao2 nfeInutilizacao2 = new APP.Framework.WebServices.PR_200_P_NfeInutilizacao.NfeInutilizacao2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeInutilizacao2?wsdl"
								};
								servico = nfeInutilizacao2;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeInutilizacao.NfeInutilizacao2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeInutilizacao.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "DF":
							case "ES":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			// For a listed state, the outcome comes down to which of the two state groups it falls
			// in. For example, Estado "SC" in production reaches this throw, while "SP" returns
			// its own client.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeInutilizacao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the service status client. State coverage matches NfeInutilizacao: six states
		/// in homologation, fourteen in production, and a production SCAN client. Here production
		/// SCAN also gets its header object.
		/// </summary>
		public void NfeStatusServico(ref object servico, ref object cabecMsg)
		{
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					// There is no homologation SCAN status client, so this path throws.
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Only these six states have homologation status clients, each in its
							// own namespace and at its default Url.
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "BA":
							case "DF":
							case "ES":
							case "MA":
							case "MG":
							case "PA":
							case "PB":
							case "PI":
							case "RJ":
							case "RN":
							case "RS":
							case "RO":
							case "RR":
							case "SC":
							case "SP":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeStatusServico.NfeStatusServico2();
					cabecMsg = new APP.Framework.WebServices.SCAN_200_P_NfeStatusServico.nfeCabecMsg();
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							// MG status uses the RS type with its own Url, and the header comes
							// from the RS namespace to match.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2 nfeStatusServico2 = new APP.Framework.WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeStatus2"
								};
								servico = nfeStatusServico2;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NfeStatusServico.NfeStatusServico2 nfeStatusServico2 = new APP.Framework.WebServices.PR_200_P_NfeStatusServico.NfeStatusServico2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeStatusServico2?wsdl"
								};
								servico = nfeStatusServico2;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeStatusServico.NfeStatusServico2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeStatusServico.nfeCabecMsg();
								break;
							}
							// These thirteen production states have no status client and end in
							// the exception.
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "DF":
							case "ES":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeStatusServico não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the NfeConsultaNF client. SCAN and DPEC both map to null in homologation, and
		/// DPEC also maps to null in production, so DPEC always throws here. State coverage matches
		/// NfeStatusServico.
		/// </summary>
		public void NfeConsultaNF(ref object servico, ref object cabecMsg)
		{
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// The six homologation clients come from namespaces with different
							// names (NfeConsultaNF, NfeConsulta, NfeConsultaProtocolo), but every
							// one of them builds a class named NfeConsulta2. The header is taken
							// from the same namespace as the client.
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeConsulta.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeConsulta.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								servico = new APP.Framework.HomologaWebServices.PR_200_H_NfeConsultaProtocolo.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeConsultaProtocolo.NfeConsulta2();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "BA":
							case "DF":
							case "ES":
							case "MA":
							case "MG":
							case "PA":
							case "PB":
							case "PI":
							case "RJ":
							case "RN":
							case "RS":
							case "RO":
							case "RR":
							case "SC":
							case "SP":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					// As in NfeInutilizacao, production SCAN returns a client with a null header
					// and raises no exception.
					servico = new APP.Framework.WebServices.SCAN_200_P_NfeConsultaNF.NfeConsulta2();
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_310_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.CE_310_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "GO":
							{
								servico = new APP.Framework.WebServices.GO_200_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.GO_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							// In production MS, PR, PE and SP come from ConsultaProtocolo
							// namespaces, while the other states use NfeConsultaNF namespaces.
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeConsultaProtocolo.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							// MG uses the RS query type with its own Url. PR uses its own type
							// with an explicit Url.
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2 nfeConsulta2Producao = new APP.Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2"
								};
								servico = nfeConsulta2Producao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NfeConsultaProtocolo.NfeConsulta2 nfeConsulta2Producao = new APP.Framework.WebServices.PR_200_P_NfeConsultaProtocolo.NfeConsulta2()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeConsulta2?wsdl"
								};
								servico = nfeConsulta2Producao;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeConsultaProtocolo.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeConsultaNF.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeConsultaNF.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeConsultaProtocolo.NfeConsulta2();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeConsultaProtocolo.nfeCabecMsg();
								break;
							}
							case "AC":
							case "AL":
							case "AP":
							case "AM":
							case "DF":
							case "ES":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			// For example, Ambiente "Produção" with TipoEmissao containing "(DPEC)" arrives here
			// with servico null and throws, whatever the state.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeConsultaNF não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Resolves the event reception client. In homologation every listed state has one, and
		/// SCAN and DPEC both map to null. In production the national AN client is assigned before
		/// the state switch. It survives only for an Estado that matches no case, while twelve
		/// listed states are set to null and throw.
		/// </summary>
		public void NfeRecepcaoEvento(ref object servico, ref object cabecMsg)
		{
			// This local holds the SVRS homologation event client for the states that need a Url
			// override: AM, BA, the five virtual-service states, ES, RS and SP.
			APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento recepcaoEvento;
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// These ten states use the SVRS event client at its default Url.
							case "AC":
							case "AL":
							case "AP":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "AM":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "BA":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://hnfe.sefaz.ba.gov.br/webservices/sre/recepcaoevento.asmx"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.HomologaWebServices.CE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.CE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "DF":
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "ES":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							// GO's homologation namespace builds a class named NfeRecepcaoEvento
							// in place of RecepcaoEvento. Because servico is typed object,
							// whichever class is built is passed back.
							case "GO":
							{
								servico = new APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcaoEvento.NfeRecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.HomologaWebServices.MS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.MS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.HomologaWebServices.MT_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.MT_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							// MG has a dedicated homologation event namespace, unlike the other
							// operations, where MG borrows another state's type or gets null.
							case "MG":
							{
								servico = new APP.Framework.HomologaWebServices.MG_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.MG_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							// PR uses its own homologation type but still overrides Url. A
							// separate local is needed because its type differs from
							// recepcaoEvento.
							case "PR":
							{
								APP.Framework.HomologaWebServices.PR_200_H_NFeRecepcaoEvento.RecepcaoEvento recepcaoEventoPR = new APP.Framework.HomologaWebServices.PR_200_H_NFeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe-evento/NFeRecepcaoEvento?wsdl"
								};
								servico = recepcaoEventoPR;
								cabecMsg = new APP.Framework.HomologaWebServices.PR_200_H_NFeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.HomologaWebServices.PE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.HomologaWebServices.PE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								recepcaoEvento = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://homologacao.nfe.fazenda.sp.gov.br/eventosWEB/services/RecepcaoEvento.asmx"
								};
								servico = recepcaoEvento;
								cabecMsg = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
						}
					}
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					// The AN client is set as a default before the switch. All twenty-seven codes
					// have a case, so the default survives only when Estado is null or outside the
					// list, for example a lowercase "sp".
					servico = new APP.Framework.WebServices.AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
					cabecMsg = new APP.Framework.WebServices.AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					if (estado != null)
					{
						switch (estado)
						{
							// Fifteen production states replace the AN default with a state or
							// SVAN client.
							case "AM":
							{
								servico = new APP.Framework.WebServices.AM_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.AM_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "BA":
							{
								servico = new APP.Framework.WebServices.BA_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.BA_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "CE":
							{
								servico = new APP.Framework.WebServices.CE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.CE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							// GO in production borrows the RS event type with its own Url, as MG
							// does below.
							case "GO":
							{
								APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento recepcaoEventoProducao = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/RecepcaoEvento?wsdl"
								};
								servico = recepcaoEventoProducao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MA":
							case "PA":
							case "PI":
							case "RN":
							{
								servico = new APP.Framework.WebServices.SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MS":
							{
								servico = new APP.Framework.WebServices.MS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.MS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MT":
							{
								servico = new APP.Framework.WebServices.MT_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.MT_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "MG":
							{
								APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento recepcaoEventoProducao = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento"
								};
								servico = recepcaoEventoProducao;
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "PR":
							{
								APP.Framework.WebServices.PR_200_P_NFeRecepcaoEvento.RecepcaoEvento recepcaoEventoProducao = new APP.Framework.WebServices.PR_200_P_NFeRecepcaoEvento.RecepcaoEvento()
								{
									Url = "https://nfe2.fazenda.pr.gov.br/nfe-evento/NFeRecepcaoEvento?wsdl"
								};
								servico = recepcaoEventoProducao;
								cabecMsg = new APP.Framework.WebServices.PR_200_P_NFeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "PE":
							{
								servico = new APP.Framework.WebServices.PE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.PE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "RS":
							{
								servico = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							case "SP":
							{
								servico = new APP.Framework.WebServices.SP_200_P_NfeRecepcaoEvento.RecepcaoEvento();
								cabecMsg = new APP.Framework.WebServices.SP_200_P_NfeRecepcaoEvento.nfeCabecMsg();
								break;
							}
							// These twelve states overwrite the AN default with null and so end in
							// the exception.
							case "AC":
							case "AL":
							case "AP":
							case "DF":
							case "ES":
							case "PB":
							case "RJ":
							case "RO":
							case "RR":
							case "SC":
							case "SE":
							case "TO":
							{
								servico = null;
								cabecMsg = null;
								break;
							}
						}
					}
				}
			}
			// With the AN default in place, this throw is reached by the twelve null-mapped
			// states, by SCAN and DPEC, or by an Ambiente matching neither value when servico was
			// passed in as null.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcaoEvento não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Ignores Estado. Outside SCAN and DPEC it returns the national AN event client for the
		/// environment, and SCAN or DPEC end in the exception. The message uses the
		/// NfeRecepcaoEvento text and still shows the configured state.
		/// </summary>
		public void NfeRecepcaoEventoManifesto(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					servico = new APP.Framework.HomologaWebServices.AN_200_H_NfeRecepcaoEvento.RecepcaoEvento();
					cabecMsg = new APP.Framework.HomologaWebServices.AN_200_H_NfeRecepcaoEvento.nfeCabecMsg();
				}
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
				}
				else
				{
					servico = new APP.Framework.WebServices.AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
					cabecMsg = new APP.Framework.WebServices.AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
				}
			}
			// For example, Ambiente "Homologação" with TipoEmissao "Normal" returns the AN_200_H
			// pair for any Estado, even one that other methods reject.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcaoEvento não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Unlike the methods above, this one has no closing null check. In homologation any of the
		/// twenty-seven codes returns the AN homologation client. SCAN and DPEC return nulls
		/// without an exception, and an Estado outside the list returns with the ref values
		/// unchanged.
		/// </summary>
		public void NfeConsultaNFEDest(ref object servico, ref object cabecMsg)
		{
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					// This switch has no null guard. A null Estado goes to default, which returns
					// without assigning anything.
					switch (estado)
					{
						case "AC":
						case "AL":
						case "AP":
						case "AM":
						case "BA":
						case "CE":
						case "DF":
						case "ES":
						case "GO":
						case "MA":
						case "MS":
						case "MT":
						case "MG":
						case "PA":
						case "PB":
						case "PR":
						case "PE":
						case "PI":
						case "RJ":
						case "RN":
						case "RS":
						case "RO":
						case "RR":
						case "SC":
						case "SP":
						case "SE":
						case "TO":
						{
							servico = new APP.Framework.HomologaWebServices.AN_200_H_NFeConsultaDest.NFeConsultaDest();
							cabecMsg = new APP.Framework.HomologaWebServices.AN_200_H_NFeConsultaDest.nfeCabecMsg();
							return;
						}
						default:
						{
							return;
						}
					}
				}
			}
			// This part is reached for any Ambiente other than homologation, not only "PRODUÇÃO",
			// because every path in the homologation branch returns. An unrecognised Ambiente
			// therefore gets the production clients.
			if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
			{
				servico = null;
				cabecMsg = null;
				return;
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
			{
				servico = null;
				cabecMsg = null;
				return;
			}
			else
			{
				estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
				switch (estado)
				{
					case "AC":
					case "AL":
					case "AP":
					case "AM":
					case "BA":
					case "CE":
					case "DF":
					case "ES":
					case "GO":
					case "MA":
					case "MS":
					case "MT":
					case "MG":
					case "PA":
					case "PB":
					case "PR":
					case "PE":
					case "PI":
					case "RJ":
					case "RN":
					case "RS":
					case "RO":
					case "RR":
					case "SC":
					case "SP":
					case "SE":
					case "TO":
					{
						servico = new APP.Framework.WebServices.AN_200_P_NFeConsultaDest.NFeConsultaDest();
						cabecMsg = new APP.Framework.WebServices.AN_200_P_NFeConsultaDest.nfeCabecMsg();
						// break leads straight to the end of the method, and nothing checks
						// servico afterwards.
						break;
					}
					default:
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Has the same shape as NfeConsultaNFEDest, but with the AN download clients. Homologation
		/// always returns early, every other Ambiente value takes the production path, and no
		/// exception is raised for SCAN, DPEC or an unlisted Estado.
		/// </summary>
		public void NfeDownloadNF(ref object servico, ref object cabecMsg)
		{
			string estado;
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
				{
					servico = null;
					cabecMsg = null;
					return;
				}
				else
				{
					estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
					// Every listed code gets the same AN homologation download client, so the
					// state only decides between a client and the unchanged default path.
					switch (estado)
					{
						case "AC":
						case "AL":
						case "AP":
						case "AM":
						case "BA":
						case "CE":
						case "DF":
						case "ES":
						case "GO":
						case "MA":
						case "MS":
						case "MT":
						case "MG":
						case "PA":
						case "PB":
						case "PR":
						case "PE":
						case "PI":
						case "RJ":
						case "RN":
						case "RS":
						case "RO":
						case "RR":
						case "SC":
						case "SP":
						case "SE":
						case "TO":
						{
							servico = new APP.Framework.HomologaWebServices.AN_200_H_NfeDownloadNF.NfeDownloadNF();
							cabecMsg = new APP.Framework.HomologaWebServices.AN_200_H_NfeDownloadNF.nfeCabecMsg();
							return;
						}
						default:
						{
							return;
						}
					}
				}
			}
			// Any Ambiente other than homologation lands here, including a misspelt value.
			if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
			{
				servico = null;
				cabecMsg = null;
				return;
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
			{
				servico = null;
				cabecMsg = null;
				return;
			}
			else
			{
				estado = XMLDatabase.ConfiguracaoEmpresa.Estado;
				switch (estado)
				{
					case "AC":
					case "AL":
					case "AP":
					case "AM":
					case "BA":
					case "CE":
					case "DF":
					case "ES":
					case "GO":
					case "MA":
					case "MS":
					case "MT":
					case "MG":
					case "PA":
					case "PB":
					case "PR":
					case "PE":
					case "PI":
					case "RJ":
					case "RN":
					case "RS":
					case "RO":
					case "RR":
					case "SC":
					case "SP":
					case "SE":
					case "TO":
					{
						servico = new APP.Framework.WebServices.AN_200_P_NfeDownloadNF.NfeDownloadNF();
						cabecMsg = new APP.Framework.WebServices.AN_200_P_NfeDownloadNF.nfeCabecMsg();
						break;
					}
					default:
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Every call throws NotImplementedException without touching the ref arguments.
		/// </summary>
		public void NFC_NfeAutorizacao(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws on every call, leaving objServico and objCabecMsg as passed.
		/// </summary>
		public void NFC_NfeConsulta(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws on every call.
		/// </summary>
		public void NFC_NfeInutilizacao(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws on every call.
		/// </summary>
		public void NFC_NfeRetAutorizacao(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws on every call.
		/// </summary>
		public void NFC_NfeStatusServico(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws on every call.
		/// </summary>
		public void NFC_RecepcaoEvento(ref object objServico, ref object objCabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Every call throws, so EPEC events cannot be resolved through this class.
		/// </summary>
		public void nfeRecepcaoEventoEPEC(ref object servico, ref object cabecMsg)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Picks the SVRS authorisation client from the _310_ namespaces by Ambiente alone.
		/// TipoEmissao and Estado are not consulted, so every state gets the same client.
		/// </summary>
		public void SVC_RS_NFEAutorizacao(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
				cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
				cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
			}
			// This throw is reached only when Ambiente matches neither value and servico was
			// passed in as null. Its text names NfeRecepcao and the configured state.
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Same Ambiente-only selection as SVC_RS_NFEAutorizacao, returning the SVRS _310_ query
		/// client and its header.
		/// </summary>
		public void SVC_RS_NfeConsultaNF(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
				cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
				cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Same Ambiente-only selection, returning the SVRS _310_ client for fetching authorisation
		/// results.
		/// </summary>
		public void SVC_RS_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
				cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
				cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Same Ambiente-only selection, returning the SVRS _310_ NfeInutilizacao client.
		/// </summary>
		public void SVC_RS_NfeInutilizacao(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
				cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
				cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Same Ambiente-only selection, returning the SVRS _310_ status client.
		/// </summary>
		public void SVC_RS_NfeStatusServico(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
				cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
				cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		/// <summary>
		/// Ambiente-only selection of the SVAN _310_ authorisation client. Estado appears only in
		/// the error text.
		/// </summary>
		public void SVC_AN_NFEAutorizacao(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeAutorizacao.NfeAutorizacao();
				cabecMsg = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeAutorizacao.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVAN_310_P_NfeAutorizacao.NfeAutorizacao();
				cabecMsg = new APP.Framework.WebServices.SVAN_310_P_NfeAutorizacao.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		public void SVC_AN_NfeConsultaNF(ref object servico, ref object cabecMsg)
		{
		}

		/// <summary>
		/// Ambiente-only selection of the SVAN _310_ client for fetching authorisation results. As
		/// in the other SVC_ methods, the throw needs an unmatched Ambiente with servico passed in
		/// as null.
		/// </summary>
		public void SVC_AN_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
		{
			if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				servico = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
				cabecMsg = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeRetAutorizacao.nfeCabecMsg();
			}
			else if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
			{
				servico = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
				cabecMsg = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
			}
			if (servico == null)
			{
				throw new Exception(string.Concat("Método NfeRecepcao não está implementado para o estado (", XMLDatabase.ConfiguracaoEmpresa.Estado, ")"));
			}
		}

		public void SVC_AN_NfeInutilizacao(ref object servico, ref object cabecMsg)
		{
		}

		public void SVC_AN_NfeStatusServico(ref object servico, ref object cabecMsg)
		{
		}
	}
}
