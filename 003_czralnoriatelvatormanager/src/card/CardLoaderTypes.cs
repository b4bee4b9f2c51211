/*
 * Card loader tasks pair a load-or-terminate command with its slot; a callback delivers loaded
 * card info.
 */
using cz.ralnoria.telvator.pkcs11;
using System.Security.Cryptography.X509Certificates;

namespace cz.ralnoria.telvator.manager.card
{
	internal delegate void CardInfoLoaded(CardInfo info);

	internal enum CardLoaderTaskType { LOAD_CARD, TERMINATE }

	struct CardLoaderTask
	{
		public CardLoaderTaskType Task;
		public Slot Slot;
	}
}
