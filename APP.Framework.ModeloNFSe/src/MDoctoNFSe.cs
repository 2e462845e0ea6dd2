/*
 * Holds the data of one service invoice: header values, tax and retained amounts, one duplicate
 * entry, the taker, the provider and a list of line items. The constructor fills the item list and
 * both party objects with empty instances, so callers can add items or set nested fields right
 * away without null checks. Nothing here computes totals or checks them against the items; that is
 * left to the code that fills the object.
 */
namespace APP.Framework.ModeloNFSe
{
    public class MDoctoNFSe
    {
        public System.Collections.Generic.IList<MDoctoNFSeItem> Item { get; set; }
        public MTomador Tomador { get; set; }
        public MPrestador Prestador { get; set;}

        public MDoctoNFSe()
        {
            // An empty list rather than null, so Item.Add works right after construction.
            this.Item = new System.Collections.Generic.List<MDoctoNFSeItem>();
            this.Tomador = new MTomador();
            this.Prestador = new MPrestador();
        }

        public int NumeroLote { get; set; }
        /// <summary>
        /// If left unset, this stays DateTime.MinValue, and so does VencimentoDuplicata.
        /// </summary>
        public System.DateTime DataEmissao { get; set; }
        public string NaturezaOperacao { get; set; }
        public string RegimeEspecialTributacao { get; set; }
        public string OptanteSimples { get; set; }
        public string IncentivadorCultural { get; set; }
        public string Status { get; set; }
        public long Numero { get; set; }
        public string Serie { get; set; }
        public string MotivoCancelamento { get; set; }
        public int Rps { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Decimal amounts default to zero when they are not set.
        /// </summary>
        public decimal ValorServicos { get; set; }
        public decimal ValorDocumento { get; set; }
        public decimal ValorDeducoes { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorIR { get; set; }
        public decimal ValorCsll { get; set; }
        public string IssRetido { get; set; }
        public decimal ValorIss { get; set; }
        public decimal OutrasRetencoes { get; set; }
        public decimal BaseCalculo { get; set; }
        public decimal Aliquota { get; set; }
        public decimal ValorIssRetido { get; set; }
        public string InfComplementar { get; set; }
        public string Protocolo { get; set; }
        public decimal ValorPisRetido { get; set; }
        public decimal ValorCofinsRetido { get; set; }
        public decimal ValorCsllRetido { get; set; }
        public decimal ValorIRRetido { get; set; }
        public decimal ValorInssRetido { get; set; }
        public string NumeroDuplicata { get; set; }
        public System.DateTime VencimentoDuplicata { get; set; }
        public decimal ValorDuplicata { get; set; }
        public decimal ValorDescontoDoc { get; set; }
    }
}
