/*
 * Substituto (stand-in) do equipamento SAT CF-e e das bibliotecas dos seus fabricantes (Dimep dllsat.dll,
 * Bematech BemaSAT.dll), que não existem nesta máquina. É uma biblioteca nativa que exporta as funções que
 * os DllImport de 007 (src/Dimep/CFeDllImport*Abstrata.cs) declaram, com as mesmas assinaturas, e responde no
 * leiaute da Especificação Técnica de Requisitos do SAT (campos separados por '|': sessão, código, mensagem...).
 * O Mono a carrega no lugar das duas bibliotecas pelo dllmap de APP.Framework.XMLLibrary.dll.config.
 *
 * Cada resposta é calculada do que recebeu e da memória do equipamento, um arquivo de texto (a variável de
 * ambiente SATSUBSTITUTO_MEMORIA, ou satsubstituto.memoria ao lado da biblioteca): ativado ou não, código de
 * ativação, CNPJ e UF do contribuinte, bloqueio, assinatura do AC, número do último CF-e, a última venda e as
 * últimas sessões com as suas respostas. Sem arquivo, o equipamento é novo (não ativado); o que acompanha o
 * programa (satsubstituto.memoria) foi ativado para a empresa de exemplo com o código 12345678.
 *
 * Das regras do SAT confere: ativação, código de ativação, bloqueio pelo contribuinte, emitente da venda igual
 * ao contribuinte do equipamento (regra 1203), quantidade e valor unitário dos itens (1464, 1465), cancelamento
 * só da última venda (1412) e em até 30 minutos (1210), CNPJ na ativação, formato da assinatura do AC e o CNPJ
 * do emitente nela. A recusa por uma regra de conteúdo traz o código da regra em CCCC e em cod e o seu texto em
 * mensagemSEFAZ. Não assina nada: assinaturaQRCODE leva em base64 os dados do QR Code.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define SERIE "900000001"
#define SESSOES 20

typedef struct {
    int ativado, cuf, bloqueado, numero, cancelada, porta, nsessoes;
    long hora;
    char codigo[64], cnpj[16], assinatura[400], ultima[48], total[24], destino[16];
    char *resposta[SESSOES];
} Memoria;

typedef struct { char *s; size_t n; } Texto;
typedef struct { const char *ini, *fim, *conteudo, *fimConteudo; } Elemento;

static char *saida;

static void poe(Texto *t, const char *formato, ...)
{
    va_list a, b;
    va_start(a, formato);
    va_copy(b, a);
    int n = vsnprintf(NULL, 0, formato, a);
    t->s = realloc(t->s, t->n + n + 1);
    vsnprintf(t->s + t->n, n + 1, formato, b);
    t->n += n;
    va_end(a);
    va_end(b);
}

static const char *arquivo(void)
{
    static char caminho[4096];
    const char *variavel = getenv("SATSUBSTITUTO_MEMORIA");
    Dl_info info;
    if (variavel && *variavel)
        return variavel;
    if (!dladdr((void *)arquivo, &info) || !info.dli_fname || strlen(info.dli_fname) > sizeof caminho - 32)
        return "satsubstituto.memoria";
    strcpy(caminho, info.dli_fname);
    strcpy(strrchr(caminho, '/') ? strrchr(caminho, '/') + 1 : caminho, "satsubstituto.memoria");
    return caminho;
}

static void copia(char *destino, const char *origem, size_t tamanho)
{
    snprintf(destino, tamanho, "%s", origem ? origem : "");
}

static void le(Memoria *m)
{
    char *linha = NULL, *valor;
    size_t tamanho = 0;
    ssize_t n;
    FILE *f = fopen(arquivo(), "r");
    memset(m, 0, sizeof *m);
    while (f && (n = getline(&linha, &tamanho, f)) > 0) {
        if (linha[n - 1] == '\n')
            linha[n - 1] = 0;
        if (!(valor = strchr(linha, '=')))
            continue;
        *valor++ = 0;
        if (!strcmp(linha, "ativado")) m->ativado = atoi(valor);
        else if (!strcmp(linha, "codigo")) copia(m->codigo, valor, sizeof m->codigo);
        else if (!strcmp(linha, "cnpj")) copia(m->cnpj, valor, sizeof m->cnpj);
        else if (!strcmp(linha, "cuf")) m->cuf = atoi(valor);
        else if (!strcmp(linha, "bloqueado")) m->bloqueado = atoi(valor);
        else if (!strcmp(linha, "assinatura")) copia(m->assinatura, valor, sizeof m->assinatura);
        else if (!strcmp(linha, "numero")) m->numero = atoi(valor);
        else if (!strcmp(linha, "ultima")) copia(m->ultima, valor, sizeof m->ultima);
        else if (!strcmp(linha, "hora")) m->hora = atol(valor);
        else if (!strcmp(linha, "total")) copia(m->total, valor, sizeof m->total);
        else if (!strcmp(linha, "destino")) copia(m->destino, valor, sizeof m->destino);
        else if (!strcmp(linha, "cancelada")) m->cancelada = atoi(valor);
        else if (!strcmp(linha, "porta")) m->porta = atoi(valor);
        else if (!strcmp(linha, "sessao") && m->nsessoes < SESSOES) m->resposta[m->nsessoes++] = strdup(valor);
    }
    free(linha);
    if (f)
        fclose(f);
}

/* Guarda a resposta como a da sessão (se guarda), grava a memória e devolve a resposta. */
static char *conclui(Memoria *m, Texto *t, int guarda)
{
    FILE *f = fopen(arquivo(), "w");
    if (guarda && m->nsessoes == SESSOES) {
        free(m->resposta[0]);
        memmove(m->resposta, m->resposta + 1, (SESSOES - 1) * sizeof(char *));
        m->nsessoes--;
    }
    if (guarda)
        m->resposta[m->nsessoes++] = strdup(t->s);
    if (f) {
        fprintf(f, "ativado=%d\ncodigo=%s\ncnpj=%s\ncuf=%d\nbloqueado=%d\nassinatura=%s\nnumero=%d\nultima=%s\n"
                   "hora=%ld\ntotal=%s\ndestino=%s\ncancelada=%d\nporta=%d\n", m->ativado, m->codigo, m->cnpj, m->cuf,
                m->bloqueado, m->assinatura, m->numero, m->ultima, m->hora, m->total, m->destino, m->cancelada, m->porta);
        for (int i = 0; i < m->nsessoes; i++)
            fprintf(f, "sessao=%s\n", m->resposta[i]);
        fclose(f);
    }
    for (int i = 0; i < m->nsessoes; i++)
        free(m->resposta[i]);
    free(saida);
    saida = t->s;
    return saida;
}

/* Resposta padrão (sessão|EEEEE|mensagem|cod|mensagemSEFAZ), guardada como a da sessão. */
static char *padrao(Memoria *m, int sessao, int codigo, const char *mensagem)
{
    Texto t = {0};
    poe(&t, "%d|%05d|%s||", sessao, codigo, mensagem);
    return conclui(m, &t, 1);
}

static int confere(Memoria *m, const char *codigo)
{
    return m->ativado && codigo && !strcmp(codigo, m->codigo);
}

/* O elemento <tag> (ou <tag/>) entre de e ate. */
static int acha(const char *de, const char *ate, const char *tag, Elemento *e)
{
    size_t n = strlen(tag);
    for (const char *p = de; (p = strchr(p, '<')) && p < ate; p++) {
        if (strncmp(p + 1, tag, n) || !strchr(" />", p[1 + n]))
            continue;
        const char *fecha = strchr(p, '>');
        if (!fecha || fecha >= ate)
            return 0;
        e->ini = p;
        e->conteudo = fecha + 1;
        if (fecha[-1] == '/') {
            e->fimConteudo = e->fim = fecha + 1;
            e->conteudo = fecha + 1;
            return 1;
        }
        char final[80];
        snprintf(final, sizeof final, "</%s>", tag);
        const char *q = strstr(fecha, final);
        if (!q || q >= ate)
            return 0;
        e->fimConteudo = q;
        e->fim = q + strlen(final);
        return 1;
    }
    return 0;
}

static void valor(const char *de, const char *ate, const char *tag, char *destino, size_t tamanho)
{
    Elemento e;
    *destino = 0;
    if (acha(de, ate, tag, &e))
        snprintf(destino, tamanho, "%.*s", (int)(e.fimConteudo - e.conteudo), e.conteudo);
}

/* Número decimal com ponto em unidades de 10^-casas (sem depender da localidade). */
static long long decimal(const char *s, int casas)
{
    long long v = 0;
    int sinal = *s == '-' ? -1 : 1, depois = -1;
    for (s += sinal < 0; *s && (depois < casas); s++) {
        if (*s == '.') { depois = 0; continue; }
        if (*s < '0' || *s > '9') break;
        v = v * 10 + (*s - '0');
        if (depois >= 0) depois++;
    }
    for (depois = depois < 0 ? 0 : depois; depois < casas; depois++)
        v *= 10;
    return sinal * v;
}

static int dv11(const char *d, int n)
{
    int soma = 0;
    for (int i = n - 1, peso = 2; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
        soma += (d[i] - '0') * peso;
    return soma % 11 < 2 ? 0 : 11 - soma % 11;
}

static int cnpj_valido(const char *c)
{
    if (!c || strlen(c) != 14 || strspn(c, "0123456789") != 14)
        return 0;
    return dv11(c, 12) == c[12] - '0' && dv11(c, 13) == c[13] - '0';
}

static void base64(Texto *t, const char *s, size_t n)
{
    static const char b[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    const unsigned char *u = (const unsigned char *)s;
    for (size_t i = 0; i < n; i += 3) {
        unsigned v = u[i] << 16 | (i + 1 < n ? u[i + 1] << 8 : 0) | (i + 2 < n ? u[i + 2] : 0);
        poe(t, "%c%c%c%c", b[v >> 18], b[v >> 12 & 63], i + 1 < n ? b[v >> 6 & 63] : '=', i + 2 < n ? b[v & 63] : '=');
    }
}

static void hora(long t, const char *formato, char *destino, size_t tamanho)
{
    time_t tt = t;
    struct tm tm;
    localtime_r(&tt, &tm);
    strftime(destino, tamanho, formato, &tm);
}

/* Chave de acesso (44 dígitos) e cabeçalho <ide> do CF-e de número numero, feitos na hora t. */
static void ide(Memoria *m, int numero, int sessao, long t, char *chave, Texto *xml)
{
    char aamm[8], dEmi[16], hEmi[16];
    hora(t, "%y%m", aamm, sizeof aamm);
    hora(t, "%Y%m%d", dEmi, sizeof dEmi);
    hora(t, "%H%M%S", hEmi, sizeof hEmi);
    snprintf(chave, 48, "%02d%.4s%.14s59%s%06u%06u0", m->cuf % 100, aamm, m->cnpj, SERIE, (unsigned)numero % 1000000, (unsigned)sessao % 1000000);
    chave[43] = '0' + dv11(chave, 43);
    poe(xml, "<ide><cUF>%02d</cUF><cNF>%06u</cNF><mod>59</mod><nserieSAT>%s</nserieSAT><nCFe>%06u</nCFe><dEmi>%s</dEmi>"
             "<hEmi>%s</hEmi><cDV>%c</cDV><tpAmb>2</tpAmb>", m->cuf, (unsigned)sessao % 1000000, SERIE, (unsigned)numero % 1000000, dEmi, hEmi, chave[43]);
}

static void centavos(long long c, char *destino, size_t tamanho)
{
    snprintf(destino, tamanho, "%s%lld.%02lld", c < 0 ? "-" : "", (c < 0 ? -c : c) / 100, (c < 0 ? -c : c) % 100);
}

/* Confere a venda e monta o CF-e (chave, número, itens e total); devolve 0 ou o código da regra que a recusa. */
static int cfe(Memoria *m, const char *dados, int numero, int sessao, long t, Texto *xml, char *chave, char *total, char *destino)
{
    Elemento inf, e, item, tot;
    char cnpj[32], v[64], versao[16] = "0.07";
    long long soma = 0;
    const char *fim = dados + strlen(dados), *p, *corpo;
    if (!acha(dados, fim, "infCFe", &inf))
        return 1999;
    if ((p = strstr(inf.ini, "versaoDadosEnt=\"")) && p < inf.conteudo)
        sscanf(p + 16, "%15[^\"]", versao);
    *cnpj = 0;
    if (acha(inf.conteudo, inf.fimConteudo, "emit", &e))
        valor(e.conteudo, e.fimConteudo, "CNPJ", cnpj, sizeof cnpj);
    if (strcmp(cnpj, m->cnpj))
        return 1203;
    for (p = inf.conteudo; acha(p, inf.fimConteudo, "det", &item); p = item.fim) {
        valor(item.conteudo, item.fimConteudo, "qCom", v, sizeof v);
        long long q = decimal(v, 4);
        valor(item.conteudo, item.fimConteudo, "vUnCom", v, sizeof v);
        long long u = decimal(v, 2);
        if (q <= 0 || u <= 0)
            return q <= 0 ? 1464 : 1465;
        soma += (q * u + 5000) / 10000;
        valor(item.conteudo, item.fimConteudo, "vDesc", v, sizeof v);
        soma -= decimal(v, 2);
        valor(item.conteudo, item.fimConteudo, "vOutro", v, sizeof v);
        soma += decimal(v, 2);
    }
    int temTotal = acha(inf.conteudo, inf.fimConteudo, "total", &tot);
    if (temTotal) {
        valor(tot.conteudo, tot.fimConteudo, "vDescSubtot", v, sizeof v);
        soma -= decimal(v, 2);
        valor(tot.conteudo, tot.fimConteudo, "vAcresSubtot", v, sizeof v);
        soma += decimal(v, 2);
    }
    centavos(soma, total, 24);
    *destino = 0;
    if (acha(inf.conteudo, inf.fimConteudo, "dest", &e)) {
        valor(e.conteudo, e.fimConteudo, "CNPJ", destino, 16);
        if (!*destino)
            valor(e.conteudo, e.fimConteudo, "CPF", destino, 16);
    }
    Texto cabecalho = {0};
    ide(m, numero, sessao, t, chave, &cabecalho);
    int temIde = acha(inf.conteudo, inf.fimConteudo, "ide", &e);
    corpo = temIde ? e.fim : inf.conteudo;
    poe(xml, "<CFe><infCFe Id=\"CFe%s\" versao=\"0.07\" versaoDadosEnt=\"%s\" versaoSB=\"010000\">%s%.*s</ide>", chave, versao,
        cabecalho.s, temIde ? (int)(e.fimConteudo - e.conteudo) : 0, temIde ? e.conteudo : "");
    free(cabecalho.s);
    if (temTotal && tot.ini >= corpo)
        poe(xml, "%.*s<total><vCFe>%s</vCFe>%.*s</total>%.*s", (int)(tot.ini - corpo), corpo, total,
            (int)(tot.fimConteudo - tot.conteudo), tot.conteudo, (int)(inf.fimConteudo - tot.fim), tot.fim);
    else
        poe(xml, "%.*s<total><vCFe>%s</vCFe></total>", (int)(inf.fimConteudo - corpo), corpo, total);
    poe(xml, "</infCFe></CFe>");
    return 0;
}

static const char *regra(int codigo)
{
    switch (codigo) {
    case 1203: return "Rejeição: Emitente não autorizado para uso do SAT";
    case 1464: return "Rejeição: Quantidade Comercial do item (N) inválido";
    case 1465: return "Rejeição: Valor Unitário do item (N) inválido";
    case 1412: return "Rejeição: CFe de cancelamento não corresponde ao CFe anteriormente gerado";
    case 1210: return "Rejeição: Intervalo de tempo entre o CF-e-SAT emitido e a emissão do respectivo CF-e-SAT de cancelamento é maior que 30 (trinta) minutos";
    default: return "Rejeição: Erro não catalogado";
    }
}

/* Recusa de venda ou de cancelamento (sessão|EEEEE|CCCC|mensagem|cod|mensagemSEFAZ); a de uma regra de conteúdo
   traz o código da regra em CCCC e em cod e o seu texto em mensagemSEFAZ. */
static char *recusa(Memoria *m, int sessao, int codigo, int rejeicao, const char *mensagem)
{
    Texto t = {0};
    if (rejeicao)
        poe(&t, "%d|%05d|%04d|%s|%04d|%s", sessao, codigo, rejeicao, mensagem, rejeicao, regra(rejeicao));
    else
        poe(&t, "%d|%05d|0000|%s||", sessao, codigo, mensagem);
    return conclui(m, &t, 1);
}

/* Resposta de venda, teste ou cancelamento emitido: ...|arquivo base64|timeStamp|chave|total|CPF/CNPJ|QR Code. */
static void emitido(Texto *t, Texto *xml, long agora, const char *chave, const char *total, const char *destino)
{
    char ts[16];
    Texto qr = {0};
    hora(agora, "%Y%m%d%H%M%S", ts, sizeof ts);
    base64(t, xml->s, xml->n);
    poe(t, "|%s|CFe%s|%s|%s|", ts, chave, total, destino);
    poe(&qr, "%s|%s|%s|%s", chave, ts, total, destino);
    base64(t, qr.s, qr.n);
    free(qr.s);
    free(xml->s);
}

char *EnviarDadosVenda(int sessao, const char *codigo, const char *dados)
{
    Memoria m;
    Texto t = {0}, xml = {0};
    char chave[48], total[24], destino[16];
    long agora = time(NULL);
    int rejeicao;
    le(&m);
    if (!m.ativado)
        return recusa(&m, sessao, 6002, 0, "SAT ainda não ativado.");
    if (!confere(&m, codigo))
        return recusa(&m, sessao, 6001, 0, "Código de ativação inválido.");
    if (m.bloqueado)
        return recusa(&m, sessao, 6006, 0, "SAT bloqueado pelo contribuinte.");
    if ((rejeicao = cfe(&m, dados ? dados : "", m.numero + 1, sessao, agora, &xml, chave, total, destino))) {
        free(xml.s);
        return recusa(&m, sessao, 6010, rejeicao, "Erro de validação do conteúdo.");
    }
    m.numero++;
    copia(m.ultima, chave, sizeof m.ultima);
    copia(m.total, total, sizeof m.total);
    copia(m.destino, destino, sizeof m.destino);
    m.hora = agora;
    m.cancelada = 0;
    poe(&t, "%d|06000|0000|Emitido com sucesso + conteúdo notas.|||", sessao);
    emitido(&t, &xml, agora, chave, total, destino);
    return conclui(&m, &t, 1);
}

char *CancelarUltimaVenda(int sessao, const char *codigo, const char *chave, const char *dados)
{
    Memoria m;
    Texto t = {0}, xml = {0};
    char nova[48], dEmi[16], hEmi[16];
    long agora = time(NULL);
    Elemento e;
    le(&m);
    if (!confere(&m, codigo))
        return recusa(&m, sessao, 7001, 0, "Código de ativação inválido.");
    if (m.bloqueado)
        return recusa(&m, sessao, 7003, 0, "SAT bloqueado pelo contribuinte.");
    if (!*m.ultima || m.cancelada || !chave || strncmp(chave, "CFe", 3) || strcmp(chave + 3, m.ultima))
        return recusa(&m, sessao, 7007, 1412, "Erro de validação do conteúdo.");
    if (agora - m.hora > 30 * 60)
        return recusa(&m, sessao, 7007, 1210, "Erro de validação do conteúdo.");
    hora(m.hora, "%Y%m%d", dEmi, sizeof dEmi);
    hora(m.hora, "%H%M%S", hEmi, sizeof hEmi);
    Texto cabecalho = {0};
    ide(&m, m.numero + 1, sessao, agora, nova, &cabecalho);
    poe(&xml, "<CFeCanc><infCFe Id=\"CFe%s\" chCanc=\"%s\" versao=\"0.07\"><dEmi>%s</dEmi><hEmi>%s</hEmi>", nova, chave, dEmi, hEmi);
    const char *fim = dados ? dados + strlen(dados) : NULL;
    int temIde = fim && acha(dados, fim, "ide", &e);
    poe(&xml, "%s%.*s</ide><emit><CNPJ>%s</CNPJ></emit><dest>", cabecalho.s, temIde ? (int)(e.fimConteudo - e.conteudo) : 0,
        temIde ? e.conteudo : "", m.cnpj);
    free(cabecalho.s);
    const char *documento = strlen(m.destino) == 14 ? "CNPJ" : "CPF";
    if (*m.destino)
        poe(&xml, "<%s>%s</%s>", documento, m.destino, documento);
    poe(&xml, "</dest><total><vCFe>%s</vCFe></total></infCFe></CFeCanc>", m.total);
    m.numero++;
    m.cancelada = 1;
    poe(&t, "%d|07000|0000|Cupom cancelado com sucesso + conteúdo CF-e-SAT cancelado.|||", sessao);
    emitido(&t, &xml, agora, nova, m.total, m.destino);
    return conclui(&m, &t, 1);
}

char *TesteFimAFim(int sessao, const char *codigo, const char *dados)
{
    Memoria m;
    Texto t = {0}, xml = {0};
    char chave[48], total[24], destino[16], ts[16];
    long agora = time(NULL);
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, m.ativado ? 9001 : 9002, m.ativado ? "Código de ativação inválido." : "SAT ainda não ativado.");
    if (cfe(&m, dados ? dados : "", 0, sessao, agora, &xml, chave, total, destino)) {
        free(xml.s);
        return padrao(&m, sessao, 9099, "Erro desconhecido.");
    }
    hora(agora, "%Y%m%d%H%M%S", ts, sizeof ts);
    poe(&t, "%d|09000|Emitido com sucesso.|||", sessao);
    base64(&t, xml.s, xml.n);
    poe(&t, "|%s|0|CFe%s", ts, chave);
    free(xml.s);
    return conclui(&m, &t, 1);
}

char *ConsultarSAT(int sessao)
{
    Memoria m;
    le(&m);
    return padrao(&m, sessao, 8000, "SAT em operação.");
}

char *ConsultarNumeroSessao(int sessao, const char *codigo, int consultada)
{
    Memoria m;
    Texto t = {0};
    le(&m);
    if (!confere(&m, codigo))
        poe(&t, "%d|%s||", sessao, m.ativado ? "11001|Código de ativação inválido." : "11002|SAT ainda não ativado.");
    for (int i = m.nsessoes - 1; !t.s && i >= 0; i--)
        if (atoi(m.resposta[i]) == consultada)
            poe(&t, "%s", m.resposta[i]);
    if (!t.s)
        poe(&t, "%d|11003|Sessão não existe.||", sessao);
    return conclui(&m, &t, 0);
}

char *ConsultarStatusOperacional(int sessao, const char *codigo)
{
    Memoria m;
    Texto t = {0};
    char agora[16], ultima[16] = "";
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 10001, "Código de ativação inválido.");
    hora(time(NULL), "%Y%m%d%H%M%S", agora, sizeof agora);
    if (*m.ultima)
        hora(m.hora, "%Y%m%d%H%M%S", ultima, sizeof ultima);
    poe(&t, "%d|10000|Resposta com Sucesso.|||%s|DHCP|127.0.0.1|00:00:00:00:00:00|255.0.0.0|127.0.0.1|127.0.0.1|127.0.0.1|"
            "CONECTADO|ALTO|4 GB|%d KB|%s|01.00.00|00.07|%s%s|%s%s|%s%s|%s|||||%d", sessao, SERIE, m.numero * 4, agora,
        *m.ultima ? "CFe" : "", m.ultima, *m.ultima ? "CFe" : "", m.ultima, *m.ultima ? "CFe" : "", m.ultima, ultima,
        m.bloqueado ? 2 : 0);
    return conclui(&m, &t, 1);
}

char *AtivarSAT(int sessao, int subComando, const char *codigo, const char *cnpj, int cUF)
{
    Memoria m;
    Texto t = {0};
    le(&m);
    if (m.ativado)
        return padrao(&m, sessao, 4003, "SAT já ativado.");
    if (!cnpj_valido(cnpj) || cUF < 11 || cUF > 53)
        return padrao(&m, sessao, 4002, "SEFAZ não reconhece este SAT (CNPJ inválido).");
    if (subComando < 1 || subComando > 2 || !codigo || strlen(codigo) < 8 || strlen(codigo) > 32)
        return padrao(&m, sessao, 4099, "Erro desconhecido na ativação.");
    m.ativado = 1;
    m.cuf = cUF;
    copia(m.codigo, codigo, sizeof m.codigo);
    copia(m.cnpj, cnpj, sizeof m.cnpj);
    if (subComando == 1)
        return padrao(&m, sessao, 4000, "Ativado corretamente.");
    /* Certificado ICP-Brasil: o pedido (CSR) que o equipamento devolve em base64 nomeia o contribuinte e o SAT. */
    Texto pedido = {0};
    poe(&pedido, "CN=%s:%s, C=BR", cnpj, SERIE);
    poe(&t, "%d|04006|CSR ICP-BRASIL criado com sucesso.|||", sessao);
    base64(&t, pedido.s, pedido.n);
    free(pedido.s);
    return conclui(&m, &t, 1);
}

char *ComunicarCertificadoICPBRASIL(int sessao, const char *codigo, const char *certificado)
{
    Memoria m;
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 5001, "Código de ativação inválido.");
    if (!certificado || !*certificado)
        return padrao(&m, sessao, 5003, "Certificado inválido.");
    return padrao(&m, sessao, 5000, "Certificado transmitido com sucesso.");
}

char *TrocarCodigoDeAtivacao(int sessao, const char *codigo, int opcao, const char *novo, const char *confirmacao)
{
    Memoria m;
    le(&m);
    if (opcao == 2) /* o substituto não tem código de emergência */
        return padrao(&m, sessao, 18002, "Código de ativação de emergência Incorreto.");
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 18001, "Código de ativação inválido.");
    if (!novo || !confirmacao || strcmp(novo, confirmacao) || strlen(novo) < 8 || strlen(novo) > 32)
        return padrao(&m, sessao, 18099, "Erro desconhecido.");
    copia(m.codigo, novo, sizeof m.codigo);
    return padrao(&m, sessao, 18000, "Código de ativação alterado com sucesso.");
}

char *AssociarAssinatura(int sessao, const char *codigo, const char *cnpjValue, const char *assinatura)
{
    Memoria m;
    const char *b64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 13001, "Código de ativação inválido.");
    /* signAC: RSA de 2048 bits em base64 (344 caracteres, os dois últimos '='). */
    if (!assinatura || strlen(assinatura) != 344 || strspn(assinatura, b64) != 342 || strcmp(assinatura + 342, "=="))
        return padrao(&m, sessao, 13003, "Assinatura fora do padrão informado.");
    if (!cnpjValue || strlen(cnpjValue) != 28 || strcmp(cnpjValue + 14, m.cnpj))
        return padrao(&m, sessao, 13004, "CNPJ da Software House + CNPJ do emitente assinado no campo signAC difere do informado no campo CNPJvalue.");
    copia(m.assinatura, assinatura, sizeof m.assinatura);
    return padrao(&m, sessao, 13000, "Assinatura do AC Registrada.");
}

char *ConfigurarInterfaceDeRede(int sessao, const char *codigo, const char *dados)
{
    Memoria m;
    Elemento e;
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 12001, "Código de ativação inválido.");
    if (!dados || !acha(dados, dados + strlen(dados), "config", &e))
        return padrao(&m, sessao, 12002, "Dados fora do padrão a ser informado.");
    return padrao(&m, sessao, 12000, "Rede Configurada com Sucesso.");
}

char *AtualizarSoftwareSAT(int sessao, const char *codigo)
{
    Memoria m;
    le(&m);
    return confere(&m, codigo) ? padrao(&m, sessao, 14000, "Software Atualizado com Sucesso.")
                               : padrao(&m, sessao, 14001, "Código de ativação inválido.");
}

char *ExtrairLogs(int sessao, const char *codigo)
{
    Memoria m;
    Texto t = {0}, log = {0};
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 15001, "Código de ativação inválido.");
    /* O log: o começo (sessão|código|mensagem) de cada sessão guardada. */
    for (int i = 0; i < m.nsessoes; i++) {
        char *terceira = strchr(m.resposta[i], '|');
        terceira = terceira ? strchr(terceira + 1, '|') : NULL;
        terceira = terceira ? strchr(terceira + 1, '|') : NULL;
        poe(&log, "%.*s\n", terceira ? (int)(terceira - m.resposta[i]) : (int)strlen(m.resposta[i]), m.resposta[i]);
    }
    poe(&t, "%d|15000|Transferência completa.|||", sessao);
    base64(&t, log.s ? log.s : "", log.n);
    free(log.s);
    return conclui(&m, &t, 1);
}

char *BloquearSAT(int sessao, const char *codigo)
{
    Memoria m;
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 16001, "Código de ativação inválido.");
    if (m.bloqueado)
        return padrao(&m, sessao, 16002, "Equipamento SAT já está bloqueado.");
    m.bloqueado = 1;
    return padrao(&m, sessao, 16000, "Equipamento SAT bloqueado com sucesso.");
}

char *DesbloquearSAT(int sessao, const char *codigo)
{
    Memoria m;
    le(&m);
    if (!confere(&m, codigo))
        return padrao(&m, sessao, 17001, "Código de ativação inválido.");
    m.bloqueado = 0;
    return padrao(&m, sessao, 17000, "Equipamento SAT desbloqueado com sucesso.");
}

/* Porta serial: própria das bibliotecas dos fabricantes (fora da especificação), respondida em texto. */
char *AbreSerialSAT(int porta, int baud, int bits, int paridade, int parada)
{
    Memoria m;
    Texto t = {0};
    le(&m);
    m.porta = porta;
    poe(&t, "Porta COM%d aberta (%d,%d,%d,%d).", porta, baud, bits, paridade, parada);
    return conclui(&m, &t, 0);
}

char *CloseSerial(void)
{
    Memoria m;
    Texto t = {0};
    le(&m);
    if (m.porta)
        poe(&t, "Porta COM%d fechada.", m.porta);
    else
        poe(&t, "Nenhuma porta aberta.");
    m.porta = 0;
    return conclui(&m, &t, 0);
}
