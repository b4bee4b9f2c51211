using System.Text;

namespace cz.ralnoria.telvator.utils
{
    public static class HexEncoding
    {
        /// <summary>
        /// Upper-case hex digits, two per byte, no separator.
        /// </summary>
        public static string ToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
