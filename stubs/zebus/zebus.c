/*
 * Stand-in for the native message bus library "DotNetZebusFE.dll", which can't be had here.
 * It is not the real bus: it serves only the entry points that ZeBus_PInvoke.cs imports, over
 * TCP on this machine (COMM_CHANNEL 1), with no other channel, compression, fragmentation or
 * persistence. A message travels as a 4-byte little-endian length, then its bytes.
 * Built by `make` into DotNetZebusFE.dll.so, the file name .NET on Linux probes for it.
 */
#include <arpa/inet.h>
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

typedef int (*zcallback)(const char *data, unsigned len, void *handle);

/* Mirrors tagZMIR_ConfigData field for field: enums and Int32 as int, strings as char*. */
typedef struct {
    int commtype, channel, impl, concurrency, creation, scheduling;
    char *server, *source, *multicast;
    int port, dgram, compression, fragmentation, comprEnabled, packEnabled, unpackEnabled;
    int sendInterval, countThreshold, sizeThreshold, sendBuffer, receiveBuffer, keepAliveSize;
    int noDelayEnabled, noDelaySize, pipe, memory, readWriteImpl, writeType, readType;
    int clientNo, sequenceNo, queueComm, msgType, destination, queueAction, priority;
    char *queueName, *connectionName, *subscriberName, *messageDescriptor;
    int queueImpl;
    unsigned mod, result;
    int tcpQueued;
    unsigned backlog;
    int localPort, keepAlive, activityLog;
} zconfig;

typedef struct zmsg { int fd; unsigned len; char *data; struct zmsg *next; } zmsg;

struct zinst;
typedef struct zconn {
    int fd, open;
    char peer[64];
    struct zinst *inst;
    struct zconn *next;
} zconn;

typedef struct zinst {
    pthread_mutex_t mu;
    pthread_cond_t cv;
    int listenfd, readers, priority;
    pthread_t acceptor;
    zconn *conns;
    zmsg *pending;
    zcallback onRead, onWrite;
    unsigned mod, result, arrivals;
} zinst;

/* ---- INI file, read as IniFile.cs reads it ---- */

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Finds key in section (key NULL: whether the section exists); copies the value into out. */
static int ini_find(const char *file, const char *section, const char *key, char *out, size_t size)
{
    char buf[1024];
    int inSection = 0, found = 0;
    FILE *f = file ? fopen(file, "r") : NULL;
    if (!f || !section) { if (f) fclose(f); return 0; }
    while (!found && fgets(buf, sizeof buf, f)) {
        char *line = trim(buf), *eq = strchr(line, '=');
        size_t n = strlen(line);
        if (*line == ';') continue;
        if (*line == '[' && line[n - 1] == ']') {
            line[n - 1] = 0;
            inSection = strcasecmp(trim(line + 1), section) == 0;
            found = inSection && !key;
        } else if (inSection && key && eq && eq > line) {
            *eq = 0;
            if (strcasecmp(trim(line), key) == 0) {
                snprintf(out, size, "%s", trim(eq + 1));
                found = 1;
            }
        }
    }
    fclose(f);
    return found;
}

static long ini_long(const char *file, const char *section, const char *key, long def, long min, long max)
{
    char v[256], *end;
    long n;
    if (!ini_find(file, section, key, v, sizeof v) || !*v) return def;
    errno = 0;
    n = strtol(v, &end, 10);
    return (*end || errno || n < min || n > max) ? def : n;
}

static char *ini_string(const char *file, const char *section, const char *key, const char *def)
{
    char v[256];
    return strdup(ini_find(file, section, key, v, sizeof v) ? v : def);
}

/* ---- connections ---- */

static int send_all(int fd, const void *p, size_t n)
{
    while (n > 0) {
        ssize_t k = send(fd, p, n, MSG_NOSIGNAL);
        if (k <= 0) return -1;
        p = (const char *)p + k;
        n -= (size_t)k;
    }
    return 0;
}

static int recv_all(int fd, void *p, size_t n)
{
    while (n > 0) {
        ssize_t k = recv(fd, p, n, 0);
        if (k <= 0) return -1;
        p = (char *)p + k;
        n -= (size_t)k;
    }
    return 0;
}

/* Sends one message on an open connection; the caller holds inst->mu. */
static int send_message(zinst *in, zconn *c, const char *data, unsigned len)
{
    unsigned char head[4] = { len & 0xff, (len >> 8) & 0xff, (len >> 16) & 0xff, len >> 24 };
    if (send_all(c->fd, head, 4) || send_all(c->fd, data, len)) return -1;
    if (in->onWrite) in->onWrite(data, len, (void *)(intptr_t)c->fd);
    return 1;
}

static void *reader(void *arg)
{
    zconn *c = arg, **pp;
    zinst *in = c->inst;
    unsigned char head[4];
    while (recv_all(c->fd, head, 4) == 0) {
        unsigned len = head[0] | head[1] << 8 | head[2] << 16 | (unsigned)head[3] << 24;
        char *data = malloc(len + 1);
        if (!data || recv_all(c->fd, data, len)) { free(data); break; }
        data[len] = 0;
        pthread_mutex_lock(&in->mu);
        unsigned n = in->arrivals++;
        int keep = !in->mod || n % in->mod == in->result;
        zcallback cb = in->onRead;
        if (!keep) {
            free(data);
        } else if (!cb) {
            zmsg *m = calloc(1, sizeof *m), **tail = &in->pending;
            m->fd = c->fd; m->len = len; m->data = data;
            while (*tail) tail = &(*tail)->next;
            *tail = m;
            pthread_cond_broadcast(&in->cv);
        }
        pthread_mutex_unlock(&in->mu);
        if (keep && cb) {
            cb(data, len, (void *)(intptr_t)c->fd);
            free(data);
        }
    }
    /* The connection is dropped: unlinked, closed and freed. */
    pthread_mutex_lock(&in->mu);
    for (pp = &in->conns; *pp; pp = &(*pp)->next)
        if (*pp == c) { *pp = c->next; break; }
    close(c->fd);
    free(c);
    in->readers--;
    pthread_cond_broadcast(&in->cv);
    pthread_mutex_unlock(&in->mu);
    return NULL;
}

static void add_connection(zinst *in, int fd)
{
    zconn *c = calloc(1, sizeof *c);
    struct sockaddr_in a = { 0 };
    socklen_t alen = sizeof a;
    char ip[INET_ADDRSTRLEN] = "";
    pthread_t t;
    if (getpeername(fd, (struct sockaddr *)&a, &alen) == 0)
        inet_ntop(AF_INET, &a.sin_addr, ip, sizeof ip);
    snprintf(c->peer, sizeof c->peer, "%s:%d", ip, ntohs(a.sin_port));
    c->fd = fd; c->open = 1; c->inst = in;
    pthread_mutex_lock(&in->mu);
    c->next = in->conns;
    in->conns = c;
    in->readers++;
    pthread_create(&t, NULL, reader, c);
    pthread_detach(t);
    pthread_mutex_unlock(&in->mu);
}

static void *acceptor(void *arg)
{
    zinst *in = arg;
    int fd;
    while ((fd = accept(in->listenfd, NULL, NULL)) >= 0 || errno == EINTR || errno == ECONNABORTED)
        if (fd >= 0) add_connection(in, fd);
    return NULL;
}

/* The open connection with that handle; a zero handle is a client's own connection. */
static zconn *find_connection(zinst *in, intptr_t handle)
{
    zconn *c;
    for (c = in->conns; c; c = c->next)
        if (c->open && (c->fd == handle || (handle == 0 && in->listenfd < 0))) return c;
    return NULL;
}

/* ---- instances ---- */

static zinst *create(const zconfig *cfg, const char *multicast, zcallback cb, char *info)
{
    struct sockaddr_in a = { .sin_family = AF_INET, .sin_port = htons((uint16_t)cfg->port) };
    int fd, one = 1;
    pthread_mutexattr_t attr;
    zinst *in;
    if (cfg->channel != 1 || (cfg->commtype != 1 && cfg->commtype != 2) || !cfg->server
        || inet_pton(AF_INET, strcmp(cfg->server, "localhost") ? cfg->server : "127.0.0.1", &a.sin_addr) != 1
        || (fd = socket(AF_INET, SOCK_STREAM, 0)) < 0)
        return NULL;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (cfg->commtype == 2 ? bind(fd, (struct sockaddr *)&a, sizeof a) || listen(fd, (int)cfg->backlog)
                           : connect(fd, (struct sockaddr *)&a, sizeof a)) {
        close(fd);
        return NULL;
    }
    in = calloc(1, sizeof *in);
    pthread_mutexattr_init(&attr);
    /* Recursive, so a write callback may write again on the same instance. */
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&in->mu, &attr);
    pthread_cond_init(&in->cv, NULL);
    in->onRead = cb;
    in->priority = cfg->priority;
    in->mod = cfg->mod;
    in->result = cfg->result;
    in->listenfd = -1;
    if (cfg->commtype == 2) {
        in->listenfd = fd;
        pthread_create(&in->acceptor, NULL, acceptor, in);
    } else {
        add_connection(in, fd);
    }
    if (info)
        snprintf(info, 2048, "%s TCP %s:%d MULTICAST %s PRIORITY %d MOD %u RESULT %u",
                 cfg->commtype == 2 ? "SERVER" : "CLIENT", cfg->server, cfg->port,
                 multicast ? multicast : "", cfg->priority, cfg->mod, cfg->result);
    return in;
}

void *createZebusInstace(const char *file, const char *section, zcallback cb, char *info, int purge,
                         const char *mcSection)
{
    zconfig cfg = { 0 };
    char mc[256];
    zinst *in;
    (void)purge; /* a new instance has nothing to purge */
    if (!ini_find(file, section, NULL, NULL, 0)) return NULL;
    if (mcSection && !ini_find(file, mcSection, NULL, NULL, 0)) return NULL;
    cfg.commtype = (int)ini_long(file, section, "COMM_TYPE", 1, -32768, 32767);
    cfg.channel = (int)ini_long(file, section, "COMM_CHANNEL", 1, -32768, 32767);
    cfg.port = (int)ini_long(file, section, "PORT", 0, INT32_MIN, INT32_MAX);
    cfg.priority = (int)ini_long(file, section, "MSG_PRIORITY", 3, -32768, 32767);
    cfg.mod = (unsigned)ini_long(file, section, "MOD", 1, INT32_MIN, INT32_MAX);
    cfg.result = (unsigned)ini_long(file, section, "RESULT", 0, INT32_MIN, INT32_MAX);
    cfg.backlog = (unsigned)ini_long(file, section, "NO_OF_CONNECTIONS", 10, INT32_MIN, INT32_MAX);
    cfg.server = ini_string(file, section, "SERVER_ADD", "localhost");
    cfg.multicast = ini_string(file, section, "MULTICAST_ADD", "239.239.1.2");
    if (mcSection && ini_find(file, mcSection, "MULTICAST_ADD", mc, sizeof mc)) {
        free(cfg.multicast);
        cfg.multicast = strdup(mc);
    }
    in = create(&cfg, cfg.multicast, cb, info);
    free(cfg.server);
    free(cfg.multicast);
    return in;
}

void *createZebusInstaceUsingStruct(zconfig cfg, zcallback cb, char *info, int purge)
{
    (void)purge;
    return create(&cfg, cfg.multicast, cb, info);
}

int PurgeQueue(zinst *in);

int disconnect(zinst *in)
{
    zconn *c;
    if (in->listenfd >= 0) {
        shutdown(in->listenfd, SHUT_RDWR);
        pthread_join(in->acceptor, NULL);
        close(in->listenfd);
    }
    pthread_mutex_lock(&in->mu);
    for (c = in->conns; c; c = c->next) shutdown(c->fd, SHUT_RDWR);
    while (in->readers > 0) pthread_cond_wait(&in->cv, &in->mu);
    pthread_mutex_unlock(&in->mu);
    PurgeQueue(in);
    pthread_mutex_destroy(&in->mu);
    pthread_cond_destroy(&in->cv);
    free(in);
    return 1;
}

int setAsynchRead(zinst *in, zcallback fp, int subscribe)
{
    pthread_mutex_lock(&in->mu);
    in->onRead = subscribe ? fp : NULL;
    pthread_mutex_unlock(&in->mu);
    return 1;
}

int setAsynchWrite(zinst *in, zcallback fp, int subscribe)
{
    pthread_mutex_lock(&in->mu);
    in->onWrite = subscribe ? fp : NULL;
    pthread_mutex_unlock(&in->mu);
    return 1;
}

int readWithHandle(zinst *in, char *buffer, intptr_t handle)
{
    struct timeval now;
    struct timespec until;
    zmsg **pp, *m = NULL;
    int len = 0;
    gettimeofday(&now, NULL);
    until.tv_sec = now.tv_sec + 5;
    until.tv_nsec = now.tv_usec * 1000L;
    pthread_mutex_lock(&in->mu);
    do {
        for (pp = &in->pending; *pp; pp = &(*pp)->next)
            if (handle == 0 || (*pp)->fd == handle) { m = *pp; *pp = m->next; break; }
    } while (!m && pthread_cond_timedwait(&in->cv, &in->mu, &until) != ETIMEDOUT);
    pthread_mutex_unlock(&in->mu);
    if (m) {
        memcpy(buffer, m->data, m->len);
        len = (int)m->len;
        free(m->data);
        free(m);
    }
    return len;
}

int writeWithHandle(zinst *in, const char *buffer, unsigned len, intptr_t handle)
{
    int r = 0;
    zconn *c;
    pthread_mutex_lock(&in->mu);
    if ((c = find_connection(in, handle))) r = send_message(in, c, buffer, len);
    pthread_mutex_unlock(&in->mu);
    return r;
}

int writeUnicast(zinst *in, const char *buffer, unsigned len, const char *address)
{
    int r = 0;
    zconn *c;
    pthread_mutex_lock(&in->mu);
    for (c = in->conns; c && !r; c = c->next)
        if (c->open && address && strcmp(c->peer, address) == 0) r = send_message(in, c, buffer, len);
    pthread_mutex_unlock(&in->mu);
    return r;
}

int writeAll(zinst *in, const char *buffer, unsigned len)
{
    int n = 0;
    zconn *c;
    pthread_mutex_lock(&in->mu);
    for (c = in->conns; c; c = c->next)
        if (c->open && send_message(in, c, buffer, len) == 1) n++;
    pthread_mutex_unlock(&in->mu);
    return n;
}

int closeConnection(zinst *in, intptr_t handle)
{
    int r = 0;
    zconn *c;
    pthread_mutex_lock(&in->mu);
    for (c = in->conns; c && !r; c = c->next)
        if (c->open && c->fd == handle) {
            c->open = 0;
            shutdown(c->fd, SHUT_RDWR);
            r = 1;
        }
    pthread_mutex_unlock(&in->mu);
    return r;
}

int closeSocket(intptr_t handle)
{
    return shutdown((int)handle, SHUT_RDWR) == 0 ? 1 : -1;
}

/* ---- the pending list of messages received while async read is off ---- */

int PurgeQueue(zinst *in)
{
    int n = 0;
    zmsg *m;
    pthread_mutex_lock(&in->mu);
    while ((m = in->pending)) { in->pending = m->next; free(m->data); free(m); n++; }
    pthread_mutex_unlock(&in->mu);
    return n;
}

int MoveNext(zinst *in)
{
    zmsg *m;
    pthread_mutex_lock(&in->mu);
    if ((m = in->pending)) { in->pending = m->next; free(m->data); free(m); }
    pthread_mutex_unlock(&in->mu);
    return m != NULL;
}

int RemoveMessage(zinst *in, const char *hop, const char *unit, int fork)
{
    char prefix[512];
    int n = 0;
    zmsg **pp, *m;
    snprintf(prefix, sizeof prefix, "%s|%s|%d", hop ? hop : "", unit ? unit : "", fork);
    pthread_mutex_lock(&in->mu);
    for (pp = &in->pending; (m = *pp);)
        if (strncmp(m->data, prefix, strlen(prefix)) == 0) { *pp = m->next; free(m->data); free(m); n++; }
        else pp = &m->next;
    pthread_mutex_unlock(&in->mu);
    return n;
}

int SetPriority(zinst *in, int priority)
{
    int previous;
    pthread_mutex_lock(&in->mu);
    previous = in->priority;
    in->priority = priority;
    pthread_mutex_unlock(&in->mu);
    return previous;
}

int Restart(zinst *in, unsigned mod, unsigned result)
{
    if (mod == 0) return -1;
    pthread_mutex_lock(&in->mu);
    in->mod = mod;
    in->result = result;
    in->arrivals = 0;
    pthread_mutex_unlock(&in->mu);
    return 1;
}

int ReadFromConfigeFile(const char *file, const char *section, const char *key, char *value)
{
    char v[256] = "";
    ini_find(file, section, key, v, sizeof v);
    strcpy(value, v);
    return (int)strlen(v);
}
