using System;
using System.Text;
using System.Runtime.InteropServices;

namespace cz.ralnoria.telvator.pkcs11.windows
{
    internal class WinSCardInfo : ISCardInfo
	{
		/// <summary>
		/// Provider ids passed to SCardGetCardTypeProviderNameA select which provider name is
		/// returned.
		/// </summary>
		private const int SCARD_PROVIDER_CSP = 2;   //Provider - CSP
		private const int SCARD_PROVIDER_KSP = 3;   //Provider - KSP

		private string name;
		private string csp;
		private string ksp;

		[DllImport("winscard.dll", CharSet = CharSet.Ansi, SetLastError = false)]
		private static extern int SCardEstablishContext(
			int dwScope,
			IntPtr pvReserved1,
			IntPtr pvReserved2,
			out IntPtr phContext);

		[DllImport("winscard.dll", CharSet = CharSet.Ansi, SetLastError = false)]
		private static extern int SCardReleaseContext(IntPtr hContext);
		
		[DllImport("winscard.dll", CharSet = CharSet.Ansi, SetLastError = false)]
		private static extern int SCardListCardsA(
			IntPtr hContext,
			byte[] pbAtr,
			IntPtr rgguidInterfaces,
			int cguidInterfaceCount,
			[Out] byte[] mszCards,
			ref int pcchCards ); //Length of the multi-string out - see Win32 API docs

        [DllImport("winscard.dll", CharSet = CharSet.Ansi, SetLastError = false)]
        private static extern int SCardGetCardTypeProviderNameA(
            IntPtr hContext,
            byte[] szCardName,
            int dwProviderId,
            [Out] byte[] szProvider,        // zero or some text
            ref int pcchProvider); //Length of the string out - see Win32 API docs

		/// <summary>
		/// Drops every trailing zero byte, so a buffer like "Card\0\0" decodes to "Card"; an
		/// all-zero buffer gives an empty string.
		/// </summary>
		private string DecodeASCII(byte[] ascii)
		{
			int validLength = ascii.Length;
			if (validLength > 0)
				//The last character is normally 0 - so decrease the length not to 
				//complain during Encoding.ASCII.GetString decoding about 
				//trailing zero
				for (int i = ascii.Length - 1; i >= 0 && ascii[i] == 0; i--) 
					validLength--;
			return Encoding.ASCII.GetString(ascii, 0, validLength);
		}

        /// <summary>
        /// Gets name of the Provider for a certain type of card
        /// </summary>
        /// <param name="bCardName">ASCII string - card name - result of SCardListCards</param>
        /// <param name="providerClass">SCARD_PROVIDER_CSP or SCARD_PROVIDER_KSP</param>
        private string GetProviderName(IntPtr hContext, byte[] bCardName, int providerClass)
        {
            // The first call passes a null buffer so that only the required length comes back in
            // providerNameLen.
            int providerNameLen = 0;
            int scret;
            byte[] bProviderName = null;
            scret = SCardGetCardTypeProviderNameA(
                hContext,
                bCardName,
                providerClass,
                null,
                ref providerNameLen);
            if (scret == 0)
            {
                bProviderName = new byte[providerNameLen];
                scret = SCardGetCardTypeProviderNameA(
                    hContext,
                    bCardName,
                    providerClass,
                    bProviderName,
                    ref providerNameLen);
            }
            // Any failure, including a card type with no registered provider of this class, gives
            // null rather than an exception.
            if (scret != 0) return null;
            return DecodeASCII(bProviderName);
        }

		/// <summary>
		/// Get detailed info about smartcard
		/// </summary>
		/// <param name="ATR">binary value of ATR, only using ATR to recognize smartcard</param>
		public WinSCardInfo(byte[] ATR)
		{
			IntPtr ctx;
			// Scope 0 is a user-scope context; the context must be released on every path, which
			// the finally below does.
			int scret = SCardEstablishContext(0, IntPtr.Zero, IntPtr.Zero, out ctx);
			if (scret != 0) throw new Exception();
			try
			{
				// The size is overwritten by the first, length-only call, so 255 is only a
				// starting value.
				int bufferSize = 255;
				byte[] bCardName = null;
				scret = SCardListCardsA(ctx, ATR, IntPtr.Zero, 0, null, ref bufferSize);
				if (scret == 0)
				{
					bCardName = new byte[bufferSize];
					// mszCards is a multi-string; DecodeASCII trims only the trailing zeros, so
					// several matching names stay joined by zero bytes.
					scret = SCardListCardsA(ctx, ATR, IntPtr.Zero, 0, bCardName, ref bufferSize);
				}
				// A failure here, including an ATR that matches no known card, is raised as a
				// plain Exception with no message.
				if (scret != 0) throw new Exception();
				//Decode to ASCII - SCardListCardsA(...) does not support unicode - USES ascii
				name = DecodeASCII(bCardName);

                // The raw bytes, not the decoded name, are passed on so the provider lookup sees
                // the same zero-terminated string.
                csp = GetProviderName(ctx, bCardName, SCARD_PROVIDER_CSP);
                ksp = GetProviderName(ctx, bCardName, SCARD_PROVIDER_KSP);

			}
			finally
			{
				SCardReleaseContext(ctx);
			}
		}

		/// <summary>
		/// Name of the smart card. Aka ATR string description
		/// </summary>
		public String CardName
		{
			get { return name; }
		}

		/// <summary>
		/// CSP Name
		/// </summary>
		public String CspName
		{
			get { return csp; }
		}

		/// <summary>
		/// KSP Name
		/// </summary>
		public String KspName
		{
			get { return ksp; }
		}

	}
}
