/*
 * Holds one product value as text, defaulting to "0.00".
 */
namespace APP.BraneTo.MonitorNFe.Forms.Utilidades.SAT
{
    public class DadosProduto
    {
        public string valor { get;set;}
        public DadosProduto()
        {
            valor="0.00";
        }
    }
}
