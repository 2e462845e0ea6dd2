using APP.Framework.WSProducaoNFSe;
using APP.Framework.XMLLibrary.ServiceSAT;

namespace APP.Framework.XMLLibrary.ServiceSAT
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void AssinaCompletedEventHandler(object sender, AssinaCompletedEventArgs e);
    
}
