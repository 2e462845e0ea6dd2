/*
 * Chooses and instantiates the web service client object for the municipality and environment held
 * in ConfiguracaoEmpresa, and hands it back through the ref parameter servico. It always sets the
 * header object cabecMsg to null when a proxy is chosen. The method reads three configuration
 * values, then switches first on the uppercased environment and then on a key made of state plus
 * city. After each city switch, a flag can replace the chosen proxy with a fixed varitus proxy.
 * When nothing matches, the caller's values are kept, and a final null check turns a missing proxy
 * into an exception.
 */
using System;

using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    //Esta classe faz as operações dos Web Services, servido tanto para pegar o Status como para enviar
    //um arquivo XML para a Receita.

    public partial class OperacoesWSNFSeFact
    {
     


        /// <summary>
        /// Both parameters are ref, so the chosen proxy and header overwrite the caller's
        /// variables. Callers receive servico typed as object and must cast it to the concrete
        /// proxy class of the municipality before calling it. Each matched branch sets cabecMsg to
        /// null, so no header is ever produced here. If no case matches, both arguments come back
        /// exactly as passed; a non-null servico passed in then survives, and the closing null
        /// check does not throw.
        /// </summary>
        public void CancelaNFSe(ref object servico, ref object cabecMsg)
        {

            // Builds the lookup key by joining state and city with no separator and uppercasing
            // the result. Every case label below is therefore the state code followed directly by
            // the city name. Example: state "sp" and city "Sao Carlos" give "SPSAO CARLOS", which
            // matches that label. A city typed with accents, such as "São Carlos", becomes "SPSÃO
            // CARLOS" and matches nothing, so the labels expect unaccented city names.
            String EstadoCidade = ((ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade)).ToUpper();
            // Kept exactly as configured, without uppercasing. The override checks further down
            // therefore fire only for the exact text "SIM"; a value such as "sim" leaves the
            // city-specific proxy in place.
            String VaritusWS = ConfiguracaoEmpresa.Varitus;
            // Uppercased so the casing of the configuration does not matter, but the labels keep
            // their accented characters. Example: "homologação" becomes "HOMOLOGAÇÃO" and matches,
            // while "homologacao" becomes "HOMOLOGACAO" and falls to the outer default, where
            // nothing is assigned.
            String Ambiente = ((ConfiguracaoEmpresa.Ambiente).ToUpper());

            // Outer dispatch on environment. Each of the two blocks carries its own complete list
            // of municipality labels, so a city must be added to both lists to work in both
            // environments. An unrecognised environment reaches the outer default, skips both flag
            // checks, and leaves servico as the caller passed it.
            switch (Ambiente)
            {
                #region HOMOLOGAÇÃO
                // Test environment block. Its city list differs from the production one:
                // MGCONSELHEIRO LAFAIETE appears only here, while ESVENDA NOVA IMIGRANTE,
                // MGUBERLANDIA, PERECIFE, SPBARRETOS and SPBIRIGUI appear only under production
                // and reach the inner default here.
                case "HOMOLOGAÇÃO":
                    // Municipality dispatch for the test environment. C# requires distinct labels
                    // within one switch, so each key maps to exactly one proxy construction.
                    switch (EstadoCidade)
                    {
                        case "CEFORTALEZA":
                            // Branches that only construct a proxy, like this one, never assign
                            // Url, so the endpoint is whatever the proxy class sets itself.
                            // Branches that need another address assign Url after construction and
                            // before handing the object to servico.
                            servico = new WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            servico = new WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            servico = new WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // The key GOSAO SIMAO is served by the eSiat type from the
                            // MG_H_Ituiutaba namespace, with the same Url that the MGITUIUTABA
                            // branch below assigns. Both keys therefore end up with equivalently
                            // configured objects under test.
                            WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat eSao = new WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            eSao.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = eSao;
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            // The ServiceGinfesImplService type from SP_H_SaoJoseRioPreto is
                            // shared by many keys in this block, including GOMINEIROS, MGARAXA,
                            // MGPOUSO ALEGRE and a run of SP cities. None of them sets Url, so
                            // they all receive identically configured objects.
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            servico = new WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice IWSPID = new WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = IWSPID;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            // Builds the production namespace's proxy type but points its Url at
                            // the municipality's test address. The production branch for MSTRES
                            // LAGOAS builds the same type with a different Url, so the
                            // environments differ only in that assignment.
                            WSProducaoNFSe.MS_P_TresLagoas.NfseWSService NFSEWS_MSH = new WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            NFSEWS_MSH.Url = @"http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            servico = NFSEWS_MSH;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            // MTCUIABA reuses the Servicos type from the PR_H_Cascavel namespace,
                            // so under test it yields the same kind of object as PRCASCAVEL. Under
                            // production it gets the MT_P_Cuiaba type instead.
                            servico = new WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;

                        case "MTPRIMAVERA DO LESTE":
                            // Uses a class from a namespace ending in Canc and sets its Url to the
                            // test address. The production branch builds the matching production
                            // class with its own Url.
                            WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCanc.CancelarNfse NFSEWS_MTPH = new WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCanc.CancelarNfse();
                            NFSEWS_MTPH.Url = @"http://homologa.e-nfs.com.br/primavera/servlet/acancelarnfse?wsdl";
                            servico = NFSEWS_MTPH;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            // Same pattern as MSTRES LAGOAS: the production proxy type with a test
                            // Url. The production MGALFENAS branch builds the identical type and
                            // differs only by the address it assigns.
                            WSProducaoNFSe.MG_P_Alfenas.NfseWSService NFSEWS_ALFENAS = new WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            NFSEWS_ALFENAS.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            servico = NFSEWS_ALFENAS;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            // The NfseService type from SP_P_PresidentePrudente is shared in this
                            // block by MGARAGUARI, MGPATROCINIO and SPARARAS, each assigning its
                            // own Url, and by SPPRESIDENTE PRUDENTE, which assigns none. For these
                            // keys the object's class says nothing about the municipality; only
                            // the Url does.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_ARAGUARI = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_ARAGUARI.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            servico = NFSEWS_ARAGUARI;
                            cabecMsg = null;


                            break;
                        case "MGBELO HORIZONTE":
                            // The generated proxy is created only so that its Url can be read and
                            // passed to the NfseWSServiceCustomizadaBH constructor. That
                            // customised object, not the generated proxy, is what servico
                            // receives. The production branch repeats this with the production
                            // proxy, so the two environments differ in the Url handed over.
                            WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService NFSEWS_BH = new WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(NFSEWS_BH.Url);
                            cabecMsg = null;



                            break;


                        case "MGCONTAGEM":
                            servico = new WSHomologacaoNFSe.MG_H_Contagem.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "MGCONSELHEIRO LAFAIETE":
                            servico = new WSHomologacaoNFSe.MG_H_ConselheiroLafaiete.loterpswsdl();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new WSHomologacaoNFSe.MG_H_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            servico = new WSHomologacaoNFSe.MG_H_Guanhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat eSiat = new WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            eSiat.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = eSiat;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService NFSEWS_MCH = new WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService();
                            servico = NFSEWS_MCH;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            servico = new WSHomologacaoNFSe.MG_H_Paracatu.NfseServiceImplPctuService();
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new WSHomologacaoNFSe.MG_H_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            servico = new WSHomologacaoNFSe.MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            // Same shared NfseService type as MGARAGUARI, with an explicit Url
                            // assigned before it is returned.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_PATROCINIO = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_PATROCINIO.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = NFSEWS_PATROCINIO;
                            cabecMsg = null;


                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "MGUBERABA":
                            servico = new WSHomologacaoNFSe.MG_H_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // The ws_nfe type from MG_P_Varginha serves both MGVARGINHA and
                            // SPTAUBATE. Here Url selects the Varginha test address, while the
                            // production MGVARGINHA branch leaves Url unset.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe ws_nfeMGVRH = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();

                            ws_nfeMGVRH.Url = @"https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";

                            servico = ws_nfeMGVRH;
                            cabecMsg = null;

                            break;
                        case "PRAPUCARANA":
                            servico = new WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            // Builds the production namespace's ModuloEmissorNFSe and redirects it
                            // to the test address. The production PRLONDRINA branch builds the
                            // same type with its own Url.
                            WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe EmissorNFSePRLH = new WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            EmissorNFSePRLH.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = EmissorNFSePRLH;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            // RJANGRA DOS REIS builds the production-namespace proxy in both
                            // environments and sets no Url, so both blocks return identically
                            // configured objects for this key.
                            servico = new WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            servico = new WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            // Andradina and Itanhaem use classes from namespaces ending in Canc.
                            // They are named hCancelarNfse under test and CancelarNfse under
                            // production, so the test and production objects are of different
                            // classes.
                            servico = new WSHomologacaoNFSe.SP_H_AndradinaCanc.hCancelarNfse();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new WSHomologacaoNFSe.SP_H_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            // Third user of the shared NfseService type in this block, with its
                            // own test Url.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_ARARAS = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_ARARAS.Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            servico = NFSEWS_ARARAS;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPBAURU":
                            // The customised Bauru type is built with an empty string argument and
                            // only then given the test address through Url. Because the assignment
                            // follows construction, Url holds that address when the object is
                            // stored in servico.
                            NfseWSServiceCustomizadaBAURU NFSE_WSBAH = new NfseWSServiceCustomizadaBAURU("");
                            NFSE_WSBAH.Url = @"https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            servico = NFSE_WSBAH;
                            cabecMsg = null;

                            break;
                        case "SPCAMPINAS":
                            servico = new WSHomologacaoNFSe.SP_H_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;

                        case "SPGUARARAPES":
                            // Sets the test endpoint on the Guararapes IssWebWS proxy. The
                            // production branch uses the SP_P_Guararapes class instead, with a
                            // different Url.
                            WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS NFSE_WSGuaH = new WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS();
                            NFSE_WSGuaH.Url = @"http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFSE_WSGuaH;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPITANHAEM":
                            servico = new WSHomologacaoNFSe.SP_H_ItanhaemCanc.hCancelarNfse();
                            cabecMsg = null;
                            break;

                        case "SPOLIMPIA":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            // SPOSASCO assigns the same Url in both environments, so the test and
                            // production branches return equivalent objects of the same
                            // production-namespace class.
                            WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico OsascoWSSP = new WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            OsascoWSSP.Url = @"https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = OsascoWSSP;
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new WSHomologacaoNFSe.SP_H_MataoSaida.WSSaidaService();
                            cabecMsg = null;

                            break;
                        case "SPMIRASSOL":
                            servico = new WSHomologacaoNFSe.SP_H_Mirassol.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            // The only key in this block that uses the shared NfseService type
                            // without assigning Url.
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_PRESIDENTEPRUDENTE = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = NFSEWS_PRESIDENTEPRUDENTE;
                            cabecMsg = null;

                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoPedro.webservice();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPTAUBATE":
                            // Second use of the ws_nfe type in this block, pointed at the Taubate
                            // test address rather than the Varginha one.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe ws_nfeSPH = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();

                            ws_nfeSPH.Url = @"https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";

                            servico = ws_nfeSPH;
                            cabecMsg = null;


                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new WSHomologacaoNFSe.SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null;


                            break;
                        case "SPASSIS":
                            servico = new WSHomologacaoNFSe.SP_H_Assis.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "XXVARITUS":
                            // Gives the key XXVARITUS the same varitus class that the flag check
                            // below forces onto every key in this environment.
                            servico = new WSHomologacaoNFSe.XX_H_VaritusCanc.varitus();
                            cabecMsg = null;
                            break;

                        // Unlisted keys change nothing here; servico and cabecMsg keep the
                        // caller's values unless the flag check below replaces them.
                        default:
                            break;
                    }

                    // Runs after the city switch, so with the flag at "SIM" any city-specific
                    // proxy built above is discarded and replaced by the varitus proxy. The check
                    // also covers keys that matched no case. Example: environment "homologação",
                    // key "SPBARRETOS" (absent from this block) and flag "SIM" still end with a
                    // varitus object instead of reaching the exception.
                    if (VaritusWS == "SIM")
                    {
                        servico = new WSHomologacaoNFSe.XX_H_VaritusCanc.varitus();
                        cabecMsg = null;
                    }
                    break;
                #endregion
                #region PRODUÇÃO
                // Production block. It mirrors the test block's structure with its own label list,
                // proxy classes and addresses.
                case "PRODUÇÃO":
                    // Production municipality dispatch. As in the test block, each matched branch
                    // sets cabecMsg to null, and several keys share one proxy type.
                    switch (EstadoCidade)
                    {
                        case "CEFORTALEZA":
                            servico = new WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            servico = new WSProducaoNFSe.ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVENDA NOVA IMIGRANTE":
                            // ESVENDA NOVA IMIGRANTE has a label only in this block, so under test
                            // it yields no proxy unless the flag is set.
                            servico = new WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null;
                            break;

                        case "ESVITORIA":
                            // Under production, ESVITORIA builds the proxy type from the
                            // homologation namespace and assigns the production address. The test
                            // branch builds the same type without touching Url.
                            WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService NFSW = new WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            NFSW.Url = @"https://wsnfse.vitoria.es.gov.br/producao/";
                            servico = NFSW;
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new WSProducaoNFSe.GO_P_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            WSProducaoNFSe.GO_P_SaoSimao.eSiat eSaoP = new WSProducaoNFSe.GO_P_SaoSimao.eSiat();
                            eSaoP.Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            servico = eSaoP;
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            // The production ServiceGinfesImplService from SP_P_SaoJoseRioPreto
                            // plays the same shared role as its test counterpart. None of the keys
                            // using it assigns Url.
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            // Under production, São Luís gets a class from MA_P_SaoLuis with an
                            // explicit Url. The test branch uses the MA_H_SaoLuis class and leaves
                            // Url alone.
                            WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService LoteRpsSL = new WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            LoteRpsSL.Url = @"https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            servico = LoteRpsSL;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            WSProducaoNFSe.MG_P_Alfenas.NfseWSService NFSEWS_ALFENAS = new WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            NFSEWS_ALFENAS.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = NFSEWS_ALFENAS;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_ARAGUARI = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_ARAGUARI.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";

                            servico = NFSEWS_ARAGUARI;
                            cabecMsg = null;
                            break;
                        case "MGBELO HORIZONTE":
                            WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService NFSEWS_BH = new WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(NFSEWS_BH.Url);
                            cabecMsg = null;
                            break;
                        case "MGCONTAGEM":
                            servico = new WSProducaoNFSe.MG_P_Contagem.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new WSProducaoNFSe.MG_P_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            servico = new WSProducaoNFSe.MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            // The Url matches the one the test MGITUIUTABA branch assigns,
                            // although the class comes from the production namespace. MGPATOS DE
                            // MINAS below reuses this same class with a different Url.
                            WSProducaoNFSe.MG_P_Ituiutaba.eSiat eSiatP = new WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            eSiatP.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = eSiatP;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            WSProducaoNFSe.MG_P_MontesClaros.NfseWebService wsMONTESCLAROS = new WSProducaoNFSe.MG_P_MontesClaros.NfseWebService();
                            servico = wsMONTESCLAROS;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            // Production Paracatu assigns an explicit Url. The test branch uses a
                            // separate homologation class and leaves its Url unset.
                            WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService NFSEWS_PARACATU = new WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService();
                            NFSEWS_PARACATU.Url = @"https://ws.govdigital.com.br/ws/pctu?wsdl";
                            servico = NFSEWS_PARACATU;
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new WSProducaoNFSe.MG_P_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Under production, MGPATOS DE MINAS reuses the eSiat class from
                            // MG_P_Ituiutaba with its own address. The test branch builds
                            // eISSWService instead, so the two environments return different
                            // classes.
                            WSProducaoNFSe.MG_P_Ituiutaba.eSiat ePatos = new WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            ePatos.Url = "http://187.72.229.145:8089/webservice/";
                            servico = ePatos;

                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_PATROCINIO = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_PATROCINIO.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = NFSEWS_PATROCINIO;
                            cabecMsg = null;


                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "MGUBERABA":
                            servico = new WSProducaoNFSe.MG_P_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;

                        case "MGUBERLANDIA":
                            // MGUBERLANDIA has a label only in this block. It reuses the
                            // LoteRpsService class from SP_P_Campinas, redirected by Url. Under
                            // test the same key reaches the default and, with the flag off, ends
                            // at the null check.
                            WSProducaoNFSe.SP_P_Campinas.LoteRpsService UberlandiaWSSP = new WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            UberlandiaWSSP.Url = @"http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = UberlandiaWSSP;
                            cabecMsg = null;
                           
                            break;
                        
                        case "MGVARGINHA":
                            // Production MGVARGINHA keeps the proxy's own endpoint. The production
                            // SPTAUBATE branch uses the same class but assigns a Url.
                            servico = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice IWSPI = new WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = IWSPI;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            WSProducaoNFSe.MS_P_TresLagoas.NfseWSService NFSEWS_MS = new WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            NFSEWS_MS.Url = @"http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = NFSEWS_MS;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            servico = new WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null;
                            break;

                        case "MTPRIMAVERA DO LESTE":
                            // Production class from a namespace ending in Canc, with the
                            // production address assigned after construction.
                            WSProducaoNFSe.MT_P_PrimaveraDoLesteCanc.CancelarNfse NFSEWS_MTP = new WSProducaoNFSe.MT_P_PrimaveraDoLesteCanc.CancelarNfse();
                            NFSEWS_MTP.Url = @"https://www.e-nfs.com.br/e-nfs_primavera/servlet/acancelarnfse";
                            servico = NFSEWS_MTP;
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new WSProducaoNFSe.PR_P_Apucarana.Nfse();
                            cabecMsg = null;
                            break;

                        case "PRCASCAVEL":
                            servico = new WSProducaoNFSe.PR_P_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new WSProducaoNFSe.PR_P_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe EmissorNFSePRL = new WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            EmissorNFSePRL.Url = "http://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = EmissorNFSePRL;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new WSProducaoNFSe.PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;

                        case "PERECIFE":
                            // PERECIFE appears only in this block. Under test the key reaches the
                            // default.
                            servico = new WSProducaoNFSe.PE_P_Recife.Nfse_v01();
                            cabecMsg = null;
                            break;
                        

                        case "RJANGRA DOS REIS":
                            servico = new WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new WSProducaoNFSe.RJ_P_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            // Like production ESVITORIA, this branch builds the
                            // homologation-namespace class and supplies the production address
                            // through Url. The test branch leaves Url unset.
                            WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS NFSE_WSASP = new WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            NFSE_WSASP.Url = @"http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFSE_WSASP;
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            servico = new WSProducaoNFSe.SP_P_AndradinaCanc.CancelarNfse();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new WSProducaoNFSe.SP_P_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;


                        case "SPARARAS":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_ARARAS = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NFSEWS_ARARAS.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";

                            servico = NFSEWS_ARARAS;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPASSIS":
                            // SPASSIS gets an IssWebWS class with an explicit Url in production
                            // but basic_INFSEGeracao under test. Code that casts servico must
                            // therefore expect a different class per environment for this key.
                            WSProducaoNFSe.SP_P_Assis.IssWebWS NFSEWS_ASSIS = new WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            NFSEWS_ASSIS.Url = @"http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFSEWS_ASSIS;
                            cabecMsg = null;
                            break;
                        case "SPBARRETOS":
                            // SPBARRETOS, like SPBIRIGUI below, exists only in this block.
                            servico = new WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            cabecMsg = null;
                            break; 
                        case "SPBAURU":


                            // Same construction order as the test Bauru branch: empty string
                            // argument first, then the production address through Url.
                            NfseWSServiceCustomizadaBAURU NFSE_WSBA = new NfseWSServiceCustomizadaBAURU("");
                            NFSE_WSBA.Url = @"https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            servico = NFSE_WSBA;
                            cabecMsg = null;
                            break;

                        #region SP_BIRIGUI
                        case "SPBIRIGUI":
                            servico = new WSProducaoNFSe.SP_P_BiriguiEntrada.WSEntradaService();
                            cabecMsg = null;
                            break;
                        #endregion SP_BIRIGUI
                        case "SPCAMPINAS":
                            servico = new WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;

                        case "SPGUARARAPES":
                            WSProducaoNFSe.SP_P_Guararapes.IssWebWS NFSE_WSGua = new WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            NFSE_WSGua.Url = @"http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFSE_WSGua;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPITANHAEM":
                            servico = new WSProducaoNFSe.SP_P_ItanhaemCanc.CancelarNfse();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;


                        case "SPOSASCO":
                            WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico OsascoWS = new WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            OsascoWS.Url = @"https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = OsascoWS;
                            cabecMsg = null;
                            break;


                        case "SPMATAO":
                            servico = new WSProducaoNFSe.SP_P_MataoSaida.WSSaidaService();
                            cabecMsg = null;
                            break;

                        case "SPMIRASSOL":
                            servico = new WSProducaoNFSe.SP_P_Mirassol.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NFSEWS_PRESIDENTEPRUDENTE = new WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = NFSEWS_PRESIDENTEPRUDENTE;
                            cabecMsg = null;
                            break;

                        case "SPRIBEIRAO PRETO":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPSAO SEBASTIAO":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // Under production, SPSAO PEDRO uses a class from a namespace ending
                            // in Canc, whereas the test branch uses SP_H_SaoPedro without that
                            // suffix.
                            servico = new WSProducaoNFSe.SP_P_SaoPedroCanc.webservice();
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            // Production Taubate reuses the Varginha ws_nfe class, redirected to
                            // the municipality's production address.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe ws_nfeSP = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();

                            ws_nfeSP.Url = @"https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";

                            servico = ws_nfeSP;
                            cabecMsg = null;

                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null;


                            break;
                        case "SPVOTUPORANGA":
                            servico = new WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "XXVARITUS":
                            servico = new WSProducaoNFSe.XX_P_VaritusCanc.varitus();
                            cabecMsg = null;
                            break;

                        default:
                            break;
                    }

                    // Same override as in the test block, but it builds the varitus class from the
                    // production namespace. The flag therefore yields a different class in each
                    // environment.
                    if (VaritusWS == "SIM")
                    {
                        servico = new WSProducaoNFSe.XX_P_VaritusCanc.varitus();
                        cabecMsg = null;
                    }
                    break;
                #endregion
                // An environment matching neither label assigns nothing and skips both flag
                // checks. The outcome then depends only on what servico held on entry.
                default:
                    break;
            }

            // Single guard for every path. A servico that is still null raises a plain Exception
            // with a fixed message; this happens for an unknown environment, for an unlisted key
            // with the flag off, or when a caller passes null and nothing is assigned. The check
            // ignores cabecMsg, which each matched branch sets to null anyway.
            if (servico == null)
            {
                throw new Exception("Webservice não informado.");
            }
        }
    }
}
