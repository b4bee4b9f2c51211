/*
 * Stand-in for the vendor's common library okcommon (libokcommon.so; okcommon.dll on Windows), which
 * cannot be had. TelvaTorApplication (002_czralnoriatelvatorutils/src/gui/TelvaTorApplication.cs) asks
 * it where the log of an unhandled exception goes. GetTelvaTorLogPath answers the user's log folder,
 * $HOME/.telvator-log (the folder that TelvaTorApplication.GetUnixLogPath names), and makes it if it
 * is missing.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

__attribute__((visibility("default"))) int GetTelvaTorLogPath(char *buf, unsigned maxlen)
{
	const char *home = getenv("HOME");
	if (!buf || !home) return 0;
	int n = snprintf(buf, maxlen, "%s/.telvator-log", home);
	if (n < 0 || (unsigned)n >= maxlen) return 0;
	return !mkdir(buf, 0700) || errno == EEXIST;
}
