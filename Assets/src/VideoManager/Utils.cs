using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace VideoManager
{
    public class Utils
    {
        /// <summary>
        /// The "N" format gives 32 hex digits; characters 0–7 and 20–27 are joined into a
        /// 16-character id.
        /// </summary>
        public static string GuId()
        {
            string guid = Guid.NewGuid().ToString("N");
            return guid.Substring(0, 8) + guid.Substring(20, 8);
        }

        //MD5 码
        public static string FileToMD5(string path)
        {
            // Opened read-only and shared with writers, so only a missing or unreadable file
            // throws. The result is 32 uppercase hex digits.
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
