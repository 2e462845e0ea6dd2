/*
 * Picks the SOAP client object used to query an NFS-e by its RPS and hands it back through the ref
 * parameter servico. The company's state and city are joined into one key, and the environment
 * string picks one of two switch tables. Each table maps that key to a generated proxy class,
 * often with its Url property redirected, and each matched case also sets cabecMsg to null. After
 * the city table, a Varitus flag equal to "SIM" replaces whatever client was chosen. A final check
 * throws when servico is still null.
 */
using System;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WebServices;

namespace APP.Framework.XMLLibrary
{
    public partial class OperacoesWSNFSeFact
    {
        #region Consulta Dados Da NFSe /para exibição dos dados da NFe
        /// <summary>
        /// Both parameters are ref so the chosen objects flow back to the caller. When the
        /// environment or the city key matches nothing, neither is assigned and both keep the
        /// values the caller passed in. So a caller that passes a non-null servico gets that same
        /// object back for an unknown city, and the exception at the end is not thrown.
        /// </summary>
        public void ConsultaNFSe_RPS(ref object servico, ref object cabecMsg)
        {
            // The key is the state followed directly by the city, with no separator, then
            // uppercased. For Estado "sp" and Cidade "Sao Carlos" it becomes "SPSAO CARLOS". The
            // city labels below carry no accents, so Cidade "São Carlos" gives "SPSÃO CARLOS" and
            // matches no case. The @ prefix only marks a verbatim identifier and has no effect
            // here.
            string strCidade = (@ConfiguracaoEmpresa.Estado + @ConfiguracaoEmpresa.Cidade).ToUpper();

            // Compared later against "SIM" exactly and case-sensitively, because unlike the other
            // two values it is not uppercased. "sim" or "Sim" will not turn on the override.
            string varitus = ConfiguracaoEmpresa.Varitus;
            // Uppercased so that stored values such as "Produção" or "homologação" reach the
            // labels below. Those labels keep their accents, so "PRODUCAO" without the cedilla and
            // tilde matches neither case.
            string ambiente = ConfiguracaoEmpresa.Ambiente.ToUpper();

            // An environment other than the two labels skips both city tables and both Varitus
            // checks. servico and cabecMsg are then left exactly as the caller passed them.
            switch (ambiente)
            {
                // Production table. Each case instantiates a proxy and, for some cities, overrides
                // its Url. The override after the inner switch applies only within this branch.
                case "PRODUÇÃO":

                    // String switch labels are compared ordinally, so the key must match character
                    // for character, including the single space inside names such as "MGBELO
                    // HORIZONTE".
                    switch (strCidade)
                    {
                        #region CE_PRODUÇÃO

                        // Simplest pattern in this method: create the generated proxy without
                        // touching Url. The endpoint is then whatever the proxy class sets on its
                        // own.
                        case "CEFORTALEZA":
                            servico = new APP.Framework.WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            // Every matched branch in both tables clears cabecMsg, so this method
                            // never returns a message header object.
                            cabecMsg = null;
                            break;

                        #endregion CE_PRODUÇÃO

                        #region ES_PRODUÇÃO

                        // Domingos Martins and Venda Nova Imigrante each use a RpsServiceService
                        // type from their own namespace, with no Url override.
                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null;
                            break;

                        case "ESVENDA NOVA IMIGRANTE":
                            servico = new APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null;
                            break;

                        // servico is declared as object, so the cast is needed to reach the Url
                        // property of the concrete proxy type. The cast must name the type that
                        // was just created, or it throws InvalidCastException.
                        case "ESVITORIA":
                            //eNotas
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            ((APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService)servico).Url = "https://wsnfse.vitoria.es.gov.br/producao/";
                            cabecMsg = null;
                            break;

                        #endregion ES_PRODUÇÃO

                        #region GO_PRODUÇÃO

                        // Jatai uses its own nfseWS proxy as generated, with no Url set here.
                        case "GOJATAI":
                            servico = new APP.Framework.WSProducaoNFSe.GO_P_Jatai.nfseWS();
                            cabecMsg = null;
                            break;

                        // Same create-then-cast pattern as ESVITORIA. Here the Url override is
                        // what fixes the address used for São Simão in production.
                        case "GOSAO SIMAO":
                            servico = new APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat();
                            ((APP.Framework.WSProducaoNFSe.GO_P_SaoSimao.eSiat)servico).Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            cabecMsg = null;
                            break;

                        #endregion GO_PRODUÇÃO

                        #region GO_PRODUÇÃO

                        // GOMINEIROS reuses the proxy class generated under SP_P_SaoJoseRioPreto.
                        // Many cities below share this class with no Url, so a change to that one
                        // proxy affects all of them at once.
                        case "GOMINEIROS":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        #endregion GO_PRODUÇÃO

                        #region MA_PRODUÇÃO

                        // São Luís gets its own LoteRpsService type, and the cast reaches Url to
                        // set the endpoint.
                        case "MASAO LUIS":
                            //São Luis - Sinfat/Spensa - Serviços Tributarios para Nota Fis
                            servico = new APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            ((APP.Framework.WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService)servico).Url = "https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            cabecMsg = null;
                            break;

                        #endregion MA_PRODUÇÃO

                        #region MG_PRODUÇÃO

                        // A typed local lets Url be set without a cast before the object is stored
                        // in servico. The result is the same as the cast form used in ESVITORIA.
                        case "MGALFENAS":
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService NfseWSService_MG_P_alfenas = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            NfseWSService_MG_P_alfenas.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = NfseWSService_MG_P_alfenas;
                            cabecMsg = null;
                            break;

                        // Araxá uses the shared SP_P_SaoJoseRioPreto class with its default
                        // endpoint.
                        case "MGARAXA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        // Araguari reuses the SP_P_PresidentePrudente.NfseService type and differs
                        // only by Url. MGPATROCINIO, SPARARAS and SPPRESIDENTE PRUDENTE use the
                        // same type, so they all expose the same operations.
                        case "MGARAGUARI":
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_MG_P_Araguari = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NfseServico_MG_P_Araguari.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";
                            servico = NfseServico_MG_P_Araguari;
                            cabecMsg = null;
                            break;

                        case "MGBELO HORIZONTE":
                            // The generated proxy is created only to read its Url, which is passed
                            // to the NfseWSServiceCustomizadaBH constructor. The generated
                            // instance is then dropped, and the customized object becomes servico.
                            APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService NfseWSService_MG_P_BeloHorizonte = new APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(NfseWSService_MG_P_BeloHorizonte.Url);
                            cabecMsg = null;
                            break;

                        // Contagem uses a basic_INFSEConsultas type from its own namespace.
                        // SPMIRASSOL uses a type with the same class name from a different
                        // namespace, so the two are distinct types.
                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;

                        // Extrema, Passos, Uberaba and Niterói each have their own NfseServices
                        // type, all used without a Url override.
                        case "MGEXTREMA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Extrema.NfseServices();
                            cabecMsg = null;
                            break;

                        // The namespace is spelled MG_P_Ganhaes while the case label is
                        // "MGGUANHAES". The label is what must match the configured city.
                        case "MGGUANHAES":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null;
                            break;

                        case "MGITUIUTABA":
                            // Ituiutaba's eSiat proxy gets an explicit Url. MGPATOS DE MINAS below
                            // reuses this same type with a different address.
                            APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat NfseWsiat_MG_P_Tuiutaba = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            NfseWsiat_MG_P_Tuiutaba.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = NfseWsiat_MG_P_Tuiutaba;
                            cabecMsg = null;
                            break;

                        // Montes Claros keeps the proxy's own endpoint. The typed local adds
                        // nothing beyond readability.
                        case "MGMONTES CLAROS":
                            APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService NfseWebService_MG_P_MontesClaros = new APP.Framework.WSProducaoNFSe.MG_P_MontesClaros.NfseWebService();
                            servico = NfseWebService_MG_P_MontesClaros;
                            cabecMsg = null;
                            break;

                        case "MGPARACATU":
                            // Paracatu's production client gets an explicit Url. The homologation
                            // branch creates its own homologation type and leaves Url alone.
                            APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService NfseService_MG_P_Paracatu = new APP.Framework.WSProducaoNFSe.MG_P_Paracatu.NfseServiceImplPctuService();
                            NfseService_MG_P_Paracatu.Url = "https://ws.govdigital.com.br/ws/pctu?wsdl";
                            servico = NfseService_MG_P_Paracatu;
                            cabecMsg = null;
                            break;

                        case "MGPASSOS":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Passos.NfseServices();
                            cabecMsg = null;
                            break;

                        case "MGPATOS DE MINAS":
                            // Reuses the MG_P_Ituiutaba.eSiat type, so Patos de Minas gets
                            // Ituiutaba's operations and only the address differs.
                            APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat NfseWsiat_MG_P_PatosDeMinas = new APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba.eSiat();
                            NfseWsiat_MG_P_PatosDeMinas.Url = "http://187.72.229.145:8089/webservice/";
                            servico = NfseWsiat_MG_P_PatosDeMinas;
                            cabecMsg = null;
                            break;

                        case "MGPATROCINIO":
                            // Patrocínio shares the SP_P_PresidentePrudente.NfseService type and
                            // is told apart only by its Url.
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_MG_P_Patrocinio = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NfseServico_MG_P_Patrocinio.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = NfseServico_MG_P_Patrocinio;
                            cabecMsg = null;
                            break;


                        // Pouso Alegre is served by the shared SP_P_SaoJoseRioPreto class.
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "MGUBERABA":
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;

                        case "MGUBERLANDIA":
                            // Uberlândia reuses the SP_P_CampinasLoteRpsService type with its own
                            // Url, while SPCAMPINAS creates the same type without one. This key
                            // exists only in the production table.
                            APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService Nfse_MG_P_Uberlandia = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            Nfse_MG_P_Uberlandia.Url = "http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = Nfse_MG_P_Uberlandia;
                            cabecMsg = null;
                            break;

                        case "MGVARGINHA":
                            // Varginha's ws_nfe type is also used for SPTAUBATE, which sets its
                            // own Url.
                            servico = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            cabecMsg = null;
                            break;

                        #endregion MG_PRODUÇÃO

                        #region MS_PRODUÇÃO

                        case "MSAQUIDAUANA":
                            // Aquidauana's proxy is used without a Url override. The homologation
                            // table creates this same production type, so both environments end
                            // with equivalent clients.
                            APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice NfseLote_MS_P_Aquidauana = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = NfseLote_MS_P_Aquidauana;
                            cabecMsg = null;
                            break;

                        case "MSTRES LAGOAS":
                            // Três Lagoas sets an explicit production Url. The homologation branch
                            // uses the same type with a different address.
                            APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService NfseWSService_MS_P_TresLagoas = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            NfseWSService_MS_P_TresLagoas.Url = "http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = NfseWSService_MS_P_TresLagoas;
                            cabecMsg = null;
                            break;

                        #endregion MS_PRODUÇÃO

                        #region MT_PRODUÇÃO

                        // Cuiabá production uses its own Servicos type with the default endpoint.
                        case "MTCUIABA":
                            servico = new APP.Framework.WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null;
                            break;

                        case "MTPRIMAVERA DO LESTE":
                            // Primavera do Leste follows the typed-local-plus-Url pattern, with a
                            // proxy type from a namespace named for the consultation by RPS.
                            APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps NfseBetha_MT_P_PrimaveraDoLeste = new APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps();
                            NfseBetha_MT_P_PrimaveraDoLeste.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarnfseporrps";
                            servico = NfseBetha_MT_P_PrimaveraDoLeste;
                            cabecMsg = null;
                            break;

                        #endregion MT_PRODUÇÃO

                        #region PR_PRODUÇÃO

                        // The Paraná cases Apucarana, Cascavel, Foz do Iguaçu and São José dos
                        // Pinhais each create their own proxy with no Url. Londrina alone sets
                        // one.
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
                            // Londrina uses the PR_P_Londrina103 type in both tables, and only the
                            // Url chosen here separates production from testing.
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe NfseLote_PR_P_Londrina103 = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            NfseLote_PR_P_Londrina103.Url = "http://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = NfseLote_PR_P_Londrina103;
                            cabecMsg = null;
                            break;

                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;

                        #endregion PR_PRODUÇÃO

                        #region PE_PRODUÇÃO

                        // Recife has a single Nfse_v01 proxy and appears only in the production
                        // table.
                        case "PERECIFE":
                            servico = new APP.Framework.WSProducaoNFSe.PE_P_Recife.Nfse_v01();
                            cabecMsg = null;
                            break;

                        #endregion PE_PRODUÇÃO


                        #region RJ_PRODUÇÃO

                        // Angra dos Reis creates the same production-namespace Nfse type in both
                        // tables with no Url, so the environment makes no difference to the object
                        // returned.
                        case "RJANGRA DOS REIS":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;

                        case "RJNITEROI":
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;

                        #endregion RJ_PRODUÇÃO

                        #region SP_PRODUÇÃO

                        case "SPAGUAS DE SAO PEDRO":
                            // The class is taken from the WSHomologacaoNFSe namespace, the same
                            // one the homologation branch creates. Only the Url set through the
                            // cast separates the two environments.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            ((APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS)servico).Url = "http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdll";
                            cabecMsg = null;
                            break;

                        case "SPANDRADINA":
                            // Andradina and Itanhaém each use a ConsultarNfsePorRps type. In
                            // homologation the matching types are named hConsultarNfsePorRps.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_AndradinaCons.ConsultarNfsePorRps();
                            cabecMsg = null;
                            break;

                        case "SPARACATUBA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;

                        case "SPARARAS":
                            //UAI SISTEMAS - Prefeitura de Araras/SP
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_SP_P_Araras = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            // Araras shares the SP_P_PresidentePrudente.NfseService type and is
                            // told apart only by this Url.
                            NfseServico_SP_P_Araras.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";
                            servico = NfseServico_SP_P_Araras;
                            cabecMsg = null;
                            break;

                        case "SPARARAQUARA":
                            // Araraquara, Guarulhos, Hortolândia, Olímpia, Ribeirão Preto, Rio
                            // Claro and the other cases that create
                            // SP_P_SaoJoseRioPreto.ServiceGinfesImplService all get the same
                            // object type with the same default endpoint.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPASSIS":
                            // Assis gets an IssWebWS type here but a basic_INFSEConsultas type in
                            // homologation. Code that casts servico must therefore be ready for a
                            // different concrete type in each environment.
                            APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS NFWS_SP_P_Aussis = new APP.Framework.WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            NFWS_SP_P_Aussis.Url = "http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFWS_SP_P_Aussis;
                            cabecMsg = null;
                            break;

                        case "SPBARRETOS":
                            // Barretos exists only in the production table, so in homologation
                            // this key falls through and servico stays as passed in.
                            APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS NfseServico_SP_P_Barretos = new APP.Framework.WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            servico = NfseServico_SP_P_Barretos;
                            cabecMsg = null;
                            break;

                        case "SPBAURU":
                            // The customized Bauru object is built through its constructor, and
                            // its Url is then assigned explicitly. That property carries the
                            // endpoint used for this city.
                            NfseWSServiceCustomizadaBAURU NfseWSService_SP_P_Bauru = new NfseWSServiceCustomizadaBAURU("");

                            NfseWSService_SP_P_Bauru.Url = "https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            servico = NfseWSService_SP_P_Bauru;
                            cabecMsg = null;
                            break;

                        case "SPBIRIGUI":
                            // Birigui, Matão and Ourinhos each use a WSSaidaService type from
                            // their own namespace. Only Ourinhos sets a Url in production.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_BiriguiSaida.WSSaidaService();
                            cabecMsg = null;
                            break;

                        case "SPCAMPINAS":
                            // Campinas uses the LoteRpsService default endpoint. MGUBERLANDIA
                            // creates the same type with an overridden Url.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;

                        case "SPGUARARAPES":
                            // Guararapes production sets its own Url on its IssWebWS type.
                            APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS NFWS_SP_P_Guararapes = new APP.Framework.WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            NFWS_SP_P_Guararapes.Url = "http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFWS_SP_P_Guararapes;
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
                            // Mirassol's basic_INFSEConsultas type lives in its own namespace,
                            // separate from Contagem's.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_Mirassol.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;

                        case "SPOSASCO":
                            // Osasco uses a typed local with an explicit Url. The homologation
                            // branch creates this same production type.
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico NfseServico_SP_P_Osasco = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            NfseServico_SP_P_Osasco.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = NfseServico_SP_P_Osasco;
                            cabecMsg = null;
                            break;

                        case "SPOURINHOS":
                            APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService Nfse_SP_P_Ourinhos = new APP.Framework.WSProducaoNFSe.SP_P_OurinhosSaida.WSSaidaService();
                            Nfse_SP_P_Ourinhos.Url = "http://200.152.64.29:8080/tbw/services/WSSaida?wsdl";
                            servico = Nfse_SP_P_Ourinhos;
                            cabecMsg = null;
                            break;

                        case "SPPRESIDENTE PRUDENTE":
                            // Presidente Prudente creates the shared NfseService type with no Url,
                            // so it keeps the proxy's own endpoint. The other cities on this type
                            // override it.
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_SP_P_PresidentePrudente = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = NfseServico_SP_P_PresidentePrudente;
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

                        case "SPSAO PEDRO":
                            // This key is matched but assigns null, overwriting anything the
                            // caller passed. The final check then throws unless the Varitus flag
                            // below replaces it.
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPTAUBATE":
                            // Taubaté reuses the MG_P_Varginha.ws_nfe type and differs only by
                            // Url.
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe NFWS_SP_P_Taubate = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            NFWS_SP_P_Taubate.Url = "https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = NFWS_SP_P_Taubate;
                            cabecMsg = null;
                            break;

                        case "SPVALENTIM GENTIL":
                            // Valentim Gentil uses its own WebservicePrefeitura type. The
                            // homologation type comes from a namespace ending in ValentimGentil1.
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null;
                            break;

                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        #endregion SP_PRODUÇÃO
                        #region XX_PRODUÇÃO

                        case "XXVARITUS":
                            // Matches when the configured state is "XX" and the city is "VARITUS".
                            // The flag check right after can force this same client for any city.
                            servico = new APP.Framework.WSProducaoNFSe.XX_P_VaritusConsRPS.varitus();
                            cabecMsg = null;
                            break;

                        #endregion XX_PRODUÇÃO
                    }

                    // Runs after the city switch, so a flag of "SIM" replaces whatever was chosen
                    // above, including the null from SPSAO PEDRO. For Estado "SP", Cidade
                    // "CAMPINAS" and Varitus "SIM", servico ends as the Varitus client, not the
                    // Campinas one.
                    if (varitus == "SIM")
                    {
                        servico = new APP.Framework.WSProducaoNFSe.XX_P_VaritusConsRPS.varitus();
                        cabecMsg = null;
                    }

                    break;

                // Homologation table. Its case list differs from production: ESVENDA NOVA
                // IMIGRANTE, MGUBERLANDIA, PERECIFE, SPBARRETOS and SPBIRIGUI are absent, and
                // MGCONSELHEIRO LAFAIETE appears only here. Missing keys leave servico unchanged.
                case "HOMOLOGAÇÃO":

                    switch (strCidade)
                    {
                        #region CE_HOMOLOGAÇÃO

                        case "CEFORTALEZA":
                            servico = new APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;

                        #endregion CE_HOMOLOGAÇÃO

                        #region ES_HOMOLOGAÇÃO

                        case "ESDOMINGOS MARTINS":
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null;
                            break;

                        case "ESVITORIA":
                            // Vitória homologation creates the same class as production but leaves
                            // Url alone, so only the production branch redirects it.
                            servico = new APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null;
                            break;

                        #endregion ES_HOMOLOGAÇÃO

                        #region GO_HOMOLOGAÇÃO

                        case "GOJATAI":
                            servico = new APP.Framework.WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null;
                            break;

                        case "GOSAO SIMAO":
                            // São Simão here uses the MG_H_Ituiutaba.eSiat type with an explicit
                            // Url, not the GO_P_SaoSimao type used in production.
                            APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat NfseWsiat_GO_H_SaoSimao = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            NfseWsiat_GO_H_SaoSimao.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = NfseWsiat_GO_H_SaoSimao;
                            cabecMsg = null;
                            break;

                        #endregion GO_HOMOLOGAÇÃO

                        #region GO_HOMOLOGAÇÃO

                        case "GOMINEIROS":
                            // The shared SP_H_SaoJoseRioPreto class plays the same role in this
                            // table as SP_P_SaoJoseRioPreto does in production.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        #endregion GO_HOMOLOGAÇÃO

                        #region MA_HOMOLOGAÇÃO

                        case "MASAO LUIS":
                            //São Luis - Sinfat/Spensa - Serviços Tributarios para Nota Fis
                            servico = new APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null;
                            break;

                        #endregion MA_HOMOLOGAÇÃO

                        #region MG_HOMOLOGAÇÃO

                        case "MGALFENAS":
                            // Alfenas uses the production proxy type in both tables. Only the Url
                            // changes between environments.
                            APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService NfseWSService_MG_H_alfenas = new APP.Framework.WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            NfseWSService_MG_H_alfenas.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            servico = NfseWSService_MG_H_alfenas;
                            cabecMsg = null;
                            break;

                        case "MGARAXA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "MGARAGUARI":
                            //Homologação
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_MG_H_Araguari = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NfseServico_MG_H_Araguari.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            servico = NfseServico_MG_H_Araguari;
                            cabecMsg = null;
                            break;

                        case "MGBELO HORIZONTE":
                            ///Ambiente de Teste
                            APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService NfseWSService_MG_H_BeloHorizonte = new APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService();
                            servico = new NfseWSServiceCustomizadaBH(NfseWSService_MG_H_BeloHorizonte.Url);
                            cabecMsg = null;
                            break;

                        case "MGCONTAGEM":
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_Contagem.basic_INFSEConsultas();
                            cabecMsg = null;
                            break;

                        case "MGCONSELHEIRO LAFAIETE":
                            // Conselheiro Lafaiete exists only in this table. In production the
                            // key falls through and servico keeps the caller's value.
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
                            // Ituiutaba homologation sets the same address used for GOSAO SIMAO in
                            // this table, on the same eSiat type.
                            APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat NfseWsiat_MG_H_Tuiutaba = new APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba.eSiat();
                            NfseWsiat_MG_H_Tuiutaba.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            servico = NfseWsiat_MG_H_Tuiutaba;
                            cabecMsg = null;
                            break;

                        case "MGMONTES CLAROS":
                            APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService NfseWebService_MG_H_MontesClaros = new APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros.NfseWebService();
                            servico = NfseWebService_MG_H_MontesClaros;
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
                            // Patos de Minas gets an eISSWService type here but an eSiat type in
                            // production, so the concrete type of servico depends on the
                            // environment.
                            servico = new APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null;
                            break;

                        case "MGPATROCINIO":
                            //Homologação
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_MG_H_Patrocinio = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            NfseServico_MG_H_Patrocinio.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = NfseServico_MG_H_Patrocinio;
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
                            //eSmart
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe NFWS_MG_P2_VARGINHA = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            NFWS_MG_P2_VARGINHA.Url = "https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";
                            servico = NFWS_MG_P2_VARGINHA;
                            cabecMsg = null;
                            break;

                        #endregion MG_HOMOLOGAÇÃO

                        #region MS_HOMOLOGAÇÃO

                        case "MSAQUIDAUANA":
                            // Aquidauana builds the same production type as in the production
                            // table, so the two environments end with equivalent clients.
                            APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice NfseLote_MS_H_Aquidauana = new APP.Framework.WSProducaoNFSe.MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = NfseLote_MS_H_Aquidauana;
                            cabecMsg = null;
                            break;

                        case "MSTRES LAGOAS":
                            APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService NfseWSService_MS_H_TresLagoas = new APP.Framework.WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            NfseWSService_MS_H_TresLagoas.Url = "http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            servico = NfseWSService_MS_H_TresLagoas;
                            cabecMsg = null;
                            break;

                        #endregion MS_HOMOLOGAÇÃO

                        #region MT_HOMOLOGAÇÃO

                        case "MTCUIABA":
                            // Cuiabá in this table is served by the PR_H_Cascavel.Servicos type,
                            // the same one PRCASCAVEL creates below.
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;

                        case "MTPRIMAVERA DO LESTE":
                            // Primavera do Leste homologation has its own type from the MT_H
                            // namespace, with an explicit Url.
                            APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps NfseBetha_MT_H_PrimaveraDoLeste = new APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfsePorRps.ConsultarNfsePorRps();
                            NfseBetha_MT_H_PrimaveraDoLeste.Url = "http://homologa.e-nfs.com.br/primavera/servlet/aconsultarnfseporrps?wsdl";
                            servico = NfseBetha_MT_H_PrimaveraDoLeste;
                            cabecMsg = null;
                            break;

                        #endregion MT_HOMOLOGAÇÃO

                        #region PR_HOMOLOGAÇÃO

                        case "PRAPUCARANA":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null;
                            break;

                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;

                        case "PRFOZ DO IGUACU":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;

                        case "PRLONDRINA":
                            // Londrina homologation builds the production ModuloEmissorNFSe type,
                            // so only the Url separates it from production.
                            APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe NfseLote_PR_H_Londrina103 = new APP.Framework.WSProducaoNFSe.PR_P_Londrina103.ModuloEmissorNFSe();
                            NfseLote_PR_H_Londrina103.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = NfseLote_PR_H_Londrina103;
                            cabecMsg = null;
                            break;

                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;

                        #endregion PR_HOMOLOGAÇÃO

                        #region RJ_HOMOLOGAÇÃO

                        case "RJANGRA DOS REIS":
                            // Same production-namespace type as the production branch, again with
                            // no Url.
                            servico = new APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;

                        case "RJNITEROI":
                            servico = new APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;

                        #endregion RJ_HOMOLOGAÇÃO

                        #region SP_HOMOLOGAÇÃO

                        case "SPAGUAS DE SAO PEDRO":
                            // Águas de São Pedro here uses the same class as production but keeps
                            // its own endpoint.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null;
                            break;

                        case "SPANDRADINA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_AndradinaCons.hConsultarNfsePorRps();
                            cabecMsg = null;
                            break;

                        case "SPARACATUBA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;

                        case "SPARARAS":
                            //UAI SISTEMAS - Prefeitura de Araras/SP
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_SP_H_Araras = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            // Araras homologation reuses the production NfseService type with a
                            // test Url.
                            NfseServico_SP_H_Araras.Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            servico = NfseServico_SP_H_Araras;
                            cabecMsg = null;
                            break;

                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPBAURU":
                            // The same Bauru wrapper as in production, with a different Url
                            // assigned after construction.
                            NfseWSServiceCustomizadaBAURU NfseWSService_SP_H_Bauru = new NfseWSServiceCustomizadaBAURU("");
                            NfseWSService_SP_H_Bauru.Url = "https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            servico = NfseWSService_SP_H_Bauru;
                            cabecMsg = null;
                            break;

                        case "SPCAMPINAS":
                            //WMS
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;

                        case "SPGUARARAPES":
                            // Guararapes homologation sets an explicit Url on its own IssWebWS
                            // type.
                            APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS NFWS_SP_H_Guararapes = new APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes.IssWebWS();
                            NFWS_SP_H_Guararapes.Url = "http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = NFWS_SP_H_Guararapes;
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
                            //Homologação
                            APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico NfseServico_SP_H_Osasco = new APP.Framework.WSProducaoNFSe.SP_P_Osasco.NotaFiscalEletronicaServico();
                            NfseServico_SP_H_Osasco.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = NfseServico_SP_H_Osasco;
                            cabecMsg = null;
                            break;

                        case "SPOURINHOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosSaida.WSSaidaService();
                            cabecMsg = null;
                            break;

                        case "SPPRESIDENTE PRUDENTE":
                            //Homologação
                            APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService NfseServico_SP_H_PresidentePrudente = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = NfseServico_SP_H_PresidentePrudente;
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
                            //Homologação
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro.webservice();
                            cabecMsg = null;
                            break;

                        case "SPTAUBATE":
                            // Taubaté homologation reuses the production ws_nfe type with a test
                            // Url, mirroring the production branch.
                            APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe NFWS_SP_H_Taubate = new APP.Framework.WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            NFWS_SP_H_Taubate.Url = "https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = NFWS_SP_H_Taubate;
                            cabecMsg = null;
                            break;

                        case "SPVALENTIM GENTIL":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null;
                            break;

                        case "SPASSIS":
                            // Assis gets a basic_INFSEConsultas type here, not the IssWebWS type
                            // it gets in production.
                            APP.Framework.WSHomologacaoNFSe.SP_H_Assis.basic_INFSEConsultas NFWS_SP_H_Aussis = new APP.Framework.WSHomologacaoNFSe.SP_H_Assis.basic_INFSEConsultas();
                            servico = NFWS_SP_H_Aussis;
                            cabecMsg = null;
                            break;

                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        #endregion SP_HOMOLOGAÇÃO
                        #region XX_HOMOLOGAÇÃO

                        case "XXVARITUS":
                            // Homologation counterpart of the Varitus client, from the
                            // XX_H_VaritusConsRPS namespace.
                            servico = new APP.Framework.WSHomologacaoNFSe.XX_H_VaritusConsRPS.varitus();
                            cabecMsg = null;
                            break;

                            #endregion XX_HOMOLOGAÇÃO
                    }

                    // Same override as in production, but with the homologation Varitus type. The
                    // flag is checked only inside a matched environment branch.
                    if (varitus == "SIM")
                    {
                        servico = new APP.Framework.WSHomologacaoNFSe.XX_H_VaritusConsRPS.varitus();
                        cabecMsg = null;
                    }

                    break;
            }

            // Checked after the environment switch, so it catches an unknown environment, an
            // unknown city or SPSAO PEDRO in production, but only when servico ends up null. A
            // non-null value passed in by the caller survives an unmatched key and is returned
            // unchanged.
            if (servico == null)
            {

                // Throws the base System.Exception with a Portuguese message, so callers can only
                // tell this failure apart by its text. cabecMsg is not examined.
                throw new System.Exception("Webservice não informado.");
            }

        }

        #endregion Consulta Dados Da NFSe /para exibição dos dados da NFe
    }
}
