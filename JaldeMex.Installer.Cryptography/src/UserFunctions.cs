/*
 * Public entry points for authorization. IDs and codes are byte arrays encrypted to Base32 text,
 * each kind under its own key, and checked by decrypting them again. A value is accepted when it
 * decrypts to a non-empty, not all-zero array. IsIDInCode accepts an ID when its bits overlap
 * those of a code.
 */
using System.Security.Cryptography;

namespace JaldeMex.Installer.Cryptography
{
    public class UserFunctions
    {
        /// <summary>
        /// 生成ID，将ID特征值转化为ID密文，用于授权ID
        /// </summary>
        /// <param name="ID">ID特征码，是一个字节流数组</param>
        /// <returns>授权ID密文</returns>
        public static string GenerateID(byte[] ID)
        {
            return AESencryption.Encrypt(ID, AESencryption.IDKey);
        }
        /// <summary>
        /// 生成授权码，将授权码特征值转化为授权码密文，用于授权
        /// </summary>
        /// <param name="Code">授权码特征码，是一个字节流数组</param>
        /// <returns>授权码密文</returns>
        public static string GenerateCode(byte[] Code)
        {
            return AESencryption.Encrypt(Code, AESencryption.CodeKey);
        }
        /// <summary>
        /// 验证ID，将授权ID密文解密并验证ID是否合法
        /// </summary>
        /// <param name="ID">授权ID密文</param>
        /// <returns>true(合法);false(非法)</returns>
        public static bool ValidateID(string ID)
        {
            byte[] Data;
            // A decryption failure throws instead of reaching this test, so the method can end in
            // an exception rather than false. An empty plaintext returns false here.
            if (AESencryption.Decrypt(ID, AESencryption.IDKey, out Data) == "")
                return false;
            return AESencryption.ValidateBit(Data);
        }
        
        /// <summary>
        /// 验证授权码，将授权码密文解密并验证授权码是否合法
        /// </summary>
        /// <param name="Code">授权密文，待验证的授权码</param>
        /// <returns>true(合法);false(非法)</returns>
        public static bool ValidateCode(string Code)
        {
            byte[] Data;
            if (AESencryption.Decrypt(Code, AESencryption.CodeKey, out Data) == "")
                return false;
            return AESencryption.ValidateBit(Data);
        }
        /// <summary>
        /// 判断授权ID是否被授权码授权过
        /// </summary>
        /// <param name="ID">授权ID密文，用于授权的ID</param>
        /// <param name="Code">授权码密文</param>
        /// <returns>true(合法);false(非法)</returns>
        public static bool IsIDInCode(string ID,string Code)
        {
            byte[] Data;
            // The ID must decrypt under IDKey and the code under CodeKey, so swapping the two
            // arguments decrypts each under the wrong key.
            if (AESencryption.Decrypt(ID, AESencryption.IDKey, out Data) == "")
                return false;
            byte[] Data1;
            if (AESencryption.Decrypt(Code, AESencryption.CodeKey, out Data1) == "")
                return false;
            // Compares the decrypted bytes for overlap. For example, an ID of {0x04} and a code of
            // {0x0C} share bit 2, so the result is true.
            return AESencryption.IsBitInCode(Data, Data1);
        }


    }
}
