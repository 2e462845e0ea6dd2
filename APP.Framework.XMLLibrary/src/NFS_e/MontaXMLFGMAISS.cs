/*
 * Maps an MDoctoNFSe document and company settings into flat string values for a municipal
 * service-invoice web service: MontaXML for issuing, MontaXmlCanc for cancelling and
 * MontaXMLConsulta for a query. Each method returns its values through out parameters and builds
 * no XML text itself. The document is given once in the constructor and read by all three methods;
 * the settings come from the static ConfiguracaoEmpresa and Empresa. Amounts are written with two
 * decimals, and any comma is swapped for a dot. CNPJs get the 00.000.000/0000-00 mask, and slots
 * the service defines but this code doesn't fill are set to empty strings.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System;

namespace APP.Framework.XMLLibrary.NFS_e
{
    public class MontaXMLFGMAISS
    {
        private MDoctoNFSe docto;
        public MontaXMLFGMAISS(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// Appends "item: X qtde: Y | " for each item, keeping the separator after the last one,
        /// e.g. items A×1 and B×2 give "item: A qtde: 1 | item: B qtde: 2 | "; with no items the
        /// result is an empty string.
        /// </summary>
        public string MontaDescServ()
        {
            string descricao = string.Empty;

            foreach (MDoctoNFSeItem item in docto.Item)
            {
                descricao += "item: " + item.Discriminacao + " qtde: " + item.Quantidade + " | ";
            }

            return descricao;
        }

        /// <summary>
        /// Every out parameter is assigned on the normal path, most of them as fixed empty strings.
        /// The access-key checks run first, so a bad key throws before any value is produced.
        /// </summary>
        public void MontaXML(
            out string prf,
            out string usr,
            out string ctr,
            out string cnpj,
            out string cnpjn,
            out string ie,
            out string im,
            out string lgr,
            out string num,
            out string cpl,
            out string bai,
            out string cid,
            out string est,
            out string cep,
            out string fon,
            out string mail,
            out string dat,
            out string f1n,
            out string f1d,
            out string f1v,
            out string f2n,
            out string f2d,
            out string f2v,
            out string f3n,
            out string f3d,
            out string f3v,
            out string f4n,
            out string f4d,
            out string f4v,
            out string f5n,
            out string f5d,
            out string f5v,
            out string f6n,
            out string f6d,
            out string f6v,
            out string item1,
            out string item2,
            out string item3,
            out string aliq1,
            out string aliq2,
            out string aliq3,
            out string val1,
            out string val2,
            out string val3,
            out string loc,
            out string ret,
            out string txt,
            out string val,
            out string valtrib,
            out string iss,
            out string issret,
            out string desci,
            out string desco,
            out string binss,
            out string birrf,
            out string bcsll,
            out string bpis,
            out string bcofins,
            out string ainss,
            out string airrf,
            out string acsll,
            out string apis,
            out string acofins,
            out string inss,
            out string irrf,
            out string csll,
            out string pis,
            out string cofins,
            out string item4,
            out string item5,
            out string item6,
            out string item7,
            out string item8,
            out string aliq4,
            out string aliq5,
            out string aliq6,
            out string aliq7,
            out string aliq8,
            out string val4,
            out string val5,
            out string val6,
            out string val7,
            out string val8,
            out string iteser1,
            out string iteser2,
            out string iteser3,
            out string iteser4,
            out string iteser5,
            out string iteser6,
            out string iteser7,
            out string iteser8,
            out string alqser1,
            out string alqser2,
            out string alqser3,
            out string alqser4,
            out string alqser5,
            out string alqser6,
            out string alqser7,
            out string alqser8,
            out string valser1,
            out string valser2,
            out string valser3,
            out string valser4,
            out string valser5,
            out string valser6,
            out string valser7,
            out string valser8)
        {
            // valida se o código da chave de acesso está preenchido
            if (string.IsNullOrEmpty(ConfiguracaoEmpresa.CodChaveAcesso))
            {
                // Null and empty are both rejected here, before the numeric check.
                throw new Exception("Código da Chave de Acesso não informado.");
            }

            try
            {
                // The conversion result is thrown away; the call only tests that the key parses as
                // a 64-bit integer. Non-digit text and values too large for Int64 both end up in
                // the catch below.
                Convert.ToInt64(ConfiguracaoEmpresa.CodChaveAcesso);
            }
            catch
            {
                // The catch replaces the original FormatException or OverflowException with this
                // message.
                throw new Exception("Código da Chave de Acesso deve ter somente números.");
            }

            // chave de acesso = cnpj da prefeitura
            prf = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(ConfiguracaoEmpresa.CodChaveAcesso));
            // cnpj do prestador 
            usr = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(docto.Prestador.Cnpj));
            // código de controle
            ctr = docto.Numero.ToString().PadLeft(8, '0');
            // cnpj do tomador
            cnpj = string.IsNullOrEmpty(docto.Tomador.Cnpj) ? docto.Tomador.Cpf : docto.Tomador.Cnpj;
            // razão social do tomador
            cnpjn = docto.Tomador.RazaoSocial;
            // ie do tomador
            ie = docto.Tomador.InscricaoEstadual == null ? "" : docto.Tomador.InscricaoEstadual;
            // im do tomador
            im = docto.Tomador.InscricaoMunicipal == null ? "" : docto.Tomador.InscricaoMunicipal;
            // logradouro do tomador
            lgr = docto.Tomador.Endereco;
            // número do endereco do tomador
            num = docto.Tomador.Numero;
            // complemento do endereco do tomador
            cpl = docto.Tomador.Complemento == null ? "" : docto.Tomador.Complemento;
            // bairro do endereco do tomador
            bai = docto.Tomador.Bairro;
            // nome da cidade do endereco do tomador
            cid = docto.Tomador.NomeMunicipio;
            // código UF do endereco do tomador
            est = docto.Tomador.Uf;
            // cep do endereco do tomador
            cep = docto.Tomador.Cep;
            // fone do tomador
            fon = docto.Tomador.Fone;
            // email do tomador
            mail = docto.Tomador.Email == null ? "" : docto.Tomador.Email;
            // data de emissão formato dd/mm/yyyy
            dat = string.Format("{0:dd/MM/yyyy}", docto.DataEmissao);
            // numero do titulo
            f1n = docto.NumeroDuplicata == null ? "" : docto.NumeroDuplicata;
            // data do vencimento do titulo
            f1d = string.Format("{0:dd/MM/yyyy}", docto.VencimentoDuplicata);
            // valor do titulo
            f1v = string.Format("{0:0.00}", docto.ValorDuplicata).Replace(",", ".");

            // não suporta parcelas
            f2n = "";
            f2d = "";
            f2v = "";
            f3n = "";
            f3d = "";
            f3v = "";
            f4n = "";
            f4d = "";
            f4v = "";
            f5n = "";
            f5d = "";
            f5v = "";
            f6n = "";
            f6d = "";
            f6v = "";

            // Somente um item por nota é suportado
            item1 = docto.Item[0].ListServ;
            // Only the first item's service code is sent. An empty Item list makes Item[0] throw
            // here, before any later slot is assigned.
            item2 = "";
            item3 = "";
            // The first item's rate is formatted with two decimals, e.g. 2.5 becomes "2.50".
            aliq1 = string.Format("{0:0.00}", docto.Item[0].Aliquota).Replace(",", ".");
            aliq2 = "";
            aliq3 = "";
            // val1 takes the document's total ValorServicos, not a value from the first item.
            val1 = string.Format("{0:0.00}", docto.ValorServicos).Replace(",", ".");
            val2 = "";
            val3 = "";

            // 4330 - Piracicaba/SP
            loc = "4330";

            // imposto retido
            ret = docto.ValorIssRetido > 0 ? "SIM" : "NAO";

            // MontaDescServ
            txt = MontaDescServ();

            //valores
            val = string.Format("{0:0.00}", docto.ValorServicos).Replace(",", ".");
            // The taxable base comes from BaseCalculo, e.g. 1234.5 becomes "1234.50".
            valtrib = string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".");
            iss = string.Format("{0:0.00}", docto.ValorIss).Replace(",", ".");
            issret = string.Format("{0:0.00}", docto.ValorIssRetido).Replace(",", ".");
            // The unconditional discount is always sent as "0.00"; only the conditional discount
            // desco comes from the document.
            desci = "0.00";
            desco = string.Format("{0:0.00}", docto.ValorDescontoDoc).Replace(",", ".");

            //base e aliquota de impostos retidos
            binss = docto.ValorInssRetido > 0 ? string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".") : "0.00";
            // As with binss, each retained-tax base is BaseCalculo when that tax's retained value
            // is above zero, and "0.00" otherwise.
            birrf = docto.ValorIRRetido > 0 ? string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".") : "0.00";
            bcsll = docto.ValorCsllRetido > 0 ? string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".") : "0.00";
            bpis = docto.ValorPisRetido > 0 ? string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".") : "0.00";
            bcofins = docto.ValorCofinsRetido > 0 ? string.Format("{0:0.00}", docto.BaseCalculo).Replace(",", ".") : "0.00";
            // Each rate is retained value / ValorServicos × 100, rounded to two places, e.g. 110
            // retained on 1000 of services gives 11 and "11.00". Math.Round without a mode rounds
            // midpoints to even, so 0.125 becomes 0.12.
            ainss = string.Format("{0:0.00}", Math.Round(docto.ValorInssRetido / docto.ValorServicos * 100, 2)).Replace(",", ".");
            airrf = string.Format("{0:0.00}", Math.Round(docto.ValorIRRetido / docto.ValorServicos * 100, 2)).Replace(",", ".");
            acsll = string.Format("{0:0.00}", Math.Round(docto.ValorCsllRetido / docto.ValorServicos * 100, 2)).Replace(",", ".");
            apis = string.Format("{0:0.00}", Math.Round(docto.ValorPisRetido / docto.ValorServicos * 100, 2)).Replace(",", ".");
            acofins = string.Format("{0:0.00}", Math.Round(docto.ValorCofinsRetido / docto.ValorServicos * 100, 2)).Replace(",", ".");
            // These five fields carry the document's tax totals, not the retained amounts used for
            // the rates above.
            inss = string.Format("{0:0.00}", docto.ValorInss).Replace(",", ".");
            irrf = string.Format("{0:0.00}", docto.ValorIR).Replace(",", ".");
            csll = string.Format("{0:0.00}", docto.ValorCsll).Replace(",", ".");
            pis = string.Format("{0:0.00}", docto.ValorPis).Replace(",", ".");
            cofins = string.Format("{0:0.00}", docto.ValorCofins).Replace(",", ".");

            // não suporta tres códigos de serviço por nota
            item4 = "";
            // Service-code slots 4 to 8 and their rates and values are always empty.
            item5 = "";
            item6 = "";
            item7 = "";
            item8 = "";
            aliq4 = "";
            aliq5 = "";
            aliq6 = "";
            aliq7 = "";
            aliq8 = "";
            val4 = "";
            val5 = "";
            val6 = "";
            val7 = "";
            val8 = "";

            // SOMENTE PARA EMPRESAS COM SIMPLES NACIONAL. USADO PARA HOSPITAIS
            iteser1 = Empresa.SimplesNacional == "SIM" ? "HOSPE" : "";
            // Only the first special-service slot is ever filled. The "SIM" test on
            // Empresa.SimplesNacional is an exact, case-sensitive string match.
            iteser2 = "";
            iteser3 = "";
            iteser4 = "";
            iteser5 = "";
            iteser6 = "";
            iteser7 = "";
            iteser8 = "";
            // Under that flag the first slot gets the first item's rate. Without it the slot gets
            // "0.00", while slots 2 to 8 stay empty.
            alqser1 = Empresa.SimplesNacional == "SIM" ? string.Format("{0:0.00}", docto.Item[0].Aliquota).Replace(",", ".") : "0.00";
            alqser2 = "";
            alqser3 = "";
            alqser4 = "";
            alqser5 = "";
            alqser6 = "";
            alqser7 = "";
            alqser8 = "";
            // The first slot's value is the whole ValorServicos, formatted like the other amounts.
            valser1 = Empresa.SimplesNacional == "SIM" ? string.Format("{0:0.00}", docto.ValorServicos).Replace(",", ".") : "0.00";
            valser2 = "";
            valser3 = "";
            valser4 = "";
            valser5 = "";
            valser6 = "";
            valser7 = "";
            valser8 = "";
        }

        public void MontaXmlCanc(
            out string usuario,
            out string pass,
            out string prf,
            out string usr,
            out string ctr,
            out string tipo,
            out string obs)
        {
            // The verification code is the part after the first '|' in Protocolo.
            string auxProtocolo = string.Empty;
            // monta o número do protocolo. exemplo: 44332211|20150928250009097997 (num/chaveverificação)
            try
            {
                // A null Protocolo throws, and so does one with no '|', because Split then returns
                // a single element and index 1 is out of range. The catch turns both into the
                // message below.
                auxProtocolo = docto.Protocolo.Split('|')[1];
            }
            catch
            {
                throw new Exception("Não foi informado o código de verificação da nota");
            }

            // The prefecture user and password are passed on without any check. Unlike MontaXML,
            // CodChaveAcesso is not validated first, so a non-numeric key fails in Convert.ToInt64
            // with the library exception.
            usuario = ConfiguracaoEmpresa.CodPrefeitura;
            // senha definida pela prefeitura
            pass = ConfiguracaoEmpresa.SenhaPrefeitura;
            // cnpj PRF
            prf = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(ConfiguracaoEmpresa.CodChaveAcesso));
            // cnpj prestador
            usr = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(docto.Prestador.Cnpj));
            // código de verificação
            ctr = auxProtocolo.PadLeft(8, '0');
            // tipo de cancelamento
            tipo = "1";
            // observação do cancelamento
            obs = "Cancelamento de Nota Fiscal devido a erros no cadastro.";
        }

        public void MontaXMLConsulta(
            out string usuario,
            out string pass,
            out string prf,
            out string usr,
            out string ctr,
            out string tipo)
        {
            // Same credential and CNPJ fields as cancellation, but ctr here is the document number
            // padded to 8 digits (123 gives "00000123"), not the verification code.
            usuario = ConfiguracaoEmpresa.CodPrefeitura;
            // senha definida pela prefeitura
            pass = ConfiguracaoEmpresa.SenhaPrefeitura;
            // cnpj PRF
            prf = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(ConfiguracaoEmpresa.CodChaveAcesso));
            // cnpj prestador
            usr = string.Format("{0:00\\.000\\.000\\/0000\\-00}", Convert.ToInt64(docto.Prestador.Cnpj));
            // código de controle
            ctr = docto.Numero.ToString().PadLeft(8, '0');
            // tipo consulta Nota
            tipo = "2";
        }
    }
}
