/*
 * Shapes the JSON replies of the MD5 check service, with one class for each reply code.
 * JsonUtility.FromJson in Main fills them from the raw response text.
 */
using UnityEngine;

namespace VideoManager
{
    public class MD5CheckResponse200
    {
        public int code;

        public string message;

        public string data;
    }

    public class MD5CheckResponse201
    {
        public int code;

        public string message;
    }

    public class MD5CheckResponse202
    {
        public int code;

        public string message;

        public CheckedFile[] data;
    }

    public class CheckedFile
    {
        public string filePath;

        public int size;
    }
}
