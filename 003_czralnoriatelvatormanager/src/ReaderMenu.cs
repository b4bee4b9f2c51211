/*
 * Shared menu types: item flags for a reader's menu rows, the selection event delegates, and the
 * card states a reader row can show.
 */
using System;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.manager.card;

namespace cz.ralnoria.telvator.manager
{
	/// <summary>
	/// Each item is its own power of two, so several can be combined into one mask.
	/// </summary>
	[Flags]
	public enum ReaderMenuItem
	{
		GENERAL = 1,
		PKI = 2,
		DATA = 4,
		MEMORY = 8,
		PINPUK = 16
	}

	public delegate void ReaderMenuItemSelectedEventHandler(object sender, ReaderMenuItemSelectedEventArgs e);

	public delegate void ReaderSelectionClearedEventHandler(object sender, EventArgs e);


	enum ReaderNodeState { NO_CARD, READING_CARD, CARD_READY, CARD_UNKOWN, CARD_ERROR }
}
