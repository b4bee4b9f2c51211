/*
 * Stand-in for the card vendor's PKCS#11 module libtelvatorpkcs11.so (telvatorpkcs11.dll on Windows)
 * and for the card behind it, which cannot be had. The manager loads it by bare name through the
 * 'telvator' driver (001_czralnoriatelvatorpkcs11/src/okpkcs11/OKPkcs11.cs).
 *
 * It exports C_GetFunctionList and the vendor's C_GetPrivateFunctionList with the binary layout that
 * 001_czralnoriatelvatorpkcs11/src/P11.cs declares: every CK_ULONG is 32 bits and every structure is
 * packed to 1 byte. The standard calls go on to Debian's SoftHSM2 module (TELVATOR_SOFTHSM_MODULE, by
 * default /usr/lib/softhsm/libsofthsm2.so), with widths, structures and ULONG-valued attributes
 * converted both ways. Only the functions that the C# code calls are in the tables.
 *
 * Readers and cards: each SoftHSM slot is a reader, and an initialised token is a card in it. SoftHSM
 * reads its token store (SOFTHSM2_CONF) only when it starts, so when a token is created or deleted
 * (softhsm2-util, stubs/make-card.sh) the stand-in restarts SoftHSM: open sessions end as if their
 * card was pulled out, and every reader whose card came, went or stayed reports a slot event.
 *
 * The vendor functions answer from the token: card id and ATR from its serial, PIN and PUK lengths
 * from the token info, the card's own tries-left counts (SoftHSM itself never blocks a PIN), data
 * memory from the data objects' sizes against the card's capacity, key slots from the private keys,
 * holder and issuer from the token's label and manufacturer. The PUK is the token's SO PIN. Counts, the
 * default certificate and the key slots are kept per card in telvator-stub.state in the token's folder:
 * SoftHSM shows private keys only to a logged-in card, so while the card is not logged in the key slots
 * are those it last counted while it was.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#define C_GetFunctionList hsm_C_GetFunctionList /* its prototype has native types */
#include <p11-kit/pkcs11.h>
#undef C_GetFunctionList

#define EXPORT __attribute__((visibility("default")))
typedef uint32_t U; /* CK_ULONG as the caller declares it */
typedef unsigned char B;

#define PIN_TRIES 3        /* the card blocks its PIN after this many wrong tries */
#define PUK_TRIES 5
#define DATA_CAPACITY 65536 /* bytes of data-object memory */
#define DATA_HEADER 1024   /* file system of the data memory */
#define DATA_ENTRY 32      /* directory entry of each data object */
#define KEY_SLOTS 8
#define KEY_BITS 2048
#define KEYS_KEPT 64       /* private keys whose sizes the state keeps */
#define APPLET_MAJOR 3
#define APPLET_MINOR 0
#define APPLET_BUILD 1
#define ATR_PREFIX "\x3B\x8A\x80\x01\x54\x56" /* T=1, 10 historical bytes: "TV" and the card id */
#define STATE_FILE "telvator-stub.state"

#pragma pack(push, 1)
typedef struct { U type; void *pValue; U ulValueLen; } ATTR;
typedef struct { void *mutex[4]; U flags; void *pReserved; } INITARGS;
typedef struct { B desc[64], manuf[32]; U flags; CK_VERSION hw, fw; } SLOTINFO;
typedef struct {
	B label[32], manuf[32], model[16], serial[16];
	U flags, maxSess, sess, maxRw, rw, maxPin, minPin, totPub, freePub, totPriv, freePriv;
	CK_VERSION hw, fw; B utc[16];
} TOKENINFO;
typedef struct { B holder[64], issuer[64]; } P15INFO;
typedef struct { CK_VERSION version; void *f[68]; } FLIST;
#pragma pack(pop)
_Static_assert(sizeof(ATTR) == 16 && sizeof(INITARGS) == 44 && sizeof(SLOTINFO) == 104 &&
	sizeof(TOKENINFO) == 160 && sizeof(P15INFO) == 128 && sizeof(FLIST) == 546, "layout of P11.cs");

typedef struct {
	char serial[17];       /* empty: no card in the reader */
	CK_SLOT_ID hsm;        /* SoftHSM's slot of the card */
	int event;
	char dir[1300];        /* token folder of the card */
	int pin_tries, puk_tries, pin_len, puk_len, pin_changed, puk_changed, def_len;
	B def[128];            /* CKA_ID of the default certificate */
	int keys;
	U key_bits[KEYS_KEPT]; /* the private keys' sizes, as last counted while the card was logged in */
} Reader;
typedef struct { U h; CK_SESSION_HANDLE hsm; int r; } Sess;

static pthread_mutex_t lk = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static CK_FUNCTION_LIST_PTR H;
static int inited, waiters;
static char tokdir[1024], sig[8192], cand[8192];
static Reader *rd;
static int nrd;
static Sess *ss;
static int nss;
static U next_h = 1;

#define BEGIN U rv = CKR_OK; pthread_mutex_lock(&lk); if (!inited) FAIL(CKR_CRYPTOKI_NOT_INITIALIZED)
#define END out: pthread_mutex_unlock(&lk); return rv;
#define FAIL(x) do { rv = (x); goto out; } while (0)
#define CARD(id) Reader *r = card(id); if (!r) FAIL(id >= 1 && id <= (U)nrd ? CKR_TOKEN_NOT_PRESENT : CKR_SLOT_ID_INVALID)
#define SESS(h) Sess *s = sess(h); if (!s) FAIL(CKR_SESSION_HANDLE_INVALID); Reader *r = &rd[s->r]

static Reader *card(U id) { return id >= 1 && id <= (U)nrd && rd[id - 1].serial[0] ? &rd[id - 1] : NULL; }
static Sess *sess(U h) { for (int i = 0; i < nss; i++) if (ss[i].h == h) return &ss[i]; return NULL; }
static void pad(B *d, size_t n, const char *s) { size_t l = strlen(s); memset(d, ' ', n); memcpy(d, s, l < n ? l : n); }
static void trim(char *d, const B *s, size_t n) { memcpy(d, s, n); d[n] = 0; while (n && d[n - 1] == ' ') d[--n] = 0; }

/* ---- the card's own state ---- */

static void load_state(Reader *r)
{
	r->pin_tries = PIN_TRIES; r->puk_tries = PUK_TRIES;
	r->pin_len = r->puk_len = r->pin_changed = r->puk_changed = r->def_len = r->keys = 0;
	char p[1400], line[400], k[32], v[300];
	snprintf(p, sizeof p, "%s/" STATE_FILE, r->dir);
	FILE *f = r->dir[0] ? fopen(p, "r") : NULL;
	if (!f) return;
	struct { const char *k; int *v; } keys[] = { { "pin_tries", &r->pin_tries }, { "puk_tries", &r->puk_tries },
		{ "pin_len", &r->pin_len }, { "puk_len", &r->puk_len }, { "pin_changed", &r->pin_changed },
		{ "puk_changed", &r->puk_changed } };
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "%31[^=]=%299s", k, v) != 2) continue;
		for (size_t i = 0; i < sizeof keys / sizeof *keys; i++) if (!strcmp(k, keys[i].k)) *keys[i].v = atoi(v);
		if (!strcmp(k, "default_cert"))
			for (r->def_len = 0; r->def_len < (int)sizeof r->def && sscanf(v + 2 * r->def_len, "%2hhx", &r->def[r->def_len]) == 1; r->def_len++);
		if (!strcmp(k, "key_bits"))
			for (char *b = v; r->keys < KEYS_KEPT; b++) {
				r->key_bits[r->keys++] = strtoul(b, &b, 10);
				if (*b != ',') break;
			}
	}
	fclose(f);
}

static void save_state(Reader *r)
{
	char p[1400];
	snprintf(p, sizeof p, "%s/" STATE_FILE, r->dir);
	FILE *f = r->dir[0] ? fopen(p, "w") : NULL;
	if (!f) return;
	fprintf(f, "pin_tries=%d\npuk_tries=%d\npin_len=%d\npuk_len=%d\npin_changed=%d\npuk_changed=%d\ndefault_cert=",
		r->pin_tries, r->puk_tries, r->pin_len, r->puk_len, r->pin_changed, r->puk_changed);
	for (int i = 0; i < r->def_len; i++) fprintf(f, "%02X", r->def[i]);
	fprintf(f, "\nkey_bits=");
	for (int i = 0; i < r->keys; i++) fprintf(f, i ? ",%u" : "%u", r->key_bits[i]);
	fprintf(f, "\n");
	fclose(f);
}

/* Counts a PIN (user) or PUK (SO) try from the return code of a call that checked it. */
static void count_try(Reader *r, CK_USER_TYPE user, CK_RV rv, U len, int changed)
{
	int so = user == CKU_SO;
	int *tries = so ? &r->puk_tries : &r->pin_tries;
	if (rv == CKR_PIN_INCORRECT && *tries > 0) --*tries;
	else if (rv == CKR_OK) {
		*tries = so ? PUK_TRIES : PIN_TRIES;
		*(so ? &r->puk_len : &r->pin_len) = len;
		if (changed) *(so ? &r->puk_changed : &r->pin_changed) = 1;
	} else return;
	save_state(r);
}

static U card_id(Reader *r, B *id)
{
	U n = 0;
	while (n < 8 && sscanf(r->serial + 2 * n, "%2hhx", &id[n]) == 1) n++;
	return n;
}

static U atr(Reader *r, B *a)
{
	U n = sizeof ATR_PREFIX - 1;
	memcpy(a, ATR_PREFIX, n);
	n += card_id(r, a + n);
	a[1] = 0x80 | (n - 4); /* T0: count of historical bytes */
	B tck = 0;
	for (U i = 1; i < n; i++) tck ^= a[i];
	a[n] = tck;
	return n + 1;
}

/* Opens a session of the stand-in's own on the card and counts the objects of class cls that the
 * card shows now, summing the lengths of attribute len_of; lens gets the first max lengths. user, if
 * given, tells whether the card is logged in as the user. */
static int count_objects(Reader *r, CK_OBJECT_CLASS cls, CK_ATTRIBUTE_TYPE len_of, CK_ULONG *lens, int max, CK_ULONG *sum, int *user)
{
	CK_SESSION_HANDLE h;
	CK_OBJECT_HANDLE o;
	CK_ULONG cnt;
	CK_ATTRIBUTE t = { CKA_CLASS, &cls, sizeof cls };
	int n = 0;
	*sum = 0;
	CK_SESSION_INFO si;
	if (user) *user = 0;
	if (H->C_OpenSession(r->hsm, CKF_SERIAL_SESSION | CKF_RW_SESSION, NULL, NULL, &h) != CKR_OK) return 0;
	if (user) *user = H->C_GetSessionInfo(h, &si) == CKR_OK && si.state == CKS_RW_USER_FUNCTIONS;
	if (H->C_FindObjectsInit(h, &t, 1) == CKR_OK) {
		while (H->C_FindObjects(h, &o, 1, &cnt) == CKR_OK && cnt == 1) {
			CK_ATTRIBUTE a = { len_of, NULL, 0 };
			if (H->C_GetAttributeValue(h, o, &a, 1) != CKR_OK) a.ulValueLen = 0;
			if (n < max) lens[n] = a.ulValueLen;
			*sum += a.ulValueLen;
			n++;
		}
		H->C_FindObjectsFinal(h);
	}
	H->C_CloseSession(h);
	return n;
}

/* ---- readers: SoftHSM's slots, and the token store behind them ---- */

static void read_conf(void)
{
	const char *c = getenv("SOFTHSM2_CONF");
	char line[1200];
	strcpy(tokdir, "/var/lib/softhsm/tokens");
	FILE *f = fopen(c ? c : "/etc/softhsm/softhsm2.conf", "r");
	if (!f) return;
	while (fgets(line, sizeof line, f)) sscanf(line, " directories.tokendir = %1023s", tokdir);
	fclose(f);
}

/* The token folders of the store, in name order: it changes when a token is created or deleted. */
static void scan(char *out, size_t n)
{
	struct dirent **nl;
	struct stat st;
	char p[1400];
	int k = scandir(tokdir, &nl, NULL, alphasort);
	out[0] = 0;
	for (int i = 0; i < k; i++) {
		snprintf(p, sizeof p, "%s/%s/token.object", tokdir, nl[i]->d_name);
		if (nl[i]->d_name[0] != '.' && !stat(p, &st) && strlen(out) + strlen(nl[i]->d_name) + 2 < n)
			strcat(strcat(out, nl[i]->d_name), "/");
		free(nl[i]);
	}
	if (k > 0) free(nl);
}

/* The folder of the token with this serial: SoftHSM keeps the serial in token.object. */
static void find_dir(Reader *r)
{
	char names[8192], *name, p[1400];
	r->dir[0] = 0;
	scan(names, sizeof names);
	for (name = strtok(names, "/"); name; name = strtok(NULL, "/")) {
		snprintf(p, sizeof p, "%s/%s/token.object", tokdir, name);
		FILE *f = fopen(p, "rb");
		if (!f) continue;
		char *buf = malloc(1 << 20);
		size_t l = fread(buf, 1, 1 << 20, f);
		fclose(f);
		int found = memmem(buf, l, r->serial, strlen(r->serial)) != NULL;
		free(buf);
		if (found) { snprintf(r->dir, sizeof r->dir, "%s/%s", tokdir, name); return; }
	}
}

static Reader *add_reader(void)
{
	rd = realloc(rd, (nrd + 1) * sizeof *rd);
	memset(&rd[nrd], 0, sizeof *rd);
	return &rd[nrd++];
}

/* Puts SoftHSM's initialised tokens in the readers: a reader keeps its card while the token is there,
 * a new token goes to the first empty reader, and one reader always stays empty, as SoftHSM always
 * has a free slot. With events set, every reader that had or has a card reports an event. */
static void refresh(int events)
{
	CK_SLOT_ID ids[256];
	CK_ULONG n = 256;
	char serials[256][17];
	int cnt = 0, i, j, empty = 0;
	if (H->C_GetSlotList(CK_TRUE, ids, &n) != CKR_OK) n = 0;
	for (i = 0; i < (int)n; i++) {
		CK_TOKEN_INFO ti;
		if (H->C_GetTokenInfo(ids[i], &ti) == CKR_OK && (ti.flags & CKF_TOKEN_INITIALIZED)) {
			trim(serials[cnt], ti.serialNumber, 16);
			ids[cnt++] = ids[i];
		}
	}
	for (j = 0; j < nrd; j++) {
		if (!rd[j].serial[0]) continue;
		for (i = 0; i < cnt && strcmp(serials[i], rd[j].serial); i++);
		if (i < cnt) { rd[j].hsm = ids[i]; serials[i][0] = 0; }
		else rd[j].serial[0] = 0;
		rd[j].event = events;
	}
	for (i = 0; i < cnt; i++) {
		if (!serials[i][0]) continue;
		Reader *r = NULL;
		for (j = 0; j < nrd && !r; j++) if (!rd[j].serial[0]) r = &rd[j];
		if (!r) r = add_reader();
		strcpy(r->serial, serials[i]);
		r->hsm = ids[i];
		r->event = events;
		find_dir(r);
		load_state(r);
	}
	for (j = 0; j < nrd; j++) empty |= !rd[j].serial[0];
	if (!empty) add_reader();
}

/* Restarts SoftHSM once a change of the token store has been seen twice in a row (a token being
 * written by softhsm2-util is left alone until it is complete). */
static void poll_tokens(void)
{
	char now[sizeof sig];
	scan(now, sizeof now);
	if (!strcmp(now, sig)) { cand[0] = 0; return; }
	if (strcmp(now, cand)) { strcpy(cand, now); return; }
	strcpy(sig, now);
	cand[0] = 0;
	CK_C_INITIALIZE_ARGS a = { .flags = CKF_OS_LOCKING_OK };
	H->C_Finalize(NULL);
	H->C_Initialize(&a);
	nss = 0;
	refresh(1);
}

/* ---- standard functions ---- */

/* The vendor flag CKF_ENABLE_DYNAMIC_SLOTLIST (0x80000000) that the manager sets on Linux is
 * accepted: readers come and go with the tokens anyway. SoftHSM always uses the system's locks. */
static U Initialize(INITARGS *args)
{
	U rv = CKR_OK;
	(void)args;
	pthread_mutex_lock(&lk);
	if (inited) FAIL(CKR_CRYPTOKI_ALREADY_INITIALIZED);
	if (!H) {
		const char *m = getenv("TELVATOR_SOFTHSM_MODULE");
		void *lib = dlopen(m ? m : "/usr/lib/softhsm/libsofthsm2.so", RTLD_NOW | RTLD_LOCAL);
		CK_C_GetFunctionList gfl = lib ? (CK_C_GetFunctionList)dlsym(lib, "C_GetFunctionList") : NULL;
		if (!gfl || gfl(&H) != CKR_OK) {
			fprintf(stderr, "telvatorpkcs11 stand-in: cannot load SoftHSM2: %s\n", lib ? "no C_GetFunctionList" : dlerror());
			H = NULL;
			FAIL(CKR_GENERAL_ERROR);
		}
	}
	read_conf();
	scan(sig, sizeof sig);
	cand[0] = 0;
	CK_C_INITIALIZE_ARGS a = { .flags = CKF_OS_LOCKING_OK };
	rv = H->C_Initialize(&a);
	if (rv == CKR_OK) {
		inited = 1;
		nrd = nss = 0;
		refresh(0);
	}
	END
}

/* Wakes a blocked C_WaitForSlotEvent, which then answers CKR_CRYPTOKI_NOT_INITIALIZED, and waits
 * until it has left before SoftHSM is finalised. */
static U Finalize(void *res)
{
	(void)res;
	BEGIN;
	inited = 0;
	pthread_cond_broadcast(&cv);
	while (waiters) pthread_cond_wait(&cv, &lk);
	H->C_Finalize(NULL);
	nss = nrd = 0;
	END
}

static U GetSlotList(B present, U *list, U *count)
{
	BEGIN;
	if (!count) FAIL(CKR_ARGUMENTS_BAD);
	poll_tokens();
	if (cand[0]) { usleep(200000); poll_tokens(); }
	U n = 0;
	for (int i = 0; i < nrd; i++)
		if (!present || rd[i].serial[0]) {
			if (list && n < *count) list[n] = i + 1;
			n++;
		}
	if (list && n > *count) rv = CKR_BUFFER_TOO_SMALL;
	*count = n;
	END
}

static U GetSlotInfo(U id, SLOTINFO *info)
{
	char d[64];
	BEGIN;
	if (id < 1 || id > (U)nrd) FAIL(CKR_SLOT_ID_INVALID);
	snprintf(d, sizeof d, "TelvaTor stand-in reader %u", id);
	pad(info->desc, 64, d);
	pad(info->manuf, 32, "SoftHSM2 stand-in");
	info->flags = CKF_REMOVABLE_DEVICE | CKF_HW_SLOT | (rd[id - 1].serial[0] ? CKF_TOKEN_PRESENT : 0);
	info->hw.major = info->hw.minor = info->fw.major = info->fw.minor = 0;
	END
}

/* The data-object memory: the data objects' sizes against the capacity the stand-in keeps. */
static void data_memory(Reader *r, int *all, int *fre, int *used, int *header)
{
	CK_ULONG lens[1], sum;
	int n = count_objects(r, CKO_DATA, CKA_VALUE, lens, 0, &sum, NULL);
	*all = DATA_CAPACITY;
	*used = (int)sum;
	*header = DATA_HEADER + DATA_ENTRY * n;
	*fre = *all - *used - *header > 0 ? *all - *used - *header : 0;
}

static U GetTokenInfo(U id, TOKENINFO *o)
{
	int all, fre, used, header;
	CK_TOKEN_INFO t;
	BEGIN;
	CARD(id);
	if ((rv = H->C_GetTokenInfo(r->hsm, &t)) != CKR_OK) goto out;
	memcpy(o->label, t.label, 32); memcpy(o->manuf, t.manufacturerID, 32);
	memcpy(o->model, t.model, 16); memcpy(o->serial, t.serialNumber, 16);
	o->flags = t.flags;
	o->maxSess = t.ulMaxSessionCount; o->sess = t.ulSessionCount;
	o->maxRw = t.ulMaxRwSessionCount; o->rw = t.ulRwSessionCount;
	o->maxPin = t.ulMaxPinLen; o->minPin = t.ulMinPinLen;
	data_memory(r, &all, &fre, &used, &header);
	o->totPub = o->totPriv = all; o->freePub = o->freePriv = fre;
	o->hw = t.hardwareVersion; o->fw = t.firmwareVersion;
	memcpy(o->utc, t.utcTime, 16);
	END
}

/* Changes the PIN, or the PUK when the session's user is the SO. */
static U SetPIN(U h, B *old, U oldLen, B *pin, U len)
{
	CK_SESSION_INFO si;
	BEGIN;
	SESS(h);
	CK_USER_TYPE user = H->C_GetSessionInfo(s->hsm, &si) == CKR_OK && si.state == CKS_RW_SO_FUNCTIONS ? CKU_SO : CKU_USER;
	if ((user == CKU_SO ? r->puk_tries : r->pin_tries) <= 0) FAIL(CKR_PIN_LOCKED);
	rv = H->C_SetPIN(s->hsm, old, oldLen, pin, len);
	count_try(r, user, rv, len, 1);
	END
}

static U OpenSession(U id, U flags, void *app, void *notify, U *ph)
{
	CK_SESSION_HANDLE h;
	(void)app; (void)notify;
	BEGIN;
	CARD(id);
	if ((rv = H->C_OpenSession(r->hsm, flags, NULL, NULL, &h)) != CKR_OK) goto out;
	ss = realloc(ss, (nss + 1) * sizeof *ss);
	ss[nss] = (Sess){ next_h, h, (int)(r - rd) };
	*ph = ss[nss++].h;
	next_h++;
	END
}

static U CloseSession(U h)
{
	BEGIN;
	SESS(h);
	(void)r;
	rv = H->C_CloseSession(s->hsm);
	*s = ss[--nss];
	END
}

static U Login(U h, U user, B *pin, U len)
{
	BEGIN;
	SESS(h);
	if ((user == CKU_SO ? r->puk_tries : r->pin_tries) <= 0) FAIL(CKR_PIN_LOCKED);
	rv = H->C_Login(s->hsm, user, pin, len);
	count_try(r, user, rv, len, 0);
	END
}

static U Logout(U h)
{
	BEGIN;
	SESS(h);
	(void)r;
	rv = H->C_Logout(s->hsm);
	END
}

/* The ULONG-valued attributes that the C# code writes or reads. */
static int is_ulong(CK_ATTRIBUTE_TYPE t)
{
	return t == CKA_CLASS || t == CKA_CERTIFICATE_TYPE || t == CKA_KEY_TYPE || t == CKA_MODULUS_BITS;
}

/* A native copy of a template; ULONG values get 8-byte buffers at the end of the block. Values read
 * back are copied out with untemplate. */
static CK_ATTRIBUTE *template(const ATTR *a, U n)
{
	CK_ATTRIBUTE *t = malloc(n * (sizeof *t + sizeof(CK_ULONG)) + 1);
	CK_ULONG *v = (CK_ULONG *)(t + n);
	for (U i = 0; i < n; i++) {
		t[i].type = a[i].type;
		t[i].pValue = a[i].pValue;
		t[i].ulValueLen = a[i].ulValueLen;
		if (is_ulong(a[i].type) && a[i].pValue) {
			uint32_t x = 0;
			if (a[i].ulValueLen >= 4) memcpy(&x, a[i].pValue, 4);
			v[i] = x;
			t[i].pValue = &v[i];
			if (a[i].ulValueLen >= 4) t[i].ulValueLen = sizeof(CK_ULONG);
		}
	}
	return t;
}

static void untemplate(ATTR *a, CK_ATTRIBUTE *t, U n)
{
	for (U i = 0; i < n; i++) {
		if (is_ulong(a[i].type) && t[i].ulValueLen == sizeof(CK_ULONG)) {
			uint32_t x = a[i].pValue ? (uint32_t)*(CK_ULONG *)t[i].pValue : 0;
			if (a[i].pValue) memcpy(a[i].pValue, &x, 4);
			a[i].ulValueLen = 4;
		} else a[i].ulValueLen = t[i].ulValueLen;
	}
	free(t);
}

static U CreateObject(U h, ATTR *a, U n, U *ph)
{
	CK_OBJECT_HANDLE o = 0;
	BEGIN;
	SESS(h);
	(void)r;
	CK_ATTRIBUTE *t = template(a, n);
	rv = H->C_CreateObject(s->hsm, t, n, &o);
	free(t);
	*ph = (U)o;
	END
}

static U DestroyObject(U h, U o)
{
	BEGIN;
	SESS(h);
	(void)r;
	rv = H->C_DestroyObject(s->hsm, o);
	END
}

static U GetAttributeValue(U h, U o, ATTR *a, U n)
{
	BEGIN;
	SESS(h);
	(void)r;
	CK_ATTRIBUTE *t = template(a, n);
	rv = H->C_GetAttributeValue(s->hsm, o, t, n);
	untemplate(a, t, n);
	END
}

static U SetAttributeValue(U h, U o, ATTR *a, U n)
{
	BEGIN;
	SESS(h);
	(void)r;
	CK_ATTRIBUTE *t = template(a, n);
	rv = H->C_SetAttributeValue(s->hsm, o, t, n);
	free(t);
	END
}

static U FindObjectsInit(U h, ATTR *a, U n)
{
	BEGIN;
	SESS(h);
	(void)r;
	CK_ATTRIBUTE *t = template(a, n);
	rv = H->C_FindObjectsInit(s->hsm, t, n);
	free(t);
	END
}

static U FindObjects(U h, U *ph, U max, U *count)
{
	CK_OBJECT_HANDLE o[64];
	CK_ULONG c = 0;
	BEGIN;
	SESS(h);
	(void)r;
	rv = H->C_FindObjects(s->hsm, o, max < 64 ? max : 64, &c);
	for (CK_ULONG i = 0; i < c; i++) ph[i] = (U)o[i];
	*count = (U)c;
	END
}

static U FindObjectsFinal(U h)
{
	BEGIN;
	SESS(h);
	(void)r;
	rv = H->C_FindObjectsFinal(s->hsm);
	END
}

/* Blocks (flags 0) until a reader has an event, looking at the token store four times a second. */
static U WaitForSlotEvent(U flags, U *slot, void *res)
{
	(void)res;
	BEGIN;
	waiters++;
	for (;;) {
		if (!inited) { rv = CKR_CRYPTOKI_NOT_INITIALIZED; break; }
		poll_tokens();
		int i;
		for (i = 0; i < nrd && !rd[i].event; i++);
		if (i < nrd) { rd[i].event = 0; *slot = i + 1; break; }
		if (flags & CKF_DONT_BLOCK) { rv = CKR_NO_EVENT; break; }
		struct timespec ts;
		clock_gettime(CLOCK_REALTIME, &ts);
		ts.tv_nsec += 250000000;
		if (ts.tv_nsec >= 1000000000) { ts.tv_sec++; ts.tv_nsec -= 1000000000; }
		pthread_cond_timedwait(&cv, &lk, &ts);
	}
	waiters--;
	pthread_cond_broadcast(&cv);
	END
}

/* ---- vendor functions (P11.CK_PRIVATE_FUNCTION_LIST) ---- */

static U GetP15TokenInfo(U id, P15INFO *o)
{
	CK_TOKEN_INFO t;
	char s[33];
	BEGIN;
	CARD(id);
	if ((rv = H->C_GetTokenInfo(r->hsm, &t)) != CKR_OK) goto out;
	trim(s, t.label, 32); pad(o->holder, 64, s);
	trim(s, t.manufacturerID, 32); pad(o->issuer, 64, s);
	END
}

/* The PUK is the token's SO PIN: SO login, then a new PIN, then logout. */
static U UnblockPIN(U h, B *puk, U pukLen, B *pin, U len)
{
	BEGIN;
	SESS(h);
	if (r->puk_tries <= 0) FAIL(CKR_PIN_LOCKED);
	rv = H->C_Login(s->hsm, CKU_SO, puk, pukLen);
	count_try(r, CKU_SO, rv, pukLen, 0);
	if (rv != CKR_OK) goto out;
	if ((rv = H->C_InitPIN(s->hsm, pin, len)) == CKR_OK) {
		r->pin_tries = PIN_TRIES; r->pin_len = len; r->pin_changed = 0;
		save_state(r);
	}
	H->C_Logout(s->hsm);
	END
}

/* Key slots: bits 0-15 modulus size, bit 16 occupied; the card's private keys fill the first ones. */
static U GetOKeiInfo(U id, U *buf, U *size)
{
	CK_ULONG lens[KEYS_KEPT], sum;
	int user;
	BEGIN;
	CARD(id);
	int keys = count_objects(r, CKO_PRIVATE_KEY, CKA_MODULUS, lens, KEYS_KEPT, &sum, &user);
	if (user) {
		r->keys = keys < KEYS_KEPT ? keys : KEYS_KEPT;
		for (int i = 0; i < r->keys; i++) r->key_bits[i] = lens[i] ? (U)lens[i] * 8 : KEY_BITS;
		save_state(r);
	}
	U n = r->keys > KEY_SLOTS ? r->keys : KEY_SLOTS;
	if (buf && *size < n) rv = CKR_BUFFER_TOO_SMALL;
	else if (buf)
		for (U i = 0; i < n; i++)
			buf[i] = (int)i < r->keys ? r->key_bits[i] | 0x10000 : KEY_BITS;
	*size = n;
	END
}

static U GetDataInfo(U id, int *all, int *fre, int *used, int *header)
{
	BEGIN;
	CARD(id);
	data_memory(r, all, fre, used, header);
	END
}

/* The two-step answer of the vendor calls: the length always, the bytes when buf is big enough. */
static U give(B *buf, U *len, const B *v, U n)
{
	U rv = buf && *len < n ? CKR_BUFFER_TOO_SMALL : CKR_OK;
	if (buf && rv == CKR_OK) memcpy(buf, v, n);
	*len = n;
	return rv;
}

static U GetATR(U id, B *buf, U *len)
{
	B a[32];
	BEGIN;
	CARD(id);
	rv = give(buf, len, a, atr(r, a));
	END
}

static U GetPinPuk(U id, int *pinMax, int *pinMin, int *pinReal, B *pinChanged, int *pinRem,
	int *pukMax, int *pukMin, int *pukReal, B *pukChanged, int *pukRem)
{
	CK_TOKEN_INFO t;
	BEGIN;
	CARD(id);
	if ((rv = H->C_GetTokenInfo(r->hsm, &t)) != CKR_OK) goto out;
	*pinMax = *pukMax = (int)t.ulMaxPinLen;
	*pinMin = *pukMin = (int)t.ulMinPinLen;
	*pinReal = r->pin_len; *pukReal = r->puk_len;
	*pinChanged = (B)r->pin_changed; *pukChanged = (B)r->puk_changed;
	*pinRem = r->pin_tries; *pukRem = r->puk_tries;
	END
}

static U CanSetPUK(U id, B *can)
{
	BEGIN;
	CARD(id);
	(void)r;
	*can = CK_TRUE;
	END
}

static U GetAppletVersion(U id, int *major, int *minor, int *build)
{
	BEGIN;
	CARD(id);
	(void)r;
	*major = APPLET_MAJOR; *minor = APPLET_MINOR; *build = APPLET_BUILD;
	END
}

static U GetDefaultCert(U h, B *id, U *len)
{
	BEGIN;
	SESS(h);
	(void)s;
	rv = give(id, len, r->def, r->def_len);
	END
}

static U SetDefaultCert(U h, B *id, U *len)
{
	BEGIN;
	SESS(h);
	(void)s;
	if (!id || *len > sizeof r->def) FAIL(CKR_ARGUMENTS_BAD);
	memcpy(r->def, id, *len);
	r->def_len = *len;
	save_state(r);
	END
}

static U GetCardId(U id, B *buf, U *len)
{
	B c[8];
	BEGIN;
	CARD(id);
	rv = give(buf, len, c, card_id(r, c));
	END
}

/* ---- the tables ---- */

static FLIST functions = { { 2, 20 }, {
	[0] = Initialize, [1] = Finalize, [4] = GetSlotList, [5] = GetSlotInfo,
	[6] = GetTokenInfo, [11] = SetPIN, [12] = OpenSession, [13] = CloseSession,
	[18] = Login, [19] = Logout, [20] = CreateObject, [22] = DestroyObject, [24] = GetAttributeValue,
	[25] = SetAttributeValue, [26] = FindObjectsInit, [27] = FindObjects, [28] = FindObjectsFinal,
	[67] = WaitForSlotEvent } };

static void *private_functions[19] = {
	[0] = GetP15TokenInfo, [2] = UnblockPIN, [3] = GetOKeiInfo, [4] = GetDataInfo, [5] = GetATR,
	[7] = GetPinPuk, [9] = CanSetPUK, [12] = GetAppletVersion,
	[13] = GetDefaultCert, [14] = SetDefaultCert, [15] = GetCardId };

EXPORT U C_GetFunctionList(void **pp)
{
	if (!pp) return CKR_ARGUMENTS_BAD;
	*pp = &functions;
	return CKR_OK;
}

EXPORT U C_GetPrivateFunctionList(void **pp)
{
	if (!pp) return CKR_ARGUMENTS_BAD;
	*pp = private_functions;
	return CKR_OK;
}
