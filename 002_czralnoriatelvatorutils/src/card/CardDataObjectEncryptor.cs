/*
 * Writes and reads password-protected backup files of a card data object. CreateBackupFile packs a
 * fixed 16-byte header, five 4-byte fields, and then the app id, label and contents into one
 * buffer. It then encrypts the whole buffer with DES, using a key derived from the password, and
 * writes it to disk. DecryptBackupFile reverses this: it decrypts the whole file, checks the
 * header to detect a wrong password, and then reads the fields back at their fixed offsets. Both
 * directions share HashPassword, PrepareData and Transform, so they must stay in step.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.card {
    public class DataObjectBackupInvalidPassword : Exception {
        public DataObjectBackupInvalidPassword()
            : base(Resources.exDAOInvalidPass) { }
    }

    public class CardDataObjectEncryptor {
        public string AppId;
        public string Label;
        public byte[] Contents;
        public int MaxSize;
        public bool IsPublic;

        //hlavicka souboru
        private static byte[] FileHeader {
            get {
                // A new array is built on each access, so no caller can change the header the
                // other methods compare against.
                return new byte[] {
                0x44, 0x61, 0x74, 0x6F, 0x76, 0xFD, 0x20, 0x6F, 
                0x62, 0x6A, 0x65, 0x6B, 0x74, 0x2E, 0x2E, 0x2E
                };
            }
        }
        /// <summary>
        /// The key is the SHA-1 digest of the password's bytes in Encoding.Default. Only its first
        /// 8 bytes are adjusted here and used as the DES key.
        /// </summary>
        private static byte[] HashPassword(string password) {
            byte[] password_binary = System.Text.Encoding.Default.GetBytes(password);
            IDigest dig = new Sha1Digest();
            dig.BlockUpdate(password_binary, 0, password_binary.Length);
            byte[] ret = new byte[dig.GetDigestSize()];
            dig.DoFinal(ret, 0);
            
            // For each of the first 8 bytes, the set bits are counted across all 8 bits. An odd
            // count sets bit 7 and an even count clears it, e.g. 0x01 becomes 0x81 and 0x03 stays
            // 0x03.
            for(int step = 0; step < 8; step++) {
                bool parity = false;
                for (int i = 0; i < 8; i++) {
                    if (((1 << i) & ret[step]) != 0) parity = !parity;
                }
                if(parity) ret[step] |= 0x80;
                else ret[step] &= 0x7f;
            }
            return ret;
        }
        //input data musi byt delitelna 8
        private static byte[] PrepareData(byte[] input, int blockSize) {
            // Zero-pads up to a whole number of cipher blocks, e.g. 37 bytes with 8-byte blocks
            // gives 37 - 5 + 8 = 40 bytes. Empty input stays empty.
            int length = input.Length;
            length = (length % blockSize == 0) ? length :
                (length - (length % blockSize)) + blockSize;
            byte[] ret = new byte[length];
            Array.Copy(input, ret, input.Length);
            Array.Clear(ret, input.Length, length - input.Length);
            return ret;
        }
        private static byte[] Transform(bool encrypt, byte[] input, string password) {
            // Each block is processed on its own with the same key, and decrypted output keeps the
            // zero padding.
            IBlockCipher cipher = new DesEngine();
            byte[] key = HashPassword(password);
            byte[] in_data = PrepareData(input, cipher.GetBlockSize());
            byte[] out_data = new byte[in_data.Length];
            cipher.Init(encrypt, new KeyParameter(key, 0, 8));
            for (int i = 0; i < in_data.Length; i += cipher.GetBlockSize()) {
                cipher.ProcessBlock(in_data, i, out_data, i);
            }
            return out_data;
        }
        private static byte[] EncryptData(byte[] input, string password) {
            return Transform(true, input, password);
        }
        private static byte[] DecryptData(byte[] input, string password){
            return Transform(false, input, password);
        }
        /// <summary>
        /// Layout: 0x00 header, 0x10 app id length, 0x14 label length, 0x18 contents length, 0x1C
        /// public flag plus three 0xAB bytes, 0x20 MaxSize, 0x24 data. Example: a 2-byte app id,
        /// empty label and 5-byte contents make 43 bytes, padded to 48.
        /// </summary>
        public void CreateBackupFile(string path, string password) {
            byte[] new_app_id = System.Text.Encoding.Default.GetBytes(this.AppId);
            byte[] new_label = System.Text.Encoding.Default.GetBytes(this.Label);
            byte[] file_data;
            using (MemoryStream writer = new MemoryStream()) {
                //hlavicka
                writer.Write(FileHeader, 0, 0x10);
                //delka typu
                writer.Write(BitConverter.GetBytes(new_app_id.Length), 0, 4);
                //delka labelu
                writer.Write(BitConverter.GetBytes(new_label.Length), 0, 4);
                //delka bufferu
                writer.Write(BitConverter.GetBytes(Contents.Length), 0, 4);
                //priznak pro public
                byte[] public_tag = new byte[4]{ (byte)(this.IsPublic ? 1 : 0), 0xab, 0xab, 0xab};
                writer.Write(public_tag, 0, 4);
                //maximalni velikost 
                writer.Write(BitConverter.GetBytes(MaxSize), 0, 4);
                //data
                writer.Write(new_app_id, 0, new_app_id.Length);
                writer.Write(new_label, 0, new_label.Length);
                writer.Write(Contents, 0, Contents.Length);
                using (FileStream fs = File.Create(path)) {
                    file_data = EncryptData(writer.ToArray(), password);
                    fs.Write(file_data, 0, file_data.Length);
                }
            }
        }

        public static CardDataObjectEncryptor DecryptBackupFile(string path, string password) {
            byte[] data;
            // The whole file is read into memory, since decryption works on the complete buffer.
            using (FileStream s = File.Open(path, FileMode.Open)) {
                data = new byte[s.Length];
                s.Read(data, 0, data.Length);
            }
            byte[] decrypted_data = DecryptData(data, password);
            //kontrola hlavicky souboru
            {
                byte[] file_header = FileHeader;
                // A wrong password decrypts to a different header, so any mismatch is reported as
                // DataObjectBackupInvalidPassword.
                for (int i = 0; i < FileHeader.Length; i++) {
                    if (file_header[i] != decrypted_data[i]) {
                        throw new DataObjectBackupInvalidPassword();
                    }
                }
                CardDataObjectEncryptor ret = new CardDataObjectEncryptor();
                // The lengths come from the header, so the trailing zero padding is never copied
                // into the fields.
                byte[] app_id = new byte[BitConverter.ToInt32(decrypted_data, 0x10)];
                byte[] label = new byte[BitConverter.ToInt32(decrypted_data, 0x14)];
                ret.Contents = new byte[BitConverter.ToInt32(decrypted_data, 0x18)];
                ret.IsPublic = decrypted_data[0x1C] == 0x01;
                ret.MaxSize = BitConverter.ToInt32(decrypted_data, 0x20);

                int pos = 0x24;
                Array.Copy(decrypted_data, pos, app_id, 0, app_id.Length);
                pos += app_id.Length;
                Array.Copy(decrypted_data, pos, label, 0, label.Length);
                pos += label.Length;
                Array.Copy(decrypted_data, pos, ret.Contents, 0, ret.Contents.Length);
                pos += ret.Contents.Length;

                // Decoded with Encoding.Default, the same encoding CreateBackupFile used to write
                // them.
                ret.AppId = System.Text.Encoding.Default.GetString(app_id);
                ret.Label = System.Text.Encoding.Default.GetString(label);

                return ret;
            }
        }
    }
}
