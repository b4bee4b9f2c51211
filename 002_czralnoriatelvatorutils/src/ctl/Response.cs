using System;

namespace cz.ralnoria.telvator.utils.ctl
{
    /// <summary>
    /// odpoved z commandu
    /// </summary>
    public sealed class Response
    {
        /// <summary>
        /// cela response
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// delka celeho Data (vcetne sw)
        /// </summary>
        public int DataLength { get { if (this.Data == null) return 0; else return this.Data.Length; } }

        /// <summary>
        /// stav odpovedi
        /// </summary>
        public int SW { get; private set; }

        /// <summary>
        /// inicializuje instanci objektu.
        /// </summary>
        /// <param name="data"></param>
        internal Response(byte[] data)
        {
            // Response needs at least the two status bytes.
            if (data == null)
                throw new ArgumentNullException("data", "data must not be null");
            if (data.Length < 2)
                throw new ArgumentOutOfRangeException("data", "length of data must be greater than 2");

            // parsing SW
            SW = ((data[data.Length - 2] << 8) & 0xFF00) + (data[data.Length - 1] & 0x00FF);

            // store the rest in data buffer
            if (data.Length > 2)
            {
                // remove SW
                this.Data = new byte[data.Length - 2];
                // Data keeps only the bytes before SW; a reply of exactly two bytes leaves Data
                // null, and DataLength then returns 0.
                Array.Copy(data, 0, this.Data, 0, data.Length - 2);
            }
            else
                Data = null;
        }

        /// <summary>
        /// Initializes a new instance of the Response class.
        /// </summary>
        /// <param name="data">The response data.</param>
        /// <param name="sw">Command execution status.</param>
        internal Response(byte[] data, int sw)
        {
            // This overload stores data as given, without checking it or removing SW bytes.
            this.Data = data;
            this.SW = sw;
        }

        /// <summary>
        /// Full Response as hexa, first SW than data.
        /// </summary>
        /// <returns>Printable response data.</returns>
        public override string ToString()
        {
            // SW is printed first, with no leading zeros; for example 0x6A82 prints as "# 6A82".
            string result = "# " + SW.ToString("X");

            if (this.Data != null)
                result = result + " " + HexEncoding.ToString(this.Data);

            return result;
        }
    };
}
