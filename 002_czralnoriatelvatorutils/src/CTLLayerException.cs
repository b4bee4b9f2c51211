using System;

namespace cz.ralnoria.telvator.utils
{
    /// <summary>
    /// Exception thrown when an unrecoverable error occurs in low-level smart card communication layer.
    /// </summary>
    public class CTLLayerException : Exception
    {
        /// <summary>
        /// Error code which has risen this exception.
        /// </summary>
        public CTLLayerNative.ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Same message format as CTLException, but for error codes from CTLLayerNative.
        /// </summary>
        public CTLLayerException(string functionName, CTLLayerNative.ErrorCode errCode)
            : base(string.Format("CTLLayerException in {0}() ({1} 0x{2})", functionName, errCode, ((uint)errCode).ToString("x2")))
        {
            ErrorCode = errCode;
        }
    }
}
