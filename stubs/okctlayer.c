/* Stand-in for the vendor's okctlayer.dll (libokctlayer.so, as Mono resolves the DllImport on Linux):
   the Ctl* functions that CTLLayerNative (002_czralnoriatelvatorutils/src/CTLLayer.cs) imports,
   handed on to PC/SC (libpcsclite, pcscd), with its error codes, modes and structs. */
#include "pcsc-common.h"

enum { OK = 0, GENERIC_ERR = 0x81006001, SMALL_BUFF, CANCELLED, READER_NAME, SHARE_VIOL, BAD_PARAM, NO_CARD,
       INVALID_HANDLE, FTR_NOT_SUPP, TIMEOUT = 0x81006012, NO_TRANS = 0x81006015, NO_MORE_READERS,
       CARD_RESETED, NO_SERVICE = 0x8100601A, REMOVED_CARD };

typedef struct __attribute__((packed)) { const uint16_t *name; uint32_t appState, eventState; } ReaderState;
typedef struct { uint32_t cardState; uint8_t atr[33]; uint8_t atrLength; int32_t protocol; } ConnectionStatus;
typedef struct { SCARDHANDLE h; DWORD protocol; } Card;

static SCARDCONTEXT g_wait;	/* the waits' own context, so that other calls go on meanwhile */
static volatile int g_cancel;

static uint32_t code(LONG rv)
{
	switch (rv) {
	case SCARD_S_SUCCESS: return OK;
	case SCARD_E_INSUFFICIENT_BUFFER: return SMALL_BUFF;
	case SCARD_E_CANCELLED: return CANCELLED;
	case SCARD_E_UNKNOWN_READER: return READER_NAME;
	case SCARD_E_SHARING_VIOLATION: return SHARE_VIOL;
	case SCARD_E_INVALID_PARAMETER: case SCARD_E_INVALID_VALUE: return BAD_PARAM;
	case SCARD_E_NO_SMARTCARD: return NO_CARD;
	case SCARD_E_INVALID_HANDLE: return INVALID_HANDLE;
	case SCARD_E_UNSUPPORTED_FEATURE: return FTR_NOT_SUPP;
	case SCARD_E_TIMEOUT: return TIMEOUT;
	case SCARD_E_NOT_TRANSACTED: return NO_TRANS;
	case SCARD_E_NO_READERS_AVAILABLE: return NO_MORE_READERS;
	case SCARD_W_RESET_CARD: return CARD_RESETED;
	case SCARD_E_NO_SERVICE: case SCARD_E_SERVICE_STOPPED: return NO_SERVICE;
	case SCARD_W_REMOVED_CARD: return REMOVED_CARD;
	default: return GENERIC_ERR;
	}
}

static DWORD share(int32_t mode) { return mode == 0 ? SCARD_SHARE_SHARED : mode == 1 ? SCARD_SHARE_EXCLUSIVE : 0; }

EXPORT uint32_t CtlListReaders(uint8_t *readers, int32_t *bufSize)
{
	return bufSize ? code(list_readers16(readers, bufSize)) : BAD_PARAM;
}

EXPORT uint32_t CtlConnectCard(const uint16_t *readerName, int32_t mode, Card **cardHandle)
{
	SCARDCONTEXT c;
	Card k;
	if (!readerName || !cardHandle || !share(mode))
		return BAD_PARAM;
	LONG rv = ctx_get(&c);
	if (rv == SCARD_S_SUCCESS) {
		char *name = u16to8(readerName);
		rv = SCardConnect(c, name, share(mode), SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, &k.h, &k.protocol);
		free(name);
	}
	*cardHandle = NULL;
	if (rv == SCARD_S_SUCCESS)
		*cardHandle = malloc(sizeof k), **cardHandle = k;
	return code(rv);
}

/* DisconnectMode LEAVE_CARD..EJECT_CARD (0-3) are PC/SC's SCARD_LEAVE_CARD..SCARD_EJECT_CARD. */
EXPORT uint32_t CtlDisconnectCard(Card *card, int32_t mode)
{
	if (!card)
		return INVALID_HANDLE;
	if (mode < 0 || mode > 3)
		return BAD_PARAM;
	LONG rv = SCardDisconnect(card->h, mode);
	if (rv == SCARD_S_SUCCESS)
		free(card);
	return code(rv);
}

EXPORT uint32_t CtlReconnectCard(Card *card, int32_t mode)
{
	if (!card)
		return INVALID_HANDLE;
	if (!share(mode))
		return BAD_PARAM;
	return code(SCardReconnect(card->h, share(mode), SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, SCARD_LEAVE_CARD, &card->protocol));
}

EXPORT uint32_t CtlLock(Card *card)
{
	return card ? code(SCardBeginTransaction(card->h)) : INVALID_HANDLE;
}

EXPORT uint32_t CtlUnlock(Card *card)
{
	return card ? code(SCardEndTransaction(card->h, SCARD_LEAVE_CARD)) : INVALID_HANDLE;
}

EXPORT uint32_t CtlGetReaderState(const uint16_t *readerName, int32_t *isCardPresent)
{
	SCARDCONTEXT c;
	SCARD_READERSTATE rs = { 0 };
	if (!readerName || !isCardPresent)
		return BAD_PARAM;
	LONG rv = ctx_get(&c);
	if (rv == SCARD_S_SUCCESS) {
		char *name = u16to8(readerName);
		rs.szReader = name;
		rs.dwCurrentState = SCARD_STATE_UNAWARE;
		rv = SCardGetStatusChange(c, 0, &rs, 1);
		if (rv == SCARD_S_SUCCESS && (rs.dwEventState & SCARD_STATE_UNKNOWN))
			rv = SCARD_E_UNKNOWN_READER;
		free(name);
	}
	*isCardPresent = rv == SCARD_S_SUCCESS && (rs.dwEventState & SCARD_STATE_PRESENT);
	return code(rv);
}

/* Waits until a reader's card presence differs from its appState and gives each reader's presence
   in eventState; reader list changes alone do not end the wait. */
EXPORT uint32_t CtlWaitForEvent(uint32_t timeout, ReaderState *states, int32_t readersCount)
{
	int64_t start = now_ms();
	int i, n = readersCount, changed = 0;
	if (n < 0 || (n && !states))
		return BAD_PARAM;
	pthread_mutex_lock(&g_lock);
	LONG rv = g_wait ? SCARD_S_SUCCESS : SCardEstablishContext(SCARD_SCOPE_SYSTEM, NULL, NULL, &g_wait);
	pthread_mutex_unlock(&g_lock);
	if (rv != SCARD_S_SUCCESS)
		return code(rv);
	SCARD_READERSTATE *rs = calloc(n + 1, sizeof *rs);
	for (i = 0; i < n; i++) {
		rs[i].szReader = u16to8(states[i].name);
		rs[i].dwCurrentState = states[i].appState ? SCARD_STATE_PRESENT : SCARD_STATE_EMPTY;
	}
	rs[n].szReader = PNP_READER;
	rs[n].dwCurrentState = SCARD_STATE_UNAWARE;
	while (!changed && (rv = wait_change(g_wait, timeout, rs, n + 1, &g_cancel, start)) == SCARD_S_SUCCESS) {
		for (i = 0; i < n; i++) {
			if (rs[i].dwEventState & SCARD_STATE_UNKNOWN)
				rv = SCARD_E_UNKNOWN_READER;
			states[i].eventState = (rs[i].dwEventState & SCARD_STATE_PRESENT) ? 1 : 0;
			changed |= states[i].eventState != (states[i].appState ? 1u : 0u);
		}
		if (rv != SCARD_S_SUCCESS)
			break;
		for (i = 0; i <= n; i++)	/* each state seen is the one to wait from */
			rs[i].dwCurrentState = rs[i].dwEventState & ~SCARD_STATE_CHANGED;
	}
	for (i = 0; i < n; i++)
		free((char *)rs[i].szReader);
	free(rs);
	return code(rv);
}

EXPORT uint32_t CtlCancelWaiting(void)
{
	g_cancel = 1;
	if (g_wait)
		SCardCancel(g_wait);
	return OK;
}

EXPORT uint32_t CtlGetConnectionStatus(Card *card, ConnectionStatus *status)
{
	DWORD state, protocol, atrLen = sizeof status->atr, nameLen = 0;
	if (!card)
		return INVALID_HANDLE;
	if (!status)
		return BAD_PARAM;
	LONG rv = SCardStatus(card->h, NULL, &nameLen, &state, &protocol, status->atr, &atrLen);
	if (rv == SCARD_S_SUCCESS) {
		status->cardState = (state & (SCARD_PRESENT | SCARD_SWALLOWED | SCARD_POWERED | SCARD_NEGOTIABLE | SCARD_SPECIFIC)) ? 1 : 0;
		status->atrLength = atrLen;
		status->protocol = protocol;
	}
	return code(rv);
}

EXPORT uint32_t CtlTransmitCommand(Card *card, const uint8_t *send, int32_t sendLength, uint8_t *recv, int32_t *recvLength)
{
	if (!card)
		return INVALID_HANDLE;
	if (!send || sendLength <= 0 || !recv || !recvLength || *recvLength < 0)
		return BAD_PARAM;
	DWORD len = *recvLength;
	const SCARD_IO_REQUEST *pci = card->protocol == SCARD_PROTOCOL_T0 ? SCARD_PCI_T0 : card->protocol == SCARD_PROTOCOL_T1 ? SCARD_PCI_T1 : SCARD_PCI_RAW;
	LONG rv = SCardTransmit(card->h, pci, send, sendLength, NULL, recv, &len);
	if (rv == SCARD_S_SUCCESS)
		*recvLength = len;
	return code(rv);
}
