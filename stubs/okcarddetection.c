/*
 * Stand-in for the vendor's card detection library libokcarddetection.so (okcarddetection.dll on
 * Windows), which cannot be had. UnixSCardInfo (001_czralnoriatelvatorpkcs11/src/linux/LoadLibraryLinux.cs)
 * asks it for the name of a card by its ATR. GetCardInfoByAtr looks the ATR up in pcsc-tools' list of
 * known cards (/usr/share/pcsc/smartcard_list.txt, or TELVATOR_SMARTCARD_LIST) and answers the first
 * name of the first matching entry and the ATR mask that the entry implies ('.' digits are masked
 * out); it answers false for an ATR that the list does not know. The answers stay valid until the
 * next call.
 */
#include <ctype.h>
#include <regex.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char name[512];
static unsigned char mask[64];

static void make_mask(char *pattern, intptr_t len)
{
	intptr_t n = 0;
	int simple = 1;
	for (char *t = strtok(pattern, " "); t; t = strtok(NULL, " "), n++) {
		if (strlen(t) != 2 || n >= len || !(isxdigit(t[0]) || t[0] == '.') || !(isxdigit(t[1]) || t[1] == '.')) simple = 0;
		else mask[n] = (t[0] == '.' ? 0 : 0xF0) | (t[1] == '.' ? 0 : 0x0F);
	}
	if (!simple || n != len) memset(mask, 0xFF, len);
}

__attribute__((visibility("default"))) int GetCardInfoByAtr(const unsigned char *atr, intptr_t len, char **cardName,
	unsigned char **atrMask, intptr_t *maskLen)
{
	const char *path = getenv("TELVATOR_SMARTCARD_LIST");
	char hex[3 * sizeof mask + 1], line[2048], re_text[2100];
	int found = 0;
	*cardName = NULL; *atrMask = NULL; *maskLen = 0;
	if (!atr || len <= 0 || len > (intptr_t)sizeof mask) return 0;
	for (intptr_t i = 0; i < len; i++) sprintf(hex + 3 * i, "%02X ", atr[i]);
	hex[3 * len - 1] = 0;
	FILE *f = fopen(path ? path : "/usr/share/pcsc/smartcard_list.txt", "r");
	if (!f) return 0;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (found) {
			if (line[0] != '\t') continue;
			snprintf(name, sizeof name, "%.500s", line + 1);
			*cardName = name; *atrMask = mask; *maskLen = len;
			break;
		}
		if (!line[0] || line[0] == '#' || line[0] == '\t') continue;
		regex_t re;
		snprintf(re_text, sizeof re_text, "^(%s)$", line);
		if (regcomp(&re, re_text, REG_EXTENDED | REG_NOSUB | REG_ICASE)) continue;
		found = !regexec(&re, hex, 0, NULL, 0);
		regfree(&re);
		if (found) make_mask(line, len);
	}
	fclose(f);
	return *cardName != NULL;
}
