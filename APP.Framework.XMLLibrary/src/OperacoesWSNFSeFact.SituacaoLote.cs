/*
 * Picks which municipal NFS-e web service proxy is used to check the status of a submitted batch,
 * based on the company configuration. The environment setting chooses between a test
 * ("HOMOLOGAÇÃO") table and a live ("PRODUÇÃO") table. Within that table, the state and city are
 * joined into a single key and matched against hard-coded labels. A matched case creates a proxy,
 * sometimes setting its Url, and hands it back through the servico reference. The Varitus flag can
 * then replace whatever city proxy was picked. If no proxy results, the method throws, so callers
 * get either a usable object or an exception.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Security.Cryptography;
using APP.Database.XMLDatabase;
using APP.Framework.WSHomologacaoNFSe;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.XMLLibrary
{
    public partial class OperacoesWSNFSeFact
    {
        /// <summary>
        /// Both parameters are passed by reference and typed as Object, so the caller receives a
        /// proxy of whichever generated class the city needs and must type-test or cast it before
        /// calling anything on it. When a branch matches, cabecMsg always comes back null. When
        /// neither environment nor city matches, both references keep whatever the caller passed
        /// in. That means a non-null servico passed in would pass the final check unchanged. The
        /// method only builds objects and performs no network call itself.
        /// </summary>
        public void SituacaoLote(ref Object servico, ref Object cabecMsg)
        {

            // The key is the state code followed directly by the city name, with no separator,
            // upper-cased with the current culture. For example, Estado "sp" and Cidade "São José
            // dos Campos" give "SPSÃO JOSÉ DOS CAMPOS". That does not equal the label "SPSAO JOSE
            // DOS CAMPOS", so the city must be stored without accents. Nothing is trimmed, so a
            // trailing space also prevents a match. Null parts concatenate as empty text rather
            // than failing.
            String pCidade = (ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade).ToUpper();
            // Unlike the other settings, this value is not upper-cased, so only the exact text
            // "SIM" turns the override on further down. "Sim" or "sim" leaves it off, and a null
            // value simply compares unequal.
            String pVaritus = (ConfiguracaoEmpresa.Varitus);
            // A null Ambiente throws NullReferenceException here. The labels carry accents, so an
            // unaccented "HOMOLOGACAO" or any other value matches neither branch. In that case the
            // Varitus override is skipped, servico is left as the caller passed it, and usually
            // the final null check throws.
            switch (ConfiguracaoEmpresa.Ambiente.ToUpper())
            {
                // Test-environment table. Some cases construct classes from the production proxy
                // namespace and others rely on each proxy class's default address. So the
                // namespace of the class alone does not show which server a case reaches; the Url
                // assignment, where present, decides it.
                case "HOMOLOGAÇÃO":
                    // A city missing from this table falls through without touching servico or
                    // cabecMsg. For example, "MGUBERLANDIA" appears only in the production table,
                    // so in homologation it reaches the Varitus check with servico unchanged.
                    switch (pCidade)
                    {
                        // Every case in both tables ends by setting cabecMsg to null. Callers
                        // therefore never receive a header object from this method and must not
                        // depend on one for batch status queries.
                        case"CEFORTALEZA":
                            servico = new APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new APP.Framework.WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // The class comes from the MG_H_Ituiutaba namespace and the Url is
                            // overwritten after construction. The address string is the same as
                            // the one assigned in the MGITUIUTABA case of this table.
                            APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat servEsiatSaoSimao = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            servEsiatSaoSimao.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = servEsiatSaoSimao;
                            cabecMsg = null;
                            break;
                        // This proxy class is constructed without setting Url. It is shared,
                        // unchanged, by many keys in this table, including MGARAXA, MGPOUSO
                        // ALEGRE, SPGUARULHOS, SPRIBEIRAO PRETO and SPVOTUPORANGA. All of them
                        // therefore start from the same default address of that class unless the
                        // caller changes it later.
                        case "GOMINEIROS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null;
                            break;
                        // Built from the production namespace MS_P_Aquidauana and given no Url, so
                        // it keeps that class's default address. The production table's
                        // MSAQUIDAUANA case constructs the same class the same way.
                        case "MSAQUIDAUANA":
                            APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice servIWSPortal = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = servIWSPortal;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService servNfseTresLagoas = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            // Setting Url after construction replaces the address the proxy class
                            // starts with. The production case for this city uses the same class
                            // with a different Url, which is the only thing separating the two
                            // environments here.
                            servNfseTresLagoas.Url = "http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            servico = servNfseTresLagoas;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            // The key MTCUIABA gets the PR_H_Cascavel class, the same one the
                            // PRCASCAVEL case below creates. In production, by contrast, Cuiabá
                            // has its own MT_P_Cuiaba class.
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            // This proxy class is specific to the batch-status operation. Its Url
                            // is set here, and the production table sets a different Url on the
                            // matching MT_P_PrimaveraDoLesteCons class.
                            APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps servConsulLote = new APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps();
                            servConsulLote.Url = "http://homologa.e-nfs.com.br/primavera/servlet/aconsultarsituacaoloterps?wsdl";
                            servico = servConsulLote;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            // A production-namespace class is pointed at a test address by the
                            // assignment on the next line. Removing that assignment would leave
                            // the object at the class default address.
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService servNfseAlfenas = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            servNfseAlfenas.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            servico = servNfseAlfenas;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            // One generated NfseService class from the SP_P_PresidentePrudente
                            // namespace serves several cities. In this table those are MGARAGUARI,
                            // MGPATROCINIO and SPARARAS, and each case differs only in the Url it
                            // assigns.
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfseMGAraguari = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servNfseMGAraguari.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            servico = servNfseMGAraguari;
                            cabecMsg = null;
                            break;
                        case "MGBELO HORIZONTE":
                            // This generated proxy is created only so its default Url can be read.
                            // It is then discarded.
                            APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService servNfseBH = new APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService();
                            // The returned object is the NfseWSServiceCustomizadaBH wrapper built
                            // from that Url, not the generated proxy. Callers casting servico for
                            // this city must expect the wrapper type.
                            servico = new NfseWSServiceCustomizadaBH(servNfseBH.Url);
                            cabecMsg = null;
                            break;
                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        // This key appears only in the test table. With production configured the
                        // same city falls through unmatched, and the method throws unless Varitus
                        // is "SIM" or the caller passed in a non-null servico.
                        case "MGCONSELHEIRO LAFAIETE":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete.loterpswsdl();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Guanhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat serveSiatMGITU = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            // The MGITUIUTABA case of the production table assigns this same
                            // address string, so both environments point the Ituiutaba proxy to
                            // one place.
                            serveSiatMGITU.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = serveSiatMGITU;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            // No Url is set, so the proxy keeps the default address of the
                            // MG_H_MontesClaros class. The production case does the same with its
                            // own class.
                            APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService servNfseMontesClaros = new APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService();
                            servico = servNfseMontesClaros;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Paracatu.NfseServiceImplPctuService();
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfseMGPatrocinio = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servNfseMGPatrocinio.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = servNfseMGPatrocinio;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // The MG_P_Varginha ws_nfe class is also used for SPTAUBATE in both
                            // tables. In each use, the city and environment are selected only by
                            // the Url assigned afterwards.
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe serveTransVargMGH = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            serveTransVargMGH.Url = "https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";
                            servico = serveTransVargMGH;
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            // The label is written without the cedilla. A configured city "Foz do
                            // Iguaçu" upper-cases to "FOZ DO IGUAÇU", which does not match, so the
                            // city must be stored as "Foz do Iguacu".
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            // The Londrina proxy comes from the PR_P_Londrina103 namespace in both
                            // tables. Only the Url differs between the test and production cases.
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe servNfsePrLondrina103H = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            servNfsePrLondrina103H.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = servNfsePrLondrina103H;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            // The production-namespace class RJ_P_AngradosReis is used here with
                            // no Url. The production table constructs the same class the same way,
                            // so both environments start at the same default address.
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            // For this city, as for SPITANHAEM, the proxy class created is named
                            // after an RPS-based query, not a batch-status operation. The object
                            // handed back is whatever that class provides.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCons.hConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfseArarasH = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servNfseArarasH.Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            servico = servNfseArarasH;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPBAURU":
                            // The wrapper is built with an empty constructor argument. Its Url is
                            // then assigned explicitly, and that assigned address is the one the
                            // object holds when returned.
                            NfseWSServiceCustomizadaBAURU servNfseBauru = new NfseWSServiceCustomizadaBAURU("");
                            servNfseBauru.Url = "https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            servico = servNfseBauru;
                            cabecMsg = null;
                            break;
                        case "SPCAMPINAS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS serveIssGGHomolog = new APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS();
                            // The SP_H_Guararapes IssWebWS class gets its Url here. The production
                            // table uses a separate SP_P_Guararapes class with its own Url.
                            serveIssGGHomolog.Url = "http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = serveIssGGHomolog;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemCons.hConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_MataoSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico serveNFEOsascoH = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            // The Url assigned here is the same string the production table
                            // assigns to the same SP_P_Osasco class. For Osasco, switching
                            // Ambiente therefore changes nothing about the returned proxy.
                            serveNFEOsascoH.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = serveNFEOsascoH;
                            cabecMsg = null;
                            break;
                        case "SPOURINHOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfsePresPrudenteH = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            // Created without a Url, so it uses the default address of the
                            // SP_P_PresidentePrudente NfseService class. The other cities sharing
                            // this class assign their own Url.
                            servico = servNfsePresPrudenteH;
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // A São Pedro proxy exists only in the test table. The production case
                            // for the same key sets servico to null, so there the final check
                            // throws.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro.webservice();
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe serveTransTaubateH = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            // Same class as the Varginha case above, redirected to Taubaté's test
                            // address by this Url assignment.
                            serveTransTaubateH.Url = "https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = serveTransTaubateH;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPASSIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Assis.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "XXVARITUS":
                            // "XXVARITUS" is a key like any other, reached when Estado is "XX" and
                            // Cidade is "Varitus". It yields the same XX_H_Varitus object that the
                            // flag check below forces for any city.
                            servico = new APP.Framework.WSHomologacaoNFSe.XX_H_Varitus.varitus();
                            cabecMsg = null;
                            break;
                    }
                    // This override runs after the city switch, whether or not a city matched, and
                    // replaces the proxy just built. For example, with Ambiente "Homologação", a
                    // city missing from the table and Varitus "SIM", servico becomes the
                    // XX_H_Varitus object and no exception follows.
                    if (pVaritus == "SIM")
                    {
                        servico = new APP.Framework.WSHomologacaoNFSe.XX_H_Varitus.varitus();
                        cabecMsg = null;
                    }
                    break;

                // Live-environment table, keyed the same way as the test table. Several keys
                // appear only here, such as ESVENDA NOVA IMIGRANTE, MGUBERLANDIA, PERECIFE,
                // SPBARRETOS and SPBIRIGUI, while MGCONSELHEIRO LAFAIETE has no case here.
                case "PRODUÇÃO":
                    switch (pCidade)
                    {
                        case"CEFORTALEZA":
                            servico = new APP.Framework.WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVENDA NOVA IMIGRANTE":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            // The production case reuses the test-namespace class ES_H_Vitoria.
                            // The assignment that follows supplies the live address, so the test
                            // and live cases differ only by this Url.
                            APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService servicoNotaFiscalESVitoria = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            servicoNotaFiscalESVitoria.Url = "https://wsnfse.vitoria.es.gov.br/producao/";
                            servico = servicoNotaFiscalESVitoria;
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new APP.Framework.WSProducaoNFSe.GO_P_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // São Simão has its own production class, GO_P_SaoSimao, with its own
                            // address. The test table instead borrowed the Ituiutaba class.
                            APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat servESaoSimaoP = new APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat();
                            servESaoSimaoP.Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            servico = servESaoSimaoP;
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            // As in the test table, many keys share this class without a Url. They
                            // all start at the production SP_P_SaoJoseRioPreto default address.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService servNFELoteMASAOLUIS = new APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            // In the test table the São Luís proxy keeps its default address. Here
                            // the Url is set explicitly on the production MA_P_SaoLuis class.
                            servNFELoteMASAOLUIS.Url = "https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            servico = servNFELoteMASAOLUIS;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService servNfseAlfenasMGP = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            servNfseAlfenasMGP.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = servNfseAlfenasMGP;
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService serveSigissMGARAGUARI = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            serveSigissMGARAGUARI.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";
                            servico = serveSigissMGARAGUARI;
                            cabecMsg = null;
                            break;
                        case "MGBELO HORIZONTE":
                            APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService servNfseBHP = new APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService();
                            // As in the test table, only the generated proxy's default Url is
                            // kept, wrapped in NfseWSServiceCustomizadaBH. The returned type for
                            // Belo Horizonte is that wrapper in both environments.
                            servico = new NfseWSServiceCustomizadaBH(servNfseBHP.Url);
                            cabecMsg = null;
                            break;
                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            // The namespace is spelled MG_P_Ganhaes while the key is MGGUANHAES.
                            // The key is what must match the configuration; the namespace only has
                            // to match the generated proxy code.
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat servEsiatMGItuiutaba = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            servEsiatMGItuiutaba.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = servEsiatMGItuiutaba;
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService servNfseMontesClarosMGP = new APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService();
                            servico = servNfseMontesClarosMGP;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService serveNFSEPARACATU = new APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService();
                            serveNFSEPARACATU.Url = "https://ws.govdigital.com.br/ws/pctu?wsdl";
                            servico = serveNFSEPARACATU;
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Patos de Minas in production uses the MG_P_Ituiutaba eSiat class
                            // pointed at its own Url. In the test table it uses a different class,
                            // MG_H_PatosDeMinas.eISSWService, so the returned type changes with
                            // the environment.
                            APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat servEsiatMGPATOSDEMINAS = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            servEsiatMGPATOSDEMINAS.Url = "http://187.72.229.145:8089/webservice/";
                            servico = servEsiatMGPATOSDEMINAS;
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfseMGPatrocinioP = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servNfseMGPatrocinioP.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = servNfseMGPatrocinioP;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGUBERLANDIA":
                            // Production-only key. It reuses the SP_P_Campinas LoteRpsService
                            // class and relies on the Url assignment to reach Uberlândia instead
                            // of Campinas.
                            APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService serveSigissUBERLANDIA = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            serveSigissUBERLANDIA.Url = "http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = serveSigissUBERLANDIA;
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // Unlike SPTAUBATE, which also uses this class, Varginha in production
                            // sets no Url and keeps the class default address.
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice servIWSPortalMSANQ = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = servIWSPortalMSANQ;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService servNfseTresLagoasMST = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            servNfseTresLagoasMST.Url = "http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = servNfseTresLagoasMST;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            servico = new APP.Framework.WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps servConsulLoteMT = new APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteCons.ConsultarSituacaoLoteRps();
                            servConsulLoteMT.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarsituacaoloterps";
                            servico = servConsulLoteMT;
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe servNfsePrLondrina103P = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            servNfsePrLondrina103P.Url = "http://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = servNfsePrLondrina103P;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "PERECIFE":
                            // Production-only key. The key "PERECIFE" is the state code PE joined
                            // to "Recife", which follows the same construction shown at the
                            // key-building step.
                            servico = new APP.Framework.WSProducaoNFSe.PE_P_Recife.Nfse_v01();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            // The production case builds the test-namespace SP_H_AguasSaoPedro
                            // class and relies entirely on the next Url assignment for the live
                            // address.
                            APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS serveSigissSPACASAOPEDRO = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            serveSigissSPACASAOPEDRO.Url = "http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = serveSigissSPACASAOPEDRO;
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_AndradinaCons.ConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService servNfseArarasHP = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servNfseArarasHP.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";
                            servico = servNfseArarasHP;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPASSIS":
                            APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS serveSigissSPASSISP = new APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            serveSigissSPASSISP.Url = "http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = serveSigissSPASSISP;
                            cabecMsg = null;
                            break;
                        case "SPBARRETOS":
                            // Production-only key, created without a Url, so it keeps the default
                            // address of the SP_P_Barretos class.
                            APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS serveSigissSPBARRETOSP = new APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            servico = serveSigissSPBARRETOSP;
                            cabecMsg = null;
                            break;
                        case "SPBAURU":
                            // Same pattern as the test Bauru case: empty constructor argument,
                            // then an explicit Url that decides the address.
                            NfseWSServiceCustomizadaBAURU servNfseBauruP = new NfseWSServiceCustomizadaBAURU("");
                            servNfseBauruP.Url = "https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            servico = servNfseBauruP;
                            cabecMsg = null;
                            break;
                        case "SPBIRIGUI":
                            // Production-only key, using the SP_P_BiriguiSaida class with its
                            // default address.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPCAMPINAS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS serveIssGG110Prod = new APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            serveIssGG110Prod.Url = "http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = serveIssGG110Prod;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_ItanhaemCons.ConsultarNfsePorRps();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_MataoSaida.WSSaidaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico serveNFEOsasco = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            serveNFEOsasco.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = serveNFEOsasco;
                            cabecMsg = null;
                            break;
                        case "SPOURINHOS":
                            // The test Ourinhos case leaves the proxy at its default address. Here
                            // the Url is assigned explicitly on the production class.
                            APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService serveSigissSPOURINHOS = new APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService();
                            serveSigissSPOURINHOS.Url = "http://200.152.64.29:8080/tbw/services/WSSaida?wsdl";
                            servico = serveSigissSPOURINHOS;
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // For São Pedro in production, servico is set to null on purpose by
                            // this case. Unless Varitus is "SIM" and replaces it, the final check
                            // then throws "Webservice não informado.".
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe serveTransTaubateP = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            serveTransTaubateP.Url = "https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = serveTransTaubateP;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "XXVARITUS":
                            servico = new APP.Framework.WSProducaoNFSe.XX_P_Varitus.varitus();
                            cabecMsg = null;
                            break;
                    }
                    // Same override as in the test table, but it uses the production XX_P_Varitus
                    // class, so the environment still decides which Varitus proxy is returned.
                    if (pVaritus == "SIM")
                    {
                        servico = new APP.Framework.WSProducaoNFSe.XX_P_Varitus.varitus();
                        cabecMsg = null;
                    }
                    break;
            }
            // This check is the only failure signal for an unusable selection. It catches a city
            // missing from the table, an unrecognised Ambiente when the caller passed null, and
            // the São Pedro production case.
            if (servico == null)
            {
                // A plain Exception carrying a Portuguese message is thrown, not a more specific
                // type. Callers that want to tell this apart from other errors have only the
                // message text to go on.
                throw new Exception("Webservice não informado.");
            }
        }
    }
}
