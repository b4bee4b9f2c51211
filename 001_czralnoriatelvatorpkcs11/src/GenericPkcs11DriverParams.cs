/*
 * Holds the native library paths the generic module loads: `path` is mandatory and is used when
 * the process is not 64-bit, `path64` is optional and is used when it is, and both start null.
 */
using cz.ralnoria.telvator.pkcs11.configuration;

namespace cz.ralnoria.telvator.pkcs11
{
    class GenericPkcs11DriverParams
    {
        [DriverParamField("fieldPathToP1132", Mandatory = true, SelectFile = DriverParamFieldSelectFileType.DynamicLibrary)]
        public string path;
        [DriverParamField("fieldPathToP1164", Mandatory = false, SelectFile = DriverParamFieldSelectFileType.DynamicLibrary)]
        public string path64;
        public GenericPkcs11DriverParams()
        {
            this.path = null;
            this.path64 = null;
        }
    }
}
