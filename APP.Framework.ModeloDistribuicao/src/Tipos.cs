/*
 * Declares the enums for Brazilian states, note kinds and operation kinds, each member tagged with
 * a Description label that code reading the attribute can use as its text form; TipoNota and
 * TipoOperacao also give some values a second name.
 */
using System.ComponentModel;

namespace APP.Framework.ModeloDistribuicao
{
    // 12	Acre
    // 27	Alagoas
    // 16	Amapá
    // 13	Amazonas
    // 29	Bahia
    // 23	Ceará
    // 53	Distrito Federal
    // 32	Espírito Santo
    // 52	Goiás
    // 21	Maranhão
    // 51	Mato Grosso
    // 50	Mato Grosso do Sul
    // 31	Minas Gerais
    // 15	Pará
    // 25	Paraíba
    // 41	Paraná
    // 26	Pernambuco
    // 22	Piauí
    // 33	Rio de Janeiro
    // 24	Rio Grande do Norte
    // 43	Rio Grande do Sul
    // 11	Rondônia
    // 14	Roraima
    // 42	Santa Catarina
    // 28	Sergipe
    // 35	São Paulo
    // 17	Tocantins

    public enum Estados
    {
        /// <summary>
        /// Each value is the numeric code listed above and the Description holds the two-letter
        /// abbreviation; the numbers skip ranges such as 18 to 20 or 36 to 40, so casting one of
        /// those integers to Estados gives an undefined member for which Enum.IsDefined returns
        /// false.
        /// </summary>
        [Description("RO")]
        Rondonia = 11,

        [Description("AC")]
        Acre = 12,

        [Description("AM")]
        Amazonas = 13,

        [Description("RR")]
        Roraima = 14,

        [Description("PA")]
        Para = 15,

        [Description("AP")]
        Amapa = 16,

        [Description("TO")]
        Tocantins = 17,

        [Description("MA")]
        Maranhao = 21,

        [Description("PI")]
        Piaui = 22,

        [Description("CE")]
        Ceara = 23,

        [Description("RN")]
        RioGrandeDoNorte = 24,

        [Description("PB")]
        Paraiba = 25,

        [Description("PE")]
        Pernambuco = 26,

        [Description("AL")]
        Alagoas = 27,

        [Description("SE")]
        Sergipe = 28,

        [Description("BA")]
        Bahia = 29,

        [Description("MG")]
        MinasGerais = 31,

        [Description("ES")]
        EspiritoSanto = 32,

        [Description("RJ")]
        RioDeJaneiro = 33,

        [Description("SP")]
        SaoPaulo = 35,

        [Description("PR")]
        Parana = 41,

        [Description("SC")]
        SantaCatarina = 42,

        [Description("RS")]
        RioGrandeDoSul = 43,

        [Description("MS")]
        MatoGrossoDoSul = 50,
        
        [Description("MT")]
        MatoGrosso = 51,

        [Description("GO")]
        Goias = 52,

        [Description("DF")]
        DistritoFederal = 53
    }


    public enum TipoNota
    {
        [Description("NFe")] NFe = 1,
        [Description("NFCe")] NFCe = 2,
        [Description("NFSe")] NFSe = 3,
        [Description("SAT")] SAT = 4,
        /// <summary>
        /// These names reuse the values above, so NFE == NFe is true and ToString on value 1 may
        /// return either name; each alias repeats its target's Description, so the label comes out
        /// the same either way.
        /// </summary>
        [Description("NFe")] NFE = NFe,
        [Description("NFCe")] NFCE = NFCe,
        [Description("NFSe")] NFS_E = NFSe,
        [Description("SAT")] SATCFe = SAT
    }

    public enum TipoOperacao
    {
        /// <summary>
        /// Values are not sequential, mixing small numbers with six-digit ones, so code must not
        /// treat them as ordered or contiguous.
        /// </summary>
        [Description("Emissao")] Emissao = 1,
        [Description("Cancelamento")] Cancelamento = 110111,
        [Description("Inutilizacao")] Inutilizacao = 2,
        [Description("Correcao")] Correcao = 110110,
        [Description("EPEC")] Epec = 110140,
        [Description("ManifestoConfirmacao")] ManifestoConfirmacao = 210200,
        [Description("ManifestoCiencia")] ManifestoCiencia = 210210,
        [Description("ManifestoDesconhecimento")] ManifestoDesconhecimento = 210220,
        [Description("ManifestoNaoRealizada")] ManifestoNaoRealizada = 210240,
        [Description("Saida")] Saida = 3,
        /// <summary>
        /// More aliases: VENDA_PARA_CONTRIBUINTE is 3, so Enum.Parse of either it or Saida yields
        /// the same value.
        /// </summary>
        [Description("Saida")] VENDA_PARA_CONTRIBUINTE = Saida,
        [Description("Correcao")] CartaCorrecao = Correcao,
        [Description("Cancelamento")] CANCELAMENTO_DE_NFE_AUTORIZADA = Cancelamento
    }
}
