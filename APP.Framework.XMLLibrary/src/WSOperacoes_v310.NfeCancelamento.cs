/*
 * Chooses which SOAP client and matching message header the NfeCancelamento call will use, based
 * on the company configuration in XMLDatabase.ConfiguracaoEmpresa. Control passes through three
 * tests in order: the environment text (homologation or production), whether the emission type
 * mentions SCAN, and then the two-letter state code. Each matching case creates a new proxy,
 * sometimes points its Url at a different host, and hands the proxy and a header from the same
 * namespace back through the two ref parameters. A final check raises an exception when servico is
 * still null, so a null client never leaves the method.
 */
using APP.Framework.WebServices.SCAN_200_P_NfeCancelamento;
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using XMLDatabase = APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Results come back only through servico and cabecMsg, and their incoming values matter
        /// when no branch assigns them. If Ambiente matches neither tested text, or Estado is a
        /// code missing from the switch, a caller that passed null gets the exception at the end. A
        /// caller that passed an existing object gets that object back unchanged. Both parameters
        /// are typed object, so callers must cast them to the concrete proxy class of the chosen
        /// namespace.
        /// </summary>
        public void NfeCancelamento(ref object servico, ref object cabecMsg)
        {
            // ToUpper lets any letter casing of the configured environment match, but the text
            // must otherwise be exact, accents included. A value written without the cedilla and
            // tilde matches neither this test nor the production one. ToUpper also follows the
            // current culture.
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // Because this uses Contains rather than Equals, any emission type text that
                // carries "(SCAN)" in any casing takes this path. The parentheses are required. On
                // this path the state is ignored.
                if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    var _servico = new APP.Framework.HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                    // The proxy class comes from the SVRS homologation namespace. Setting Url
                    // sends that client to the SCAN homologation host instead of its built-in
                    // endpoint.
                    _servico.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeCancelamento2/NfeCancelamento2.asmx";
                    servico = _servico;
                    cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                    // This return is required. Without it, the state switch below would run next
                    // and overwrite servico and cabecMsg with the state's own client. It also
                    // skips the production test and the final null check, which does no harm
                    // because servico was just assigned.
                    return;
                }

                // Estado is compared without case folding, so only upper-case codes match. A
                // lower-case or unlisted code falls through, because there is no default, and both
                // parameters stay as they came in. Cases without a Url assignment use the endpoint
                // built into their proxy class, so many states here share one SVRS client.
                switch (XMLDatabase.ConfiguracaoEmpresa.Estado)
                {
                    case "AC": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "AL": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "AP": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "AM":
                        var _servicoAM = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        // AM uses the same SVRS class as the plain cases, but Url points at the
                        // state's own homologation server. The header stays the SVRS one because
                        // it has to come from the client class's namespace, not from the host.
                        _servicoAM.Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeCancelamento2";
                        servico = _servicoAM;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "BA":
                        var _servicoBA = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoBA.Url = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeCancelamento2.asmx";
                        servico = _servicoBA;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "CE":
                        var _servicoCE = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoCE.Url = "https://hnfe.sefaz.ce.gov.br/webservices/nfenw/NfeCancelamento2.asmx";
                        servico = _servicoCE;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "DF":
                        servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "ES":
                        var _servicoES = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        // ES, MA, PA, PI and RN all reuse the SVRS class redirected to this same
                        // host.
                        _servicoES.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                        servico = _servicoES;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "GO": servico = new HomologaWebServices.GO_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.GO_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "MA":
                        var _servicoMA = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoMA.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                        servico = _servicoMA;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "MS": servico = new HomologaWebServices.MS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.MS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "MT": servico = new HomologaWebServices.MT_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.MT_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    // Setting both to null here makes the check at the end raise the
                    // not-implemented exception for MG, even when the caller passed objects in.
                    case "MG": servico = null; cabecMsg = null; break;
                    case "PA":
                        var _servicoPA = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoPA.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                        servico = _servicoPA;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "PB": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "PR": servico = new HomologaWebServices.PR_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.PR_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "PE": servico = new HomologaWebServices.PE_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.PE_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "PI":
                        var _servicoPI = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoPI.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                        servico = _servicoPI;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "RJ": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "RN":
                        var _servicoRN = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoRN.Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                        servico = _servicoRN;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "RS":
                        var _servicoRS = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoRS.Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx";
                        servico = _servicoRS;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "RO": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "RR": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "SC": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "SP":
                        var _servicoSP = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2();
                        _servicoSP.Url = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeCancelamento2.asmx";
                        servico = _servicoSP;
                        cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg();
                        break;
                    case "SE": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                    case "TO": servico = new HomologaWebServices.SVRS_200_H_NfeCancelamento.NfeCancelamento2(); cabecMsg = new HomologaWebServices.SVRS_200_H_NfeCancelamento.nfeCabecMsg(); break;
                }
            }
            // This is a separate if, not an else-if. One Ambiente value cannot equal both texts,
            // though, so at most one environment block assigns anything.
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // Production SCAN takes both objects from the SCAN production namespace with
                    // no Url override, unlike the homologation SCAN case.
                    servico = new WebServices.SCAN_200_P_NfeCancelamento.NfeCancelamento2();
                    cabecMsg = new WebServices.SCAN_200_P_NfeCancelamento.nfeCabecMsg();
                }
                else
                {
                    // The production switch works like the homologation one, but its classes come
                    // from the production WebServices namespaces. MA, PA, PI and RN use SVAN
                    // classes here rather than SVRS.
                    switch (XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        case "AC": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "AL": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "AP": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        // AM gets null here, so a production, non-SCAN configuration for AM ends
                        // in the exception below.
                        case "AM": servico = null; cabecMsg = null; break;
                        case "BA": servico = new WebServices.BA_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.BA_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "CE": servico = new WebServices.CE_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.CE_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "DF": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "ES": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "GO":
                            // GO is the one production case whose client is not an
                            // NfeCancelamento2 class. It is a RecepcaoEvento proxy from the SP 310
                            // namespace aimed at the GO host, with a header from that same
                            // namespace. Code that casts servico to a cancellation client type
                            // must allow for this type when Estado is GO.
                            var _servicoGO = new WebServices.SP_310_P_RecepcaoEvento.RecepcaoEvento();
                            _servicoGO.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/RecepcaoEvento?wsdl";
                            servico = _servicoGO;
                            cabecMsg = new WebServices.SP_310_P_RecepcaoEvento.nfeCabecMsg();
                            break;

                        case "MA": servico = new WebServices.SVAN_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVAN_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "MS": servico = new WebServices.MS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.MS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "MT": servico = new WebServices.MT_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.MT_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "MG":
                            // MG reuses the RS production class and header, and Url redirects the
                            // client to the MG host. The header has to stay from the RS namespace
                            // to match the client class.
                            var _servicoMG = new WebServices.RS_200_P_NfeCancelamento.NfeCancelamento2();
                            _servicoMG.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeCancelamento2";
                            servico = _servicoMG;
                            cabecMsg = new WebServices.RS_200_P_NfeCancelamento.nfeCabecMsg();
                            break;

                        case "PA": servico = new WebServices.SVAN_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVAN_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "PB": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;

                        case "PR":
                            var _servicoPR = new WebServices.PR_200_P_NfeCancelamento.NfeCancelamento2();
                            // PR keeps its own class but replaces the class's built-in endpoint
                            // with this address.
                            _servicoPR.Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeCancelamento2?wsdl";
                            servico = _servicoPR;
                            cabecMsg = new WebServices.PR_200_P_NfeCancelamento.nfeCabecMsg();
                            break;
                        case "PE": servico = new WebServices.PE_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.PE_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "PI": servico = new WebServices.SVAN_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVAN_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "RJ": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "RN": servico = new WebServices.SVAN_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVAN_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "RS": servico = new WebServices.RS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.RS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "RO": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "RR": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "SC": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "SP": servico = new WebServices.SP_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SP_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "SE": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                        case "TO": servico = new WebServices.SVRS_200_P_NfeCancelamento.NfeCancelamento2(); cabecMsg = new WebServices.SVRS_200_P_NfeCancelamento.nfeCabecMsg(); break;
                    }
                }
            }
            // Only servico is checked, not cabecMsg. The check catches the explicit null cases (MG
            // in homologation, AM in production) and any path that assigned nothing while the
            // caller passed null. A non-null incoming servico passes through even when nothing
            // matched.
            if (servico == null)
            {
                // The message includes the configured Estado, for example "(AM)", so the failing
                // state is visible. It is a plain Exception, so handlers cannot tell it apart by
                // type.
                throw new Exception("Método NfeCancelamento não está implementado para o estado (" + XMLDatabase.ConfiguracaoEmpresa.Estado + ")");
            }
        }
    }
}
