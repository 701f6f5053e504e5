/*
 * libVSeries.so - a stand-in for the vendor's 4G fingerprint-reader library VSeries.dll.
 *
 * Written from this program's call sites (SecureAdminApi.Commands, Ralsalio4gCommand, Scanner4G,
 * ReaderLog, the BII_* structs), not from the vendor's code. It talks to no device and opens no
 * socket: each reader address (TCP ip+port, or COM port+device id) is one plain, hand-editable
 * text file under $VSERIES_STATE_DIR (default ./vseries), read at open, re-read when someone else
 * changed it, and written after each change. The format is described in the header that
 * save_state() writes at the top of every file.
 *
 * Build: gcc -shared -fPIC -O2 -o libVSeries.so vseries.c
 * Results: a negative int is an error code (see errs[]); BII_Get_Error_String_MT gives its text.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* Layouts as the C# structs marshal them (sequential, natural alignment, ANSI strings). */
typedef struct {
    uint32_t id, employee_id, password;
    uint8_t sensor_version, template_version, name[16], finger, admin_level, schedule,
        security_thresh, noise_level[18], corramb[3], reference_x, reference_y, ihcore[3],
        ivcore[3], temp_xoffset, temp_yoffset, index, inphase[0x157c];
} BII_Template;
typedef struct {
    uint32_t iTemplateId;
    uint8_t iIndex, cAdmin_level, cBinNumber, cDM_content, cDM_state, Name[20];
} BII_Template_Info_List;
typedef struct { int32_t date, month, year; } BII_Date;
typedef struct {
    uint32_t iTemplateId;
    int32_t iIndex;
    uint8_t cAdmin_level, cBinNumber, cDM_content, cDM_state, szName[16];
    uint32_t iUpdateExtendedInfo, iTemplateSize;
    int32_t iUserMode, iChkExpiryDate;
    uint8_t iBiometricType;
    BII_Date templateExpDate;
    uint32_t iDoorDuration;
    BII_Date dmStartDate, dmEndDate;
    uint8_t dm[100], smartCardUserMode, noBiometricData, bytreserved2[0x16];
} BII_Template_Info_List_Ext;
typedef struct {
    uint32_t id;
    uint8_t reserved_1, index;
    uint16_t year;
    uint8_t month, day, hour, min, sec, trans_code, flag_port, trans_log_data_1,
        trans_log_data_2, trans_log_data_3, reserved_2, status;
    char name[16];
    uint16_t duration, template_size;
    int16_t error_code;
    uint8_t sensor_type, unit_id, admin_level, rsz_3, rsz_4, rsz_5;
    char ta_msg[16];
} BII_Transaction_Log_Ex;
typedef struct { int16_t year; uint8_t month, day, hour, min, sec; } BII_DateTime_Struct;

_Static_assert(sizeof(BII_Template) == 5568 && offsetof(BII_Template, admin_level) == 31 &&
               offsetof(BII_Template, index) == 65 && offsetof(BII_Template, inphase) == 66, "tpl");
_Static_assert(sizeof(BII_Template_Info_List) == 32, "info");
_Static_assert(sizeof(BII_Template_Info_List_Ext) == 212 &&
               offsetof(BII_Template_Info_List_Ext, dm) == 88, "info ext");
_Static_assert(sizeof(BII_Transaction_Log_Ex) == 64 &&
               offsetof(BII_Transaction_Log_Ex, ta_msg) == 48, "log");
_Static_assert(sizeof(BII_DateTime_Struct) == 8, "datetime");

#define TPL_SIZE ((int)sizeof(BII_Template))
enum { E_PARAM = -2, E_HANDLE = -3, E_OPEN = -5, E_FILE = -6, E_WRITE = -7, E_NOTFOUND = -20,
       E_NOMEM = -21, E_ADMIN = -28 };
static const struct { int code; const char *text; } errs[] = {
    {E_PARAM, "Invalid parameter"},
    {E_HANDLE, "Invalid or closed unit handle"},
    {E_OPEN, "Cannot open the unit: bad address or state folder not usable"},
    {E_FILE, "The unit's state file cannot be read or has a malformed line"},
    {E_WRITE, "The unit's state file cannot be written"},
    {E_NOTFOUND, "Template not found"},
    {E_NOMEM, "Out of memory"},
    {E_ADMIN, "Template admin level mismatch"},
};

typedef struct { BII_Template t; } tpl_t;
typedef struct {
    tpl_t *tpl; int ntpl;                  /* sorted by (id, index) */
    BII_Transaction_Log_Ex *log; int nlog; /* oldest first */
    int ta_mode, job_costing;
    char password[64], clock_set[32], clock_set_host[32]; /* "YYYY-MM-DD HH:MM:SS" or "" */
} state_t;
typedef struct reader {
    struct reader *next;
    char path[PATH_MAX], addr[160];
    int baud;
    struct stat seen; /* the file as last read or written (a save makes a new inode) */
    state_t st;
} reader;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static reader *readers; /* open handles, so a stale or foreign handle is refused */

static void free_state(state_t *s) { free(s->tpl); free(s->log); memset(s, 0, sizeof *s); }

static int parse_num(const char *s, long long lo, long long hi, long long *v)
{
    char *e; const char *d = s + ((s[0] == '0' && (s[1] == 'x' || s[1] == 'X')) ? 2 : 0);
    errno = 0;
    long long x = strtoll(d, &e, d == s ? 10 : 16);
    if (e == d || *e || errno || x < lo || x > hi) return -1;
    *v = x;
    return 0;
}
/* Text values in name=/ta_msg= use %XX for spaces, '%', '=' and non-printable bytes. */
static void put_text(FILE *f, const char *key, const uint8_t *b, int n)
{
    fprintf(f, " %s=", key);
    for (int i = 0; i < n && b[i]; i++)
        if (b[i] <= ' ' || b[i] >= 0x7f || b[i] == '%' || b[i] == '=') fprintf(f, "%%%02X", b[i]);
        else fputc(b[i], f);
}
static int get_text(const char *s, uint8_t *out, int n) /* n includes room for a NUL if wanted */
{
    int k = 0; unsigned x;
    memset(out, 0, n);
    for (; *s; k++) {
        if (k == n) return -1;
        if (*s == '%') {
            if (!isxdigit((unsigned char)s[1]) || !isxdigit((unsigned char)s[2]) || sscanf(s + 1, "%2x", &x) != 1) return -1;
            out[k] = (uint8_t)x, s += 3;
        }
        else out[k] = (uint8_t)*s++;
    }
    return 0;
}

/* Numeric fields of a log line, by their C# names. */
enum { ALWAYS = 1, HEX = 2 }; /* how save_state writes the field: even when 0; as 0x.. */
#define LF(f, lo, hi, how) {#f, offsetof(BII_Transaction_Log_Ex, f), sizeof(((BII_Transaction_Log_Ex *)0)->f), lo, hi, how}
static const struct { const char *key; int off, size; long long lo, hi; int how; } logf_[] = {
    LF(id, 0, 0xffffffffLL, ALWAYS), LF(index, 0, 255, ALWAYS), LF(trans_code, 0, 255, ALWAYS | HEX), LF(status, 0, 255, ALWAYS),
    LF(flag_port, 0, 255, 0), LF(trans_log_data_1, 0, 255, 0), LF(trans_log_data_2, 0, 255, 0),
    LF(trans_log_data_3, 0, 255, 0), LF(reserved_1, 0, 255, 0), LF(reserved_2, 0, 255, 0),
    LF(duration, 0, 65535, 0), LF(template_size, 0, 65535, 0), LF(error_code, -32768, 32767, 0),
    LF(sensor_type, 0, 255, 0), LF(unit_id, 0, 255, 0), LF(admin_level, 0, 255, 0),
    LF(rsz_3, 0, 255, 0), LF(rsz_4, 0, 255, 0), LF(rsz_5, 0, 255, 0),
};
#define NLF ((int)(sizeof logf_ / sizeof logf_[0]))
static void set_field(void *p, int size, long long v)
{
    if (size == 1) *(uint8_t *)p = (uint8_t)v;
    else if (size == 2) { uint16_t x = (uint16_t)v; memcpy(p, &x, 2); }
    else { uint32_t x = (uint32_t)v; memcpy(p, &x, 4); }
}
static long long get_field(const void *p, int size, int is_signed)
{
    if (size == 1) return *(const uint8_t *)p;
    if (size == 2) { uint16_t x; memcpy(&x, p, 2); return is_signed ? (int16_t)x : x; }
    uint32_t x; memcpy(&x, p, 4); return x;
}

static int tpl_cmp(const BII_Template *a, uint32_t id, int index)
{
    return a->id != id ? (a->id < id ? -1 : 1) : a->index - index;
}
static int tpl_find(const state_t *s, uint32_t id, int index, int *pos) /* 1 if found */
{
    int i = 0;
    while (i < s->ntpl && tpl_cmp(&s->tpl[i].t, id, index) < 0) i++;
    *pos = i;
    return i < s->ntpl && tpl_cmp(&s->tpl[i].t, id, index) == 0;
}
static int tpl_put(state_t *s, BII_Template *t) /* insert or replace */
{
    int pos;
    size_t end = offsetof(BII_Template, inphase) + sizeof t->inphase;
    memset((char *)t + end, 0, sizeof *t - end); /* the 2 pad bytes: no field, may hold garbage */
    if (tpl_find(s, t->id, t->index, &pos)) { s->tpl[pos].t = *t; return 0; }
    tpl_t *n = realloc(s->tpl, (s->ntpl + 1) * sizeof *n);
    if (!n) return E_NOMEM;
    s->tpl = n;
    memmove(&n[pos + 1], &n[pos], (s->ntpl - pos) * sizeof *n);
    n[pos].t = *t;
    s->ntpl++;
    return 0;
}
static int trimmed_len(const BII_Template *t)
{
    const uint8_t *b = (const uint8_t *)t;
    int n = TPL_SIZE;
    while (n > 0 && !b[n - 1]) n--;
    return n;
}

/* "template id=.. index=.. admin_level=.. name=.. data=HEX": data first, the others override. */
static int parse_template(char **tok, int ntok, state_t *s)
{
    BII_Template t; memset(&t, 0, sizeof t);
    long long v;
    for (int i = 0; i < ntok; i++) {
        if (strncmp(tok[i], "data=", 5)) continue;
        const char *h = tok[i] + 5; size_t n = strlen(h);
        if (n % 2 || n / 2 > (size_t)TPL_SIZE) return -1;
        for (size_t k = 0; k < n; k += 2) {
            unsigned x;
            if (!isxdigit((unsigned char)h[k]) || !isxdigit((unsigned char)h[k + 1]) || sscanf(h + k, "%2x", &x) != 1) return -1;
            ((uint8_t *)&t)[k / 2] = (uint8_t)x;
        }
    }
    for (int i = 0; i < ntok; i++) {
        char *eq = strchr(tok[i], '=');
        if (!eq) return -1;
        *eq = 0; const char *k = tok[i], *val = eq + 1;
        int bad = 0;
        if (!strcmp(k, "id")) { if (!(bad = parse_num(val, 1, 0xffffffffLL, &v))) t.id = (uint32_t)v; }
        else if (!strcmp(k, "index")) { if (!(bad = parse_num(val, 0, 255, &v))) t.index = (uint8_t)v; }
        else if (!strcmp(k, "admin_level")) { if (!(bad = parse_num(val, 0, 255, &v))) t.admin_level = (uint8_t)v; }
        else if (!strcmp(k, "name")) bad = get_text(val, t.name, sizeof t.name);
        else bad = strcmp(k, "data") != 0;
        *eq = '=';
        if (bad) return -1;
    }
    return t.id ? tpl_put(s, &t) : -1;
}

/* "log id=.. index=.. date=YYYY-MM-DD time=HH:MM:SS trans_code=.. status=.. [field=value ...]" */
static int parse_log(char **tok, int ntok, state_t *s)
{
    BII_Transaction_Log_Ex e; memset(&e, 0, sizeof e);
    for (int i = 0; i < ntok; i++) {
        char *eq = strchr(tok[i], '=');
        if (!eq) return -1;
        *eq = 0; const char *k = tok[i], *val = eq + 1;
        int bad = 1, y, mo, d, h, mi, se, j;
        long long v;
        if (!strcmp(k, "date")) {
            if (sscanf(val, "%d-%d-%d", &y, &mo, &d) == 3 && y >= 0 && y < 65536 && mo >= 0 && mo < 256 && d >= 0 && d < 256)
                e.year = (uint16_t)y, e.month = (uint8_t)mo, e.day = (uint8_t)d, bad = 0;
        } else if (!strcmp(k, "time")) {
            if (sscanf(val, "%d:%d:%d", &h, &mi, &se) == 3 && h >= 0 && h < 256 && mi >= 0 && mi < 256 && se >= 0 && se < 256)
                e.hour = (uint8_t)h, e.min = (uint8_t)mi, e.sec = (uint8_t)se, bad = 0;
        } else if (!strcmp(k, "name")) bad = get_text(val, (uint8_t *)e.name, sizeof e.name - 1) ;
        else if (!strcmp(k, "ta_msg")) bad = get_text(val, (uint8_t *)e.ta_msg, sizeof e.ta_msg - 1);
        else for (j = 0; j < NLF; j++)
            if (!strcmp(k, logf_[j].key)) {
                bad = parse_num(val, logf_[j].lo, logf_[j].hi, &v);
                if (!bad) set_field((char *)&e + logf_[j].off, logf_[j].size, v);
                break;
            }
        *eq = '=';
        if (bad) return -1;
    }
    BII_Transaction_Log_Ex *n = realloc(s->log, (s->nlog + 1) * sizeof *n);
    if (!n) return E_NOMEM;
    s->log = n;
    s->log[s->nlog++] = e;
    return 0;
}

static int valid_datetime(const char *s)
{
    int y, mo, d, h, mi, se; char c;
    return sscanf(s, "%d-%d-%d %d:%d:%d%c", &y, &mo, &d, &h, &mi, &se, &c) == 6 && mo >= 1 && mo <= 12 &&
           d >= 1 && d <= 31 && h >= 0 && h < 24 && mi >= 0 && mi < 60 && se >= 0 && se < 60;
}

static int load_state(const char *path, state_t *out)
{
    FILE *f = fopen(path, "r");
    if (!f) return E_FILE;
    state_t s; memset(&s, 0, sizeof s);
    char *line = NULL, *tok[64]; size_t cap = 0; int lineno = 0, rc = 0;
    long long v;
    while (rc == 0 && getline(&line, &cap, f) >= 0) {
        lineno++;
        line[strcspn(line, "\r\n")] = 0;
        char *p = line;
        while (*p == ' ' || *p == '\t') p++;
        if (!*p || *p == '#') continue;
        char *rest = p + strcspn(p, " \t");
        if (*rest) *rest++ = 0;
        if (!strcmp(p, "password")) {            /* the rest of the line, as it is */
            if (strlen(rest) >= sizeof s.password) rc = -1;
            else strcpy(s.password, rest);
        } else if (!strcmp(p, "clock_set") || !strcmp(p, "clock_set_host")) {
            if (!valid_datetime(rest)) rc = -1;
            else snprintf(strcmp(p, "clock_set") ? s.clock_set_host : s.clock_set, sizeof s.clock_set, "%s", rest);
        } else if (!strcmp(p, "ta_mode") || !strcmp(p, "job_costing")) {
            if (parse_num(rest, INT_MIN, INT_MAX, &v)) rc = -1;
            else *(p[0] == 't' ? &s.ta_mode : &s.job_costing) = (int)v;
        } else if (!strcmp(p, "template") || !strcmp(p, "log")) {
            int n = 0;
            for (char *t = strtok(rest, " \t"); t && rc == 0; t = strtok(NULL, " \t"))
                if (n < 64) tok[n++] = t; else rc = -1;
            if (rc == 0) rc = p[0] == 't' ? parse_template(tok, n, &s) : parse_log(tok, n, &s);
        } else rc = -1;
        if (rc == -1) fprintf(stderr, "libVSeries: %s:%d: cannot read this line\n", path, lineno);
    }
    free(line);
    fclose(f);
    if (rc) { free_state(&s); return rc == E_NOMEM ? E_NOMEM : E_FILE; }
    *out = s;
    return 0;
}

static int same_file(const struct stat *a, const struct stat *b)
{
    return a->st_ino == b->st_ino && a->st_size == b->st_size && a->st_mtim.tv_sec == b->st_mtim.tv_sec &&
           a->st_mtim.tv_nsec == b->st_mtim.tv_nsec;
}
static void note_file(reader *r) { if (stat(r->path, &r->seen) != 0) memset(&r->seen, 0, sizeof r->seen); }

static int save_state(reader *r)
{
    char tmp[PATH_MAX + 8];
    snprintf(tmp, sizeof tmp, "%s.tmp", r->path);
    FILE *f = fopen(tmp, "w");
    if (!f) return E_WRITE;
    const state_t *s = &r->st;
    fprintf(f, "# State of the 4G reader at %s, kept by libVSeries.so (stand-in for VSeries.dll).\n"
               "# Hand-editable, one item per line, '#' starts a comment; numbers are decimal or 0x hex.\n"
               "#   ta_mode N | job_costing N | password TEXT (rest of the line)\n"
               "#   clock_set YYYY-MM-DD HH:MM:SS (last BII_Set_Date_TimeEx_MT) | clock_set_host (host clock then)\n"
               "#   template id=N index=N admin_level=N [name=TEXT] data=HEX\n"
               "#     HEX: the raw %d-byte BII_Template, trailing zeros may be left off; id/index/admin_level/name override it\n"
               "#   log id=N index=N date=YYYY-MM-DD time=HH:MM:SS trans_code=N status=N [other BII_Transaction_Log_Ex field=N ...]\n"
               "#     text in name=/ta_msg= (and template name=) uses %%XX for spaces, '%%', '=' and other bytes\n",
            r->addr, TPL_SIZE);
    fprintf(f, "ta_mode %d\njob_costing %d\npassword %s\n", s->ta_mode, s->job_costing, s->password);
    if (s->clock_set[0]) fprintf(f, "clock_set %s\nclock_set_host %s\n", s->clock_set, s->clock_set_host);
    for (int i = 0; i < s->ntpl; i++) {
        const BII_Template *t = &s->tpl[i].t;
        fprintf(f, "template id=%u index=%u admin_level=%u", t->id, t->index, t->admin_level);
        if (t->name[0]) put_text(f, "name", t->name, sizeof t->name);
        fputs(" data=", f);
        for (int k = 0, n = trimmed_len(t); k < n; k++) fprintf(f, "%02x", ((const uint8_t *)t)[k]);
        fputc('\n', f);
    }
    for (int i = 0; i < s->nlog; i++) {
        const BII_Transaction_Log_Ex *e = &s->log[i];
        fputs("log", f);
        for (int j = 0; j < NLF; j++) {
            long long v = get_field((const char *)e + logf_[j].off, logf_[j].size, logf_[j].lo < 0);
            if ((logf_[j].how & ALWAYS) || v) fprintf(f, logf_[j].how & HEX ? " %s=0x%02llx" : " %s=%lld", logf_[j].key, v);
            if (j == 1) /* after id and index */
                fprintf(f, " date=%04u-%02u-%02u time=%02u:%02u:%02u", e->year, e->month, e->day, e->hour, e->min, e->sec);
        }
        if (e->name[0]) put_text(f, "name", (const uint8_t *)e->name, sizeof e->name);
        if (e->ta_msg[0]) put_text(f, "ta_msg", (const uint8_t *)e->ta_msg, sizeof e->ta_msg);
        fputc('\n', f);
    }
    if (fclose(f) != 0 || rename(tmp, r->path) != 0) { remove(tmp); return E_WRITE; }
    note_file(r);
    return 0;
}

/* Re-read the file when someone else (another handle, a test, a person) changed it. */
static int refresh(reader *r)
{
    struct stat sb;
    if (stat(r->path, &sb) != 0) return 0; /* gone: keep what we have, the next change rewrites it */
    if (same_file(&sb, &r->seen)) return 0;
    state_t s;
    int rc = load_state(r->path, &s);
    if (rc) return rc;
    free_state(&r->st);
    r->st = s;
    r->seen = sb;
    return 0;
}

static int mkdir_p(const char *dir)
{
    char p[PATH_MAX];
    if (snprintf(p, sizeof p, "%s", dir) >= (int)sizeof p) return -1;
    for (char *c = p + 1; ; c++)
        if (*c == '/' || !*c) {
            char was = *c; *c = 0;
            if (mkdir(p, 0777) != 0 && errno != EEXIST) return -1;
            if (!(*c = was)) return 0;
        }
}

static void *open_unit(const char *file, const char *addr, int *num_devices)
{
    int dummy, rc = 0;
    if (!num_devices) num_devices = &dummy;
    const char *dir = getenv("VSERIES_STATE_DIR");
    if (!dir || !*dir) dir = "vseries";
    pthread_mutex_lock(&mu);
    reader *r = calloc(1, sizeof *r);
    if (!r) rc = E_NOMEM;
    else if (mkdir_p(dir) != 0 || snprintf(r->path, sizeof r->path, "%s/%s.txt", dir, file) >= (int)sizeof r->path) rc = E_OPEN;
    else {
        snprintf(r->addr, sizeof r->addr, "%s", addr);
        struct stat sb;
        if (stat(r->path, &sb) == 0) { rc = load_state(r->path, &r->st); if (!rc) r->seen = sb; }
        else rc = save_state(r) ? E_OPEN : 0;
    }
    if (rc) { if (r) free_state(&r->st); free(r); r = NULL; *num_devices = rc; }
    else { r->next = readers; readers = r; *num_devices = 1; }
    pthread_mutex_unlock(&mu);
    return r;
}

EXPORT void *BII_Open_TCPIP_Unit_MT(const char *ip, unsigned short port, int timeout_ms, int *num_devices)
{
    char file[160], addr[160];
    (void)timeout_ms;
    if (!ip || !*ip || strlen(ip) > 100) { if (num_devices) *num_devices = E_PARAM; return NULL; }
    int n = snprintf(file, sizeof file, "tcp_%s_%u", ip, port);
    for (int i = 4; i < n; i++)
        if (!isalnum((unsigned char)file[i]) && file[i] != '.' && file[i] != '-') file[i] = '_';
    snprintf(addr, sizeof addr, "tcp %s:%u", ip, port);
    return open_unit(file, addr, num_devices);
}

EXPORT void *BII_Open_COM_Unit_MT(int com_port, int device_id, int *num_devices)
{
    char file[64], addr[64];
    if (com_port < 0 || device_id < 0) { if (num_devices) *num_devices = E_PARAM; return NULL; }
    snprintf(file, sizeof file, "com_%d_%d", com_port, device_id);
    snprintf(addr, sizeof addr, "COM%d device %d", com_port, device_id);
    return open_unit(file, addr, num_devices);
}

/* Every call on a handle: lock, check the handle, pick up outside edits. */
#define BEGIN(h) int rc; reader *r; pthread_mutex_lock(&mu); \
    for (r = readers; r && r != (h); r = r->next) ; \
    if (!r) { rc = E_HANDLE; goto out; } \
    if ((rc = refresh(r)) < 0) goto out; \
    state_t *s = &r->st; (void)s;
#define END out: pthread_mutex_unlock(&mu); return rc;
#define SAVED(x) ((rc = save_state(r)) < 0 ? rc : (x))

EXPORT int BII_Close_Unit_MT(void *h)
{
    int rc = E_HANDLE;
    pthread_mutex_lock(&mu);
    for (reader **p = &readers; *p; p = &(*p)->next)
        if (*p == h) { reader *r = *p; *p = r->next; free_state(&r->st); free(r); rc = 1; break; }
    pthread_mutex_unlock(&mu);
    return rc;
}

EXPORT int BII_Status_MT(void *h) { BEGIN(h) rc = 1; END } /* number of devices on the unit */

EXPORT int BII_Set_Baud_Rate_MT(void *h, int baud)
{
    BEGIN(h)
    static const int ok[] = {9600, 19200, 38400, 57600, 115200};
    rc = E_PARAM;
    for (int i = 0; i < 5; i++) if (baud == ok[i]) { r->baud = baud; rc = 1; }
    END
}

/* Fills buf (the caller's StringBuilder of 255 chars) with the code's text; returns 1. */
EXPORT int BII_Get_Error_String_MT(int code, int language, char *buf)
{
    char text[96];
    (void)language;
    snprintf(text, sizeof text, code >= 0 ? "No error" : "Unknown error code %d", code);
    for (size_t i = 0; i < sizeof errs / sizeof errs[0]; i++)
        if (errs[i].code == code) snprintf(text, sizeof text, "%s", errs[i].text);
    if (!buf) return E_PARAM;
    strcpy(buf, text);
    return 1;
}

EXPORT int BII_Get_Num_Templates_MT(void *h) { BEGIN(h) rc = s->ntpl; END }

static void fill_name(uint8_t *dst, const BII_Template *t) { memcpy(dst, t->name, sizeof t->name); }

EXPORT int BII_Get_All_Template_Info_List_MT(void *h, BII_Template_Info_List *list, int len)
{
    BEGIN(h)
    if (len < 0 || (len > 0 && !list)) { rc = E_PARAM; goto out; }
    for (rc = 0; rc < len && rc < s->ntpl; rc++) {
        const BII_Template *t = &s->tpl[rc].t;
        BII_Template_Info_List *e = &list[rc];
        memset(e, 0, sizeof *e);
        e->iTemplateId = t->id, e->iIndex = t->index, e->cAdmin_level = t->admin_level;
        fill_name(e->Name, t);
    }
    END
}

/* Entries start..start+count-1 (1-based, in (id, index) order); *got and the result = how many. */
EXPORT int BII_Get_Requested_Template_Information_MT(void *h, int start, int count, BII_Template_Info_List_Ext *list, int *got)
{
    BEGIN(h)
    if (start < 1 || count < 0 || !got || (count > 0 && !list)) { rc = E_PARAM; goto out; }
    for (rc = 0; rc < count && start - 1 + rc < s->ntpl; rc++) {
        const BII_Template *t = &s->tpl[start - 1 + rc].t;
        BII_Template_Info_List_Ext *e = &list[rc];
        memset(e, 0, sizeof *e);
        e->iTemplateId = t->id, e->iIndex = t->index, e->cAdmin_level = t->admin_level;
        e->iTemplateSize = (uint32_t)trimmed_len(t);
        fill_name(e->szName, t);
    }
    *got = rc;
    END
}

EXPORT int BII_Get_Template_MT(void *h, unsigned int id, int index, BII_Template *out)
{
    BEGIN(h)
    int pos;
    if (!out) rc = E_PARAM;
    else if (!tpl_find(s, id, index, &pos)) rc = E_NOTFOUND;
    else { *out = s->tpl[pos].t; rc = 1; }
    END
}

/* raw: a whole BII_Template (TPL_SIZE bytes: pad a trimmed one before the call). */
EXPORT int BII_Send_Index_Template_MT(void *h, const unsigned char *raw, int option1, int option2)
{
    BEGIN(h)
    BII_Template t;
    (void)option1; (void)option2;
    if (!raw) { rc = E_PARAM; goto out; }
    memcpy(&t, raw, sizeof t);
    if (t.id == 0) { rc = E_PARAM; goto out; }
    for (int i = 0; i < s->ntpl; i++)
        if (s->tpl[i].t.id == t.id && s->tpl[i].t.admin_level != t.admin_level) { rc = E_ADMIN; goto out; }
    rc = tpl_put(s, &t);
    if (rc == 0) rc = SAVED(1);
    END
}

/* n pairs (ids[i], indexes[i]); an index < 0 means every finger of that id; n = -1 erases all.
 * Returns how many templates were erased, or E_NOTFOUND if some pair matched none. */
EXPORT int BII_Erase_Templates_MT(void *h, const unsigned int *ids, const int *indexes, int n, int option)
{
    BEGIN(h)
    int erased = 0, missing = 0;
    (void)option;
    if (n < -1 || (n > 0 && (!ids || !indexes))) { rc = E_PARAM; goto out; }
    if (n == -1) erased = s->ntpl, s->ntpl = 0;
    for (int i = 0; i < n; i++) {
        int hit = 0;
        for (int k = 0; k < s->ntpl; )
            if (s->tpl[k].t.id == ids[i] && (indexes[i] < 0 || s->tpl[k].t.index == indexes[i])) {
                memmove(&s->tpl[k], &s->tpl[k + 1], (s->ntpl - k - 1) * sizeof s->tpl[0]);
                s->ntpl--, hit++;
            } else k++;
        erased += hit;
        missing += !hit;
    }
    rc = erased ? SAVED(erased) : 0;
    if (rc >= 0 && missing) rc = E_NOTFOUND;
    END
}

EXPORT int BII_Get_Num_Transaction_Log_MT(void *h, int option) { (void)option; BEGIN(h) rc = s->nlog; END }

/* *n in: room in out[]; *n out: entries copied, oldest first. Reading does not erase. */
EXPORT int BII_Read_Transaction_Log_Ex_MT(void *h, int option1, int option2, int *n, BII_Transaction_Log_Ex *out)
{
    (void)option1; (void)option2;
    BEGIN(h)
    if (!n || *n < 0 || (*n > 0 && !out)) { rc = E_PARAM; goto out; }
    if (*n > s->nlog) *n = s->nlog;
    if (*n > 0) memcpy(out, s->log, (size_t)*n * sizeof *out);
    rc = 1;
    END
}

EXPORT int BII_Erase_Transaction_Log_MT(void *h, int erase_all, int option)
{
    (void)option;
    BEGIN(h)
    if (erase_all != 1) { rc = E_PARAM; goto out; }
    s->nlog = 0;
    rc = SAVED(1);
    END
}

EXPORT int BII_Set_Time_And_Attendance_Mode_MT(void *h, int option, int mode, int job_costing)
{
    (void)option;
    BEGIN(h)
    if (mode < 0) { rc = E_PARAM; goto out; }
    s->ta_mode = mode, s->job_costing = job_costing;
    rc = SAVED(1);
    END
}

EXPORT int BII_Get_Time_And_Attendance_Mode_MT(void *h, int *mode, int *job_costing)
{
    BEGIN(h)
    if (!mode || !job_costing) { rc = E_PARAM; goto out; }
    *mode = s->ta_mode, *job_costing = s->job_costing;
    rc = 1;
    END
}

EXPORT int BII_Set_Device_Password_MT(void *h, const char *password)
{
    BEGIN(h)
    rc = E_PARAM;
    if (!password || strlen(password) >= sizeof s->password) goto out;
    for (const char *c = password; *c; c++) if ((unsigned char)*c < ' ') goto out;
    strcpy(s->password, password);
    rc = SAVED(1);
    END
}

EXPORT int BII_Set_Date_TimeEx_MT(void *h, const BII_DateTime_Struct *dt, int option)
{
    (void)option;
    BEGIN(h)
    static const int mdays[] = {31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
    if (!dt || dt->year < 1 || dt->month < 1 || dt->month > 12 || dt->day < 1 || dt->day > mdays[dt->month - 1] ||
        (dt->month == 2 && dt->day == 29 && (dt->year % 4 || (dt->year % 100 == 0 && dt->year % 400))) ||
        dt->hour > 23 || dt->min > 59 || dt->sec > 59) { rc = E_PARAM; goto out; }
    time_t now = time(NULL);
    struct tm lt;
    localtime_r(&now, &lt);
    snprintf(s->clock_set, sizeof s->clock_set, "%04d-%02d-%02d %02d:%02d:%02d", dt->year, dt->month, dt->day, dt->hour, dt->min, dt->sec);
    strftime(s->clock_set_host, sizeof s->clock_set_host, "%Y-%m-%d %H:%M:%S", &lt);
    rc = SAVED(1);
    END
}
