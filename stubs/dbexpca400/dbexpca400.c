/* Stand-in for the iSeries client library (dbexpca400), built on SQLite: an iSeries library is an attached SQLite file. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sqlite3.h>
#include "dbexpca400.h"

#define ERRLEN 1024
#define MCOLS 16
#define DBX_PARAMS int h, short num, short child, int dir, int type, int subType, int prec, int scale, int len
#define HANDLE(T, v, h, kind) T *v = h_get(h, kind); if (!v) return DBX_INVALIDHNDL

typedef struct Con { sqlite3 *db; char err[ERRLEN]; } Con;
typedef struct Cmd {   /* st: the first statement of the prepared text; tail: the ones after it, run by CmdExecute */
	Con *con; sqlite3_stmt *st; char *tail; int ncol, done, hasrow, rows, cur; char err[ERRLEN];
} Cmd;
typedef struct MRow { char *c[MCOLS]; short type, sub; int hastype; } MRow;  /* c[i] NULL = no value */
typedef struct Met { Con *con; MRow *rows; int n, cap, pos; } Met;

/* ---- handles: slot index + 1, so 0 is never valid; a cursor handle points at its command ---- */
enum { K_FREE, K_CON, K_CMD, K_CUR, K_MET };
typedef struct { int kind; void *p; } Slot;
static Slot *slots;
static int nslots;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int h_new(int kind, void *p) {
	int i;
	pthread_mutex_lock(&lock);
	for (i = 0; i < nslots && slots[i].kind; i++) ;
	if (i == nslots) {
		Slot *ns = realloc(slots, (nslots + 64) * sizeof *ns);
		if (!ns) { pthread_mutex_unlock(&lock); return 0; }
		memset(ns + nslots, 0, 64 * sizeof *ns);
		slots = ns; nslots += 64;
	}
	slots[i].kind = kind; slots[i].p = p;
	pthread_mutex_unlock(&lock);
	return i + 1;
}

static void *h_get(int h, int kind) {
	void *p = NULL;
	pthread_mutex_lock(&lock);
	if (h > 0 && h <= nslots && slots[h - 1].kind == kind) p = slots[h - 1].p;
	pthread_mutex_unlock(&lock);
	return p;
}

static void h_free(int h) {
	pthread_mutex_lock(&lock);
	if (h > 0 && h <= nslots) { slots[h - 1].kind = K_FREE; slots[h - 1].p = NULL; }
	pthread_mutex_unlock(&lock);
}

static void met_clear(Met *t) {
	for (int i = 0; i < t->n; i++)
		for (int j = 0; j < MCOLS; j++) free(t->rows[i].c[j]);
	free(t->rows); t->rows = NULL; t->n = t->cap = t->pos = 0;
}

static void cmd_clear(Cmd *m) {
	sqlite3_finalize(m->st); free(m->tail);
	m->st = NULL; m->tail = NULL; m->ncol = 0; m->done = 1; m->hasrow = 0;
}

/* Finalizes the statements of a connection's commands; with drop, also frees its command, cursor and metadata handles. */
static void con_release(Con *c, int drop) {
	pthread_mutex_lock(&lock);
	for (int i = 0; i < nslots; i++) {
		if (slots[i].kind == K_CMD && ((Cmd *)slots[i].p)->con == c) {
			Cmd *m = slots[i].p;
			cmd_clear(m);
			if (!drop) continue;
			if (m->cur) slots[m->cur - 1].kind = K_FREE;
			free(m); slots[i].kind = K_FREE;
		} else if (drop && slots[i].kind == K_MET && ((Met *)slots[i].p)->con == c) {
			met_clear(slots[i].p); free(slots[i].p); slots[i].kind = K_FREE;
		}
	}
	pthread_mutex_unlock(&lock);
}

/* Ends the open cursors of a connection (other than one command's). SQLite refuses DROP TABLE and the like while
   another statement is still reading, and the provider never tells when it abandons a cursor, so a statement that
   fails with SQLITE_LOCKED calls this and tries once more; so does one that fails with SQLITE_BUSY, which an abandoned
   cursor's old snapshot gives when another connection has written since. */
static void reset_others(Con *c, Cmd *except) {
	pthread_mutex_lock(&lock);
	for (int i = 0; i < nslots; i++) {
		Cmd *m = slots[i].p;
		if (slots[i].kind == K_CMD && m->con == c && m != except && m->st) { sqlite3_reset(m->st); m->done = 1; m->hasrow = 0; }
	}
	pthread_mutex_unlock(&lock);
}

/* ---- errors and output buffers ---- */
static int seterr(char *err, int code, const char *fmt, ...) {
	va_list ap;
	va_start(ap, fmt); vsnprintf(err, ERRLEN, fmt, ap); va_end(ap);
	return code;
}

static int sqlerr(Cmd *m) {   /* SQLite's message goes to the command and to its connection */
	snprintf(m->err, ERRLEN, "%s", sqlite3_errmsg(m->con->db));
	strcpy(m->con->err, m->err);
	return DBX_SQLERROR;
}

/* Copies at most cap-1 bytes (not splitting a UTF-8 character) plus NUL. */
static void put(char *dst, const char *src, int cap) {
	size_t n = src ? strlen(src) : 0;
	if (!dst || cap <= 0) return;
	if (n > (size_t)cap - 1) {
		n = cap - 1;
		while (n > 0 && ((unsigned char)src[n] & 0xC0) == 0x80) n--;
	}
	memcpy(dst, src ? src : "", n); dst[n] = 0;
}

/* ---- declared types ---- */
typedef struct { char base[64]; short type, sub; int size, scale, len, prec; } TInfo;

static const struct { const char *pre; short type, sub; } tmap[] = {
	{"CHARACTER VARYING", BDP_STRING, 0}, {"VARCHAR", BDP_STRING, 0}, {"NVARCHAR", BDP_STRING, 0},
	{"VARGRAPHIC", BDP_STRING, 0}, {"CLOB", BDP_STRING, 0}, {"TEXT", BDP_STRING, 0},
	{"CHAR", BDP_STRING, BDP_FIXED}, {"NCHAR", BDP_STRING, BDP_FIXED}, {"GRAPHIC", BDP_STRING, BDP_FIXED},
	{"SMALLINT", BDP_INT16, 0}, {"BIGINT", BDP_INT64, 0}, {"INT", BDP_INT32, 0},
	{"REAL", BDP_FLOAT, 0}, {"FLOAT", BDP_FLOAT, 0}, {"DOUBLE", BDP_DOUBLE, 0},
	{"NUMERIC", BDP_DECIMAL, 0}, {"DEC", BDP_DECIMAL, 0},
	{"TIMESTAMP", BDP_DATETIME, 0}, {"DATETIME", BDP_DATETIME, 0}, {"DATE", BDP_DATE, 0}, {"TIME", BDP_TIME, 0},
	{"BLOB", BDP_BLOB, BDP_HBINARY}, {"BOOLEAN", BDP_BOOLEAN, 0},
};

/* Length and precision of the types that have no declared size, indexed by BdpType. */
static const int deflen[] = {0, 0, 1, 2, 4, 8, 4, 8, 0, 0, 10, 8, 26}, defprec[] = {0, 0, 1, 5, 10, 19, 7, 15, 0, 0, 10, 8, 26};
#define DEF(tab, t) ((t) < (int)(sizeof tab / sizeof *tab) ? tab[t] : 0)

/* Splits a declared type such as "NUMERIC(6,2)" into base name, size and scale and maps it to a BdpType; with no
   declared type (an expression) the value's storage class decides. */
static void typeinfo(const char *decl, int vt, TInfo *ti) {
	int n = 0;
	memset(ti, 0, sizeof *ti);
	for (const char *p = decl ? decl : ""; *p && n < 63; p++) {
		if (*p == '(') {
			const char *c = strchr(p, ','), *e = strchr(p, ')');
			ti->size = atoi(p + 1);
			if (c && (!e || c < e)) ti->scale = atoi(c + 1);
			if (!e) break;
			p = e;
		} else if (!isspace((unsigned char)*p)) ti->base[n++] = toupper((unsigned char)*p);
		else if (n && ti->base[n - 1] != ' ') ti->base[n++] = ' ';
	}
	while (n && ti->base[n - 1] == ' ') n--;
	ti->base[n] = 0;
	if (strstr(ti->base, "FOR BIT DATA"))
		ti->type = strncmp(ti->base, "VAR", 3) ? BDP_BINARY : BDP_VARBINARY;
	else
		for (size_t i = 0; n && i < sizeof tmap / sizeof *tmap; i++)
			if (!strncmp(ti->base, tmap[i].pre, strlen(tmap[i].pre))) { ti->type = tmap[i].type; ti->sub = tmap[i].sub; break; }
	if (!ti->type) {
		const char *name;
		switch (vt) {
		case SQLITE_INTEGER: ti->type = BDP_INT64; name = "BIGINT"; break;
		case SQLITE_FLOAT: ti->type = BDP_DOUBLE; name = "DOUBLE"; break;
		case SQLITE_BLOB: ti->type = BDP_BLOB; ti->sub = BDP_HBINARY; name = "BLOB"; break;
		default: ti->type = BDP_STRING; name = "VARCHAR"; break;
		}
		if (!n) strcpy(ti->base, name);
	}
	ti->len = ti->size ? ti->size : DEF(deflen, ti->type);
	ti->prec = ti->size ? ti->size : DEF(defprec, ti->type);
}

/* ---- DDL translation: iSeries (DB2) forms that SQLite cannot take; matching is case-insensitive and skips
   quoted text ---- */
typedef struct { char *b; size_t n, cap; int oom; } Buf;

static void bput(Buf *o, const char *s, size_t n) {
	if (o->n + n + 1 > o->cap) {
		size_t cap = (o->n + n + 1) * 2;
		char *nb = realloc(o->b, cap);
		if (!nb) { o->oom = 1; return; }
		o->b = nb; o->cap = cap;
	}
	memcpy(o->b + o->n, s, n); o->n += n; o->b[o->n] = 0;
}
#define BPUTS(o, s) bput(o, s, strlen(s))

static int isid(int ch) { return isalnum(ch) || ch == '_' || ch == '$' || ch == '#' || ch == '@'; }
static const char *skipws(const char *p) { while (isspace((unsigned char)*p)) p++; return p; }
static const char *skipquote(const char *p) { char q = *p; while (*++p && *p != q) ; return *p ? p + 1 : p; }

/* If the words of pat (single-space separated) start at p, returns the end of the match, else NULL. */
static const char *words(const char *s, const char *p, const char *pat) {
	if (p > s && isid((unsigned char)p[-1])) return NULL;
	while (*pat) {
		size_t n = strcspn(pat, " ");
		if (strncasecmp(p, pat, n) || isid((unsigned char)p[n])) return NULL;
		p += n; pat += n;
		if (*pat == ' ') { pat++; if (!isspace((unsigned char)*p)) return NULL; p = skipws(p); }
	}
	return p;
}

/* Next place at or after p where pat starts, outside quotes and (top) outside parentheses; end of text if none. */
static const char *findwords(const char *s, const char *p, const char *pat, int top, const char **end) {
	int depth = 0;
	while (*p) {
		if (*p == '\'' || *p == '"') { p = skipquote(p); continue; }
		if (*p == '(') depth++;
		else if (*p == ')') depth--;
		else if ((!top || depth <= 0) && (*end = words(s, p, pat))) return p;
		p++;
	}
	return *end = p;
}

/* End of a possibly qualified, possibly quoted name. */
static const char *nameend(const char *p) {
	for (;;) {
		if (*p == '"') p = skipquote(p);
		else while (isid((unsigned char)*p)) p++;
		if (*p != '.') return p;
		p++;
	}
}

/* BLOB(1M)/CLOB(2K) -> BLOB/CLOB (SQLite takes no size suffix); CHAR(16) FOR BIT DATA -> CHAR FOR BIT DATA(16)
   (SQLite wants the size last; the words stay so the column still reads as binary). */
static void xl_types(Buf *o, const char *s) {
	const char *p = s, *q, *e;
	while (*p) {
		if (*p == '\'' || *p == '"') { q = skipquote(p); bput(o, p, q - p); p = q; continue; }
		if (!isid((unsigned char)*p) || (p > s && isid((unsigned char)p[-1]))) { bput(o, p++, 1); continue; }
		for (q = p; isid((unsigned char)*q); q++) ;
		bput(o, p, q - p);
		e = skipws(q);
		if (*e == '(' && q - p == 4 && (!strncasecmp(p, "BLOB", 4) || !strncasecmp(p, "CLOB", 4))) {
			for (e = skipws(e + 1); isdigit((unsigned char)*e); e++) ;
			if (*e && strchr("KMGkmg", *e)) e++;
			if (*(e = skipws(e)) == ')') q = e + 1;
		} else if (*e == '(' && ((q - p == 4 && !strncasecmp(p, "CHAR", 4)) || (q - p == 7 && !strncasecmp(p, "VARCHAR", 7)))) {
			const char *close = strchr(e, ')'), *end;
			if (close && (end = words(s, skipws(close + 1), "FOR BIT DATA"))) {
				BPUTS(o, " FOR BIT DATA"); bput(o, e, close + 1 - e); q = end;
			}
		}
		p = q;
	}
}

/* One ALTER TABLE per clause: DB2 chains "ADD COLUMN a .. ADD COLUMN b", ", DROP x", "ALTER COLUMN c SET DATA TYPE"
   and "RENAME COLUMN a TO b" in one statement, and the provider sends several such statements, each after a "\n". */
static void xl_alter(Buf *o, const char *s) {
	const char *p = s, *e, *q, *name;
	size_t nlen;
	while (*(p = skipws(p))) {
		if (!(e = words(s, p, "ALTER TABLE"))) { BPUTS(o, p); return; }   /* not ours: pass on as it is */
		name = skipws(e); e = nameend(name); nlen = e - name;
		const char *stmt_end = findwords(s, e, "ALTER TABLE", 1, &q);
		p = skipws(e);
		while (p < stmt_end) {
			const char *c = p, *next = stmt_end, *t, *k, *kw[] = {"ADD", "DROP", "ALTER", "RENAME"};
			for (int i = 0; i < 4; i++)
				if ((t = findwords(s, c + 1, kw[i], 1, &k)) < next) next = t;
			for (e = next; e > c && (isspace((unsigned char)e[-1]) || e[-1] == ',' || e[-1] == ';'); e--) ;
			p = next;
			if (e == c) continue;   /* ALTER COLUMN c SET DATA TYPE stays as it is: settype carries it out */
			BPUTS(o, "ALTER TABLE "); bput(o, name, nlen);
			if ((k = words(s, c, "DROP")) && (k = skipws(k)) && !words(s, k, "COLUMN") && !words(s, k, "CONSTRAINT")
			    && !words(s, k, "PRIMARY") && !words(s, k, "FOREIGN") && !words(s, k, "UNIQUE")) {
				BPUTS(o, " DROP COLUMN "); c = k;
			} else BPUTS(o, " ");
			bput(o, c, e - c); BPUTS(o, ";\n");
		}
	}
}

/* CREATE INDEX I ON LIB.T (..) -> CREATE INDEX LIB.I ON T (..): SQLite qualifies the index, never the table. */
static void xl_index(Buf *o, const char *s) {
	const char *p = skipws(s), *q, *iname, *iend, *t, *tend, *dot = NULL;
	if (!(q = words(s, p, "CREATE"))) goto asis;
	if ((t = words(s, skipws(q), "UNIQUE"))) q = t;
	if (!(q = words(s, skipws(q), "INDEX"))) goto asis;
	if ((t = words(s, skipws(q), "IF NOT EXISTS"))) q = t;
	iname = skipws(q); iend = nameend(iname);
	if (!(t = words(s, skipws(iend), "ON"))) goto asis;
	t = skipws(t); tend = nameend(t);
	for (q = t; q < tend; q = *q == '"' ? skipquote(q) : q + 1)
		if (*q == '.') dot = q;
	if (!dot) goto asis;
	bput(o, s, iname - s);
	if (!memchr(iname, '.', iend - iname)) bput(o, t, dot + 1 - t);
	bput(o, iname, iend - iname); BPUTS(o, " ON "); BPUTS(o, dot + 1);
	return;
asis:
	BPUTS(o, s);
}

static char *translate(const char *sql) {
	Buf a = {0}, b = {0}, c = {0};
	xl_types(&a, sql); BPUTS(&a, "");
	xl_alter(&b, a.b); BPUTS(&b, "");
	xl_index(&c, b.b); BPUTS(&c, "");
	free(a.b); free(b.b);
	if (a.oom || b.oom || c.oom) { free(c.b); return NULL; }
	return c.b;
}

/* ---- connections ---- */
int ConInit(const char *vendorLib, const char *resource) { return DBX_OK; }
int ConExit(void) { return DBX_OK; }
int ConSetOptions(int h, const char *value) { return h_get(h, K_CON) ? DBX_OK : DBX_INVALIDHNDL; }

int ConAlloc(int *h) {
	Con *c = calloc(1, sizeof *c);
	*h = c ? h_new(K_CON, c) : 0;
	if (!*h) { free(c); return DBX_NOMEMORY; }
	return DBX_OK;
}

int ConDisConnect(int h) {
	HANDLE(Con, c, h, K_CON);
	con_release(c, 0);
	sqlite3_close_v2(c->db); c->db = NULL;
	return DBX_OK;
}

int ConFree(int h) {
	HANDLE(Con, c, h, K_CON);
	con_release(c, 1);
	sqlite3_close_v2(c->db); free(c); h_free(h);
	return DBX_OK;
}

static void default_dir(char *dir, size_t n) {
	const char *env = getenv(DBX_DATA_ENV);
	Dl_info info;
	if (env && *env) { snprintf(dir, n, "%s", env); return; }
	if (dladdr((void *)default_dir, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
		snprintf(dir, n, "%.*s/data", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);
	else snprintf(dir, n, "data");
}

static int cmpstr(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* Opens an in-memory main database and attaches every *.db file of the data folder under its upper-cased base name. */
int ConConnect(int h, const char *database, const char *user, const char *passwd) {
	HANDLE(Con, c, h, K_CON);
	char dir[4096], *names[256], *msg = NULL;
	int n = 0, rc = DBX_OK;
	struct stat sb;
	struct dirent *de;
	DIR *d;
	if (c->db) ConDisConnect(h);
	if (!database || !*database || !strcmp(database, "*")) default_dir(dir, sizeof dir);
	else snprintf(dir, sizeof dir, "%s", database);
	if (stat(dir, &sb) || !S_ISDIR(sb.st_mode) || !(d = opendir(dir)))
		return seterr(c->err, DBX_SQLERROR, "system %s not found: %s", database && *database ? database : "*", dir);
	while ((de = readdir(d)) && n < 256) {
		size_t l = strlen(de->d_name);
		if (l > 3 && !strcasecmp(de->d_name + l - 3, ".db")) names[n++] = strdup(de->d_name);
	}
	closedir(d);
	qsort(names, n, sizeof *names, cmpstr);
	if (sqlite3_open(":memory:", &c->db) != SQLITE_OK) rc = seterr(c->err, DBX_SQLERROR, "%s", sqlite3_errmsg(c->db));
	else { sqlite3_busy_timeout(c->db, 5000); sqlite3_limit(c->db, SQLITE_LIMIT_ATTACHED, 125); }
	for (int i = 0; i < n; i++) {
		if (rc == DBX_OK && names[i]) {
			char *alias = strdup(names[i]), *sql;
			alias[strlen(alias) - 3] = 0;
			for (char *p = alias; *p; p++) *p = toupper((unsigned char)*p);
			/* WAL: an open reader does not block another connection's write, as on a database server */
			sql = sqlite3_mprintf("ATTACH DATABASE '%q/%q' AS \"%w\"; PRAGMA \"%w\".journal_mode=WAL", dir, names[i], alias, alias);
			if (sqlite3_exec(c->db, sql, NULL, NULL, &msg) != SQLITE_OK)
				rc = seterr(c->err, DBX_SQLERROR, "%s: %s", names[i], msg ? msg : "attach failed");
			sqlite3_free(msg); msg = NULL; sqlite3_free(sql); free(alias);
		}
		free(names[i]);
	}
	if (rc != DBX_OK) { sqlite3_close_v2(c->db); c->db = NULL; }
	return rc;
}

int ConTransact(int h, int mode, int transId) {
	HANDLE(Con, c, h, K_CON);
	const char *sql = mode == DBX_TX_BEGIN ? "BEGIN" : mode == DBX_TX_COMMIT ? "COMMIT" : mode == DBX_TX_ROLLBACK ? "ROLLBACK" : NULL;
	int rc;
	if (!sql) return DBX_INVALIDPARAM;
	if (!c->db) return seterr(c->err, DBX_SQLERROR, "not connected");
	rc = sqlite3_exec(c->db, sql, NULL, NULL, NULL);
	if (rc == SQLITE_BUSY || rc == SQLITE_LOCKED) { reset_others(c, NULL); rc = sqlite3_exec(c->db, sql, NULL, NULL, NULL); }
	return rc == SQLITE_OK ? DBX_OK : seterr(c->err, DBX_SQLERROR, "%s", sqlite3_errmsg(c->db));
}

int ConGetConnError(int h, char *error, int len) {
	HANDLE(Con, c, h, K_CON);
	put(error, c->err, len);
	return DBX_OK;
}

int ConGetCommand(int h, int *cmd) {
	Cmd *m;
	*cmd = 0;
	HANDLE(Con, c, h, K_CON);
	if (!(m = calloc(1, sizeof *m))) return DBX_NOMEMORY;
	m->con = c; m->done = 1;
	if (!(*cmd = h_new(K_CMD, m))) { free(m); return DBX_NOMEMORY; }
	return DBX_OK;
}

int ConGetMetadata(int h, int *met) {
	Met *t;
	*met = 0;
	HANDLE(Con, c, h, K_CON);
	if (!(t = calloc(1, sizeof *t))) return DBX_NOMEMORY;
	t->con = c;
	if (!(*met = h_new(K_MET, t))) { free(t); return DBX_NOMEMORY; }
	return DBX_OK;
}

/* ---- commands ---- */
int CmdSetOption(int h, int option, int value) { return h_get(h, K_CMD) ? DBX_OK : DBX_INVALIDHNDL; }

/* A filter value or a name without surrounding blanks and double quotes; empty means all. */
static void unq(char *dst, const char *s, size_t n) {
	size_t l;
	put(dst, s ? skipws(s) : "", n);
	for (l = strlen(dst); l && isspace((unsigned char)dst[l - 1]); ) dst[--l] = 0;
	if (l >= 2 && dst[0] == '"' && dst[l - 1] == '"') { memmove(dst, dst + 1, l - 2); dst[l - 2] = 0; }
}

/* Text from b to e as a name or a type: without surrounding blanks and double quotes. */
static void ident(char *dst, size_t n, const char *b, const char *e) {
	char t[256];
	snprintf(t, sizeof t, "%.*s", (int)(e - b), b);
	unq(dst, t, n);
}

/* Where the declared type of column col starts (just after its name) in a CREATE TABLE text; NULL if not there. */
static const char *coltype(const char *sql, const char *col) {
	const char *p = sql, *e;
	char name[256];
	int depth = 0;
	while (*p) {
		if (*p == '\'' || *p == '"') { p = skipquote(p); continue; }
		depth += *p == '(' ? 1 : *p == ')' ? -1 : 0;
		if ((*p == '(' || *p == ',') && depth == 1) {
			p = skipws(p + 1); e = nameend(p); ident(name, sizeof name, p, e);
			if (!strcasecmp(name, col)) return skipws(e);
			continue;
		}
		p++;
	}
	return NULL;
}

/* ALTER TABLE LIB.T ALTER [COLUMN] C SET DATA TYPE X, one clause as xl_alter leaves it. SQLite has no such statement:
   the declared type is rewritten in the table's CREATE text, as SQLite documents for changes that leave the stored rows
   as they are (writable_schema, then a new schema version); the schema is read back at once, so a text SQLite cannot
   take fails the statement, which is then undone. Without a command, tells only whether p holds such a statement.
   Returns the end of the statement, or NULL to leave it to SQLite (and its error): not this form, an unknown table or
   column, or an INTEGER primary key given or taken away (that column is the rowid, stored apart from the row). */
static const char *settype(Cmd *m, const char *p, int *rc) {
	const char *s = p = skipws(p), *name, *dot = NULL, *col, *type, *end, *q, *at, *old, *cre;
	char lib[256], tbl[256], cn[256], ty[256], *sql, *ns = NULL;
	sqlite3 *db;
	sqlite3_stmt *st = NULL;
	long long ver = 0;
	int r;
	if (!(q = words(s, p, "ALTER TABLE"))) return NULL;
	name = skipws(q); p = nameend(name);
	if (!(q = words(s, skipws(p), "ALTER"))) return NULL;
	if ((col = words(s, skipws(q), "COLUMN"))) q = col;
	col = skipws(q);
	if (!(q = words(s, skipws(nameend(col)), "SET DATA TYPE"))) return NULL;
	type = skipws(q); end = type + strcspn(type, ";");
	for (q = name; q < p; q = *q == '"' ? skipquote(q) : q + 1)
		if (*q == '.') dot = q;
	if (!dot) return NULL;
	if (!m) return end;
	db = m->con->db;
	ident(lib, sizeof lib, name, dot); ident(tbl, sizeof tbl, dot + 1, p);
	ident(cn, sizeof cn, col, nameend(col)); ident(ty, sizeof ty, type, end);
	sql = sqlite3_mprintf("select m.sql, c.type, c.pk from \"%w\".sqlite_master m, pragma_table_info(m.name, ?1) c "
	                      "where m.type = 'table' and m.name = ?2 collate nocase and c.name = ?3 collate nocase", lib);
	if (sqlite3_prepare_v2(db, sql, -1, &st, NULL) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, lib, -1, SQLITE_STATIC); sqlite3_bind_text(st, 2, tbl, -1, SQLITE_STATIC);
		sqlite3_bind_text(st, 3, cn, -1, SQLITE_STATIC);
		if (sqlite3_step(st) == SQLITE_ROW && (cre = (const char *)sqlite3_column_text(st, 0))
		    && (old = (const char *)sqlite3_column_text(st, 1))
		    && !(sqlite3_column_int(st, 2) && (!strcasecmp(old, "INTEGER") || !strcasecmp(ty, "INTEGER")))
		    && (at = coltype(cre, cn)) && !strncasecmp(at, old, strlen(old)))
			ns = sqlite3_mprintf("%.*s%s%s%s", (int)(at - cre), cre, ty, *old ? "" : " ", at + strlen(old));
	}
	sqlite3_finalize(st); sqlite3_free(sql); st = NULL;
	if (!ns) return NULL;
	sql = sqlite3_mprintf("PRAGMA \"%w\".schema_version", lib);
	if (sqlite3_prepare_v2(db, sql, -1, &st, NULL) == SQLITE_OK && sqlite3_step(st) == SQLITE_ROW) ver = sqlite3_column_int64(st, 0);
	sqlite3_finalize(st); sqlite3_free(sql); st = NULL;
	sqlite3_exec(db, "PRAGMA writable_schema=ON", NULL, NULL, NULL);
	sql = sqlite3_mprintf("UPDATE \"%w\".sqlite_master SET sql = ?1 WHERE type = 'table' AND name = ?2 COLLATE NOCASE", lib);
	if ((r = sqlite3_prepare_v2(db, sql, -1, &st, NULL)) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, ns, -1, SQLITE_STATIC); sqlite3_bind_text(st, 2, tbl, -1, SQLITE_STATIC);
		sqlite3_free(sql);
		sql = sqlite3_mprintf("PRAGMA \"%w\".schema_version = %lld; PRAGMA writable_schema=RESET; "
		                      "SELECT 1 FROM \"%w\".sqlite_master LIMIT 0", lib, ver + 1, lib);
		r = sqlite3_step(st) == SQLITE_DONE ? sqlite3_exec(db, sql, NULL, NULL, NULL) : SQLITE_ERROR;
	}
	*rc = r == SQLITE_OK ? DBX_OK : sqlerr(m);
	sqlite3_finalize(st); sqlite3_free(sql); sqlite3_free(ns);
	sqlite3_exec(db, "PRAGMA writable_schema=RESET", NULL, NULL, NULL);
	return *end ? end + 1 : end;
}

int CmdPrepare(int h, const char *sql, int paramCount, int *colCount) {
	const char *rest;
	char *text;
	int rc = SQLITE_OK;
	*colCount = 0;
	HANDLE(Cmd, m, h, K_CMD);
	cmd_clear(m);
	if (!m->con->db) return seterr(m->err, DBX_SQLERROR, "not connected");
	if (!sql) return seterr(m->err, DBX_INVALIDPARAM, "no SQL text");
	if (!(text = translate(sql))) return DBX_NOMEMORY;
	rest = text;   /* skips empty statements; a type change is left for CmdExecute */
	while (!settype(NULL, rest, NULL) && (rc = sqlite3_prepare_v2(m->con->db, rest, -1, &m->st, &rest)) == SQLITE_OK
	       && !m->st && *rest) ;
	if (rc != SQLITE_OK) { free(text); return sqlerr(m); }
	while (isspace((unsigned char)*rest) || *rest == ';') rest++;
	if (*rest && !(m->tail = strdup(rest))) rc = DBX_NOMEMORY;
	free(text);
	*colCount = m->ncol = m->st ? sqlite3_column_count(m->st) : 0;
	return rc;
}

static int run(Cmd *m, sqlite3_stmt *s) {
	int rc, tries = 0;
	for (;;) {
		while ((rc = sqlite3_step(s)) == SQLITE_ROW) ;
		if ((rc != SQLITE_LOCKED && rc != SQLITE_BUSY) || tries++) break;
		sqlite3_reset(s); reset_others(m->con, m);
	}
	if (rc == SQLITE_DONE) return DBX_OK;
	rc = sqlerr(m); sqlite3_reset(s);
	return rc;
}

/* A query is left for CurNext to step; anything else runs to completion here (with the statements in the tail). */
int CmdExecute(int h, int *cursor) {
	int rc = DBX_OK, before;
	*cursor = 0;
	HANDLE(Cmd, m, h, K_CMD);
	if (!m->con->db) return seterr(m->err, DBX_SQLERROR, "not connected");
	if (!m->cur && !(m->cur = h_new(K_CUR, m))) return DBX_NOMEMORY;
	*cursor = m->cur;
	sqlite3_reset(m->st);
	m->hasrow = 0; m->done = 0; m->rows = -1;
	if (m->ncol) return DBX_OK;
	before = sqlite3_total_changes(m->con->db);
	if (m->tail) sqlite3_exec(m->con->db, "SAVEPOINT dbx_multi", NULL, NULL, NULL);   /* all or nothing */
	if (m->st) rc = run(m, m->st);
	for (const char *p = m->tail, *e; rc == DBX_OK && p && *p;) {
		sqlite3_stmt *s = NULL;
		if ((e = settype(m, p, &rc))) { p = e; before++; }   /* its change of sqlite_master is no row of the caller's */
		else if (sqlite3_prepare_v2(m->con->db, p, -1, &s, &p) != SQLITE_OK) rc = sqlerr(m);
		else if (s) rc = run(m, s);
		sqlite3_finalize(s);
	}
	if (m->tail && rc) sqlite3_exec(m->con->db, "ROLLBACK TO dbx_multi", NULL, NULL, NULL);
	if (m->tail) sqlite3_exec(m->con->db, "RELEASE dbx_multi", NULL, NULL, NULL);
	m->rows = sqlite3_total_changes(m->con->db) - before; m->done = 1;
	return rc;
}

int CmdRowsAffected(int h, int *rows) {
	*rows = 0;
	HANDLE(Cmd, m, h, K_CMD);
	*rows = m->rows;
	return DBX_OK;
}

int CmdGetError(int h, char *error, int len) {
	HANDLE(Cmd, m, h, K_CMD);
	put(error, m->err, len);
	return DBX_OK;
}

static Cmd *parcmd(int h, int num, int *rc) {
	Cmd *m = h_get(h, K_CMD);
	if (!m) { *rc = DBX_INVALIDHNDL; return NULL; }
	if (!m->st) { *rc = seterr(m->err, DBX_INVALIDPARAM, "no prepared statement"); return NULL; }
	sqlite3_reset(m->st); m->done = 1; m->hasrow = 0;
	if (num >= 1 && num <= sqlite3_bind_parameter_count(m->st)) return m;
	*rc = seterr(m->err, DBX_INVALIDPARAM, "parameter %d out of range", num);
	return NULL;
}

static int bindrc(Cmd *m, int rc) { return rc == SQLITE_OK ? DBX_OK : sqlerr(m); }

#define SETPARAM(name, T, bind) \
	int CmdSetParameter##name(DBX_PARAMS, T v, int isNull) { \
		int rc; \
		Cmd *m = parcmd(h, num, &rc); \
		return m ? bindrc(m, isNull ? sqlite3_bind_null(m->st, num) : (bind)) : rc; \
	}
SETPARAM(Bool, int, sqlite3_bind_int(m->st, num, v != 0))
SETPARAM(Int16, short, sqlite3_bind_int(m->st, num, v))
SETPARAM(Int32, int, sqlite3_bind_int(m->st, num, v))
SETPARAM(Int64, long long, sqlite3_bind_int64(m->st, num, v))
SETPARAM(Float, float, sqlite3_bind_double(m->st, num, v))
SETPARAM(Double, double, sqlite3_bind_double(m->st, num, v))
SETPARAM(String, const char *, sqlite3_bind_text(m->st, num, v ? v : "", -1, SQLITE_TRANSIENT))

/* Decimal text is bound as a number so that it compares with NUMERIC columns; a comma is taken as the decimal
   separator when there is no point (the caller formats with the thread's culture). */
static int bind_decimal(sqlite3_stmt *st, int num, const char *v) {
	char b[128], *e;
	double d;
	put(b, v ? v : "", sizeof b);
	if (!strchr(b, '.') && (e = strchr(b, ','))) *e = '.';
	d = strtod(b, &e);
	if (e == b || *skipws(e)) return sqlite3_bind_text(st, num, v ? v : "", -1, SQLITE_TRANSIENT);
	if (d == (double)(long long)d && d > -9e15 && d < 9e15) return sqlite3_bind_int64(st, num, (long long)d);
	return sqlite3_bind_double(st, num, d);
}
SETPARAM(Decimal, const char *, bind_decimal(m->st, num, v))

/* Output parameters come back through `out object`, which cannot be marshalled: not supported. */
#define GETPARAM(name) \
	int CmdGetParameter##name(int h, short num, short child, void *value, int *isNull) { return DBX_NOTSUPPORTED; }
GETPARAM(Bool) GETPARAM(Int16) GETPARAM(Int32) GETPARAM(Int64)
GETPARAM(Float) GETPARAM(Double) GETPARAM(String) GETPARAM(Decimal)

/* ---- cursors (columns are 1-based) ---- */
int CurNext(int h) {
	int rc;
	HANDLE(Cmd, m, h, K_CUR);
	m->hasrow = 0;
	if (m->done || !m->st || !m->ncol) return DBX_EOF;
	rc = sqlite3_step(m->st);
	if (rc == SQLITE_ROW) { m->hasrow = 1; return DBX_OK; }
	m->done = 1;
	return rc == SQLITE_DONE ? DBX_EOF : sqlerr(m);
}

static Cmd *curcol(int h, int col, int needrow, int *rc) {
	Cmd *m = h_get(h, K_CUR);
	*rc = DBX_OK;
	if (!m) *rc = DBX_INVALIDHNDL;
	else if (!m->st || col < 1 || col > m->ncol) *rc = DBX_INVALIDPARAM;
	else if (needrow && !m->hasrow) *rc = DBX_EOF;
	return *rc ? NULL : m;
}

static void curtype(Cmd *m, int col, TInfo *ti) {
	typeinfo(sqlite3_column_decltype(m->st, col - 1), m->hasrow ? sqlite3_column_type(m->st, col - 1) : SQLITE_NULL, ti);
}

int CurGetColumnName(int h, int col, char *value, int len) {
	int rc;
	Cmd *m = curcol(h, col, 0, &rc);
	if (m) put(value, sqlite3_column_name(m->st, col - 1), len);
	return rc;
}

int CurGetColumnTypeName(int h, int col, char *value, int len) {
	int rc;
	Cmd *m = curcol(h, col, 0, &rc);
	TInfo ti;
	if (m) { curtype(m, col, &ti); put(value, ti.base, len); }
	return rc;
}

int CurGetColumnType(int h, int col, short *type, short *subType) {
	int rc;
	Cmd *m = curcol(h, col, 0, &rc);
	TInfo ti;
	*type = *subType = 0;
	if (m) { curtype(m, col, &ti); *type = ti.type; *subType = ti.sub; }
	return rc;
}

int CurGetColumnLength(int h, int col, int *length) {
	int rc;
	Cmd *m = curcol(h, col, 0, &rc);
	TInfo ti;
	*length = 0;
	if (m) { curtype(m, col, &ti); *length = ti.len ? ti.len : m->hasrow ? sqlite3_column_bytes(m->st, col - 1) : 0; }
	return rc;
}

/* Every value getter: ind = 1 and an empty value for NULL, else 0. */
#define CURGET(name, T, expr) \
	int CurGet##name(int h, int col, T *data, int *ind) { \
		int rc; \
		Cmd *m = curcol(h, col, 1, &rc); \
		*data = 0; *ind = 1; \
		if (m && !(*ind = sqlite3_column_type(m->st, col - 1) == SQLITE_NULL)) *data = (T)(expr); \
		return rc; \
	}
CURGET(Int16, short, sqlite3_column_int(m->st, col - 1))
CURGET(Int32, int, sqlite3_column_int(m->st, col - 1))
CURGET(Int64, long long, sqlite3_column_int64(m->st, col - 1))
CURGET(Double, double, sqlite3_column_double(m->st, col - 1))
CURGET(Float, float, sqlite3_column_double(m->st, col - 1))

int CurGetIsNull(int h, int col, int *ind) {
	int rc;
	Cmd *m = curcol(h, col, 1, &rc);
	*ind = m ? sqlite3_column_type(m->st, col - 1) == SQLITE_NULL : 1;
	return rc;
}

int CurGetString(int h, int col, char *data, int *ind) {
	int rc;
	Cmd *m = curcol(h, col, 1, &rc);
	*ind = 1; put(data, "", 4096);
	if (m && !(*ind = sqlite3_column_type(m->st, col - 1) == SQLITE_NULL))
		put(data, (const char *)sqlite3_column_text(m->st, col - 1), 4096);
	return rc;
}

/* Numbers are written with the declared scale (BALDUE NUMERIC(6,2) -> "12.50"); text is passed on as stored. */
int CurGetDecimalAsString(int h, int col, char *data, int *ind) {
	int rc, vt;
	Cmd *m = curcol(h, col, 1, &rc);
	char b[64];
	TInfo ti;
	*ind = 1; put(data, "", 4096);
	if (!m) return rc;
	vt = sqlite3_column_type(m->st, col - 1);
	if ((*ind = vt == SQLITE_NULL)) return DBX_OK;
	curtype(m, col, &ti);
	if (vt == SQLITE_INTEGER && !ti.scale) snprintf(b, sizeof b, "%lld", (long long)sqlite3_column_int64(m->st, col - 1));
	else if (vt == SQLITE_INTEGER || vt == SQLITE_FLOAT)
		snprintf(b, sizeof b, ti.scale ? "%.*f" : "%.*g", ti.scale ? ti.scale : 17, sqlite3_column_double(m->st, col - 1));
	else { put(data, (const char *)sqlite3_column_text(m->st, col - 1), 4096); return DBX_OK; }
	put(data, b, 4096);
	return DBX_OK;
}

/* ---- metadata: rowsets built in memory from SQLite's own catalog ---- */
int MetFree(int h) {
	HANDLE(Met, t, h, K_MET);
	met_clear(t); free(t); h_free(h);
	return DBX_OK;
}

static MRow *met_add(Met *t, const char *lib, const char *tbl) {
	if (t->n == t->cap) {
		MRow *nr = realloc(t->rows, (t->cap * 2 + 16) * sizeof *nr);
		if (!nr) return NULL;
		t->rows = nr; t->cap = t->cap * 2 + 16;
	}
	MRow *r = &t->rows[t->n++];
	memset(r, 0, sizeof *r);
	r->c[3] = strdup(lib); r->c[4] = strdup(tbl);
	return r;
}

static char *num(int v) { char b[16]; snprintf(b, sizeof b, "%d", v); return strdup(b); }
static char *dup(const char *s) { return s ? strdup(s) : NULL; }

static int match(const char *filter, const char *name) { return !*filter || (name && !strcasecmp(filter, name)); }

/* Rows of one table for the column, primary-key and index kinds. */
static int met_table(Met *t, int kind, const char *lib, const char *tbl, const char *colf) {
	static const char *q[] = {
		[MD_COLUMN] = "select cid + 1, name, type, \"notnull\" or pk > 0 from pragma_table_info(?1, ?2) order by cid",
		[MD_PRIMARYKEY] = "select pk, name from pragma_table_info(?1, ?2) where pk > 0 order by pk",
		[MD_INDEX] = "select il.name, ix.name, ix.seqno + 1, il.\"unique\", ix.desc from pragma_index_list(?1, ?2) il, "
		             "pragma_index_xinfo(il.name, ?2) ix where ix.key = 1 and il.origin <> 'pk' "
		             "and il.name not like 'sqlite^_autoindex%' escape '^' order by il.name, ix.seqno",
	};
	sqlite3_stmt *s;
	int rc;
	MRow *r;
	if (sqlite3_prepare_v2(t->con->db, q[kind], -1, &s, NULL) != SQLITE_OK) return SQLITE_ERROR;
	sqlite3_bind_text(s, 1, tbl, -1, SQLITE_STATIC); sqlite3_bind_text(s, 2, lib, -1, SQLITE_STATIC);
	while ((rc = sqlite3_step(s)) == SQLITE_ROW) {
		const char *a = (const char *)sqlite3_column_text(s, 1);
		if (kind == MD_COLUMN && !match(colf, a)) continue;
		if (!(r = met_add(t, lib, tbl))) { rc = SQLITE_NOMEM; break; }
		if (kind == MD_COLUMN) {
			TInfo ti;
			typeinfo((const char *)sqlite3_column_text(s, 2), SQLITE_NULL, &ti);
			r->c[5] = dup(a); r->c[6] = num(sqlite3_column_int(s, 0)); r->c[9] = dup(ti.base);
			r->c[11] = num(ti.len); r->c[12] = num(ti.prec); r->c[13] = num(ti.scale);
			r->c[14] = num(!sqlite3_column_int(s, 3));
			r->type = ti.type; r->sub = ti.sub; r->hastype = 1;
		} else if (kind == MD_PRIMARYKEY) {
			char key[300];
			snprintf(key, sizeof key, "PK_%s", tbl);
			r->c[6] = dup(a); r->c[7] = num(sqlite3_column_int(s, 0)); r->c[8] = dup(key);
		} else {
			r->c[5] = dup((const char *)sqlite3_column_text(s, 0)); r->c[6] = dup(a);
			r->c[7] = num(sqlite3_column_int(s, 2)); r->c[9] = num(sqlite3_column_int(s, 3) ? IT_INDEX : 0);
			r->c[10] = dup(sqlite3_column_int(s, 4) ? "D" : "A");
		}
	}
	sqlite3_finalize(s);
	return rc == SQLITE_DONE ? SQLITE_OK : rc;
}

/* owner = library (attached database), empty for all; object and column names compare case-insensitively. */
int MetOpenSchema(int h, int kind, const char *catalog, const char *owner, const char *object, const char *column,
                  int objType) {
	char own[256], obj[256], col[256], *dot;
	sqlite3_stmt *dbs, *tbs;
	int rc = SQLITE_OK;
	HANDLE(Met, t, h, K_MET);
	met_clear(t);
	if (!t->con->db) return seterr(t->con->err, DBX_SQLERROR, "not connected");
	if (kind < MD_TABLE || kind > MD_PROCPARAMS) return DBX_INVALIDPARAM;
	if (kind == MD_PROCEDURE || kind == MD_PROCPARAMS) return DBX_OK;   /* SQLite has no stored procedures */
	unq(own, owner, sizeof own); unq(obj, object, sizeof obj); unq(col, column, sizeof col);
	if ((dot = strchr(obj, '.'))) {   /* LIB.TABLE as the object name */
		*dot = 0;
		if (!*own) unq(own, obj, sizeof own);
		unq(obj, dot + 1, sizeof obj);
	}
	if (sqlite3_prepare_v2(t->con->db, "select name from pragma_database_list where name <> 'temp' order by seq",
	                       -1, &dbs, NULL) != SQLITE_OK)
		return seterr(t->con->err, DBX_SQLERROR, "%s", sqlite3_errmsg(t->con->db));
	while (rc == SQLITE_OK && sqlite3_step(dbs) == SQLITE_ROW) {
		const char *lib = (const char *)sqlite3_column_text(dbs, 0);
		char *sql;
		if (!match(own, lib)) continue;
		sql = sqlite3_mprintf("select type, name from \"%w\".sqlite_master where type in ('table', 'view') "
		                      "and name not like 'sqlite^_%%' escape '^' order by name", lib);
		rc = sqlite3_prepare_v2(t->con->db, sql, -1, &tbs, NULL);
		sqlite3_free(sql);
		while (rc == SQLITE_OK && sqlite3_step(tbs) == SQLITE_ROW) {
			const char *type = (const char *)sqlite3_column_text(tbs, 0), *name = (const char *)sqlite3_column_text(tbs, 1);
			int view = !strcmp(type, "view");
			MRow *r;
			if (!match(obj, name)) continue;
			if (kind != MD_TABLE) rc = met_table(t, kind, lib, name, col);
			else if (objType && !(objType & (view ? TT_VIEW : TT_TABLE))) continue;
			else if (!(r = met_add(t, lib, name))) rc = SQLITE_NOMEM;
			else r->c[5] = dup(view ? "VIEW" : "TABLE");
		}
		sqlite3_finalize(tbs);
	}
	sqlite3_finalize(dbs);
	if (rc == SQLITE_NOMEM) return DBX_NOMEMORY;
	if (rc != SQLITE_OK) return seterr(t->con->err, DBX_SQLERROR, "%s", sqlite3_errmsg(t->con->db));
	return DBX_OK;
}

int MetCloseSchema(int h) {
	HANDLE(Met, t, h, K_MET);
	met_clear(t);
	return DBX_OK;
}

int MetNext(int h) {
	HANDLE(Met, t, h, K_MET);
	if (t->pos >= t->n) return DBX_EOF;
	t->pos++;
	return DBX_OK;
}

static const char *metcell(int h, int col, MRow **row, int *rc) {
	Met *t = h_get(h, K_MET);
	*row = NULL;
	if (!t) *rc = DBX_INVALIDHNDL;
	else if (t->pos < 1 || t->pos > t->n) *rc = DBX_EOF;
	else if (col < 0 || col >= MCOLS) *rc = DBX_INVALIDPARAM;
	else { *rc = DBX_OK; *row = &t->rows[t->pos - 1]; return (*row)->c[col]; }
	return NULL;
}

int MetGetString(int h, int col, char *data, int *ind) {
	MRow *r;
	int rc;
	const char *v = metcell(h, col, &r, &rc);
	*ind = !v; put(data, v, 80);
	return rc;
}

int MetGetInt32(int h, int col, int *data, int *ind) {
	MRow *r;
	int rc;
	const char *v = metcell(h, col, &r, &rc);
	*ind = !v; *data = v ? atoi(v) : 0;
	return rc;
}

int MetGetType(int h, short *type, short *subType, int *ind) {
	MRow *r;
	int rc;
	metcell(h, 0, &r, &rc);
	*ind = !(r && r->hastype);
	*type = *ind ? 0 : r->type; *subType = *ind ? 0 : r->sub;
	return rc;
}
