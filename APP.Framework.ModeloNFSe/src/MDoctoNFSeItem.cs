/*
 * Holds one line of a service invoice: the service description, quantity, unit and total values,
 * discount, ISS base, rate and amount, and PIS and COFINS codes, bases, rates and amounts. It is a
 * plain container with no derived values, so ValorTotal, for example, is not computed from
 * Quantidade and ValorUnit.
 */
namespace APP.Framework.ModeloNFSe
{
    public class MDoctoNFSeItem
    {
        public string CodigoMunicipio { get; set; }
        public string CodigoItem { get; set; }
        public string Discriminacao { get; set; }
        public string ListServ { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal ValorUnit { get; set; }
        public decimal BaseCalculo { get; set; }
        public decimal Aliquota { get; set; }
        public decimal IssQnValor { get; set; }
        public string PisCST { get; set; }
        public decimal PisBaseCalculo { get; set; }
        public decimal PisAliquota { get; set; }
        public decimal PisValor { get; set; }
        public string CofinsCST { get; set; }
        public decimal CofinsBaseCalculo { get; set; }
        public decimal CofinsAliquota { get; set; }
        public decimal CofinsValor { get; set; }
        public string Unidade { get; set; }
        public decimal Desconto { get; set; }
    }
}
