/*
 * Encrypts text with a caller-supplied RSA public key and decrypts Base64 ciphertext with an RSA
 * private key, with keys given as RSACryptoServiceProvider XML strings. Text travels as UTF-8
 * bytes, and ciphertext travels as Base64 so it can be passed around as plain text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// RSA加密解密
/// </summary>
public class RSA
{
    /// <summary>
    /// 加解密私钥
    /// </summary>
    private static string PRI_KEY = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

    /// <summary>
    /// RSA加密
    /// </summary>
    /// <param name="publickey">使用客户端的公钥加密</param>
    /// <param name="content">要加密的内容</param>
    /// <returns>加密后的base64</returns>
    public static string RSAEncrypt(string publickey, string content)
    {
        var rsa = new RSACryptoServiceProvider();
        rsa.FromXmlString(publickey);
        // The false argument selects PKCS#1 v1.5 padding instead of OAEP, so the UTF-8 content may
        // be at most the key size in bytes minus 11, or Encrypt throws.
        byte[] DataToCrypt = rsa.Encrypt(Encoding.UTF8.GetBytes(content), false);
        //加密后只是乱码，通过base64转换为可见文本
        return Convert.ToBase64String(DataToCrypt);
    }

    /// <summary>
    /// RSA解密
    /// </summary>
    /// <param name="content">待解密的base64字符串</param>
    /// <returns>解密后的字符串</returns>
    public static string RSADecrypt(string content)
    {
        return RSADecrypt(PRI_KEY, content);
    }

    /// <summary>
    /// RSA解密
    /// </summary>
    /// <param name="privatekey">加解密私钥，使用服务端公钥加密的内容使用服务端私钥解密</param>
    /// <param name="content">待解密的base64字符串</param>
    /// <returns>解密后的字符串</returns>
    public static string RSADecrypt(string privatekey, string content)
    {
        var rsa = new RSACryptoServiceProvider();
        rsa.FromXmlString(privatekey);
        //把传来的base64字符串解析为Byte数组
        byte[] DataToBeDecrypted = Convert.FromBase64String(content);

        // The padding mode must match the one used to encrypt, and a wrong key or padding makes
        // Decrypt throw.
        byte[] DataToRead = rsa.Decrypt(DataToBeDecrypted, false);
        return Encoding.UTF8.GetString(DataToRead);
    }
}
