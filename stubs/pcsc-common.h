/* Helpers shared by the stand-ins okctlayer.c and okctl.c (the vendor's card-terminal libraries):
   one PC/SC context per process (libpcsclite, pcscd), reader names as UTF-16 on the C# side
   and UTF-8 in PC/SC, and a wait on card presence that can be cancelled. */
#include <winscard.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define PNP_READER "\\\\?PnP?\\Notification"

static SCARDCONTEXT g_ctx;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

/* The process-wide context for all but the waits (a wait holds its context until it returns). */
static LONG ctx_get(SCARDCONTEXT *out)
{
	LONG rv = SCARD_S_SUCCESS;
	pthread_mutex_lock(&g_lock);
	if (!g_ctx)
		rv = SCardEstablishContext(SCARD_SCOPE_SYSTEM, NULL, NULL, &g_ctx);
	if (rv != SCARD_S_SUCCESS)
		g_ctx = 0;
	*out = g_ctx;
	pthread_mutex_unlock(&g_lock);
	return rv;
}

/* NUL-terminated UTF-16 (CharSet.Unicode) to a malloc'ed UTF-8 string. */
static char *u16to8(const uint16_t *s)
{
	size_t n = 0, i;
	while (s[n])
		n++;
	char *o = malloc(n * 3 + 1), *p = o;
	for (i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			*p++ = c;
		else if (c < 0x800)
			*p++ = 0xC0 | c >> 6, *p++ = 0x80 | (c & 0x3F);
		else if (c < 0x10000)
			*p++ = 0xE0 | c >> 12, *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
		else
			*p++ = 0xF0 | c >> 18, *p++ = 0x80 | (c >> 12 & 0x3F), *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
	}
	*p = 0;
	return o;
}

/* len bytes of UTF-8 (NULs included) to UTF-16 units in o (if not NULL); returns the unit count. */
static size_t u8to16(const char *s, size_t len, uint16_t *o)
{
	size_t i = 0, n = 0;
	while (i < len) {
		uint32_t c = (uint8_t)s[i++];
		int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (k)
			c &= 0x3F >> k;
		while (k-- > 0 && i < len)
			c = c << 6 | (s[i++] & 0x3F);
		if (c >= 0x10000) {
			if (o)
				o[n] = 0xD800 + ((c - 0x10000) >> 10), o[n + 1] = 0xDC00 + (c & 0x3FF);
			n += 2;
		} else {
			if (o)
				o[n] = c;
			n++;
		}
	}
	return n;
}

/* Reader names as PC/SC gives them (a malloc'ed multi-string, *len bytes); no reader gives "\0\0". */
static LONG list_readers8(SCARDCONTEXT c, char **names, DWORD *len)
{
	LONG rv = SCardListReaders(c, NULL, NULL, len);
	*names = NULL;
	if (rv == SCARD_S_SUCCESS) {
		*names = malloc(*len);
		rv = SCardListReaders(c, NULL, *names, len);
	}
	if (rv == SCARD_E_NO_READERS_AVAILABLE) {
		free(*names);
		*names = calloc(2, 1);
		*len = 2;
		rv = SCARD_S_SUCCESS;
	}
	return rv;
}

/* The callers' two-step list: *size is in UTF-16 characters; buf NULL asks for the size only. */
static LONG list_readers16(uint8_t *buf, int32_t *size)
{
	SCARDCONTEXT c;
	char *names = NULL;
	DWORD len = 0;
	LONG rv = ctx_get(&c);
	if (rv == SCARD_S_SUCCESS)
		rv = list_readers8(c, &names, &len);
	if (rv != SCARD_S_SUCCESS)
		return free(names), rv;
	size_t need = u8to16(names, len, NULL);
	if (buf && (size_t)*size < need)
		rv = SCARD_E_INSUFFICIENT_BUFFER;
	else if (buf) {
		uint16_t *w = malloc(need * 2);
		u8to16(names, len, w);
		memcpy(buf, w, need * 2);
		free(w);
	}
	*size = (int32_t)need;
	free(names);
	return rv;
}

static int64_t now_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* SCardGetStatusChange on rs[0..count-1] in slices of at most a second, so that a cancel set just
   before the wait began is seen too: returns at the first change, SCARD_E_TIMEOUT when timeout (ms
   since start, INFINITE for none) ran out, or SCARD_E_CANCELLED once *cancel is set (and clears it). */
static LONG wait_change(SCARDCONTEXT c, DWORD timeout, SCARD_READERSTATE *rs, int count, volatile int *cancel, int64_t start)
{
	for (;;) {
		if (__sync_lock_test_and_set(cancel, 0))
			return SCARD_E_CANCELLED;
		int64_t left = timeout == INFINITE ? 1000 : (int64_t)timeout - (now_ms() - start);
		LONG rv = SCardGetStatusChange(c, left > 1000 ? 1000 : left < 0 ? 0 : (DWORD)left, rs, count);
		if (rv == SCARD_E_TIMEOUT && timeout != INFINITE && left <= 1000)
			return rv;
		if (rv != SCARD_E_TIMEOUT && rv != SCARD_E_CANCELLED)
			return rv;
	}
}
