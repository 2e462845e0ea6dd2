/*
 * Holds a key and protocol string pair under LoteRPS, which the constructor creates so it starts
 * non-null.
 */
namespace APP.Framework.ModeloNFSe
{
    public class MProtocoloNFSe
    {
        public MProtocoloNFSeDados LoteRPS { get; set; }

        public MProtocoloNFSe()
        {
            this.LoteRPS = new MProtocoloNFSeDados();
        }
    }

    public class MProtocoloNFSeDados
    {
        public string chNFe { get; set; }
        public string Protocolo { get; set; }
    }
}
