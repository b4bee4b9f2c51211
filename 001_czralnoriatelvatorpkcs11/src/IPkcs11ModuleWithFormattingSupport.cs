using System;


namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Can report formatting application details (from registry) that need to be run if unformatted card is discovered in some slot,
    /// can check whether exception signalizes unformatted card in reader
    /// </summary>
    public interface IPkcs11ModuleWithFormattingSupport
    {
        /// <summary>
        /// True if ext. program to format unformatted card is available for this module
        /// </summary>
        bool IsFormattingApplicationAvailable { get; }
        /// <summary>
        /// Runs formatting application for streightword "one click" same user format experience
        /// </summary>
        void RunFormattingApplication(string readerName);
        /// <summary>
        /// Tells whether exception refers to existing OK card that's unformatted
        /// </summary>
        bool IsCardNotFormattedException(Exception anException);
    }
}
