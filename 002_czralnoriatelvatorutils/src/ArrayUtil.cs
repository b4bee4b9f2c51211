using System;

namespace cz.ralnoria.telvator.utils {
    public class ArrayUtil {
        /// <summary>
        /// metoda pro porovnani dvou poli, arrayList, antd provadinich jednotne operace
        /// </summary>
        /// <param name="a">inicializace pole</param>
        /// <param name="b">inicializace pole</param>
        /// <returns>true -> stejna pole, false -> nestejna pole</returns>
        public static bool CompareEquals(Array a, Array b) {

            // Two null arrays count as equal; one null and one non-null do not.
            if (a == null || b == null) {
                return ((a == null) && (b == null));
            }

            int length = a.Length;
            if (length != b.Length) {
                return false;
            }
            for (int i = 0; i < a.Length; i++) {
                Object o1 = a.GetValue(i);
                Object o2 = b.GetValue(i);
                // Null elements match only null; others use Equals, so nested arrays compare by
                // reference.
                if (o1 == null || o2 == null) {
                    if (o1 != null || o2 != null)
                        return false;
                } else if (!o1.Equals(o2))
                    return false;
            }
            return true;
        }
    }
}
