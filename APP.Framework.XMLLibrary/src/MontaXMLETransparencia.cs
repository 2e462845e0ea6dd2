/*
 * Builds request objects for the municipal NFS-e web service client in MG_P_Varginha and turns
 * that service's responses into delimited strings. Built with an MDoctoNFSe, the class fills an
 * Sdt_ProcessarpsIn to issue or cancel an RPS. RPS or RPSCancelamento sets the header, a single
 * Reg20 entry and the Reg90 totals. Login fills credentials from ConfiguracaoEmpresa by
 * reflection, so one method serves several generated Login types. Reg30 stores the count and sum
 * of retained PIS/COFINS in fields that Reg90 reads afterwards, so Reg20Item must run before
 * Reg90. The Trata* methods read response properties by name through reflection and encode
 * messages as 'id|description' segments.
 */
using System;
using System.Linq;
using APP.Framework.ModeloNFSe;
using System.Reflection;
using APP.Database.XMLDatabase;
using APP.Framework.WSProducaoNFSe.MG_P_Varginha;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Monta XML para enviar no Ambiente da Prefeitura
    /// </summary>
    public class MontaXMLETransparencia
    {
        /// <summary>
        /// Document that every request is built from; the parameterless constructor leaves it null,
        /// which only suits ConsultaProtocoloIn, Protocolo and the Trata* methods, since they never
        /// read it.
        /// </summary>
        private MDoctoNFSe docto;
        
        #region Reg30
        /// <summary>
        /// Number of Reg30 (retained tax) entries built by the last Reg30 call; Reg90 sends it as
        /// QtdReg30.
        /// </summary>
        int _qtdReg30;
        /// <summary>
        /// Next free slot while Reg30 fills its array; reset at the start of each Reg30 call.
        /// </summary>
        int _indice;
        /// <summary>
        /// Sum of the retained COFINS and PIS written by the last Reg30 call; Reg90 reports it as
        /// ValorTributos.
        /// </summary>
        decimal _ValorTotaTributo;
        #endregion

        #region MontaXMLETransparencia
        public MontaXMLETransparencia()
        { }

        /// <summary>
        /// Inicaliza a classe com o documento
        /// </summary>
        /// <param name="docto">Documento de nota fiscal de serviço</param>
        public MontaXMLETransparencia(MDoctoNFSe docto)
        {
            this.docto = docto;
        }
        #endregion

        #region ProcessaRPS
        /// <summary>
        /// Issue request: Login credentials plus the RPS from RPS(), whose Reg20 and Reg90 parts
        /// are both built from the same document.
        /// </summary>
        public Sdt_ProcessarpsIn ProcessaRPS()
        {
            Sdt_ProcessarpsIn oSdt_ProcessarpsIn = new Sdt_ProcessarpsIn();
            // The cast is needed because Login returns object so that it can serve every generated
            // Login type.
            oSdt_ProcessarpsIn.Login = (Sdt_ProcessarpsInLogin)Login<Sdt_ProcessarpsInLogin>();
            oSdt_ProcessarpsIn.SDTRPS = RPS();
            return oSdt_ProcessarpsIn;
        }
        #endregion

        #region CancelamentoRPS
        /// <summary>
        /// Cancellation goes through the same processing request type as issuance; only the RPS
        /// body differs, which RPSCancelamento marks with TipoNFS "RPC" and zero totals.
        /// </summary>
        public Sdt_ProcessarpsIn CancelamentoRPS()
        {
            Sdt_ProcessarpsIn oSdt_ProcessarpsIn = new Sdt_ProcessarpsIn();
            oSdt_ProcessarpsIn.Login = (Sdt_ProcessarpsInLogin)Login<Sdt_ProcessarpsInLogin>();
            oSdt_ProcessarpsIn.SDTRPS = RPSCancelamento();
            return oSdt_ProcessarpsIn;
        }
        #endregion

        #region ConsultaProtocolo
        /// <summary>
        /// Protocol query for a protocol number already held as text; it does not touch docto.
        /// </summary>
        public SDT_ConsultaProtocoloIn ConsultaProtocoloIn(string protocoloEnvio)
        {
            SDT_ConsultaProtocoloIn oSDT_ConsultaProtocolo = new SDT_ConsultaProtocoloIn();
            oSDT_ConsultaProtocolo.Login = (SDT_ConsultaProtocoloInLogin)Login<SDT_ConsultaProtocoloInLogin>();
            oSDT_ConsultaProtocolo.Protocolo = protocoloEnvio;
            return oSDT_ConsultaProtocolo;
        }
        #endregion

        #region CancelaNfe
        /// <summary>
        /// Cancellation request whose Nota part is filled by Nota from the document's RPS number,
        /// reason and value.
        /// </summary>
        public Sdt_CancelaNFE CancelaNfeNota()
        {
            Sdt_CancelaNFE oSdt_CancelaNFE = new Sdt_CancelaNFE();
            oSdt_CancelaNFE.Login = (Sdt_CancelaNFELogin)Login<Sdt_CancelaNFELogin>();
            oSdt_CancelaNFE.Nota = (Sdt_CancelaNFENota)Nota<Sdt_CancelaNFENota>();
            return oSdt_CancelaNFE;
        }
        #endregion

        #region Protocolo
        /// <summary>
        /// Same query as ConsultaProtocoloIn, but the number comes from
        /// protocolo.LoteRPS.Protocolo; a null protocolo gives null instead of a request, so
        /// callers must check the result.
        /// </summary>
        public SDT_ConsultaProtocoloIn Protocolo(MProtocoloNFSe protocolo)
        {
            SDT_ConsultaProtocoloIn oSDT_ConsultaProtocolo = null;

            if(protocolo != null)
            {
                oSDT_ConsultaProtocolo = new SDT_ConsultaProtocoloIn();
                oSDT_ConsultaProtocolo.Login = (SDT_ConsultaProtocoloInLogin)Login<SDT_ConsultaProtocoloInLogin>();
                oSDT_ConsultaProtocolo.Protocolo = protocolo.LoteRPS.Protocolo;
            }
            return oSDT_ConsultaProtocolo;
        }
        #endregion

        #region Nota
        /// <summary>
        /// Fills a cancellation Nota of any generated type T by setting properties by name. T needs
        /// settable MotivoCancelamento, NumeroRps, PodeCancelarGuia, SerieRPS and ValorNota
        /// properties that accept the values passed, or InvokeMember throws.
        /// </summary>
        private object Nota<T>() where T : new()
        {
            Type TipoWSEnvio;
            T tipoEnvio = new T(); //Cria o objeto com o tipo do Generics
            TipoWSEnvio = tipoEnvio.GetType();

            // Property names must match exactly; the cancellation reason is sent as its ToString
            // text.
            TipoWSEnvio.InvokeMember("MotivoCancelamento", //Dados
                                        BindingFlags.SetProperty,
                                        null,
                                        tipoEnvio,
                                        new Object[] { docto.MotivoCancelamento.ToString() }); //Inseri a propriedade

            TipoWSEnvio.InvokeMember("NumeroRps", //Dados
                                        BindingFlags.SetProperty,
                                        null,
                                        tipoEnvio,
                                        new Object[] { docto.Rps }); //Inseri a propriedade

            TipoWSEnvio.InvokeMember("PodeCancelarGuia", //Dados
                                        BindingFlags.SetProperty,
                                        null,
                                        tipoEnvio,
                                        new Object[] { "S" }); //Inseri a propriedade

            // The series is fixed to "0", the same SerRps that Reg20ItemCancelamento sends.
            TipoWSEnvio.InvokeMember("SerieRPS", //Dados
                                        BindingFlags.SetProperty,
                                        null,
                                        tipoEnvio,
                                        new Object[] { "0" }); //Inseri a propriedade

            // The decimal document value is passed as a double.
            TipoWSEnvio.InvokeMember("ValorNota", //Dados
                                        BindingFlags.SetProperty,
                                        null,
                                        tipoEnvio,
                                        new Object[] { Convert.ToDouble( docto.ValorDocumento ) }); //Inseri a propriedade
            
            return tipoEnvio;
        }
        #endregion

        #region Login
        /// <summary>
        /// Creates the credential object of any generated Login type T and sets CodigoUsuario and
        /// CodigoContribuinte from ConfiguracaoEmpresa, so all four request builders share one
        /// implementation; both must be settable properties that accept a string.
        /// </summary>
        private object Login<T>() where T : new()
        {
            Type TipoWSEnvio;
            T tipoEnvio = new T(); //Cria o objeto com o tipo do Generics
            TipoWSEnvio = tipoEnvio.GetType();

            TipoWSEnvio.InvokeMember("CodigoUsuario", //Dados
                                    BindingFlags.SetProperty,
                                    null,
                                    tipoEnvio,
                                    new string[] { ConfiguracaoEmpresa.CodPrefeitura }); //Inseri a propriedade
            
            TipoWSEnvio.InvokeMember("CodigoContribuinte", //Dados
                                    BindingFlags.SetProperty,
                                    null,
                                    tipoEnvio,
                                    new string[] { ConfiguracaoEmpresa.CodChaveAcesso }); //Inseri a propriedade
            return tipoEnvio;
        }
        #endregion

        #region RPS
        /// <summary>
        /// Criar um RPS para enviar a Prefeitura
        /// </summary>
        /// <returns></returns>
        private Sdt_ProcessarpsInSDTRPS RPS()
        {
            // Computed once so that TipoTrib, DtAdeSN and AlqIssSN_IP agree with each other.
            int TipoTributacao = this.TipoTributacao();

            Sdt_ProcessarpsInSDTRPS oSdtRPS = new Sdt_ProcessarpsInSDTRPS();
            // Year and month are unpadded numbers, so March gives "3".
            oSdtRPS.Ano = docto.DataEmissao.Year.ToString();
            oSdtRPS.Mes = docto.DataEmissao.Month.ToString(); //2
            oSdtRPS.CPFCNPJ = docto.Prestador.Cnpj.ToString(); //1
            // Start and end of the period are both the issue date, with zero-padded day and month
            // and a four-digit year; in a custom .NET format the '/' becomes the current culture's
            // date separator.
            oSdtRPS.DTIni = docto.DataEmissao.ToString("dd/MM/yyyy");
            oSdtRPS.DTFin = docto.DataEmissao.ToString("dd/MM/yyyy");
            oSdtRPS.TipoTrib = TipoTributacao.ToString(); //1
            oSdtRPS.Versao = "2.00"; //1
            // Simples Nacional adherence and rate are sent only for type 4, and every other type
            // gets empty strings; the rate comes from the first item, so type 4 needs at least one
            // item.
            oSdtRPS.DtAdeSN = TipoTributacao == 4 ? Empresa.AdesaoSimplesNacional.ToString() : ""; //2
            oSdtRPS.AlqIssSN_IP = TipoTributacao == 4 ? docto.Item.ElementAt(0).Aliquota.ToString() : ""; //2
            // Must run before Reg90 because it calls Reg30, which sets the fields that Reg90
            // reads.
            oSdtRPS.Reg20 = Reg20Item();
            // 1 matches the single Reg20 entry that Reg20Item always returns.
            oSdtRPS.Reg90 = Reg90(1);
            return oSdtRPS;
        }
        #endregion

        #region RPSCancelamento
        /// <summary>
        /// Criar um RPS para efetuar o cancelamento na Prefeitura
        /// </summary>
        /// <returns></returns>
        private Sdt_ProcessarpsInSDTRPS RPSCancelamento()
        {
            // TipoTrib is fixed to "1" below, but the Simples Nacional fields still follow
            // TipoTributacao().
            int TipoTributacao = this.TipoTributacao();

            Sdt_ProcessarpsInSDTRPS oSdtRPS = new Sdt_ProcessarpsInSDTRPS();
            // Cancellation uses the current date and the company CNPJ from Empresa, not the
            // document's issue date and provider.
            oSdtRPS.Ano = DateTime.Now.Year.ToString();
            oSdtRPS.Mes = DateTime.Now.Month.ToString(); //2
            oSdtRPS.CPFCNPJ = Empresa.Cnpj; //1
            // ToShortDateString follows the current culture, unlike the fixed dd/MM/yyyy pattern
            // used in RPS.
            oSdtRPS.DTIni = DateTime.Now.ToShortDateString();
            oSdtRPS.DTFin = DateTime.Now.ToShortDateString();
            oSdtRPS.TipoTrib = "1"; //1
            oSdtRPS.Versao = "2.00"; //1
            oSdtRPS.DtAdeSN = TipoTributacao == 4 ? Empresa.AdesaoSimplesNacional.ToString() : ""; //2
            oSdtRPS.AlqIssSN_IP = TipoTributacao == 4 ? docto.Item.ElementAt(0).Aliquota.ToString() : ""; //2
            oSdtRPS.Reg20 = Reg20ItemCancelamento();
            oSdtRPS.Reg90 = Reg90Cancelamento(1);
            return oSdtRPS;
        }
        #endregion

        #region TipoTributacao
        /// <summary>
        /// Returns 4 when Empresa.SimplesNacional is exactly "SIM" (case-sensitive), otherwise 1
        /// when ISS or retained ISS is positive, otherwise 2; e.g. not Simples, ValorIss 0 and
        /// ValorIssRetido 12.5 give 1.
        /// </summary>
        private int TipoTributacao()
        {
            int TipoTributacao = 2;

            if (Empresa.SimplesNacional == "SIM")
            {
                TipoTributacao = 4;
            }
            else if (docto.ValorIss > 0 || docto.ValorIssRetido > 0)
            {
                TipoTributacao = 1;
            } 

            return TipoTributacao;
        }
        #endregion
      
        #region ReG20Item
        /// <summary>
        /// Builds the single Reg20 entry: service text from all items, tax values, taker and
        /// provider address, and the Reg30 list. The "###############0.00" pattern gives at least
        /// one integer digit, two decimals, no grouping and the current culture's decimal
        /// separator, so 1234.5 becomes "1234.50" under the invariant culture.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg20Item[] Reg20Item()
        {
            Sdt_ProcessarpsInSDTRPSReg20Item[] oSdtreg20Item = new Sdt_ProcessarpsInSDTRPSReg20Item[1];
            string DescServico = string.Empty;

            // For Discriminacao A, Quantidade 2 and ValorUnit 10, each item adds " Produto: A /
            // Quantidade: 2 / Valor: R$ 10.00" (N2 also inserts group separators per culture);
            // InfComplementar is appended after every item, not once.
            foreach (var oitem in docto.Item)
            {
                DescServico += " Produto: " + oitem.Discriminacao + " / Quantidade: " + oitem.Quantidade + " / " + String.Format("Valor: R$ {0:N2}", oitem.ValorUnit);
                
                if (!string.IsNullOrEmpty(docto.InfComplementar))
                {
                    DescServico += " / Observações: " + docto.InfComplementar;
                }

                // The text is cut to 2000 characters after each item, so anything past the limit
                // is dropped.
                if (DescServico.Length > 2000)
                {
                    DescServico = DescServico.Substring(0, 2000);
                }
            }

            // Replaces a null CPF with an empty string on the document itself, so that the
            // CpfCnpTom test below can fall back to the CNPJ.
            if (docto.Tomador.Cpf == null)
            {
                docto.Tomador.Cpf = "";
            }

            oSdtreg20Item[0] = new Sdt_ProcessarpsInSDTRPSReg20Item();
            oSdtreg20Item[0].TipoNFS = "RPS"; //2
            oSdtreg20Item[0].NumRps = docto.Numero.ToString(); //1
            oSdtreg20Item[0].SerRps = docto.Serie.ToString(); //1
            oSdtreg20Item[0].DtEmi = docto.DataEmissao.ToString("dd/MM/yyyy"); //1
            // E.g. ValorIss 50 and ValorIssRetido 50 give RetFonte "SIM", VlIss "0,00" and
            // VlIssRet "50.00" (culture-formatted).
            oSdtreg20Item[0].RetFonte = docto.ValorIssRetido > 0 ? "SIM" : "NAO"; //2
            // The service code comes from the first item only, so the document needs at least one
            // item.
            oSdtreg20Item[0].CodSrv = docto.Item[0].ListServ.ToString(); //2
            oSdtreg20Item[0].VlNFS = docto.ValorDocumento.ToString("###############0.00"); //1
            oSdtreg20Item[0].VlDed = docto.ValorDeducoes.ToString("###############0.00"); //2
            oSdtreg20Item[0].DiscrDed = docto.ValorDeducoes > 0 ? "Deduções diversas" : ""; //2
            oSdtreg20Item[0].VlBasCalc = docto.BaseCalculo.ToString("###############0.00"); //2
            // The zero used when ISS is retained is a literal with a comma, whatever the culture.
            oSdtreg20Item[0].VlIss = docto.ValorIssRetido > 0 ? "0,00" : docto.ValorIss.ToString("###############0.00"); //2
            oSdtreg20Item[0].AlqIss = docto.Aliquota.ToString("###############0.00"); //2
            oSdtreg20Item[0].VlIssRet = docto.ValorIssRetido.ToString("###############0.00"); //2

            // Foreign takers (UF "EX") get "EXTERIOR"; otherwise the CPF is used when non-empty,
            // else the CNPJ.
            oSdtreg20Item[0].CpfCnpTom = docto.Tomador.Uf == "EX" ? "EXTERIOR" : (docto.Tomador.Cpf != "" ? docto.Tomador.Cpf : docto.Tomador.Cnpj); //2
            oSdtreg20Item[0].RazSocTom = docto.Tomador.RazaoSocial; //1
            oSdtreg20Item[0].TipoLogtom = "RUA"; //1
            oSdtreg20Item[0].LogTom = docto.Tomador.Endereco; //2
            
            oSdtreg20Item[0].NumEndTom = docto.Tomador.Numero; //2
            oSdtreg20Item[0].ComplEndTom = docto.Tomador.Complemento; //2
            oSdtreg20Item[0].BairroTom = docto.Tomador.Bairro; //2
            oSdtreg20Item[0].MunTom = docto.Tomador.NomeMunicipio; //2
            oSdtreg20Item[0].SiglaUFTom = docto.Tomador.Uf; //2
            // No CEP is sent for foreign takers.
            oSdtreg20Item[0].CepTom = docto.Tomador.Uf == "EX" ? null : docto.Tomador.Cep; //2
            oSdtreg20Item[0].Telefone = "0000000000"; //2
            oSdtreg20Item[0].InscricaoMunicipal = docto.Tomador.InscricaoMunicipal; //2
            oSdtreg20Item[0].TipoLogLocPre = "RUA"; //1
            oSdtreg20Item[0].LogLocPre = docto.Prestador.Logradouro; //1
            oSdtreg20Item[0].NumEndLocPre = docto.Prestador.Numero; //2
            oSdtreg20Item[0].ComplEndLocPre = ""; //2
            oSdtreg20Item[0].BairroLocPre = docto.Prestador.Bairro; //1
            oSdtreg20Item[0].MunLocPre = docto.Prestador.NomeMunicipio; //2
            oSdtreg20Item[0].SiglaUFLocpre = docto.Prestador.UF; //1      
            oSdtreg20Item[0].CepLocPre = docto.Prestador.CEP; //1 
            oSdtreg20Item[0].Email1 = docto.Tomador.Email; //2
            oSdtreg20Item[0].Email2 = ""; //2
            oSdtreg20Item[0].Email3 = ""; //2

            oSdtreg20Item[0].DiscrSrv = DescServico;

            // Also sets _qtdReg30 and _ValorTotaTributo, which Reg90 reads later.
            oSdtreg20Item[0].Reg30 = Reg30(docto);

            return oSdtreg20Item;
        }
        #endregion

        #region Reg20ItemCancelamento
        /// <summary>
        /// Minimal Reg20 entry for a cancellation: type "RPC", RPS number from docto.Rps and series
        /// "0", as in Nota. Value and taker fields are empty strings, and fields not set keep their
        /// defaults.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg20Item[] Reg20ItemCancelamento()
        {
            Sdt_ProcessarpsInSDTRPSReg20Item[] oSdtreg20Item = new Sdt_ProcessarpsInSDTRPSReg20Item[1];
            oSdtreg20Item[0] = new Sdt_ProcessarpsInSDTRPSReg20Item();
            oSdtreg20Item[0].TipoNFS = "RPC"; //2
            oSdtreg20Item[0].NumRps = docto.Rps.ToString(); //1
            oSdtreg20Item[0].SerRps = "0";
            oSdtreg20Item[0].DtEmi = docto.DataEmissao.ToString("dd/MM/yyyy"); //1
            oSdtreg20Item[0].RetFonte = string.Empty;
            oSdtreg20Item[0].CodSrv = string.Empty;
            oSdtreg20Item[0].DiscrSrv = string.Empty; //2
            oSdtreg20Item[0].VlNFS = string.Empty; //1
            oSdtreg20Item[0].VlBasCalc = string.Empty; //2
            oSdtreg20Item[0].AlqIss = string.Empty; //2
            oSdtreg20Item[0].VlIss = string.Empty; //2
            oSdtreg20Item[0].VlIssRet = string.Empty; //2
            oSdtreg20Item[0].CpfCnpTom = string.Empty; //2
            oSdtreg20Item[0].RazSocTom = string.Empty; //1
            oSdtreg20Item[0].MunTom = string.Empty; //2
            oSdtreg20Item[0].SiglaUFTom = string.Empty; //2

            return oSdtreg20Item;
        }
        #endregion

        #region Reg30
        /// <summary>
        /// Works in two passes with the same conditions: the first counts positive COFINS and PIS
        /// to size the array, the second fills it in COFINS-then-PIS order. Changing one pass
        /// without the other leaves a null slot or overruns the array. E.g. COFINS 30 and PIS 6.5
        /// give two entries, _qtdReg30 2 and _ValorTotaTributo 36.5; with neither positive the
        /// array is empty. Rates come from the first item.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item[] Reg30(MDoctoNFSe _docto)
        {
            // Reset first so that counts and totals from an earlier call do not carry over.
            _indice = 0;
            _qtdReg30 = 0;
            _ValorTotaTributo = 0;

            if(_docto.ValorCofinsRetido > 0)
            {
                _qtdReg30++;
            }

            if(_docto.ValorPisRetido > 0)
            {
                _qtdReg30++;
            }

            Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item[] oReg20ItemReg30Item = new Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item[_qtdReg30];

            if(_docto.ValorCofinsRetido > 0)
            {
                oReg20ItemReg30Item[_indice] = Reg30Item("COFINS", _docto.Item[0].CofinsAliquota, _docto.ValorCofinsRetido);
                _ValorTotaTributo += _docto.ValorCofinsRetido;
                _indice++;
            }
            
            if (_docto.ValorPisRetido > 0)
            {
                oReg20ItemReg30Item[_indice] = Reg30Item("PIS", _docto.Item[0].PisAliquota, _docto.ValorPisRetido);
                _ValorTotaTributo += _docto.ValorPisRetido;
                _indice++;
            }

            return oReg20ItemReg30Item;
        }
        #endregion

        #region Reg30Item
        /// <summary>
        /// Formats one tax entry; rate and value use the same culture-dependent pattern as Reg20.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item Reg30Item(string _sigla, decimal _aliquota, decimal _valor)
        {
            Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item oSdt_ProcessarpsInSDTRPSReg20ItemReg30Item = new Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item();
            oSdt_ProcessarpsInSDTRPSReg20ItemReg30Item.TributoSigla = _sigla;
            oSdt_ProcessarpsInSDTRPSReg20ItemReg30Item.TributoAliquota = _aliquota.ToString("###############0.00");
            oSdt_ProcessarpsInSDTRPSReg20ItemReg30Item.TributoValor = _valor.ToString("###############0.00");

            return oSdt_ProcessarpsInSDTRPSReg20ItemReg30Item;
        }
        #endregion

        #region Reg90
        /// <summary>
        /// Totals trailer, where _QtdReg20 is the number of Reg20 entries. QtdReg30 and
        /// ValorTributos come from the last Reg30 call, so this must follow Reg30 for the same
        /// document.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg90 Reg90(int _QtdReg20)
        {
            Sdt_ProcessarpsInSDTRPSReg90 oSdtReg90 = new Sdt_ProcessarpsInSDTRPSReg90();
            oSdtReg90.QtdRegNormal = _QtdReg20.ToString(); //1
            oSdtReg90.ValorNFS = docto.ValorDocumento.ToString("###############0.00"); //1
            oSdtReg90.ValorISS = docto.ValorIss.ToString("###############0.00"); //2
            oSdtReg90.ValorDed = docto.ValorDeducoes.ToString("###############0.00"); //2
            oSdtReg90.ValorIssRetTom = docto.ValorIssRetido.ToString("###############0.00"); //2
            oSdtReg90.QtdReg30 = _qtdReg30.ToString(); //2
            oSdtReg90.ValorTributos = _ValorTotaTributo.ToString("###############0.00"); //2

            return oSdtReg90;
        }
        #endregion

        #region Reg90Cancelamento
        /// <summary>
        /// Cancellation trailer: literal zero totals with comma decimals and no Reg30 entries,
        /// matching the empty Reg20ItemCancelamento.
        /// </summary>
        private Sdt_ProcessarpsInSDTRPSReg90 Reg90Cancelamento(int _QtdReg20)
        {
            Sdt_ProcessarpsInSDTRPSReg90 oSdtReg90 = new Sdt_ProcessarpsInSDTRPSReg90();
            oSdtReg90.QtdRegNormal = _QtdReg20.ToString();
            oSdtReg90.ValorNFS = "0,00";
            oSdtReg90.ValorISS = "0,00";
            oSdtReg90.ValorDed = "0,00";
            oSdtReg90.ValorIssRetTom = "0,00";
            oSdtReg90.QtdReg30 = "0";
            oSdtReg90.ValorTributos = "0,00";

            return oSdtReg90;
        }
        #endregion

        #region TrataProcessoRps
        /// <summary>
        /// Throws when the response is null. Otherwise it reads the response's Retorno flag by
        /// reflection: false returns the ObterListaMessage list in place of strRetorno, and true
        /// appends "103|" and the Protocolo to strRetorno, so an empty strRetorno and Protocolo
        /// "123" give "103|123".
        /// </summary>
        public string TrataProcessoRps(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Envio abortado");
            }
            else
            {
                Type tipoRetorno = retorno.GetType();

                if(!Convert.ToBoolean(tipoRetorno.InvokeMember("Retorno", //Dados
                                       BindingFlags.GetProperty,
                                       null,
                                       retorno,
                                       new Object[] { } )))
                {
                    strRetorno = ObterListaMessage(retorno);
                }
                else
                {
                    // The cast requires Protocolo to be a string property of the response.
                    strRetorno = strRetorno + "103|" + (string)tipoRetorno.InvokeMember("Protocolo", BindingFlags.GetProperty, null, retorno, new Object[]{ });
                }
            }

            return strRetorno;
        }
        #endregion

        #region TrataProcessoRpsCancelamento
        /// <summary>
        /// Returns true only when the response's Retorno converts to true; a null response throws.
        /// </summary>
        public bool TrataProcessoRpsCancelamento(object retorno, string strRetorno)
        {
            bool retornoCancelamento = false;

            if (retorno == null)
            {
                throw new Exception("Envio abortado");
            }
            else
            {
                Type tipoRetorno = retorno.GetType();

                var retornoProcessamento = tipoRetorno.InvokeMember("Retorno", //Dados
                                       BindingFlags.GetProperty,
                                       null,
                                       retorno,
                                       new Object[] { });

                if (Convert.ToBoolean(retornoProcessamento))
                {            
                    retornoCancelamento = true;
                }
            }

            return retornoCancelamento;
        }
        #endregion

        #region TrataCancelamentoRps
        /// <summary>
        /// On failure returns the ObterListaMessage list; on success appends "100|" plus each
        /// message's Description to strRetorno, which is the marker RetornoCancelamentoNota
        /// searches for. Progress is written to LogApp.
        /// </summary>
        public string TrataCancelamentoRps(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Envio abortado");
            }
            else
            {
                Type tipoRetorno = retorno.GetType();

                var retornoProcessamento = tipoRetorno.InvokeMember("Retorno", //Dados
                                       BindingFlags.GetProperty,
                                       null,
                                       retorno,
                                       new Object[] { });

                if (!Convert.ToBoolean(retornoProcessamento))
                {
                    LogApp.WriteMsg(string.Format("{0}:{1}", "Retorno com sucesso", retornoProcessamento.ToString()));

                    strRetorno = ObterListaMessage(retorno);
                    
                    LogApp.WriteMsg(string.Format("{0}:{1}", "Lista com as mensagens", strRetorno));
                }
                else
                {
                    LogApp.WriteMsg(string.Format("{0}:{1}", "Retorno com sucesso", retornoProcessamento));

                    // Messages must be an object array; when it is null, strRetorno is returned
                    // unchanged.
                    Object[] mensagens = (Object[])tipoRetorno.InvokeMember("Messages", BindingFlags.GetProperty, null, retorno, new Object[]{ });

                    if(mensagens != null)
                    {
                        LogApp.WriteMsg("Lista de mensagens.");

                        foreach (Object mensagem in mensagens)
                        {
                            Type tipoMensagem = mensagem.GetType();

                            // A message whose Description cannot be read ends the loop with a
                            // "99|" text appended.
                            try
                            {
                                strRetorno = strRetorno + "100|" + (string)tipoMensagem.InvokeMember("Description", BindingFlags.GetProperty, null, mensagem, new Object[] { });

                                LogApp.WriteMsg(string.Format("{0}:{1}", "Mensagem", strRetorno));
                            }
                            catch 
                            {
                                strRetorno += "99|Erro ao tentar obter a lista de mensagem.";

                                LogApp.WriteMsg(string.Format("{0}:{1}", "Mensagem", strRetorno));

                                break;
                            }
                        }
                    }
                    else
                    {
                        LogApp.WriteMsg("Lista de mensagens vazia.");
                    }
                }
            }

            return strRetorno;
        }
        #endregion

        #region TrataConsultaProtocoloVarginha
        /// <summary>
        /// Typed variant for SDT_ConsultaProtocoloOut. On failure only the first message is used,
        /// as "&lt;Erro&gt;id&lt;/Erro&gt;&lt;DescErro&gt;description&lt;/DescErro&gt;", and with
        /// no messages the result is empty. On success PnfCNfe_1 42 and protocol "ABC" give
        /// "&lt;nfse&gt;42&lt;/nfse&gt;&lt;autorizacao&gt;ABC&lt;/autorizacao&gt;".
        /// </summary>
        public string TrataConsultaProtocoloVarginha(string strProtocolo, SDT_ConsultaProtocoloOut oRetorno)
        {
            string retorno = string.Empty;
            string strRetorno = string.Empty;

            if (!oRetorno.Retorno)
            {
                foreach(SDT_ConsultaProtocoloOutMessage item in oRetorno.Messages)
                {
                    strRetorno = String.Format("<Erro>{0}</Erro><DescErro>{1}</DescErro>", item.Id, item.Description);
                    break;
                }
            }
            else
            {
                strRetorno = String.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Convert.ToString(oRetorno.PnfCNfe_1), strProtocolo);
            }

            return strRetorno;
        }
        #endregion

        #region TrataConsultaProtocolo
        /// <summary>
        /// Reflection variant: every property read below must exist on the response type or
        /// InvokeMember throws, although the result depends only on Retorno and PnfCNfe_1. Both
        /// outcomes contain an autorizacao tag; Retorno false adds error 201.
        /// </summary>
        public string TrataConsultaProtocolo(object retorno, string strRetorno, string strProtocolo)
        {
            if (retorno == null)
            {
                throw new Exception("Retorno abortado");
            }
            else
            {
                Type tipoRetorno = retorno.GetType();

                var RetornoProcessamento = tipoRetorno.InvokeMember("Retorno", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });


                var PrtXSts = tipoRetorno.InvokeMember("PrtXSts", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PrtCSerRps = tipoRetorno.InvokeMember("PrtCSerRps", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PrtCRps_1 = tipoRetorno.InvokeMember("PrtCRps_1", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PrtCRps_2 = tipoRetorno.InvokeMember("PrtCRps_2", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PrtLPrcIni = tipoRetorno.InvokeMember("PrtLPrcIni", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PrtLFinGrv = tipoRetorno.InvokeMember("PrtLFinGrv", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PnfCNfe_1 = tipoRetorno.InvokeMember("PnfCNfe_1", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                var PnfCnfe_2 = tipoRetorno.InvokeMember("PnfCnfe_2", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });
                
                
                if(!Convert.ToBoolean(RetornoProcessamento))
                {
                    strRetorno = string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao><Erro>201</Erro><DescErro>NOTA EM PROCESSAMENTO NA PREFEITURA.</DescErro>", Convert.ToString(PnfCNfe_1), strProtocolo);
                }
                else
                {
                    strRetorno = string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Convert.ToString(PnfCNfe_1), strProtocolo);
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Same query with an empty protocol, which gives
        /// "&lt;autorizacao&gt;&lt;/autorizacao&gt;".
        /// </summary>
        public string TrataConsultaProtocolo(object retorno, string strRetorno)
        {
            return TrataConsultaProtocolo(retorno, strRetorno, "");
        }
        #endregion

        #region TratarConsultaNotaProtocolo
        /// <summary>
        /// Returns the literal "TRUE" when Retorno is true, otherwise the message list; the
        /// incoming strRetorno is replaced in both cases.
        /// </summary>
        public string TratarConsultaNotaProtocolo(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Retorno abortado");
            }
            else
            {
                Type tipoRetorno = retorno.GetType();

                var retornoProcessamento = tipoRetorno.InvokeMember("Retorno", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

                if(!Convert.ToBoolean(retornoProcessamento))
                {
                    strRetorno = ObterListaMessage(retorno);
                }
                else
                {
                    strRetorno = string.Format("TRUE");
                }
            }

            return strRetorno;
        }
        #endregion

        #region ObterListaMessage
        /// <summary>
        /// Joins every message as "id|description- Ln:n^", so Id "E10", Description "Invalid" and
        /// LinErr 3 give "E10|Invalid- Ln:3^"; this '^'/'|' layout is what GeraErro in
        /// RetornoXMLETransparencia splits. Null Messages gives an empty string.
        /// </summary>
        private string ObterListaMessage(object retorno)
        {
            string retorna = "";

            Object[] Messages = (Object[])retorno.GetType().InvokeMember("Messages", //Dados
                                        BindingFlags.GetProperty,
                                        null,
                                        retorno,
                                        new Object[] { });

            if (Messages != null)
            {
                foreach (Object oMessage in Messages)
                {
                    Type tipomessage = oMessage.GetType();

                    try
                    {
                        int linErr = 0;

                        string id = (string)tipomessage.InvokeMember("Id", //Dados
                                                BindingFlags.GetProperty,
                                                null,
                                                oMessage,
                                                new Object[] { });

                        // LinErr is optional: if it cannot be read as an int, the line number
                        // stays 0 and the message is still added.
                        try
                        {
                            linErr = (int)tipomessage.InvokeMember("LinErr", //Dados
                                                                        BindingFlags.GetProperty,
                                                                        null,
                                                                        oMessage,
                                                                        new Object[] { });
                        }
                        catch {}

                        retorna = retorna + id + "|" +  (string)tipomessage.InvokeMember("Description", //Dados
                                                BindingFlags.GetProperty,
                                                null,
                                                oMessage,
                                                new Object[] { }) + "- Ln:" + linErr + "^";
                    }
                    catch
                    {
                        // Any other read failure appends a "99|" entry without a trailing '^' and
                        // stops, so later messages are not listed.
                        retorna += "99|Erro ao tentar obter a lista de mensagem.";
                        break;
                    }
                }
            }

            return retorna;
        }
        #endregion
    }
}
