// Substituto (stand-in) do web service do fabricante (Default.asmx, WS_App.Default) que dá a permissão de update
// do programa, LiveUpdate_Liberado(cnpj): a permissão é do fabricante, e aqui nenhuma empresa a tem. Guarda o CNPJ
// de cada pedido e recusa (false) todos, sem exceção de chave, configuração ou data.
using System.Collections.Generic;
using System.Xml.Linq;

namespace SefazSubstituto
{
    public class Atualizacao : ServicoFabricante
    {
        /// <summary>Os CNPJ que pediram a permissão, na ordem.</summary>
        public readonly List<string> Pedidos = new List<string>();

        public Atualizacao() : base("LiveUpdate_Liberado")
        {
        }

        protected override bool Atende(string metodo, XElement chamada)
        {
            this.Pedidos.Add((string)chamada.Element(Tempuri + "cnpj"));
            return false;
        }
    }
}
