/*
 * Memory figures of a card, where CardInfoFull stores -1 for values the token doesn't report.
 * FreeMemory returns a new CardFreeMemory holding the two free figures on each read.
 */
using cz.ralnoria.telvator.pkcs11;
using cz.ralnoria.telvator.utils.card;

namespace cz.ralnoria.telvator.manager.card
{
    public class CardMemoryInfo
    {
        public CardFreeMemory FreeMemory { get { return new CardFreeMemory() { FreePrivateMemory = FreePrivateMemory, FreePublicMemory = FreePublicMemory }; } }

        public DataObjectMemoryInfo? DataObjects;

        public long TotalPublicMemory;
        public long FreePublicMemory;
        public long TotalPrivateMemory;
        public long FreePrivateMemory;
        public KeySlots? KeySlots = null;
    }

}
