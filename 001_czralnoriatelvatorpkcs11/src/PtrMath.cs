using System;

namespace cz.ralnoria.telvator.pkcs11
{
   /// <summary>
    /// Helper rutinky pro pocitani s pameti
    /// </summary>
    public static class PtrMath
    {
        /// <summary>
        /// Posune pointr o danou diferenci
        /// </summary>
        /// <param name="ptr">Původní adresa</param>
        /// <param name="offset">Posun</param>
        /// <returns>Posunutá adresa</returns>
        public static IntPtr AddOffsetToPtr(IntPtr ptr, int offset)
        {
            // The 32-bit branch uses ToInt32, which keeps the addition within the pointer size of
            // the process.
            if (IntPtr.Size == 8)
            {
                return new IntPtr(ptr.ToInt64() + offset);
            }
            else
            {
                return new IntPtr(ptr.ToInt32() + offset);
            }
        }
    }
}
