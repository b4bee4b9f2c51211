/*
 * Holds a card's free public and private memory amounts.
 */
namespace cz.ralnoria.telvator.utils.card {
    public class CardFreeMemory {
        public long FreePublicMemory;
        public long FreePrivateMemory;
    }
}
