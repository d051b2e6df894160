/* Stand-in for the iSeries client library (dbexpca400), built on SQLite: the dbExpress driver that 003's TSQLConnection
   loads (GetDriverFunc getSQLDriverISERIES) and calls through Elrevia.Vcl.DBXpress.Unit. It is built together with the
   flat API (this file includes dbexpca400.c), so both work on the same handles, connections and data folder.
   Every object is an IUnknown-style object: a vtable pointer, then QueryInterface/AddRef/Release, then the methods in
   the order of the interfaces ISQLDriver, ISQLConnection, ISQLCommand, ISQLCursor and ISQLMetaData declared in
   Elrevia.Vcl/src/DBXpress. The handles SqlExpr keeps are these object pointers; its release is Release. */
#include "dbexpca400.c"
#include <stdint.h>

/* Option numbers: the same as the enums of Elrevia.Vcl.DBXpress (DBXpress.Types.cs). */
enum { eConnCallBack = 7, eConnCallBackInfo = 9, eConnMaxActiveComm = 10, eConnQualifiedName = 17, eConnCatalogName = 18,
       eConnSchemaName = 19, eConnObjectName = 20, eConnQuotedObjectName = 21 };
enum { eMetaSchemaName = 1, eMetaObjectQuoteChar = 3, eMetaSupportsTransaction = 4, eMetaSupportsTransactions = 5 };
enum { paramOUT = 2, paramRET = 4 };

/* dbExpress status codes (SqlExpr's table DbxError, 64 no data, 65 SQL error; 100 from getNextCursor: no more) */
enum { X_OK = 0, X_NOMEMORY = 2, X_INVALIDHNDL = 4, X_NOTSUPPORTED = 5, X_OUTOFRANGE = 8, X_INVALIDPARAM = 9, X_EOF = 10,
       X_SQLERROR = 65, X_NOMORECURSORS = 100 };
/* dbExpress column types and subtypes (SqlExpr's DataTypeMap / BlobTypeMap) */
enum { T_STRING = 1, T_DATE = 2, T_BLOB = 3, T_BOOL = 4, T_INT16 = 5, T_INT32 = 6, T_DOUBLE = 7, T_BCD = 8, T_BYTES = 9,
       T_TIME = 10, T_DATETIME = 11, T_UINT16 = 12, T_VARBYTES = 15, T_TIMESTAMP = 24, T_FMTBCD = 25 };
enum { ST_MEMO = 22, ST_BINARY = 23, ST_FMTMEMO = 24, ST_FIXED = 31 };
/* trace categories: the bits of SqlExpr's TSQLTraceFlags */
enum { TR_PREPARE = 1, TR_EXECUTE = 2, TR_ERROR = 4, TR_CONNECT = 16, TR_TRANSACT = 32 };

static int xrc(int rc) {   /* flat status -> dbExpress status */
	switch (rc) {
	case DBX_OK: return X_OK;
	case DBX_NOMEMORY: return X_NOMEMORY;
	case DBX_INVALIDHNDL: return X_INVALIDHNDL;
	case DBX_NOTSUPPORTED: return X_NOTSUPPORTED;
	case DBX_INVALIDPARAM: return X_INVALIDPARAM;
	case DBX_EOF: return X_EOF;
	default: return X_SQLERROR;
	}
}

/* ---- objects ---- */
typedef struct XObj { const void *const *vt; const unsigned char *iid; int refs; void (*drop)(struct XObj *); } XObj;
typedef struct XCon { XObj o; int con; void *cb; int cbinfo; char qn[3][128]; } XCon;   /* qn: catalog, schema, object */
typedef struct XCmd { XObj o; XCon *c; int cmd; } XCmd;
typedef struct XCol { char name[128]; short type, sub; int len, prec, scale; } XCol;
typedef struct XCur { XObj o; XCmd *m; int cur, pending, ncol; XCol *cols; Met *rs; char err[ERRLEN]; } XCur;  /* m: SQL, rs: rowset */
typedef struct XMeta { XObj o; XCon *c; int met; char schema[128], err[ERRLEN]; } XMeta;

#define XIID(k) {0x01, 0x6C, 0x5A, 0x8D, 0x1A, 0x4E, 0x6B, 0x4C, 0x9D, 0x3E, 0x5A, 0x0C, 0x7F, 0x1B, 0x2E, k}
static const unsigned char IID_UNK[16] = {0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46},
	IID_DRV[16] = XIID(1), IID_CON[16] = XIID(2), IID_CMD[16] = XIID(3), IID_CUR[16] = XIID(4), IID_MET[16] = XIID(5);

static int qi(XObj *o, const unsigned char *iid, void **out) {
	*out = NULL;
	if (memcmp(iid, IID_UNK, 16) && memcmp(iid, o->iid, 16)) return (int)0x80004002;   /* E_NOINTERFACE */
	__atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	*out = o;
	return 0;
}
static unsigned addref(XObj *o) { return __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST); }
static unsigned release(XObj *o) {
	int r = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	if (!r) { if (o->drop) o->drop(o); free(o); }
	return r;
}

static void *xnew(size_t size, const void *const *vt, const unsigned char *iid, void (*drop)(XObj *)) {
	XObj *o = calloc(1, size);
	if (o) { o->vt = vt; o->iid = iid; o->refs = 1; o->drop = drop; }
	return o;
}

static void trace(XCon *c, unsigned cat, const char *fmt, ...) {
	struct __attribute__((packed)) { char text[1024]; unsigned cat; int client; unsigned short len; } d;   /* SQLTRACEDesc */
	va_list ap;
	if (!c || !c->cb) return;
	va_start(ap, fmt); vsnprintf(d.text, sizeof d.text, fmt, ap); va_end(ap);
	d.cat = cat; d.client = c->cbinfo; d.len = strlen(d.text);
	((int (*)(unsigned, void *))c->cb)(cat, &d);
}

static int getopt_put(void *value, short max, short *len, const void *src, int n) {
	if (n > max) n = max;
	if (value && n > 0) memcpy(value, src, n);
	if (len) *len = n;
	return X_OK;
}

/* ---- dates: the day number is Delphi's TimeStamp.Date (1 = 0001-01-01), times are milliseconds since midnight ---- */
static int day_number(int y, int m, int d) {
	y -= m <= 2;
	int era = (y >= 0 ? y : y - 399) / 400, yoe = y - era * 400;
	int doe = yoe * 365 + yoe / 4 - yoe / 100 + (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
	return era * 146097 + doe - 719468 + 719163;
}
static void civil(int n, int *y, int *m, int *d) {
	int z = n - 719163 + 719468, era = (z >= 0 ? z : z - 146096) / 146097, doe = z - era * 146097;
	int yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365, doy = doe - (365 * yoe + yoe / 4 - yoe / 100), mp = (5 * doy + 2) / 153;
	*d = doy - (153 * mp + 2) / 5 + 1; *m = mp < 10 ? mp + 3 : mp - 9; *y = yoe + era * 400 + (*m <= 2);
}
/* "YYYY-MM-DD[ T]HH:MM:SS[.fff]", a date alone or a time alone -> y, mo, d, h, mi, s, ms */
static void parse_dt(const char *s, int v[7]) {
	double sec = 0;
	memset(v, 0, 7 * sizeof *v);
	if (!s) return;
	if (sscanf(s, "%d-%d-%d", &v[0], &v[1], &v[2]) == 3) {
		if (!(s = strpbrk(s, " T"))) return;
		s++;
	}
	if (sscanf(s, "%d:%d:%lf", &v[3], &v[4], &sec) >= 2) { v[5] = (int)sec; v[6] = (int)((sec - v[5]) * 1000 + 0.5); }
}

/* ---- BCD: Precision, SignSpecialPlaces (0x80 sign, low 6 bits places), 32 bytes of digits, high nibble first ---- */
static int to_bcd(const char *s, unsigned char *b) {
	int n = 0, places = 0, dot = 0, neg = 0;
	memset(b, 0, 34);
	s = skipws(s ? s : "");
	if (*s == '-' || *s == '+') neg = *s++ == '-';
	for (; *s; s++) {
		if (*s == '.' && !dot) { dot = 1; continue; }
		if (!isdigit((unsigned char)*s)) break;
		if (!n && !dot && *s == '0') continue;
		if (n == 64) return X_OUTOFRANGE;
		b[2 + n / 2] |= (*s - '0') << (n % 2 ? 0 : 4);
		n++; places += dot;
	}
	b[0] = n ? n : 1; b[1] = places | (neg ? 0x80 : 0);
	return X_OK;
}
static void from_bcd(const unsigned char *b, char *s) {
	int n = b[0] > 64 ? 64 : b[0], places = b[1] & 0x3f;
	if (b[1] & 0x80) *s++ = '-';
	if (places >= n) *s++ = '0';
	for (int i = 0; i < n; i++) {
		if (i == n - places) *s++ = '.';
		*s++ = '0' + ((b[2 + i / 2] >> (i % 2 ? 0 : 4)) & 15);
	}
	*s = 0;
}

/* ---- column types: the flat API's declared-type reading, mapped to dbExpress ---- */
static void xcol(const TInfo *ti, int declared, XCol *c) {
	static const struct { short type, sub; int len, prec; } map[] = {
		[BDP_STRING] = {T_STRING, 0, 255, 255}, [BDP_BOOLEAN] = {T_BOOL, 0, 2, 1}, [BDP_INT16] = {T_INT16, 0, 2, 5},
		[BDP_INT32] = {T_INT32, 0, 4, 10}, [BDP_INT64] = {T_BCD, 0, 34, 19}, [BDP_FLOAT] = {T_DOUBLE, 0, 8, 15},
		[BDP_DOUBLE] = {T_DOUBLE, 0, 8, 15}, [BDP_DECIMAL] = {T_BCD, 0, 34, 0}, [BDP_DATE] = {T_DATE, 0, 4, 10},
		[BDP_TIME] = {T_TIME, 0, 4, 8}, [BDP_DATETIME] = {T_TIMESTAMP, 0, 16, 26}, [BDP_BINARY] = {T_BYTES, 0, 0, 0},
		[BDP_VARBINARY] = {T_VARBYTES, 0, 0, 0}, [BDP_BLOB] = {T_BLOB, ST_BINARY, 0, 0},
	};
	int t = ti->type < (int)(sizeof map / sizeof *map) && map[ti->type].type ? ti->type : BDP_BLOB;
	c->type = map[t].type; c->sub = map[t].sub; c->len = map[t].len; c->prec = map[t].prec; c->scale = 0;
	if ((t == BDP_STRING || t == BDP_BINARY || t == BDP_VARBINARY) && ti->size) c->len = c->prec = ti->size;
	if (t == BDP_STRING && ti->sub == BDP_FIXED) c->sub = ST_FIXED;
	if (t == BDP_STRING && !ti->size && declared && (!strncmp(ti->base, "CLOB", 4) || !strncmp(ti->base, "TEXT", 4))) {
		c->type = T_BLOB; c->sub = ST_MEMO; c->len = c->prec = 0;
	}
	if (t == BDP_INT64 && !declared) { c->type = T_INT32; c->len = 4; c->prec = 10; }   /* count(*) and the like */
	if (t == BDP_DECIMAL && ti->size) { c->prec = ti->size; c->scale = ti->scale; }
	else if (t == BDP_DECIMAL) { c->type = T_DOUBLE; c->len = 8; c->prec = 15; }
}

/* ---- cursors: a running statement of a command, or a rowset (metadata) ---- */
static void cur_drop(XObj *o) {
	XCur *u = (XCur *)o;
	Cmd *m = u->m ? h_get(u->m->cmd, K_CMD) : NULL;
	if (m && m->st) { sqlite3_reset(m->st); m->done = 1; m->hasrow = 0; }
	if (u->m) release(&u->m->o);
	if (u->rs) { met_clear(u->rs); free(u->rs); }
	free(u->cols);
}

static int cur_col(XCur *u, unsigned short col, XCol **c) {
	if (col < 1 || col > u->ncol) return X_INVALIDPARAM;
	*c = &u->cols[col - 1];
	return X_OK;
}

/* The current value of a column: SQL cursors give the statement (and its text), rowsets the text only. */
static int cell(XCur *u, unsigned short col, int *isNull, sqlite3_stmt **st, const char **s) {
	Cmd *m = u->m ? h_get(u->m->cmd, K_CMD) : NULL;
	*isNull = 1; *st = NULL; *s = NULL;
	if (col < 1 || col > u->ncol) return X_INVALIDPARAM;
	if (u->m) {
		if (!m || !m->st) return X_INVALIDHNDL;
		if (!m->hasrow || u->pending) return X_EOF;
		*st = m->st;
		*isNull = sqlite3_column_type(m->st, col - 1) == SQLITE_NULL;
		*s = (const char *)sqlite3_column_text(m->st, col - 1);
	} else {
		if (u->rs->pos < 1 || u->rs->pos > u->rs->n) return X_EOF;
		*s = u->rs->rows[u->rs->pos - 1].c[col - 1];
		*isNull = !*s;
	}
	return X_OK;
}
#define CELL(u, col, isNull) sqlite3_stmt *st; const char *s; int rc = cell(u, col, isNull, &st, &s); if (rc || *isNull) return rc

static int cur_GetOption(XCur *u, int opt, void *value, short max, short *len) { if (len) *len = 0; return X_NOTSUPPORTED; }
static const char *cur_err(XCur *u) { Cmd *m = u->m ? h_get(u->m->cmd, K_CMD) : NULL; return m ? m->err : u->err; }
static int cur_getErrorMessage(XCur *u, char *msg) { strcpy(msg, cur_err(u)); return X_OK; }
static int cur_getErrorMessageLen(XCur *u, short *len) { *len = strlen(cur_err(u)); return X_OK; }
static int cur_getColumnCount(XCur *u, unsigned short *n) { *n = u->ncol; return X_OK; }
static int cur_getColumnName(XCur *u, unsigned short col, char *name) {
	XCol *c;
	int rc = cur_col(u, col, &c);
	if (!rc) strcpy(name, c->name);
	return rc;
}
static int cur_getColumnType(XCur *u, unsigned short col, unsigned short *type, unsigned short *sub) {
	XCol *c;
	int rc = cur_col(u, col, &c);
	if (!rc) { *type = c->type; *sub = c->sub; }
	return rc;
}
static int cur_getColumnLength(XCur *u, unsigned short col, unsigned *len) { XCol *c; int rc = cur_col(u, col, &c); if (!rc) *len = c->len; return rc; }
static int cur_getColumnPrecision(XCur *u, unsigned short col, short *p) { XCol *c; int rc = cur_col(u, col, &c); if (!rc) *p = c->prec; return rc; }
static int cur_getColumnScale(XCur *u, unsigned short col, short *p) { XCol *c; int rc = cur_col(u, col, &c); if (!rc) *p = c->scale; return rc; }

/* nullable and read-only come from the column's table (NOT NULL); an expression is nullable and read-only */
static int colmeta(XCur *u, unsigned short col, int *notnull) {
	Cmd *m = u->m ? h_get(u->m->cmd, K_CMD) : NULL;
	const char *tbl;
	*notnull = 0;
	if (col < 1 || col > u->ncol) return -1;
	if (!(tbl = m && m->st ? sqlite3_column_table_name(m->st, col - 1) : NULL)) return 0;
	sqlite3_table_column_metadata(m->con->db, sqlite3_column_database_name(m->st, col - 1), tbl,
	                              sqlite3_column_origin_name(m->st, col - 1), NULL, NULL, notnull, NULL, NULL);
	return 1;
}
static int cur_isNullable(XCur *u, unsigned short col, int *v) { int nn, t = colmeta(u, col, &nn); *v = !nn; return t < 0 ? X_INVALIDPARAM : X_OK; }
static int cur_isReadOnly(XCur *u, unsigned short col, int *v) { int nn, t = colmeta(u, col, &nn); *v = !t; return t < 0 ? X_INVALIDPARAM : X_OK; }

static int cur_next(XCur *u) {
	Cmd *m;
	if (!u->m) return ++u->rs->pos > u->rs->n ? (u->rs->pos = u->rs->n + 1, X_EOF) : X_OK;
	if (!(m = h_get(u->m->cmd, K_CMD))) return X_INVALIDHNDL;
	if (u->pending) { u->pending = 0; return m->hasrow ? X_OK : X_EOF; }
	return xrc(CurNext(u->cur));
}

/* The text is cut to the column's length, so it fits the buffer SqlExpr sized from it. */
static int cur_getString(XCur *u, unsigned short col, char *buf, int *isNull) {
	*buf = 0;
	CELL(u, col, isNull);
	size_t n = strlen(s), max = u->cols[col - 1].len;
	if (n > max) n = max;
	memcpy(buf, s, n); buf[n] = 0;
	return X_OK;
}
static int cur_getShort(XCur *u, unsigned short col, short *v, int *isNull) { CELL(u, col, isNull); *v = st ? sqlite3_column_int(st, col - 1) : atoi(s); return X_OK; }
static int cur_getLong(XCur *u, unsigned short col, int *v, int *isNull) { CELL(u, col, isNull); *v = st ? sqlite3_column_int(st, col - 1) : atoi(s); return X_OK; }
static int cur_getDouble(XCur *u, unsigned short col, double *v, int *isNull) { CELL(u, col, isNull); *v = st ? sqlite3_column_double(st, col - 1) : atof(s); return X_OK; }

/* Numbers are written with the column's scale (BALDUE NUMERIC(6,2): 212.5 -> 212.50). */
static int cur_getBcd(XCur *u, unsigned short col, unsigned char *b, int *isNull) {
	char t[64];
	CELL(u, col, isNull);
	int vt = st ? sqlite3_column_type(st, col - 1) : SQLITE_TEXT, scale = u->cols[col - 1].scale;
	if (vt == SQLITE_INTEGER && !scale) snprintf(t, sizeof t, "%lld", (long long)sqlite3_column_int64(st, col - 1));
	else if (vt == SQLITE_INTEGER || vt == SQLITE_FLOAT) snprintf(t, sizeof t, "%.*f", scale, sqlite3_column_double(st, col - 1));
	else put(t, s, sizeof t);
	return to_bcd(t, b);
}
static int cur_getTimeStamp(XCur *u, unsigned short col, unsigned char *b, int *isNull) {   /* TSQLTimeStamp, 16 bytes */
	int v[7];
	CELL(u, col, isNull);
	parse_dt(s, v);
	for (int i = 0; i < 6; i++) { unsigned short w = v[i]; memcpy(b + 2 * i, &w, 2); }
	memcpy(b + 12, &v[6], 4);
	return X_OK;
}
static int cur_getTime(XCur *u, unsigned short col, int *ms, int *isNull) {
	int v[7];
	CELL(u, col, isNull);
	parse_dt(s, v);
	*ms = ((v[3] * 60 + v[4]) * 60 + v[5]) * 1000 + v[6];
	return X_OK;
}
static int cur_getDate(XCur *u, unsigned short col, int *day, int *isNull) {
	int v[7];
	CELL(u, col, isNull);
	parse_dt(s, v);
	*day = day_number(v[0], v[1], v[2]);
	return X_OK;
}
/* type 9: the bytes padded with zeros to the column length; type 15: a 2-byte length, then the bytes */
static int cur_getBytes(XCur *u, unsigned short col, unsigned char *b, int *isNull) {
	CELL(u, col, isNull);
	XCol *c = &u->cols[col - 1];
	int n = st ? sqlite3_column_bytes(st, col - 1) : (int)strlen(s);
	const void *p = st ? sqlite3_column_blob(st, col - 1) : s;
	unsigned short w;
	if (n > c->len) n = c->len;
	if (c->type == T_VARBYTES) { w = n; memcpy(b, &w, 2); b += 2; }
	else memset(b, 0, c->len);
	memcpy(b, p, n);
	return X_OK;
}
static int cur_getBlobSize(XCur *u, unsigned short col, unsigned *size, int *isNull) {
	*size = 0;
	CELL(u, col, isNull);
	*size = st ? sqlite3_column_bytes(st, col - 1) : strlen(s);
	return X_OK;
}
static int cur_getBlob(XCur *u, unsigned short col, void *buf, int *isNull, unsigned len) {
	CELL(u, col, isNull);
	unsigned n = st ? sqlite3_column_bytes(st, col - 1) : strlen(s);
	memcpy(buf, st ? sqlite3_column_blob(st, col - 1) : s, n < len ? n : len);
	return X_OK;
}

static const void *const cur_vt[] = {
	qi, addref, release, cur_GetOption, cur_getErrorMessage, cur_getErrorMessageLen, cur_getColumnCount, cur_getColumnName,
	cur_getColumnType, cur_getColumnLength, cur_getColumnPrecision, cur_getColumnScale, cur_isNullable, cur_isReadOnly,
	cur_next, cur_getString, cur_getShort, cur_getLong, cur_getDouble, cur_getBcd, cur_getTimeStamp, cur_getTime,
	cur_getDate, cur_getBytes, cur_getBlobSize, cur_getBlob,
};

/* A SQL cursor reads its first row at once, so expressions (no declared type) are typed by their first value. */
static int cur_sql(XCmd *x, int cur, void **out) {
	Cmd *m = h_get(x->cmd, K_CMD);
	XCur *u = xnew(sizeof *u, cur_vt, IID_CUR, cur_drop);
	int rc;
	if (!u || !(u->cols = calloc(m->ncol, sizeof *u->cols))) { free(u); return X_NOMEMORY; }
	u->m = x; addref(&x->o); u->cur = cur; u->ncol = m->ncol; u->pending = 1;
	if ((rc = CurNext(cur)) != DBX_OK && rc != DBX_EOF) { release(&u->o); return xrc(rc); }
	for (int i = 0; i < u->ncol; i++) {
		const char *decl = sqlite3_column_decltype(m->st, i);
		TInfo ti;
		typeinfo(decl, m->hasrow ? sqlite3_column_type(m->st, i) : SQLITE_NULL, &ti);
		xcol(&ti, decl != NULL, &u->cols[i]);
		put(u->cols[i].name, sqlite3_column_name(m->st, i), sizeof u->cols[i].name);
	}
	*out = u;
	return X_OK;
}

/* A rowset's columns come from a spec: names separated by blanks, '#' marks an integer column. */
static XCur *cur_rows(const char *spec) {
	XCur *u = xnew(sizeof *u, cur_vt, IID_CUR, cur_drop);
	int n = 1;
	for (const char *p = spec; *p; p++) n += *p == ' ';
	if (!u || !(u->rs = calloc(1, sizeof *u->rs)) || !(u->cols = calloc(n, sizeof *u->cols))) {
		if (u) { free(u->rs); free(u); }
		return NULL;
	}
	for (const char *p = spec; u->ncol < n; p += strcspn(p, " "), p += *p == ' ') {
		XCol *c = &u->cols[u->ncol++];
		int isint = *p == '#';
		snprintf(c->name, sizeof c->name, "%.*s", (int)strcspn(p + isint, " "), p + isint);
		c->type = isint ? T_INT32 : T_STRING; c->len = c->prec = isint ? 4 : 128;
	}
	return u;
}

static int rs_row(XCur *u, ...) {   /* ncol values (NULL = no value) */
	Met *t = u->rs;
	va_list ap;
	if (t->n == t->cap) {
		MRow *nr = realloc(t->rows, (t->cap * 2 + 16) * sizeof *nr);
		if (!nr) return X_NOMEMORY;
		t->rows = nr; t->cap = t->cap * 2 + 16;
	}
	MRow *r = &t->rows[t->n++];
	memset(r, 0, sizeof *r);
	va_start(ap, u);
	for (int i = 0; i < u->ncol && i < MCOLS; i++) r->c[i] = dup(va_arg(ap, const char *));
	va_end(ap);
	return X_OK;
}

/* ---- commands ---- */
static void cmd_drop(XObj *o) {
	XCmd *x = (XCmd *)o;
	Cmd *m = h_get(x->cmd, K_CMD);
	if (m) { cmd_clear(m); if (m->cur) h_free(m->cur); h_free(x->cmd); free(m); }
	release(&x->c->o);
}

static Cmd *cmd_of(XCmd *x) { return h_get(x->cmd, K_CMD); }

/* An error of the command: its text also goes to the connection (SqlExpr reads parameter errors from there). */
static int cmd_fail(XCmd *x, int rc) {
	Cmd *m = cmd_of(x);
	Con *c = h_get(x->c->con, K_CON);
	if (rc && m && c && m->err[0]) strcpy(c->err, m->err);
	if (m && rc == X_SQLERROR) trace(x->c, TR_ERROR, "%s", m->err);
	return rc;
}

static int cmd_SetOption(XCmd *x, int opt, intptr_t value) { return X_OK; }

/* Values arrive as TParam.GetData writes them; dates, times and time stamps are bound as ISO text. */
static int cmd_setParameter(XCmd *x, unsigned short num, unsigned short child, int ptype, unsigned short type,
                            unsigned short sub, int prec, int scale, unsigned len, void *buf, int ind) {
	char t[80];
	int rc, v[7] = {0}, day = 0, ms = -1;
	short w;
	Cmd *m = parcmd(x->cmd, num, &rc);
	if (!m) return cmd_fail(x, xrc(rc));
	if (ptype == paramOUT || ptype == paramRET) return cmd_fail(x, seterr(m->err, X_NOTSUPPORTED, "output parameters are not supported"));
	if (ind || !buf) return cmd_fail(x, xrc(bindrc(m, sqlite3_bind_null(m->st, num))));
	switch (type) {
	case T_STRING: rc = sqlite3_bind_text(m->st, num, buf, -1, SQLITE_TRANSIENT); break;
	case T_INT16: case T_BOOL: memcpy(&w, buf, 2); rc = sqlite3_bind_int(m->st, num, w); break;
	case T_UINT16: memcpy(&w, buf, 2); rc = sqlite3_bind_int(m->st, num, (unsigned short)w); break;
	case T_INT32: rc = sqlite3_bind_int(m->st, num, *(int *)buf); break;
	case T_DOUBLE: rc = sqlite3_bind_double(m->st, num, *(double *)buf); break;
	case T_BCD: case T_FMTBCD: from_bcd(buf, t); rc = bind_decimal(m->st, num, t); break;
	case T_BLOB:
		if (sub == ST_MEMO || sub == ST_FMTMEMO) rc = sqlite3_bind_text(m->st, num, buf, len, SQLITE_TRANSIENT);
		else rc = sqlite3_bind_blob(m->st, num, buf, len, SQLITE_TRANSIENT);
		break;
	case T_BYTES: case T_VARBYTES: rc = sqlite3_bind_blob(m->st, num, buf, len, SQLITE_TRANSIENT); break;
	case T_DATE: day = *(int *)buf; break;
	case T_TIME: ms = *(int *)buf; break;
	case T_DATETIME: { double d = *(double *)buf; day = (int)(d / 86400000); ms = (int)(d - day * 86400000.0); break; }
	case T_TIMESTAMP:
		for (int i = 0; i < 6; i++) { unsigned short u; memcpy(&u, (char *)buf + 2 * i, 2); v[i] = u; }
		memcpy(&v[6], (char *)buf + 12, 4);
		ms = ((v[3] * 60 + v[4]) * 60 + v[5]) * 1000 + v[6];
		break;
	default: return cmd_fail(x, seterr(m->err, X_NOTSUPPORTED, "parameter %d: type %d is not supported", num, type));
	}
	if (type == T_DATE || type == T_DATETIME) civil(day, &v[0], &v[1], &v[2]);
	if (type == T_DATE || type == T_TIME || type == T_DATETIME || type == T_TIMESTAMP) {
		int n = 0;
		if (type != T_TIME) n = snprintf(t, sizeof t, "%04d-%02d-%02d", v[0], v[1], v[2]);
		if (type != T_DATE)
			snprintf(t + n, sizeof t - n, "%s%02d:%02d:%02d.%03d", n ? " " : "", ms / 3600000, ms / 60000 % 60, ms / 1000 % 60, ms % 1000);
		if (type != T_DATE && ms % 1000 == 0) t[strlen(t) - 4] = 0;
		rc = sqlite3_bind_text(m->st, num, t, -1, SQLITE_TRANSIENT);
	}
	return cmd_fail(x, xrc(bindrc(m, rc)));
}

static int cmd_getParameter(XCmd *x, unsigned short num, unsigned short child, void *buf, int len, int *isNull) {
	Cmd *m = cmd_of(x);
	*isNull = 1;
	return m ? seterr(m->err, X_NOTSUPPORTED, "output parameters are not supported") : X_INVALIDHNDL;
}

static int cmd_prepare(XCmd *x, const char *sql, unsigned short count) {
	int cols;
	trace(x->c, TR_PREPARE, "%s", sql ? sql : "");
	return cmd_fail(x, xrc(CmdPrepare(x->cmd, sql, count, &cols)));
}

/* A query gives a cursor; any other statement runs to its end here and gives none. */
static int cmd_execute(XCmd *x, void **cursor) {
	Cmd *m = cmd_of(x);
	int cur, rc;
	*cursor = NULL;
	if (!m) return X_INVALIDHNDL;
	trace(x->c, TR_EXECUTE, "%s", m->st ? sqlite3_sql(m->st) : "");
	if ((rc = xrc(CmdExecute(x->cmd, &cur)))) return cmd_fail(x, rc);
	return m->ncol ? cmd_fail(x, cur_sql(x, cur, cursor)) : X_OK;
}

static int cmd_executeImmediate(XCmd *x, const char *sql, void **cursor) {
	int rc = cmd_prepare(x, sql, 0);
	*cursor = NULL;
	return rc ? rc : cmd_execute(x, cursor);
}

static int cmd_getNextCursor(XCmd *x, void **cursor) { *cursor = NULL; return X_NOMORECURSORS; }   /* one result set a statement */

static int cmd_getRowsAffected(XCmd *x, unsigned *rows) {
	Cmd *m = cmd_of(x);
	*rows = m && m->rows > 0 ? m->rows : 0;
	return m ? X_OK : X_INVALIDHNDL;
}

static int cmd_close(XCmd *x) {   /* ends the reading; the prepared statement stays for the next execute */
	Cmd *m = cmd_of(x);
	if (m && m->st) { sqlite3_reset(m->st); m->done = 1; m->hasrow = 0; }
	return X_OK;
}

static int cmd_getErrorMessage(XCmd *x, char *msg) { Cmd *m = cmd_of(x); strcpy(msg, m ? m->err : ""); return X_OK; }
static int cmd_getErrorMessageLen(XCmd *x, short *len) { Cmd *m = cmd_of(x); *len = m ? strlen(m->err) : 0; return X_OK; }

static const void *const cmd_vt[] = {
	qi, addref, release, cmd_SetOption, cmd_setParameter, cmd_getParameter, cmd_prepare, cmd_execute,
	cmd_executeImmediate, cmd_getNextCursor, cmd_getRowsAffected, cmd_close, cmd_getErrorMessage, cmd_getErrorMessageLen,
};

/* ---- metadata: the flat API's rowsets, re-laid as dbExpress schema cursors ---- */
static void meta_drop(XObj *o) { XMeta *t = (XMeta *)o; MetFree(t->met); release(&t->c->o); }

static int meta_SetOption(XMeta *t, int opt, intptr_t value) {
	if (opt == eMetaSchemaName) unq(t->schema, value ? (const char *)value : "", sizeof t->schema);
	return X_OK;
}

static int meta_GetOption(XMeta *t, int opt, void *value, short max, short *len) {
	int yes = opt == eMetaSupportsTransaction;   /* one transaction at a time */
	switch (opt) {
	case eMetaObjectQuoteChar: return getopt_put(value, max, len, "\"", 1);
	case eMetaSupportsTransaction: case eMetaSupportsTransactions: return getopt_put(value, max, len, &yes, 4);
	default: if (len) *len = 0; return X_NOTSUPPORTED;
	}
}

/* Opens one flat rowset. The schema option (SqlExpr sets the user name there) narrows to that library when it exists;
   otherwise every library is searched, as the iSeries library list would be. */
static Met *meta_open(XMeta *t, int kind, const char *obj, const char *col, int objType) {
	Con *c = h_get(t->c->con, K_CON);
	const char *own = c && c->db && *t->schema && sqlite3_db_filename(c->db, t->schema) ? t->schema : "";
	int rc = MetOpenSchema(t->met, kind, NULL, own, obj, col, objType);
	if (rc) { snprintf(t->err, ERRLEN, "%s", c ? c->err : "not connected"); return NULL; }
	return h_get(t->met, K_MET);
}

static int meta_done(XMeta *t, XCur *u, int rc, void **cursor) {
	*cursor = rc ? NULL : u;
	if (rc && u) release(&u->o);
	return rc;
}

static int meta_getTables(XMeta *t, const char *pattern, unsigned type, void **cursor) {
	XCur *u = cur_rows("CATALOG_NAME SCHEMA_NAME TABLE_NAME #TABLE_TYPE");
	Met *r = u ? meta_open(t, MD_TABLE, pattern, NULL, type) : NULL;
	int rc = u ? r ? X_OK : X_SQLERROR : X_NOMEMORY;
	for (int i = 0; !rc && i < r->n; i++)
		rc = rs_row(u, NULL, r->rows[i].c[3], r->rows[i].c[4], strcmp(r->rows[i].c[5], "VIEW") ? "1" : "2");
	return meta_done(t, u, rc, cursor);
}

static int meta_getColumns(XMeta *t, const char *table, const char *column, unsigned type, void **cursor) {
	XCur *u = cur_rows("CATALOG_NAME SCHEMA_NAME TABLE_NAME COLUMN_NAME #COLUMN_POSITION COLUMN_TYPENAME #COLUMN_DATATYPE "
	                   "#COLUMN_SUBTYPE #COLUMN_PRECISION #COLUMN_SCALE #COLUMN_LENGTH #COLUMN_NULLABLE");
	Met *r = u ? meta_open(t, MD_COLUMN, table, column, 0) : NULL;
	int rc = u ? r ? X_OK : X_SQLERROR : X_NOMEMORY;
	for (int i = 0; !rc && i < r->n; i++) {
		char **v = r->rows[i].c, n[5][12];
		TInfo ti = {.type = r->rows[i].type, .sub = r->rows[i].sub, .scale = atoi(v[13])};
		XCol xc;
		put(ti.base, v[9], sizeof ti.base);
		if (ti.type == BDP_STRING || ti.type == BDP_DECIMAL || ti.type == BDP_BINARY || ti.type == BDP_VARBINARY) ti.size = atoi(v[11]);
		xcol(&ti, 1, &xc);
		snprintf(n[0], 12, "%d", xc.type); snprintf(n[1], 12, "%d", xc.sub); snprintf(n[2], 12, "%d", xc.prec);
		snprintf(n[3], 12, "%d", xc.scale); snprintf(n[4], 12, "%d", xc.len);
		rc = rs_row(u, NULL, v[3], v[4], v[5], v[6], v[9], n[0], n[1], n[2], n[3], n[4], v[14]);
	}
	return meta_done(t, u, rc, cursor);
}

/* INDEX_TYPE: 1 non-unique, 2 unique, 4|2 primary key; one row per index column */
static int meta_getIndices(XMeta *t, const char *table, unsigned type, void **cursor) {
	XCur *u = cur_rows("CATALOG_NAME SCHEMA_NAME TABLE_NAME INDEX_NAME PKEY_NAME COLUMN_NAME #COLUMN_POSITION #INDEX_TYPE SORT_ORDER");
	Met *r = u ? meta_open(t, MD_PRIMARYKEY, table, NULL, 0) : NULL;
	int rc = u ? r ? X_OK : X_SQLERROR : X_NOMEMORY;
	for (int i = 0; !rc && i < r->n; i++) {
		char **v = r->rows[i].c;
		rc = rs_row(u, NULL, v[3], v[4], v[8], v[8], v[6], v[7], "6", "A");
	}
	if (!rc && !(r = meta_open(t, MD_INDEX, table, NULL, 0))) rc = X_SQLERROR;
	for (int i = 0; !rc && i < r->n; i++) {
		char **v = r->rows[i].c;
		rc = rs_row(u, NULL, v[3], v[4], v[5], NULL, v[6], v[7], atoi(v[9]) ? "2" : "1", v[10]);
	}
	return meta_done(t, u, rc, cursor);
}

/* SQLite has no stored procedures or packages: these cursors have their columns and no rows. */
static int meta_empty(const char *spec, void **cursor) { return (*cursor = cur_rows(spec)) ? X_OK : X_NOMEMORY; }
static int meta_getObjectList(XMeta *t, int type, void **cursor) { return meta_empty("CATALOG_NAME SCHEMA_NAME OBJECT_NAME", cursor); }
static int meta_getProcedures(XMeta *t, const char *pattern, unsigned type, void **cursor) {
	return meta_empty("CATALOG_NAME SCHEMA_NAME PROC_NAME #PROC_TYPE", cursor);
}
static int meta_getProcedureParams(XMeta *t, const char *proc, const char *pattern, void **cursor) {
	return meta_empty("CATALOG_NAME SCHEMA_NAME PROC_NAME PARAM_NAME #PARAM_POSITION #PARAM_TYPE #PARAM_DATATYPE "
	                  "#PARAM_SUBTYPE #PARAM_PRECISION #PARAM_SCALE #PARAM_LENGTH", cursor);
}
static int meta_getErrorMessage(XMeta *t, char *msg) { strcpy(msg, t->err); return X_OK; }
static int meta_getErrorMessageLen(XMeta *t, short *len) { *len = strlen(t->err); return X_OK; }

static const void *const meta_vt[] = {
	qi, addref, release, meta_SetOption, meta_GetOption, meta_getObjectList, meta_getTables, meta_getProcedures,
	meta_getColumns, meta_getProcedureParams, meta_getIndices, meta_getErrorMessage, meta_getErrorMessageLen,
};

/* ---- connections ---- */
static void con_drop(XObj *o) { ConFree(((XCon *)o)->con); }
static Con *con_of(XCon *c) { return h_get(c->con, K_CON); }

static int con_connect(XCon *c, const char *db, const char *user, const char *pw) {
	int rc = xrc(ConConnect(c->con, db, user, pw));
	trace(c, rc ? TR_ERROR : TR_CONNECT, rc ? "%s" : "connect %s", rc ? con_of(c)->err : db ? db : "");
	return rc;
}
static int con_disconnect(XCon *c) { trace(c, TR_CONNECT, "disconnect"); return xrc(ConDisConnect(c->con)); }

static int con_getSQLCommand(XCon *c, void **out) {
	XCmd *x = xnew(sizeof *x, cmd_vt, IID_CMD, NULL);
	int rc;
	*out = NULL;
	if (!x) return X_NOMEMORY;
	if ((rc = xrc(ConGetCommand(c->con, &x->cmd)))) { free(x); return rc; }
	x->c = c; addref(&c->o); x->o.drop = cmd_drop;
	*out = x;
	return X_OK;
}

static int con_getSQLMetaData(XCon *c, void **out) {
	XMeta *t = xnew(sizeof *t, meta_vt, IID_MET, NULL);
	int rc;
	*out = NULL;
	if (!t) return X_NOMEMORY;
	if ((rc = xrc(ConGetMetadata(c->con, &t->met)))) { free(t); return rc; }
	t->c = c; addref(&c->o); t->o.drop = meta_drop;
	*out = t;
	return X_OK;
}

/* eConnQualifiedName splits [catalog.][schema.]object; the parts and the quoted name are read back through GetOption. */
static int con_SetOption(XCon *c, int opt, intptr_t value) {
	if (opt == eConnCallBack) c->cb = (void *)value;
	else if (opt == eConnCallBackInfo) c->cbinfo = (int)value;
	else if (opt == eConnQualifiedName) {
		const char *p = value ? (const char *)value : "", *e;
		char b[3][128];
		int n = 0;
		memset(c->qn, 0, sizeof c->qn);
		while (n < 3) {
			e = *p == '"' ? skipquote(p) : p + strcspn(p, ".");
			snprintf(b[n++], sizeof b[0], "%.*s", (int)(e - p), p);
			if (*e != '.') break;
			p = e + 1;
		}
		for (int i = 0; i < n; i++) unq(c->qn[3 - n + i], b[i], sizeof c->qn[0]);
	}
	return X_OK;
}

static int con_GetOption(XCon *c, int opt, void *value, short max, short *len) {
	char q[400];
	unsigned zero = 0;
	switch (opt) {
	case eConnMaxActiveComm: return getopt_put(value, max, len, &zero, 4);   /* no limit */
	case eConnCatalogName: case eConnSchemaName: case eConnObjectName:
		return getopt_put(value, max, len, c->qn[opt - eConnCatalogName], strlen(c->qn[opt - eConnCatalogName]));
	case eConnQuotedObjectName:
		snprintf(q, sizeof q, "%s%s%s\"%s\"", *c->qn[1] ? "\"" : "", c->qn[1], *c->qn[1] ? "\"." : "", c->qn[2]);
		return getopt_put(value, max, len, q, strlen(q));
	default: if (len) *len = 0; return X_NOTSUPPORTED;
	}
}

static int con_transact(XCon *c, int mode, const char *what) {
	int rc = xrc(ConTransact(c->con, mode, 0));
	trace(c, rc ? TR_ERROR : TR_TRANSACT, "%s", rc ? con_of(c)->err : what);
	return rc;
}
static int con_beginTransaction(XCon *c, void *desc) { return con_transact(c, DBX_TX_BEGIN, "BEGIN"); }
static int con_commit(XCon *c, void *desc) { return con_transact(c, DBX_TX_COMMIT, "COMMIT"); }
static int con_rollback(XCon *c, void *desc) { return con_transact(c, DBX_TX_ROLLBACK, "ROLLBACK"); }
static int con_getErrorMessage(XCon *c, char *msg) { Con *k = con_of(c); strcpy(msg, k ? k->err : ""); return X_OK; }
static int con_getErrorMessageLen(XCon *c, short *len) { Con *k = con_of(c); *len = k ? strlen(k->err) : 0; return X_OK; }

static const void *const con_vt[] = {
	qi, addref, release, con_connect, con_disconnect, con_getSQLCommand, con_getSQLMetaData, con_SetOption, con_GetOption,
	con_beginTransaction, con_commit, con_rollback, con_getErrorMessage, con_getErrorMessageLen,
};

/* ---- driver ---- */
static int drv_getSQLConnection(XObj *d, void **out) {
	XCon *c = xnew(sizeof *c, con_vt, IID_CON, NULL);
	int rc;
	*out = NULL;
	if (!c) return X_NOMEMORY;
	if ((rc = xrc(ConAlloc(&c->con)))) { free(c); return rc; }
	c->o.drop = con_drop;
	*out = c;
	return X_OK;
}
static int drv_SetOption(XObj *d, int opt, intptr_t value) { return X_OK; }

static const void *const drv_vt[] = { qi, addref, release, drv_getSQLConnection, drv_SetOption };

/* The entry named by GetDriverFunc. The vendor library and error resource file need no loading here. */
int getSQLDriverISERIES(const char *vendorLib, const char *resourceFile, void **driver) {
	return (*driver = xnew(sizeof(XObj), drv_vt, IID_DRV, NULL)) ? X_OK : X_NOMEMORY;
}
