/*
 * Chooses, from the company configuration, which generated SOAP client and matching message-header
 * object a caller should use for the NF-e batch-return service in layout 3.10. The single method
 * reads three static settings in a fixed order: the environment (Ambiente) first, then the
 * contingency marker in TipoEmissao, then the state code (Estado). It writes a new client and
 * header into its two ref parameters. Several states reuse another state's proxy class and only
 * replace its Url. Both outputs are typed object, so the caller must cast them to the concrete
 * types picked here; nothing is sent by this method.
 */
using APP.Framework.HomologaWebServices.AM_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.CE_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.DPEC_200_H_ConsultaDPEC;
using APP.Framework.HomologaWebServices.MS_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.MT_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.PE_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.PR_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.RS_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.SCAN_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.SVAN_310_H_NfeRetAutorizacao;
using APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao;
using APP.Framework.WebServices.AM_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.CE_310_P_NFeRetAutorizacao;
using APP.Framework.WebServices.DPEC_200_P_NfeConsultaDPEC;
using APP.Framework.WebServices.MT_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.PE_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.PR_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.RS_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.SCAN_200_P_NfeRetRecepcao;
using APP.Framework.WebServices.SP_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao;
using APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao;
using System;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Classe de Operações do Web Service (webOperation310.cs)
    /// </summary>
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Implementação Método NfeRetRecepcao
        /// </summary>
        public new void NfeRetRecepcao(ref object servico, ref object cabecMsg)
        {
            #region HOMOLOGAÇÃO

            // Because the method is declared with new, it hides the base one: a call made through
            // a WSOperacoes-typed reference runs the base version, not this mapping. Ambiente is
            // upper-cased with the current culture before comparing, so "Homologação" becomes
            // "HOMOLOGAÇÃO" and matches. An unaccented "Homologacao" becomes "HOMOLOGACAO",
            // matches neither environment, assigns nothing and ends at the null check at the
            // bottom.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                #region SCAN

                // Contingency takes precedence over the state: any TipoEmissao containing
                // "(SCAN)", in any letter case, gets the SCAN client whatever Estado holds. The
                // early return skips the switch and the final null check, which could not fail
                // here anyway because servico has just been set.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = new APP.Framework.HomologaWebServices.SCAN_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                    cabecMsg = new APP.Framework.HomologaWebServices.SCAN_310_H_NfeRetAutorizacao.nfeCabecMsg();
                    return;
                }

                #endregion
                #region DPEC

                // DPEC gets a different contract (SCEConsultaRFB) and header type (sceCabecMsg)
                // from every other branch, so code consuming the outputs cannot assume an
                // NfeRetAutorizacao client. If TipoEmissao held both markers, SCAN would win
                // because it is tested first.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = new APP.Framework.HomologaWebServices.DPEC_200_H_ConsultaDPEC.SCEConsultaRFB();
                    cabecMsg = new APP.Framework.HomologaWebServices.DPEC_200_H_ConsultaDPEC.sceCabecMsg();
                    return;
                }

                #endregion
                // The switch is case-sensitive and needs exact upper-case two-letter codes: "sp"
                // or " SP" matches no case and leaves both outputs as the caller passed them. Both
                // environments list the same 27 codes, but the target class for a code can differ
                // between them.
                switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                {
                    #region AC

                    // Every case assigns the client and the header from the same namespace. Keep
                    // them paired when adding or changing a state, because each generated
                    // namespace defines its own nfeCabecMsg, and these are distinct types even
                    // though they share a name. In homologation the SVRS client serves AC, AL, AP,
                    // DF, ES, GO, PA, PB, PI, RJ, RN, RO, RR, SC, SE and TO.
                    case "AC": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region AL

                    case "AL": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region AP

                    case "AP": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region AM

                    // AM has its own generated namespace in both environments.
                    case "AM": servico = new APP.Framework.HomologaWebServices.AM_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region BA

                    // BA reuses the client class generated for SP. The object initializer runs
                    // after the constructor, so the Url set here replaces that class's default
                    // endpoint for this instance only. Requests then use the SP contract but go to
                    // BA's server. The header is taken from the SP namespace to match the client
                    // type.
                    case "BA": servico = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.NfeRetAutorizacao()
                        {
                            Url = "https://hnfe.sefaz.ba.gov.br/webservices/NfeRetAutorizacao/NfeRetAutorizacao.asmx"
                        };
                        cabecMsg = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region CE

                    case "CE": servico = new APP.Framework.HomologaWebServices.CE_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.CE_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region DF

                    case "DF": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region ES

                    case "ES": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region GO

                    // In homologation GO is the SVRS client pointed elsewhere by Url. In
                    // production the GO case uses the SP client with its own Url instead, so
                    // editing one environment's case does not change the other.
                    case "GO": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao()
                        {
                            Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRetAutorizacao?wsdl"
                        };
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region MA

                    // MA is the only state sent to the SVAN client in homologation; in production
                    // MA, PA and PI all go to SVAN.
                    case "MA": servico = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVAN_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region MS

                    // MS uses its own homologation namespace here, while the production MS case
                    // reuses the SP client with a Url override.
                    case "MS": servico = new APP.Framework.HomologaWebServices.MS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.MS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region MT

                    case "MT": servico = new APP.Framework.HomologaWebServices.MT_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.MT_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region MG

                    // MG follows the BA pattern: the SP client with the endpoint replaced on the
                    // instance and the SP header alongside it.
                    case "MG": servico = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.NfeRetAutorizacao()
                        {
                            Url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRetAutorizacao?wsdl"
                        };
                        cabecMsg = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region PA

                    case "PA": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion 
                    #region PB
                    
                    case "PB": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region PR

                    // The PR client class is NfeRetAutorizacao3, not NfeRetAutorizacao as in the
                    // other namespaces. The header still comes from the PR namespace.
                    case "PR": servico = new APP.Framework.HomologaWebServices.PR_310_H_NfeRetAutorizacao.NfeRetAutorizacao3();
                        cabecMsg = new APP.Framework.HomologaWebServices.PR_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region PE

                    case "PE": servico = new APP.Framework.HomologaWebServices.PE_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.PE_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region PI

                    case "PI": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region RJ

                    case "RJ": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region RN

                    case "RN": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region RS

                    case "RS": servico = new APP.Framework.HomologaWebServices.RS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.RS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region RO

                    case "RO": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region RR

                    case "RR": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region SC

                    case "SC": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region SP

                    // SP keeps the class's built-in endpoint. The BA and MG cases change Url only
                    // on their own instances, so this default is unaffected by them.
                    case "SP": servico = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SP_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region SE

                    case "SE": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                    #endregion
                    #region TO

                    case "TO": servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                        cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                        break;

                        #endregion 
                }
            }
            #endregion
            #region PRODUÇÃO
            else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                #region SCAN

                // In production SCAN uses a layout 2.00 client (NfeRetRecepcao2 from the SCAN_200
                // namespace), while homologation uses a 3.10 one. There is no return here: the
                // else-if chain keeps SCAN, DPEC and the state switch mutually exclusive, and flow
                // continues to the null check, which passes.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = new NfeRetRecepcao2();
                    cabecMsg = new WebServices.SCAN_200_P_NfeRetRecepcao.nfeCabecMsg();
                }
                    #endregion
                #region DPEC

                else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // The production DPEC pair also comes from a 2.00 namespace and uses the same
                    // contract shape as in homologation (SCEConsultaRFB with sceCabecMsg).
                    servico = new WebServices.DPEC_200_P_NfeConsultaDPEC.SCEConsultaRFB();
                    cabecMsg = new WebServices.DPEC_200_P_NfeConsultaDPEC.sceCabecMsg();
                }
                #endregion
                else 
                {
                    // The production mapping differs from homologation in several codes. GO and MS
                    // use the SP client with their own Url, and PA and PI go to SVAN rather than
                    // SVRS. The order of the cases (RN right after AC) has no effect on which one
                    // matches.
                    switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        #region AC

                        case "AC": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region RN

                        case "RN": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region AL

                        case "AL": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        #endregion
                        #region AP

                        case "AP": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region AM

                        case "AM": servico = new APP.Framework.WebServices.AM_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.AM_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region BA

                        // As in homologation, BA in production is the SP client with its endpoint
                        // replaced and the SP header.
                        case "BA": servico = new APP.Framework.WebServices.SP_310_P_NfeRetAutorizacao.NfeRetAutorizacao{
                            Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeRetAutorizacao/NfeRetAutorizacao.asmx"};
                            cabecMsg = new WebServices.SP_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region CE

                        case "CE": servico = new APP.Framework.WebServices.CE_310_P_NFeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.CE_310_P_NFeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region DF

                        case "DF": 
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region ES

                        case "ES": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region GO

                        // GO in production uses the SP client, where homologation uses SVRS, so
                        // the header here is also taken from the SP namespace.
                        case "GO": servico = new WebServices.SP_310_P_NfeRetAutorizacao.NfeRetAutorizacao{
                            Url= "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeRetAutorizacao?wsdl"};
                            cabecMsg = new WebServices.SP_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region MA

                        case "MA": servico = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region MS

                        // MS in production reuses the SP client with a Url override, unlike its
                        // dedicated homologation namespace.
                        case "MS": servico = new APP.Framework.WebServices.SP_310_P_NfeRetAutorizacao.NfeRetAutorizacao
                            {
                                Url = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeRetAutorizacao?wsdl"
                            };
                            cabecMsg = new WebServices.SP_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region MT

                        case "MT": servico = new APP.Framework.WebServices.MT_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.MT_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region MG

                        case "MG": servico = new WebServices.SP_310_P_NfeRetAutorizacao.NfeRetAutorizacao
                            {
                                Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRetAutorizacao?wsdl"
                            };
                            cabecMsg = new WebServices.SP_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region PA

                        // PA in production maps to SVAN, whereas the homologation PA case maps to
                        // SVRS.
                        case "PA": servico = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region PB

                        case "PB": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region PR

                        // PR in production again uses the NfeRetAutorizacao3 class name, paired
                        // with the PR header.
                        case "PR": servico = new WebServices.PR_310_P_NfeRetAutorizacao.NfeRetAutorizacao3();
                            cabecMsg = new APP.Framework.WebServices.PR_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region PE

                        case "PE": servico = new APP.Framework.WebServices.PE_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.PE_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region PI

                        // PI in production maps to SVAN, whereas the homologation PI case maps to
                        // SVRS.
                        case "PI": servico = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region RJ

                        case "RJ": 
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region RS

                        case "RS": servico = new APP.Framework.WebServices.RS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.RS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region RO

                        case "RO": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region RR

                        case "RR": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region SC

                        case "SC": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region SP

                        case "SP": servico = new APP.Framework.WebServices.SP_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new WebServices.SP_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region SE

                        case "SE": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;

                        #endregion
                        #region TO

                        case "TO": servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                            #endregion
                    }
                }
            }

             #endregion

            // servico can only be null here if the caller passed null and no branch assigned it:
            // an unrecognized Ambiente, or an Estado matching no case. If the caller passed a
            // non-null object, no exception is thrown, and both that object and cabecMsg are left
            // as they came in.
            if (servico == null)
            {
                // The message names only Estado; an unrecognized Ambiente produces the same text.
                // For example, Estado "sp" in homologation ends with "(sp)".
                throw new System.Exception("Método NfeRetRecepcao não está implementado para o estado (" + APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado+")");
            }
        }
    }
}
