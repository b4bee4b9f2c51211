using System;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// Stores a CertificateSelector offers; values are OR-ed together.
    /// </summary>
    [Flags]
    public enum CertificateSelectorStore {
        WINSTORE_MY = 1,
        WINSTORE_OTHER_PEOPLE = 2,
        CER_FILE = 4,
        PKCS_MODULE = 8
    }
}
