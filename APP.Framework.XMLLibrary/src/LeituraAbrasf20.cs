namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using APP.Framework.ModeloNFSe;

    /// <summary>
    /// Leitura das respostas do leiaute ABRASF 2.0x que chegam nos objetos dos proxies (FlyNotas, Nea
    /// Informática): o XML da resposta vem no campo "return" do objeto; a consulta do lote traz a situação.
    /// O XML devolvido é depois lido pelo RetornoXMLAbrasf001, como fazem as cidades.
    /// </summary>
    public abstract class LeituraAbrasf20 : LeituraRetornoNFSe
    {
        /// <summary>
        /// This class uses the document only for its number in the empty-response error.
        /// </summary>
        protected readonly MDoctoNFSe docto;

        protected LeituraAbrasf20(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public object RecepcionarLoteRpsResponse(object resposta)
        {
            return TextoResposta(resposta);
        }

        public string ConsultarLoteRpsResponse(object resposta)
        {
            return TextoResposta(resposta);
        }

        public object CancelarNfseResponse(object resposta)
        {
            return TextoResposta(resposta);
        }

        /// <summary>XML do campo "return" do objeto de resposta do proxy.</summary>
        protected string TextoResposta(object resposta)
        {
            // A string response is used as it is. For any other object the public property named
            // "return" is read by reflection, and the cast fails if that property is not a string.
            string texto = resposta as string;
            if (texto == null && resposta != null)
            {
                PropertyInfo campo = resposta.GetType().GetProperty("return");
                texto = campo == null ? null : (string)campo.GetValue(resposta, null);
            }
            if (string.IsNullOrWhiteSpace(texto))
            {
                // A null response, a missing "return" property and blank text all end here.
                throw new Exception("O web service não devolveu resposta. Nota: " + this.docto.Numero);
            }
            return texto;
        }

        /// <summary>
        /// Situação do lote na resposta da consulta do lote: a do elemento Situacao, ou 4 quando há NFS-e,
        /// 2 quando a mensagem é E92 (lote em processamento) e 3 quando há outras mensagens.
        /// Devolve as mensagens de retorno, vazio quando não há.
        /// </summary>
        protected string LeSituacaoLote(string xmlRetorno, out string situacao)
        {
            situacao = string.Empty;
            if (string.IsNullOrWhiteSpace(xmlRetorno))
            {
                return SemResposta();
            }
            XmlDocument documento = Carrega(xmlRetorno);
            XmlElement resposta = Resposta(documento, "ConsultarLoteRpsResposta") ?? documento.DocumentElement;
            string mensagens = Mensagens(resposta);
            situacao = Texto(resposta, "Situacao");
            // An explicit Situacao element always wins. The fallback rules below apply only when
            // it is missing.
            if (situacao.Length == 0)
            {
                if (Elementos(resposta, "InfNfse").Any())
                {
                    situacao = "4";
                }
                else if (mensagens.Length > 0)
                {
                    // This runs only when mensagens is non-empty, so at least one MensagemRetorno
                    // exists and All is never vacuously true. One E92 together with any other code
                    // gives "3".
                    bool emProcessamento = Elementos(resposta, "MensagemRetorno").All(m => Filho(m, "Codigo") == "E92");
                    situacao = emProcessamento ? "2" : "3";
                }
            }
            // With no Situacao, no InfNfse and no messages, situacao stays empty and the method
            // returns empty.
            return mensagens;
        }
    }
}
