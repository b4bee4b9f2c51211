/* Stand-in for the vendor's okctl.dll (libokctl.so, as Mono resolves the DllImport on Linux): the Ctl*
   functions that CTLNative (002_czralnoriatelvatorutils/src/ctl/CTLNative.cs) imports and the connection
   struct with its transmit and PIN pad function pointers, handed on to PC/SC (libpcsclite, pcscd).
   CTL.ErrorCode numbers PC/SC's SCARD_ codes in their order; the modes are 1-based. Cards are not
   identified (card type 0, no name, serial or ISD), no reader has a PIN pad and no script runs. */
#include "pcsc-common.h"

enum { S_SUCCESS = 0, E_CANCELLED = 2, E_INVALID_HANDLE, E_INVALID_PARAMETER, E_NO_MEMORY = 6, E_TIMEOUT = 10,
       F_COMM_ERROR = 19, E_UNSUPPORTED_FEATURE = 34, W_FIRST = 53, E_UNKNOWN = 999 };
enum { CARD_INSERTED = 1, CARD_REMOVED, READER_INSERTED, READER_REMOVED };

typedef struct { int32_t id; char name[64]; uint8_t isJavaCard; } CardType;
typedef struct { uint8_t serial[64]; uint8_t serialLen; uint8_t *isd; uint8_t isdLen; CardType *type; } Card;
typedef struct Conn Conn;
typedef struct {
	int32_t version;
	uint32_t (*transmit)(Conn *, const uint8_t *, int32_t, uint8_t *, int32_t *, int32_t *);
	Card card;
	int32_t protocol;
	uint8_t *atr;
	int32_t atrLen;
	int32_t pinPadAvailable;
	uint32_t (*pinPadVerify)(Conn *, uint8_t, const uint8_t *, int32_t, int32_t *);
	uint32_t (*pinPadModify)(Conn *, int32_t, int32_t, uint8_t, uint8_t, const uint8_t *, int32_t, int32_t *);
} CardConnection;
struct Conn { CardConnection pub; SCARDHANDLE h; CardType type; uint8_t atr[MAX_ATR_SIZE]; };

#define MAX_READERS 16
/* A wait handle: its own context, and the readers and card presence that its caller was last told of. */
typedef struct { SCARDCONTEXT ctx; volatile int cancel; int n; char *name[MAX_READERS]; DWORD state[MAX_READERS]; DWORD pnp; } Waiter;

static uint32_t code(LONG rv)
{
	uint32_t low = (uint32_t)rv & 0xFF;
	if (rv == SCARD_S_SUCCESS)
		return S_SUCCESS;
	if (((uint32_t)rv & 0xFFFFFF00) != 0x80100000)
		return E_UNKNOWN;
	return low >= 1 && low <= 0x34 ? low : low >= 0x65 && low <= 0x72 ? low - 0x65 + W_FIRST : E_UNKNOWN;
}

static DWORD share(int32_t mode) { return mode == 1 ? SCARD_SHARE_SHARED : mode == 2 ? SCARD_SHARE_EXCLUSIVE : 0; }

EXPORT uint32_t CtlListReaders(uint8_t *readers, int32_t *bufSize)
{
	return bufSize ? code(list_readers16(readers, bufSize)) : E_INVALID_PARAMETER;
}

static uint32_t transmit(Conn *c, const uint8_t *send, int32_t sendLen, uint8_t *recv, int32_t *recvLen, int32_t *sw)
{
	if (!c)
		return E_INVALID_HANDLE;
	if (!send || sendLen <= 0 || !recv || !recvLen || !sw)
		return E_INVALID_PARAMETER;
	DWORD len = *recvLen;
	const SCARD_IO_REQUEST *pci = c->pub.protocol == SCARD_PROTOCOL_T0 ? SCARD_PCI_T0 : SCARD_PCI_T1;
	LONG rv = SCardTransmit(c->h, pci, send, sendLen, NULL, recv, &len);
	if (rv != SCARD_S_SUCCESS)
		return code(rv);
	if (len < 2)
		return F_COMM_ERROR;
	*sw = recv[len - 2] << 8 | recv[len - 1];
	*recvLen = len - 2;
	return S_SUCCESS;
}

static uint32_t pinPadVerify(Conn *c, uint8_t pinOffset, const uint8_t *apdu, int32_t apduLen, int32_t *sw)
{
	*sw = 0;
	return E_UNSUPPORTED_FEATURE;
}

static uint32_t pinPadModify(Conn *c, int32_t needCurrent, int32_t confirmNew, uint8_t currentOffset, uint8_t newOffset,
			     const uint8_t *apdu, int32_t apduLen, int32_t *sw)
{
	*sw = 0;
	return E_UNSUPPORTED_FEATURE;
}

/* Protocol T0 = 1, T1 = 2 are PC/SC's SCARD_PROTOCOL_T0/T1. */
EXPORT uint32_t CtlConnectCard(const uint16_t *readerName, int32_t mode, int32_t protocol, Conn **connection)
{
	SCARDCONTEXT c;
	DWORD active, state, nameLen = 0, atrLen = MAX_ATR_SIZE;
	if (!readerName || !connection || !share(mode) || !(protocol & 3))
		return E_INVALID_PARAMETER;
	*connection = NULL;
	Conn *k = calloc(1, sizeof *k);
	if (!k)
		return E_NO_MEMORY;
	LONG rv = ctx_get(&c);
	if (rv == SCARD_S_SUCCESS) {
		char *name = u16to8(readerName);
		rv = SCardConnect(c, name, share(mode), protocol & 3, &k->h, &active);
		free(name);
	}
	if (rv == SCARD_S_SUCCESS && (rv = SCardStatus(k->h, NULL, &nameLen, &state, &active, k->atr, &atrLen)) != SCARD_S_SUCCESS)
		SCardDisconnect(k->h, SCARD_LEAVE_CARD);
	if (rv != SCARD_S_SUCCESS)
		return free(k), code(rv);
	k->pub.version = 1;
	k->pub.transmit = transmit;
	k->pub.card.type = &k->type;
	k->pub.protocol = active;
	k->pub.atr = k->atr;
	k->pub.atrLen = atrLen;
	k->pub.pinPadVerify = pinPadVerify;
	k->pub.pinPadModify = pinPadModify;
	*connection = k;
	return S_SUCCESS;
}

EXPORT uint32_t CtlLockCardConnection(Conn *c)
{
	return c ? code(SCardBeginTransaction(c->h)) : E_INVALID_HANDLE;
}

/* DisconnectMode LEAVE_CARD..EJECT_CARD (1-4) are PC/SC's SCARD_LEAVE_CARD..SCARD_EJECT_CARD (0-3). */
EXPORT uint32_t CtlUnlockCardConnection(int32_t mode, Conn *c)
{
	if (!c)
		return E_INVALID_HANDLE;
	return mode < 1 || mode > 4 ? E_INVALID_PARAMETER : code(SCardEndTransaction(c->h, mode - 1));
}

EXPORT uint32_t CtlDisconnectCard(int32_t mode, Conn *c)
{
	if (!c)
		return E_INVALID_HANDLE;
	if (mode < 1 || mode > 4)
		return E_INVALID_PARAMETER;
	LONG rv = SCardDisconnect(c->h, mode - 1);
	if (rv == SCARD_S_SUCCESS)
		free(c);
	return code(rv);
}

EXPORT uint32_t CtlReconnectCardConnection(Conn *c, int32_t mode)
{
	DWORD active;
	if (!c)
		return E_INVALID_HANDLE;
	if (!share(mode))
		return E_INVALID_PARAMETER;
	LONG rv = SCardReconnect(c->h, share(mode), SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, SCARD_LEAVE_CARD, &active);
	if (rv == SCARD_S_SUCCESS)
		c->pub.protocol = active;
	return code(rv);
}

/* Lua card-detection scripts are not run by this stand-in. */
EXPORT int32_t CtlSetupCardDetectionScript(const uint16_t *script)
{
	return 0;
}

/* The readers present now are known, each as having no card: cards already in them come as CARD_INSERTED. */
EXPORT uint32_t CtlPrepareWaitForEvent(uint64_t *handle)
{
	char *names, *p;
	DWORD len;
	if (!handle)
		return E_INVALID_PARAMETER;
	Waiter *w = calloc(1, sizeof *w);
	LONG rv = SCardEstablishContext(SCARD_SCOPE_SYSTEM, NULL, NULL, &w->ctx);
	if (rv == SCARD_S_SUCCESS && (rv = list_readers8(w->ctx, &names, &len)) == SCARD_S_SUCCESS) {
		for (p = names; *p && w->n < MAX_READERS; p += strlen(p) + 1)
			w->state[w->n] = SCARD_STATE_EMPTY, w->name[w->n++] = strdup(p);
		free(names);
	}
	if (rv != SCARD_S_SUCCESS) {
		if (w->ctx)
			SCardReleaseContext(w->ctx);
		free(w);
		return code(rv);
	}
	*handle = (uintptr_t)w;
	return S_SUCCESS;
}

/* Writes a UTF-8 name as NUL-terminated UTF-16 into a byte buffer of cap bytes. */
static void put_name16(uint8_t *buf, size_t cap, const char *name)
{
	size_t n = u8to16(name, strlen(name), NULL);
	uint16_t *w = calloc(n + 1, 2);
	u8to16(name, strlen(name), w);
	if (n + 1 > cap / 2)
		n = cap / 2 - 1;
	w[n] = 0;
	memcpy(buf, w, (n + 1) * 2);
	free(w);
}

static void report(Waiter *w, int i, int32_t event, int32_t *what, uint8_t *reader)
{
	*what = event;
	put_name16(reader, 1024, w->name[i]);
}

/* Gives one event a call: readers gone or come (by the reader list), then a card inserted or removed.
   reader receives the reader's name in UTF-16 (CTL.cs passes 1024 bytes). */
EXPORT uint32_t CtlWaitForEvent(uint64_t handle, uint32_t timeout, int32_t *what, uint8_t *reader)
{
	Waiter *w = (Waiter *)(uintptr_t)handle;
	SCARD_READERSTATE rs[MAX_READERS + 1];
	int64_t start = now_ms();
	char *names, *p;
	DWORD len;
	int i;
	if (!w)
		return E_INVALID_HANDLE;
	if (!what || !reader)
		return E_INVALID_PARAMETER;
	for (;;) {
		LONG rv = list_readers8(w->ctx, &names, &len);
		if (rv != SCARD_S_SUCCESS)
			return code(rv);
		for (i = 0; i < w->n; i++) {
			for (p = names; *p && strcmp(p, w->name[i]); p += strlen(p) + 1)
				;
			if (!*p) {
				report(w, i, READER_REMOVED, what, reader);
				free(w->name[i]);
				w->n--;
				w->name[i] = w->name[w->n], w->state[i] = w->state[w->n];
				return free(names), S_SUCCESS;
			}
		}
		for (p = names; *p; p += strlen(p) + 1) {
			for (i = 0; i < w->n && strcmp(p, w->name[i]); i++)
				;
			if (i == w->n && w->n < MAX_READERS) {
				w->state[w->n] = SCARD_STATE_EMPTY, w->name[w->n++] = strdup(p);
				report(w, i, READER_INSERTED, what, reader);
				return free(names), S_SUCCESS;
			}
		}
		free(names);
		memset(rs, 0, sizeof rs);
		for (i = 0; i < w->n; i++)
			rs[i].szReader = w->name[i], rs[i].dwCurrentState = w->state[i];
		rs[w->n].szReader = PNP_READER, rs[w->n].dwCurrentState = w->pnp;
		rv = wait_change(w->ctx, timeout, rs, w->n + 1, &w->cancel, start);
		if (rv == SCARD_E_CANCELLED) {
			SCardReleaseContext(w->ctx);
			w->ctx = 0;
		}
		if (rv == SCARD_E_UNKNOWN_READER)	/* a reader went during the wait: the list tells */
			continue;
		if (rv != SCARD_S_SUCCESS)
			return code(rv);
		w->pnp = rs[w->n].dwEventState & ~SCARD_STATE_CHANGED;
		for (i = 0; i < w->n; i++) {
			DWORD now = rs[i].dwEventState & ~SCARD_STATE_CHANGED;
			if ((now ^ w->state[i]) & SCARD_STATE_PRESENT) {
				w->state[i] = now;
				report(w, i, (now & SCARD_STATE_PRESENT) ? CARD_INSERTED : CARD_REMOVED, what, reader);
				return S_SUCCESS;
			}
		}
		for (i = 0; i < w->n; i++)
			w->state[i] = rs[i].dwEventState & ~SCARD_STATE_CHANGED;
	}
}

EXPORT uint32_t CtlCancelWaitForEvent(uint64_t handle)
{
	Waiter *w = (Waiter *)(uintptr_t)handle;
	if (!w)
		return E_INVALID_HANDLE;
	w->cancel = 1;
	SCardCancel(w->ctx);
	return S_SUCCESS;
}
