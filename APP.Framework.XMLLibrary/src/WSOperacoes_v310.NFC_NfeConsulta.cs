/*
 * Chooses which generated SOAP client, and the header object that goes with it, to use for an
 * NFC-e consultation request. The choice depends on the company configuration's environment,
 * emission type and state. The single method fills its two ref parameters: a homologation
 * environment picks HomologaWebServices proxies, and any other environment mostly picks production
 * proxies. The SCAN and DPEC emission types, and most listed states, set both parameters to null.
 * Both are typed as object, so using them needs a cast and a null check.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;
using System.Security.Cryptography.Xml;

namespace APP.Framework.XMLLibrary
{
	public partial class WSOperacoes_v310 : WSOperacoes
	{
		/// <summary>
		/// Sets servico and cabecMsg as a pair, each time from the same proxy namespace, so the
		/// header always fits the client. A state not named in a switch, a lowercase code such as
		/// "sp", or a null Estado matches no case. Because neither switch has a default branch,
		/// both parameters then keep whatever values the caller passed in.
		/// </summary>
		public void NFC_NfeConsulta(ref object servico, ref object cabecMsg)
		{
			// ToUpper makes the test case-insensitive, so "Homologação" matches. The accents are
			// still required: "Homologacao" falls through to the production branch. A null
			// Ambiente throws NullReferenceException here.
			if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
			{
				// Contains lets the marker sit inside a longer label. For example, "Contingência
				// (SCAN)" uppercases to "CONTINGÊNCIA (SCAN)" and returns two nulls before the
				// state is looked at. A null TipoEmissao throws here.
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

				string estadoHomologacao = ConfiguracaoEmpresa.Estado;

				// This is an exact, case-sensitive match on two-letter codes. AC, MA, RN, RS and
				// SE share the SVRS homologation proxy, while AM and MT have their own. Every
				// other listed code yields nulls.
				switch (estadoHomologacao)
				{
					case "AC":
						servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
						break;
					case "AL":
						servico = null;
						cabecMsg = null;
						break;
					case "AP":
						servico = null;
						cabecMsg = null;
						break;
					case "AM":
						servico = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeConsultaNF.nfeCabecMsg();
						break;
					case "BA":
						servico = null;
						cabecMsg = null;
						break;
					case "CE":
						servico = null;
						cabecMsg = null;
						break;
					case "DF":
						servico = null;
						cabecMsg = null;
						break;
					case "ES":
						servico = null;
						cabecMsg = null;
						break;
					case "GO":
						servico = null;
						cabecMsg = null;
						break;
					case "MA":
						servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
						break;
					case "MS":
						servico = null;
						cabecMsg = null;
						break;
					case "MT":
						servico = new APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeConsulta.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeConsulta.nfeCabecMsg();
						break;
					case "MG":
						servico = null;
						cabecMsg = null;
						break;
					case "PA":
						servico = null;
						cabecMsg = null;
						break;
					case "PB":
						servico = null;
						cabecMsg = null;
						break;
					case "PR":
						servico = null;
						cabecMsg = null;
						break;
					case "PE":
						servico = null;
						cabecMsg = null;
						break;
					case "PI":
						servico = null;
						cabecMsg = null;
						break;
					case "RJ":
						servico = null;
						cabecMsg = null;
						break;
					case "RN":
						servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
						break;
					case "RS":
						servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
						break;
					case "RO":
						servico = null;
						cabecMsg = null;
						break;
					case "RR":
						servico = null;
						cabecMsg = null;
						break;
					case "SC":
						servico = null;
						cabecMsg = null;
						break;
					case "SP":
						servico = null;
						cabecMsg = null;
						break;
					case "SE":
						servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.NfeConsulta2();
						cabecMsg = new global::APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
						break;
					case "TO":
						servico = null;
						cabecMsg = null;
						break;
				}

				// Without this return, a homologation configuration would run on into the
				// production checks below and overwrite the homologation client just chosen.
				return;
			}

			// The contingency checks are repeated for the production path, because the
			// homologation branch returns before control gets this far.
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

			// For production, AC, MA, RN and SE use the SVRS production proxy and MT uses its own.
			// BA uses a separate NFC-e proxy. AM and RS build a proxy and then replace its
			// endpoint address.
			switch (estado)
			{
				case "AC":
					servico = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
					cabecMsg = new global::APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
					break;
				case "AL":
					servico = null;
					cabecMsg = null;
					break;
				case "AP":
					servico = null;
					cabecMsg = null;
					break;
				case "AM":
					// AM reuses the homologation proxy type and its header. Setting Url afterwards
					// sends the call to the address below instead of whatever endpoint the proxy
					// has by default.
					APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeConsultaNF.NfeConsulta2 nfeConsultaNF = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeConsultaNF.NfeConsulta2();

					nfeConsultaNF.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeConsulta2?wsdl";

					servico = nfeConsultaNF;
					cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeConsultaNF.nfeCabecMsg();
					break;
				case "BA":
					// BA's proxy class is NfeConsulta rather than NfeConsulta2, and its header
					// comes from the same BA namespace.
					servico = new APP.Framework.NfceWebServices.BA_310_NfceConsulta.NfeConsulta();
					cabecMsg = new global::APP.Framework.NfceWebServices.BA_310_NfceConsulta.nfeCabecMsg();
					break;
				case "CE":
					servico = null;
					cabecMsg = null;
					break;
				case "DF":
					servico = null;
					cabecMsg = null;
					break;
				case "ES":
					servico = null;
					cabecMsg = null;
					break;
				case "GO":
					servico = null;
					cabecMsg = null;
					break;
				case "MA":
					servico = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
					cabecMsg = new global::APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
					break;
				case "MS":
					servico = null;
					cabecMsg = null;
					break;
				case "MT":
					servico = new APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF.NfeConsulta2();
					cabecMsg = new global::APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF.nfeCabecMsg();
					break;
				case "MG":
					servico = null;
					cabecMsg = null;
					break;
				case "PA":
					servico = null;
					cabecMsg = null;
					break;
				case "PB":
					servico = null;
					cabecMsg = null;
					break;
				case "PR":
					servico = null;
					cabecMsg = null;
					break;
				case "PE":
					servico = null;
					cabecMsg = null;
					break;
				case "PI":
					servico = null;
					cabecMsg = null;
					break;
				case "RJ":
					servico = null;
					cabecMsg = null;
					break;
				case "RN":
					servico = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
					cabecMsg = new global::APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
					break;
				case "RS":
					// RS builds the MT production proxy and header, then points Url at the RS
					// address. The request shape therefore comes from the MT types, while the call
					// goes to the RS endpoint.
					APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF.NfeConsulta2 nfeConsultaNFRS = new APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF.NfeConsulta2();

					nfeConsultaNFRS.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";

					servico = nfeConsultaNFRS;
					cabecMsg = new global::APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF.nfeCabecMsg();
					break;
				case "RO":
					servico = null;
					cabecMsg = null;
					break;
				case "RR":
					servico = null;
					cabecMsg = null;
					break;
				case "SC":
					servico = null;
					cabecMsg = null;
					break;
				case "SP":
					servico = null;
					cabecMsg = null;
					break;
				case "SE":
					servico = new APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.NfeConsulta2();
					cabecMsg = new global::APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
					break;
				// TO, like most states in this switch, clears both parameters. The caller has to
				// treat that as no service having been selected.
				case "TO":
					servico = null;
					cabecMsg = null;
					break;
			}
		}
	}
}
