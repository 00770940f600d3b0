/*
 * Turns byte arrays into Base32 text and back, using AES-128 in CBC mode with PKCS7 padding. The
 * keys are combined strings that pack an IV and a key together. GenerateKey writes such a string,
 * and Encrypt and Decrypt unpack it the same way, so they only accept strings in that format. The
 * two static key strings and the 128-bit size are shared by every call. The two bit checks test
 * decrypted byte arrays for set bits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace JaldeMex.Installer.Cryptography
{
    public class AESencryption
    {
        /// <summary>
        /// Combined key string for ID ciphertexts. CodeKey plays the same role for codes, so IDs
        /// and codes are encrypted under different keys.
        /// </summary>
        internal static string IDKey = "<ID_KEY>";
        internal static string CodeKey = "<CODE_KEY>";
        /// <summary>
        /// Key size used by Encrypt and Decrypt. GenerateKey takes its own size through a parameter
        /// of the same name.
        /// </summary>
        internal static int keySize = 128;


        /// <summary>
        /// Returns true when ID and Code share a set bit at the same byte index, comparing only up
        /// to the shorter length. For example, ID {0x04, 0x00} with Code {0x06} checks one byte:
        /// 0x04 &amp; 0x06 = 0x04, so true. ID {0x01} with Code {0x02} gives 0, so false. An empty
        /// array on either side gives false.
        /// </summary>
        internal static bool IsBitInCode(byte[] ID,byte[] Code)
        {

            int t = ID.Length;

            if (t > Code.Length)
                t = Code.Length;

            // Works on a copy so the &= below leaves the caller's ID array unchanged.
            byte[] Data = new byte[ID.Length];
            ID.CopyTo(Data, 0);

            for (int i = 0; i < t; i++)
            {
                Data[i] &= Code[i];
                if (Data[i] != 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true if any byte of obj is non-zero, so an all-zero or empty array counts as
        /// invalid.
        /// </summary>
        internal static bool ValidateBit(byte[] obj)
        {
            byte[] Data = new byte[obj.Length];
            obj.CopyTo(Data, 0);

            for (int i = 0; i < obj.Length; i++)
            {
                Data[i] &= 0xFF;
                if (Data[i] != 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a combined key from a fresh random IV and key, each Base32-encoded and joined
        /// with a comma. That text is then UTF-8 encoded and Base32-encoded again. Encrypt and
        /// Decrypt undo these layers in reverse order.
        /// </summary>
        internal static string GenerateKey(int keySize)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.ValidKeySize(keySize);
            rijndael.KeySize = keySize;
            rijndael.BlockSize = 128;
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.GenerateIV();
            string IV = Base32.ToBase32String(rijndael.IV);
            rijndael.GenerateKey();
            string Key = Base32.ToBase32String(rijndael.Key);
            string tkey = IV + "," + Key;
            Key = Base32.ToBase32String(Encoding.UTF8.GetBytes(tkey));
            return Key;
        }

        /// <summary>
        /// Unpacks the combined key in four steps: outer Base32 decode, UTF-8 to text, split on the
        /// comma, then Base32-decode part 0 as the IV and part 1 as the key. Ciphertext is padded
        /// to whole 16-byte blocks and returned as Base32. For example, 16 input bytes pad to 32
        /// bytes, which encode to 52 characters.
        /// </summary>
        internal static string Encrypt(byte[] plainText, string Key)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.KeySize = keySize;
            rijndael.BlockSize = 128;

            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.IV = Base32.FromBase32String(Encoding.UTF8.GetString(Base32.FromBase32String(Key)).Split(',')[0]);
            rijndael.Key = Base32.FromBase32String(Encoding.UTF8.GetString(Base32.FromBase32String(Key)).Split(',')[1]);
            ICryptoTransform aesEncryptor = rijndael.CreateEncryptor();
            byte[] encryptedBytes = aesEncryptor.TransformFinalBlock(plainText, 0, plainText.Length);
            return Base32.ToBase32String(encryptedBytes);
        }
        /// <summary>
        /// Uses the same key unpacking as Encrypt and returns the plaintext twice: as bytes through
        /// plainText and as UTF-8 text. A wrong key or damaged ciphertext raises an exception,
        /// usually from the padding check. plainText is then set to null and the exception is
        /// rethrown, so callers never get a normal return for a failed decryption.
        /// </summary>
        internal static string Decrypt(string encryptedText, string Key,out byte[] plainText)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.KeySize = keySize;
            rijndael.BlockSize = 128;
            
            try
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = Base32.FromBase32String(Encoding.UTF8.GetString(Base32.FromBase32String(Key)).Split(',')[0]);
                rijndael.Key = Base32.FromBase32String(Encoding.UTF8.GetString(Base32.FromBase32String(Key)).Split(',')[1]);
                ICryptoTransform decryptor = rijndael.CreateDecryptor();
                byte[] encrypted = Base32.FromBase32String(encryptedText);

                plainText = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
            catch (Exception)
            {
                plainText = null;
                throw;
            }
        }
    }
}
