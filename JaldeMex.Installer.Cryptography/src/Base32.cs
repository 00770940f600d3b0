/*
 * Encodes bytes as text using a 32-character alphabet, 5 bits per character, and decodes them
 * again; AESencryption uses both directions for keys and ciphertext. Bits are packed least
 * significant first: character k holds bits 5k to 5k+4 of the stream, where byte j supplies bits
 * 8j to 8j+7.
 */
using System;
using System.Linq;
using System.Text;

namespace JaldeMex.Installer.Cryptography
{
    public class Base32
    {
        /// <summary>
        /// A digit value from 0 to 31 is its index in this string, so encoding and decoding both
        /// depend on this exact order.
        /// </summary>
        private static string ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";
        /// <summary>
        /// Encodes byte array to base32 string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToBase32String(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();  // holds our base32 output

            byte index;
            // hi marks the bit just past the next digit, counted from the start of the current
            // byte. A value of 5 means bits 0-4; a value of 10 means bits 5-9, which run into the
            // next byte.
            int hi = 5;
            int currentByte = 0;

            // Each pass emits one digit, so n bytes give ceil(8n/5) characters. A final digit that
            // runs past the last byte gets zeros for its missing high bits. Example: {0x01} gives
            // indices 1 then 0, which is two characters.
            while (currentByte < bytes.Length)
            {
                if (hi > 8)
                {   // Is the current digit going to span a byte boundary?
                    index = (byte)(bytes[currentByte++] >> (hi - 5));
                    if (currentByte != bytes.Length)
                        index = (byte)(((byte)(bytes[currentByte] << (16 - hi))>>3) | index);
                    hi -= 3;
                }
                else if (hi == 8)
                {
                    index = (byte)(bytes[currentByte++] >> 3);
                    hi -= 3;
                }
                else
                {
                    // The left shift drops the bits above the digit, and the right shift by 3 then
                    // drops the bits below it.
                    index = (byte)((byte)(bytes[currentByte] << (8 - hi)) >> 3);
                    hi += 5;
                }
                sb.Append(ValidChars[index]);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Decodes a base32 string into a byte array.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] FromBase32String(string str)
        {
            // Output length floors at 5 bits per character. For example, 26 characters hold 130
            // bits, which gives 16 bytes, and the 2 leftover bits are dropped.
            byte[] returnArray = new byte[str.Length * 5 / 8];

            // The alphabet is upper-case, so this lets lower-case input decode as well.
            str = str.ToUpper();

            if (str.Length < 3)
            {
                returnArray[0] = (byte)(ValidChars.IndexOf(str[0]) | ValidChars.IndexOf(str[1]) << 5);
                return returnArray;
            }

            // i is a bit buffer that starts with the first two digits, 10 bits in all; offset
            // counts how many valid bits it holds.
            int i = ValidChars.IndexOf(str[0]) | ValidChars.IndexOf(str[1]) << 5;
            int index;
            int offset = 10;
            index = 2;
            // Each byte takes the low 8 bits of the buffer. Further digits are then added above
            // the remaining bits until at least 8 are held or the string runs out.
            for (int j = 0; j < returnArray.Length; j++)
            {
                returnArray[j] = (byte)i;
                i >>= 8;
                offset -= 8;
                while (offset < 8 && index < str.Length)
                {
                    i |= (ValidChars.IndexOf(str[index++]) << offset);
                    offset += 5;
                }
            }
            return returnArray;
        }
    }
}
