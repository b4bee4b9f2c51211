/*
 * Session subclass whose SO PIN is a 24-byte binary value written as 48 hexadecimal characters. SO
 * login and SO PIN changes parse the hex text into bytes before calling the module, while user PIN
 * changes keep the base behaviour. Text that does not parse is reported as `PIN_INVALID` through
 * `CheckOK`, the same exception type a rejected PIN would produce.
 */
using System;
using static cz.ralnoria.telvator.pkcs11.P11;

namespace cz.ralnoria.telvator.pkcs11.gemaltonet
{
    class GemaltoNETSession : Session
    {
        internal GemaltoNETSession(Pkcs11Module pkcs11, uint Handle, uint Flags)
            : base(pkcs11, Handle, Flags) { }
        private int GetHexNum(char h)
        {
            // Returns the value of one hex digit in either case, for example 11 for 'b' or 'B',
            // and -1 for any other character.
            if (h >= '0' && h <= '9') return h - '0';
            if (h >= 'a' && h <= 'f') return (h - 'a') + 10;
            if (h >= 'A' && h <= 'F') return (h - 'A') + 10;
            return -1;
        }
        private byte[] ParseHexPUK(string puk)
        {
            // Only exactly 48 characters are accepted. Each pair becomes one byte, high digit
            // first ("A0" gives 0xA0), and a single non-hex character makes the whole result null.
            if (puk.Length != 48) return null;
            byte[] res = new byte[puk.Length / 2];
            for (int i = 0; i < res.Length; i++)
            {
                int highNibble = GetHexNum(puk[2 * i]);
                int lowNibble = GetHexNum(puk[2 * i + 1]);
                if (highNibble == -1 || lowNibble == -1) return null;
                res[i] = (byte)((highNibble << 4) | lowNibble);
            }
            return res;
        }
        public override void LoginSO(string puk)
        {
            uint pukLength = 0;
            byte[] bytes = null;
            // A null PUK goes to `C_Login` as a null buffer with length 0. A non-null one must
            // parse.
            if (puk != null)
            {
                bytes = ParseHexPUK(puk);
                if (bytes == null)
                {
                    CheckOK((uint)RV.PIN_INVALID);
                    return;
                }
                pukLength = (uint)bytes.Length;
            }
            CheckOK(pkcs11.functions.C_Login(_Handle, (uint)CKUesrType.CKU_SO, bytes, pukLength), (uint)CKUesrType.CKU_SO);
        }
        public override void SetPIN(string oldPin, string newPin, bool settingUserPin)
        {
            // User PIN changes use the base UTF-8 path; only the SO PIN is hex-parsed.
            if (settingUserPin)
            {
                base.SetPIN(oldPin, newPin, settingUserPin);
                return;
            }
            byte[] _oldPin = ParseHexPUK(oldPin);
            byte[] _newPin = ParseHexPUK(newPin);
            if (_oldPin == null || _newPin == null)
            {
                CheckOK((uint)RV.PIN_INVALID);
                return;
            }
            // The user type passed here is CKU_SO, and it is used only to choose the exception raised.
            CheckOK(pkcs11.functions.C_SetPIN(_Handle, _oldPin, (uint)_oldPin.Length, _newPin, (uint)_newPin.Length),
                CKU_SO);
        }
    }
}
