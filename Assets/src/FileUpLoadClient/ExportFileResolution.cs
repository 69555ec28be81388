/*
 * Uploads a local file to a server endpoint as multipart form data and blocks until the reply
 * arrives. AipResponse and FileNameRes are plain serializable shapes with string properties.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine.Networking;
using UnityEngine;

namespace FileUpLoadClient
{
    [Serializable]
    public class AipResponse
    {
        public string state { get; set; }

        public string message { get; set; }

        public string data { get; set; }
    }

    [Serializable]
    public class FileNameRes
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string FileSize { get; set; }
    }

    public class ServerFileHelper : MonoBehaviour
    {
        private readonly string api = "http://localhost:53327/Files/FileUpdate";
        public ServerFileHelper(string apiurl)
        {
            api = apiurl;
        }

        public AipResponse UploadFiles(ref string result, string fullfilename, string FileName)
        {

            // The URL is the api string followed by a double quote, FileName, another double quote
            // and a closing brace.
            var url = new Uri(api + "\"" + FileName + "\"}");
            var client = new HttpClient();
            var content = new MultipartFormDataContent();//可以添加很多内容除了文件，具体可参考HttpContent的子类

            var fileContent = new StreamContent(new FileStream(fullfilename, FileMode.Open, FileAccess.Read, FileShare.Read));//相当于readasStreamAsync();文件内容

            if (!string.IsNullOrEmpty(fullfilename))
            {
                // Only '/' separates folders. The form field name is the part before the first
                // '.', and both the field name and the file name are URL-encoded.
                var texts = fullfilename.Split('/');//档名切割
                var text = texts[texts.Length - 1];//text档名
                var name = text.Split('.');//档名分割
                var fileName = text;
                var fName = name[0];
                fileName = WebUtility.UrlEncode(fileName);
                fName = WebUtility.UrlEncode(fName);
                content.Add(fileContent, fName, fileName);//添加一个http content,相当于加一个文件  File键。name=名称
                MyLog.Log("Log:Upload");
            }
            // Blocks on Result until the POST completes; the file stream is disposed only after
            // that.
            var response = client.PostAsync(url, content).Result;
            fileContent.Dispose();
            MyLog.Log("Log:" + url);
            // Both branches return null; the response body reaches the caller only through result,
            // which stays unchanged on failure.
            if (response.IsSuccessStatusCode)
            {
                result = response.Content.ReadAsStringAsync().Result;
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
