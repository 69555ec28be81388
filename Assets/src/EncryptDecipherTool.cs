/*
 * Encrypts and decrypts text with AES in CBC mode with PKCS7 padding, taking UTF-8 text and giving
 * Base64 ciphertext. Each one-argument overload forwards to its two-argument form with the class's
 * default key. Both directions share a fixed 16-byte IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EncryptDecipherTool
{
    // AES加密
    static string key = "12345678123456781234567812345678"; //32位
    public static string Encrypt(string content)
    {
        return Encrypt(content, key);
    }

    public static string Encrypt(string content, string k)
    {
        // The key's UTF-8 length must be 16, 24 or 32 bytes, or setting Key throws out of this
        // method.
        byte[] key = Encoding.UTF8.GetBytes(k);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = key;
        rDel.Mode = CipherMode.CBC;
        rDel.IV = new byte[16];
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] contentByte = Encoding.UTF8.GetBytes(content);
        byte[] resultArray = cTransform.TransformFinalBlock(contentByte, 0, contentByte.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }


    public static string Decipher(string content)
    {
        return Decipher(content, key);
    }

    public static string Decipher(string content, string k)
    {
        // Any failure, such as bad Base64, a wrong key or bad padding, returns an empty string,
        // which callers treat as failure; an empty plaintext decrypts to the same value.
        try
        {
            byte[] key = Encoding.UTF8.GetBytes(k);
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = key;
            rDel.Mode = CipherMode.CBC;
            rDel.IV = new byte[16];
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateDecryptor();
            byte[] contentByte = Convert.FromBase64String(content);
            byte[] resultArray = cTransform.TransformFinalBlock(contentByte, 0, contentByte.Length);
            return Encoding.UTF8.GetString(resultArray);
        }
        catch (Exception)
        {
            return "";
        }
    }
}
