using System.Collections.Generic;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Informace o velikosti klíče a zda je prázdný
    /// </summary>
    public struct KeySlot
    {
        /// <summary>
        /// Velikost klíče v bitech
        /// </summary>
        public readonly uint ModulusBitSize;

        /// <summary>
        /// Je použit
        /// </summary>
        public readonly bool Occupied;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public KeySlot(uint ModulusBitSize, bool Occupied) { 
            // Stores the values as given, with no range check.
            this.ModulusBitSize = ModulusBitSize;
            this.Occupied = Occupied;
        }
    }

    /// <summary>
    /// Статистика слотов одного размера ключа.
    /// </summary>
    public class KeySizeStat
    {
        /// <summary>
        /// Свободные слоты
        /// </summary>       
        internal int free = 0;

        /// <summary>
        /// Занятые слоты
        /// </summary>     
        internal int used = 0;

        /// <summary>
        /// Всего слотов
        /// </summary>
        internal int total = 0;

        /// <summary>
        /// Всего слотов
        /// </summary>
        public int Total { get { return this.total; } }

        /// <summary>
        /// Занято слотов
        /// </summary>
        public int Used { get { return this.used; } }

        /// <summary>
        /// Свободно слотов
        /// </summary>
        public int Free { get { return this.free; } }
    }

    /// <summary>
    /// Struktura s daty
    /// </summary>
    public struct KeySlots
    {
        /// <summary>
        /// Статистика по каждому размеру ключа.
        /// Ключем является битовый размер ключа слота.
        /// </summary>
        public readonly Dictionary<uint, KeySizeStat> DifferentSizes;
        /// <summary>
        /// Массив слотов.
        /// </summary>
        private KeySlot[] slots;

        /// <summary>
        /// Слот карты по индексу.
        /// </summary>
        public KeySlot this[int i]
        {
            get 
            {
                return this.slots[i];
            }
        }

        /// <summary>
        /// Конструктор по массиву слотов
        /// </summary>
        public KeySlots(KeySlot[] slots)
        {
            // The array is kept by reference, not copied; the indexer reads from this same array.
            this.slots = slots;
            this.DifferentSizes = new Dictionary<uint, KeySizeStat>();
            KeySizeStat kss;
            // Builds one entry per distinct modulus size. Example: slots of 2048 used, 2048 free
            // and 1024 free give 2048 with total 2, used 1, free 1, and 1024 with total 1, free 1.
            foreach(var slot in slots)
            {
                kss = null;
                // Missing sizes get a new stat object; existing ones are updated in place.
                if (this.DifferentSizes.ContainsKey(slot.ModulusBitSize) == false) { kss = new KeySizeStat(); } else { kss = this.DifferentSizes[slot.ModulusBitSize]; }
                kss.total += 1;
                if (slot.Occupied) { kss.used += 1; } else { kss.free += 1; }
                this.DifferentSizes[slot.ModulusBitSize] = kss;
            }
        }
    }
}
