using System;

namespace cz.ralnoria.telvator.utils.ctl
{
    /// <summary>
    /// Exception thrown when unrecoverable error occurs in CTL layer.
    /// </summary>
    public class CTLException : Exception
    {
        /// <summary>
        /// Error code which has risen this exception.
        /// </summary>
        public CTL.ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Message holds the call name, the enum name and its hex value, e.g. CTL_E_TIMEOUT shows
        /// as 0x0a.
        /// </summary>
        public CTLException(string functionName, CTL.ErrorCode errCode)
            : base(string.Format("CTLException in {0}() ({1} 0x{2})", functionName, errCode, ((uint)errCode).ToString("x2")))
        {
            ErrorCode = errCode;
        }
    }
}
