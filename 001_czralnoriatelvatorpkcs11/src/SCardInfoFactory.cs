using System;

using cz.ralnoria.telvator.pkcs11.windows;
using cz.ralnoria.telvator.pkcs11.linux;
using cz.ralnoria.telvator.utils;

namespace cz.ralnoria.telvator.pkcs11
{

    /// <summary>
    /// Provides OS specific implementations over winscard.dll (win) / ? (linux)
    /// </summary>
    public static class SCardInfoFactory
	{
		//Converts ATR in hexa format (aka "3F3F4F4" - EVEN/ODD numer of chars, without trailing "3B") to binary array
		private static byte[] ParseHexAtr(string ATR)
		{
			// Rounds up, so "3B8" (3 chars) gives 2 bytes.
			byte[] res = new byte[(ATR.Length / 2) + (ATR.Length % 2 == 0 ? 0 : 1)];
			char[] chars = new char[2];
			for (int i = 0; i < ATR.Length; i += 2)
			{
				chars[0] = ATR[i];
				// An odd final digit is padded with '0', so "3B8" parses to 0x3B, 0x80.
				chars[1] = ATR.Length > (i + 1) ? ATR[i + 1] : '0'; //If ODD => 0 at the end (never should be)
				// Non-hex characters make Convert.ToByte throw a FormatException.
				res[i / 2] = Convert.ToByte(new string(chars), 16);
			}
			return res;
		}
		
        /// <summary>
        /// Creates card info for the current platform (over winscard.dll on Windows)
        /// </summary>
        /// <param name="ATR">ATR in hexa format</param>
        public static ISCardInfo CreateWinSCardInfo(string ATR)
		{
			byte[] data = ParseHexAtr(ATR);
            // Any platform other than Windows gets the Unix implementation.
            if (TelvaTorEnvironment.Platform == TelvaTorPlatform.WINDOWS)
                return new WinSCardInfo(data);
            else
                return new UnixSCardInfo(data);
        }
	}
}
