// Substituto (stand-in) dos web services da SEFAZ para a NF-e e a NFC-e (leiautes 2.00 e 3.10), para os
// testes e as tentativas nesta máquina, onde a SEFAZ não pode ser alcançada. É um HttpListener em 127.0.0.1
// que responde às operações SOAP que o Monitor NF-e invoca, calculando cada resposta a partir do pedido, e
// guarda o que recebeu (lotes, notas autorizadas, eventos, inutilizações, DPEC) para responder às consultas
// seguintes. Não é a SEFAZ: das regras dela verifica só a UF do emitente, a duplicidade da NF-e, o destinatário
// em situação irregular no cadastro (uso denegado; os CNPJ vêm depois do endereço na linha de comando), a
// existência da nota nos eventos e nas consultas e a faixa já usada na inutilização.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SefazSubstituto
{
    /// <summary>
    /// Runs an HttpListener on a background thread and answers POSTs one at a time, in the order
    /// they arrive. Each body is first offered, under trava, to the handlers in Outros in the order
    /// they were added, and the first non-null reply goes back unchanged. Otherwise the SOAP
    /// action, read from the SOAPAction header or from action= in the content type, names the
    /// element that wraps the result. The cUF in the SOAP header and the first child of the body's
    /// first element go to Processa, which picks a handler by the message's local name. Lotes,
    /// notas, DPEC and the counters live in dictionaries, also changed only under trava, so a
    /// receipt, key or registration resolves only if this same process produced it. A GET just gets
    /// a plain-text banner.
    /// </summary>
    public class Sefaz : IDisposable
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";
        private const string VerAplic = "SUBSTITUTO-1.0";

        private class Nota
        {
            public XElement NFe;
            public XElement ProtNFe;
            public bool Cancelada;
            public long NSU;
            public readonly List<XElement> Eventos = new List<XElement>();
        }

        private readonly HttpListener ouvinte = new HttpListener();
        private readonly Thread atendimento;
        private readonly object trava = new object();
        /// <summary>
        /// Unlike the SEFAZ, which keeps what it authorized, this state is only in memory and is
        /// gone when the process ends.
        /// </summary>
        private readonly Dictionary<string, Nota> notas = new Dictionary<string, Nota>();
        private readonly Dictionary<string, List<XElement>> lotes = new Dictionary<string, List<XElement>>();
        private readonly Dictionary<string, XElement> dpecs = new Dictionary<string, XElement>();
        private long sequencia, nsu;

        /// <summary>Os corpos SOAP recebidos, na ordem.</summary>
        public List<string> Recebidos { get; private set; }

        /// <summary>Do cadastro de contribuintes da SEFAZ, os CNPJ em situação fiscal irregular: a NF-e destinada a um deles tem o uso denegado.</summary>
        public readonly HashSet<string> Irregulares = new HashSet<string>();

        /// <summary>
        /// Os substitutos dos outros serviços, que atendem neste mesmo endereço (todo proxy chama o endereço da
        /// configuração): cada um recebe o pedido e o seu corpo e devolve a resposta, ou null se o pedido não é dele.
        /// </summary>
        public readonly List<Func<HttpListenerRequest, string, string>> Outros = new List<Func<HttpListenerRequest, string, string>>();

        public Sefaz(string endereco)
        {
            this.Recebidos = new List<string>();
            this.Outros.Add(new AssinaturaSat().Responde);
            this.Outros.Add(new Armazenamento().Responde);
            this.Outros.Add(new Atualizacao().Responde);
            Prefeituras prefeituras = new Prefeituras();
            this.Outros.Add(prefeituras.Atende);
            this.Outros.Add(prefeituras.Ipm);
            this.ouvinte.Prefixes.Add(endereco);
            this.ouvinte.Start();
            this.atendimento = new Thread(this.Atende) { IsBackground = true };
            this.atendimento.Start();
        }

        public static void Main(string[] args)
        {
            string endereco = args.Length > 0 ? args[0] : "http://127.0.0.1:18765/";
            using (Sefaz sefaz = new Sefaz(endereco))
            {
                sefaz.Irregulares.UnionWith(args.Skip(1));
                Console.WriteLine("Substituto da SEFAZ em " + endereco + " (Ctrl+C encerra)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            this.ouvinte.Close();
            this.atendimento.Join(5000);
        }

        private void Atende()
        {
            while (true)
            {
                HttpListenerContext contexto;
                try { contexto = this.ouvinte.GetContext(); }
                catch (Exception) { return; }
                try { this.Responde(contexto); }
                catch (Exception) { }
            }
        }

        private void Responde(HttpListenerContext contexto)
        {
            string resposta = "Substituto da SEFAZ";
            string tipo = "text/plain";
            if (contexto.Request.HttpMethod == "POST")
            {
                string corpo = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string outra;
                lock (this.trava)
                    outra = this.Outros.Select(outro => outro(contexto.Request, corpo)).FirstOrDefault(r => r != null);
                if (outra != null)
                {
                    Escreve(contexto, outra, (contexto.Request.ContentType ?? "text/xml").Split(';')[0] + "; charset=utf-8");
                    return;
                }
                string acao = Acao(contexto.Request);
                XDocument envelope = XDocument.Parse(corpo);
                XNamespace soap = envelope.Root.Name.Namespace;
                XElement cUF = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "cUF" && e.Ancestors(soap + "Header").Any());
                XElement dados = envelope.Root.Element(soap + "Body").Elements().First().Elements().First();
                XElement retorno;
                lock (this.trava)
                {
                    this.Recebidos.Add(corpo);
                    retorno = this.Processa(dados, cUF == null ? null : cUF.Value);
                }
                int barra = acao.LastIndexOf('/');
                XNamespace wsdl = acao.Substring(0, barra);
                resposta = new XDocument(new XDeclaration("1.0", "utf-8", null),
                    new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                        new XElement(soap + "Body", new XElement(wsdl + (acao.Substring(barra + 1) + "Result"), retorno)))).ToString();
                tipo = (soap == "http://www.w3.org/2003/05/soap-envelope" ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
            }
            Escreve(contexto, resposta, tipo);
        }

        private static void Escreve(HttpListenerContext contexto, string resposta, string tipo)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(resposta);
            contexto.Response.ContentType = tipo;
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }

        private static string Acao(HttpListenerRequest pedido)
        {
            string acao = pedido.Headers["SOAPAction"];
            if (string.IsNullOrEmpty(acao))
            {
                string tipo = pedido.ContentType ?? string.Empty;
                int inicio = tipo.IndexOf("action=", StringComparison.Ordinal);
                acao = inicio < 0 ? string.Empty : tipo.Substring(inicio + 7).Split(';')[0];
            }
            return acao.Trim('"');
        }

        private XElement Processa(XElement dados, string cUF)
        {
            string versao = (string)dados.Attribute("versao");
            string tpAmb = (string)dados.Descendants(Nfe + "tpAmb").FirstOrDefault() ?? "2";
            switch (dados.Name.LocalName)
            {
                case "consStatServ":
                    // The service status is always 107, whatever the request asks; the real
                    // service can also answer that it is stopped or down.
                    return Ret("retConsStatServ", versao, tpAmb, "107", "Servico em Operacao", new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"));
                case "enviNFe":
                    return this.RecebeLote(dados, versao, tpAmb, cUF);
                case "consReciNFe":
                    return this.ConsultaRecibo(dados, versao, tpAmb, cUF);
                case "consSitNFe":
                    return this.ConsultaSituacao(dados, versao, tpAmb, cUF);
                case "envEvento":
                    return this.RecebeEventos(dados, versao, tpAmb);
                case "cancNFe":
                    return this.Cancela(dados, versao, tpAmb, cUF);
                case "inutNFe":
                    return this.Inutiliza(dados, versao, tpAmb, cUF);
                case "envDPEC":
                    return this.RecebeDPEC(dados, versao, tpAmb);
                case "consDPEC":
                    return this.ConsultaDPEC(dados, versao, tpAmb);
                case "consNFeDest":
                    return this.ConsultaDestinadas(dados, versao, tpAmb);
                case "downloadNFe":
                    return this.Download(dados, versao, tpAmb);
                default:
                    throw new InvalidOperationException("Mensagem não atendida: " + dados.Name);
            }
        }

        private XElement RecebeLote(XElement enviNFe, string versao, string tpAmb, string cUF)
        {
            List<XElement> protocolos = enviNFe.Elements(Nfe + "NFe").Select(nfe => this.Autoriza(nfe, tpAmb, cUF)).ToList();
            if ((string)enviNFe.Element(Nfe + "indSinc") == "1")
                return Ret("retEnviNFe", versao, tpAmb, "104", "Lote processado", new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"), protocolos);
            string recibo = cUF + "1" + this.Numero(12);
            this.lotes[recibo] = protocolos;
            return Ret("retEnviNFe", versao, tpAmb, "103", "Lote recebido com sucesso", new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"),
                new XElement(Nfe + "infRec", new XElement(Nfe + "nRec", recibo), new XElement(Nfe + "tMed", "1")));
        }

        private XElement Autoriza(XElement nfe, string tpAmb, string cUF)
        {
            string chave = ((string)nfe.Element(Nfe + "infNFe").Attribute("Id")).Replace("NFe", "");
            string cStat = "100", xMotivo = "Autorizado o uso da NF-e";
            if ((string)nfe.Descendants(Nfe + "cUF").FirstOrDefault() != cUF)
            {
                cStat = "226";
                xMotivo = "Rejeicao: Codigo da UF do Emitente diverge da UF autorizadora";
            }
            else if (this.notas.ContainsKey(chave))
            {
                cStat = "204";
                xMotivo = "Rejeicao: Duplicidade de NF-e";
            }
            else if (this.Irregulares.Contains((string)nfe.Descendants(Nfe + "dest").Elements(Nfe + "CNPJ").FirstOrDefault() ?? ""))
            {
                cStat = "302";
                xMotivo = "Uso Denegado: Irregularidade fiscal do destinatario";
            }
            XElement digest = nfe.Descendants().FirstOrDefault(e => e.Name.LocalName == "DigestValue");
            XElement protocolo = new XElement(Nfe + "protNFe", new XAttribute("versao", (string)nfe.Element(Nfe + "infNFe").Attribute("versao") ?? "3.10"),
                new XElement(Nfe + "infProt",
                    new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic), new XElement(Nfe + "chNFe", chave), Agora("dhRecbto"),
                    cStat == "100" || cStat == "302" ? new XElement(Nfe + "nProt", this.Protocolo(cUF)) : null,
                    digest == null ? null : new XElement(Nfe + "digVal", digest.Value),
                    new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo)));
            if (cStat == "100")
                this.notas[chave] = new Nota { NFe = nfe, ProtNFe = protocolo, NSU = ++this.nsu };
            return protocolo;
        }

        private XElement ConsultaRecibo(XElement consulta, string versao, string tpAmb, string cUF)
        {
            string recibo = (string)consulta.Element(Nfe + "nRec");
            List<XElement> protocolos;
            if (!this.lotes.TryGetValue(recibo, out protocolos))
                return Ret("retConsReciNFe", versao, tpAmb, "106", "Lote nao localizado", new XElement(Nfe + "nRec", recibo), new XElement(Nfe + "cUF", cUF));
            return new XElement(Nfe + "retConsReciNFe", new XAttribute("versao", versao),
                new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic), new XElement(Nfe + "nRec", recibo),
                new XElement(Nfe + "cStat", "104"), new XElement(Nfe + "xMotivo", "Lote processado"), new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"),
                protocolos);
        }

        private XElement ConsultaSituacao(XElement consulta, string versao, string tpAmb, string cUF)
        {
            string chave = (string)consulta.Element(Nfe + "chNFe");
            Nota nota;
            if (!this.notas.TryGetValue(chave, out nota))
                return Ret("retConsSitNFe", versao, tpAmb, "217", "Rejeicao: NF-e nao consta na base de dados da SEFAZ",
                    new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"), new XElement(Nfe + "chNFe", chave));
            return Ret("retConsSitNFe", versao, tpAmb, nota.Cancelada ? "101" : "100",
                nota.Cancelada ? "Cancelamento de NF-e homologado" : "Autorizado o uso da NF-e",
                new XElement(Nfe + "cUF", cUF), Agora("dhRecbto"), new XElement(Nfe + "chNFe", chave), nota.ProtNFe, nota.Eventos);
        }

        private XElement RecebeEventos(XElement envio, string versao, string tpAmb)
        {
            XElement primeiro = envio.Descendants(Nfe + "infEvento").First();
            List<XElement> retornos = envio.Elements(Nfe + "evento").Select(e => this.RegistraEvento(e, tpAmb)).ToList();
            return new XElement(Nfe + "retEnvEvento", new XAttribute("versao", versao),
                new XElement(Nfe + "idLote", (string)envio.Element(Nfe + "idLote")), new XElement(Nfe + "tpAmb", tpAmb),
                new XElement(Nfe + "verAplic", VerAplic), new XElement(Nfe + "cOrgao", (string)primeiro.Element(Nfe + "cOrgao")),
                new XElement(Nfe + "cStat", "128"), new XElement(Nfe + "xMotivo", "Lote de Evento Processado"), retornos);
        }

        private XElement RegistraEvento(XElement evento, string tpAmb)
        {
            XElement info = evento.Element(Nfe + "infEvento");
            string chave = (string)info.Element(Nfe + "chNFe");
            string tipo = (string)info.Element(Nfe + "tpEvento");
            Nota nota;
            this.notas.TryGetValue(chave, out nota);
            string cStat = "135", xMotivo = "Evento registrado e vinculado a NF-e";
            if (tipo == "110140")
            {
                cStat = "136";
                xMotivo = "Evento registrado, mas nao vinculado a NF-e";
            }
            else if (nota == null)
            {
                cStat = "217";
                xMotivo = "Rejeicao: NF-e nao consta na base de dados da SEFAZ";
            }
            else if (tipo == "110111" && nota.Cancelada)
            {
                cStat = "218";
                xMotivo = "Rejeicao: NF-e ja esta cancelada na base de dados da SEFAZ";
            }
            string cOrgao = (string)info.Element(Nfe + "cOrgao");
            XElement retEvento = new XElement(Nfe + "retEvento", new XAttribute("versao", (string)evento.Attribute("versao") ?? "1.00"),
                new XElement(Nfe + "infEvento",
                    new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic), new XElement(Nfe + "cOrgao", cOrgao),
                    new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo), new XElement(Nfe + "chNFe", chave),
                    new XElement(Nfe + "tpEvento", tipo), info.Element(Nfe + "detEvento") == null ? null : new XElement(Nfe + "xEvento", (string)info.Element(Nfe + "detEvento").Element(Nfe + "descEvento")),
                    new XElement(Nfe + "nSeqEvento", (string)info.Element(Nfe + "nSeqEvento")), Agora("dhRegEvento"),
                    cStat.StartsWith("13") ? new XElement(Nfe + "nProt", this.Protocolo(cOrgao)) : null));
            if (nota != null && cStat == "135")
            {
                nota.Cancelada |= tipo == "110111";
                nota.Eventos.Add(new XElement(Nfe + "procEventoNFe", new XAttribute("versao", "1.00"), evento, retEvento));
            }
            return retEvento;
        }

        private XElement Cancela(XElement cancNFe, string versao, string tpAmb, string cUF)
        {
            string chave = (string)cancNFe.Descendants(Nfe + "chNFe").First();
            Nota nota;
            bool existe = this.notas.TryGetValue(chave, out nota) && !nota.Cancelada;
            if (existe)
                nota.Cancelada = true;
            return new XElement(Nfe + "retCancNFe", new XAttribute("versao", versao),
                new XElement(Nfe + "infCanc", new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "cStat", existe ? "101" : "217"),
                    new XElement(Nfe + "xMotivo", existe ? "Cancelamento de NF-e homologado" : "Rejeicao: NF-e nao consta na base de dados da SEFAZ"),
                    new XElement(Nfe + "cUF", cUF), new XElement(Nfe + "chNFe", chave), Agora("dhRecbto"),
                    existe ? new XElement(Nfe + "nProt", this.Protocolo(cUF)) : null));
        }

        private XElement Inutiliza(XElement inutNFe, string versao, string tpAmb, string cUF)
        {
            XElement info = inutNFe.Element(Nfe + "infInut");
            Func<string, string> campo = nome => (string)info.Element(Nfe + nome);
            int inicio = int.Parse(campo("nNFIni")), fim = int.Parse(campo("nNFFin"));
            bool usado = this.notas.Keys.Any(c => c.Substring(6, 14) == campo("CNPJ") && int.Parse(c.Substring(20, 2)) == int.Parse(campo("mod"))
                && int.Parse(c.Substring(22, 3)) == int.Parse(campo("serie")) && int.Parse(c.Substring(25, 9)) >= inicio && int.Parse(c.Substring(25, 9)) <= fim);
            return new XElement(Nfe + "retInutNFe", new XAttribute("versao", versao),
                new XElement(Nfe + "infInut", new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "cStat", usado ? "241" : "102"),
                    new XElement(Nfe + "xMotivo", usado ? "Rejeicao: Um numero da faixa ja foi utilizado" : "Inutilizacao de numero homologado"),
                    new XElement(Nfe + "cUF", cUF), new XElement(Nfe + "ano", campo("ano")), new XElement(Nfe + "CNPJ", campo("CNPJ")),
                    new XElement(Nfe + "mod", campo("mod")), new XElement(Nfe + "serie", campo("serie")),
                    new XElement(Nfe + "nNFIni", campo("nNFIni")), new XElement(Nfe + "nNFFin", campo("nNFFin")), Agora("dhRecbto"),
                    usado ? null : new XElement(Nfe + "nProt", this.Protocolo(cUF))));
        }

        private XElement RecebeDPEC(XElement envDPEC, string versao, string tpAmb)
        {
            string registro = this.Numero(15);
            this.dpecs[registro] = envDPEC;
            return new XElement(Nfe + "retDPEC", new XAttribute("versao", versao),
                new XElement(Nfe + "infDPECReg", new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "cStat", "124"), new XElement(Nfe + "xMotivo", "DPEC recebido pelo Sistema de Contingencia Eletronica"),
                    envDPEC, Agora("dhRegDPEC"), new XElement(Nfe + "nRegDPEC", registro)));
        }

        private XElement ConsultaDPEC(XElement consDPEC, string versao, string tpAmb)
        {
            string registro = (string)consDPEC.Element(Nfe + "nRegDPEC");
            string chave = (string)consDPEC.Element(Nfe + "chNFe");
            XElement envDPEC = registro != null ? (this.dpecs.ContainsKey(registro) ? this.dpecs[registro] : null)
                : this.dpecs.Values.FirstOrDefault(d => d.Descendants(Nfe + "chNFe").Any(c => c.Value == chave));
            return Ret("retConsDPEC", versao, tpAmb, envDPEC == null ? "126" : "125",
                envDPEC == null ? "Rejeicao: Inexiste DPEC para o numero de registro ou chave informados" : "DPEC localizado", envDPEC);
        }

        private XElement ConsultaDestinadas(XElement consulta, string versao, string tpAmb)
        {
            string cnpj = (string)consulta.Element(Nfe + "CNPJ");
            long ultNSU = (long?)consulta.Element(Nfe + "ultNSU") ?? 0;
            var destinadas = this.notas.Where(n => n.Value.NSU > ultNSU && (string)n.Value.NFe.Descendants(Nfe + "dest").Elements(Nfe + "CNPJ").FirstOrDefault() == cnpj).ToList();
            return Ret("retConsNFeDest", versao, tpAmb, destinadas.Count == 0 ? "137" : "138",
                destinadas.Count == 0 ? "Nenhum documento localizado para o destinatario" : "Documento localizado para o destinatario",
                Agora("dhResp"), new XElement(Nfe + "indCont", "0"), new XElement(Nfe + "ultNSU", destinadas.Select(n => n.Value.NSU).DefaultIfEmpty(ultNSU).Max()),
                destinadas.Select(n => new XElement(Nfe + "ret", new XElement(Nfe + "resNFe",
                    new XElement(Nfe + "NSU", n.Value.NSU), new XElement(Nfe + "chNFe", n.Key),
                    new XElement(Nfe + "CNPJ", (string)n.Value.NFe.Descendants(Nfe + "emit").Elements(Nfe + "CNPJ").FirstOrDefault()),
                    new XElement(Nfe + "xNome", (string)n.Value.NFe.Descendants(Nfe + "emit").Elements(Nfe + "xNome").FirstOrDefault()),
                    new XElement(Nfe + "vNF", (string)n.Value.NFe.Descendants(Nfe + "vNF").FirstOrDefault()),
                    new XElement(Nfe + "cSitNFe", n.Value.Cancelada ? "3" : "1")))));
        }

        private XElement Download(XElement pedido, string versao, string tpAmb)
        {
            string cnpj = (string)pedido.Element(Nfe + "CNPJ");
            return Ret("retDownloadNFe", versao, tpAmb, "139", "Pedido de Download processado", Agora("dhResp"),
                pedido.Elements(Nfe + "chNFe").Select(c =>
                {
                    Nota nota;
                    bool existe = this.notas.TryGetValue(c.Value, out nota);
                    bool autorizado = existe && nota.NFe.Descendants().Where(e => e.Name.LocalName == "CNPJ" && (e.Parent.Name.LocalName == "emit" || e.Parent.Name.LocalName == "dest")).Any(e => e.Value == cnpj);
                    return new XElement(Nfe + "retNFe", new XElement(Nfe + "chNFe", c.Value),
                        new XElement(Nfe + "cStat", !existe ? "217" : autorizado ? "140" : "632"),
                        new XElement(Nfe + "xMotivo", !existe ? "Rejeicao: NF-e nao consta na base de dados da SEFAZ" : autorizado ? "Download disponibilizado" : "Rejeicao: Solicitante nao autorizado para download"),
                        autorizado ? new XElement(Nfe + "procNFe", new XElement(Nfe + "nfeProc", new XAttribute("versao", "3.10"), nota.NFe, nota.ProtNFe)) : null);
                }));
        }

        private static XElement Ret(string nome, string versao, string tpAmb, string cStat, string xMotivo, params object[] demais)
        {
            return new XElement(Nfe + nome, new XAttribute("versao", versao ?? "1.00"),
                new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo), demais);
        }

        private static XElement Agora(string nome)
        {
            return new XElement(Nfe + nome, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }

        private string Numero(int digitos)
        {
            return (++this.sequencia).ToString().PadLeft(digitos, '0');
        }

        private string Protocolo(string cUF)
        {
            return "1" + (cUF ?? "91").PadLeft(2, '0') + DateTime.Now.ToString("yy") + this.Numero(10);
        }
    }
}
