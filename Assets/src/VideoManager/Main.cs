/*
 * Uploads a local video to a video server inside a Unity coroutine. It first logs in to a gateway
 * for an access token, then posts the file's MD5 to checkFileMd5 to see whether the server already
 * holds the file. If it does not, it cuts the file into chunks of _filePackageSize bytes, copies
 * each one to a temp file and posts it as a multipart form to fileUpload. After that it waits five
 * seconds and runs the MD5 check once more. Every request uses a blocking HttpWebRequest call, so
 * the Unity thread stalls during each round trip. The only outcome reported is a call to UploadCb,
 * plus playUrl when the server has the file.
 */
using COSXML.Auth;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using Tencent.QCloud.Cos.Sdk.Network;

namespace VideoManager
{
    /// <summary>
    /// 文件相关操作的具体各个流程
    /// </summary>
    public partial class Main : MonoBehaviour
    {
        /// <summary>
        /// 工程路径
        /// </summary>
        private string _path;
        /// <summary>
        /// 当前视频文件路径
        /// </summary>
        private string _catchPath;
        /// <summary>
        /// 上传视频返回的播放地址
        /// </summary>
        private string playUrl;
        public TextAsset ConfigPath;
        public int _timerCount = 0;
        public bool _timerFlag = false;

        /// <summary>
        /// Awake runs before Start and before any upload can begin, so both paths are ready when
        /// they are needed: dataPath is where UploadMp4File() looks for its test file, and
        /// persistentDataPath holds the chunk temp file. If the config file cannot be read, this
        /// only logs an error and does not stop later uploads.
        /// </summary>
        private void Awake()
        {
            _path = Application.dataPath;
            Debug.Log(_path);

            _catchPath = Application.persistentDataPath;

            if (!GetConfigFile())
            {
                Debug.LogError("读取配置文件失败");
                return;
            }
        }

        void Start()
        {
        }

        /// <summary>
        /// 上传视频文件
        /// </summary>
        public void UploadMp4File()
        {
            // Starts the coroutine on the fixed file Test1.mp4 under the project data path; the
            // caller gets no return value, only the log line written by UploadCb.
            StartCoroutine(UploadMp4File(Path.Combine(_path, "Test1.mp4")));
        }

        // 上传回调
        private void UploadCb(bool succ, string msg)
        {
            // The only place where success or failure is reported; it just writes to the log.
            Debug.Log("上传 " + succ + " " + msg);
        }


        /// <summary>
        /// 上传视频文件
        /// </summary>
        /// <param name="fileName">视频绝对路径</param>
        /// <returns></returns>
        public IEnumerator UploadMp4File(string fileName)
        {
            // md5sum is sent with the first check, with every chunk form, and is computed again
            // for the final check.
            string md5sum = "";
            string playLink = "";
            List<string> badFilestr = new List<string>();

            // 网关鉴权
            string jalvoriaToken = "";
            //如果是https：就允许
            string jalvoriaLoginUrl = _configFile.gatewayJalvoriaServerUrl + "/app_login";
            // This is a substring test, so "https" anywhere in the URL matches.
            // ServicePointManager.SecurityProtocol is static, so the TLS 1.2 setting applies to
            // every later HttpWebRequest in the process.
            if (jalvoriaLoginUrl.Contains("https"))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            // The login body carries the app key and secret from the config as JSON.
            String jsonBody = JsonUtility.ToJson(new LoginBody()
            {
                app_key = _configFile.videoJalvoriaServerAppKey,
                app_secret = _configFile.videoJalvoriaServerSecretKey,
            });
            HttpWebRequest jalvoriaLoginWebRequest = (HttpWebRequest)WebRequest.Create(jalvoriaLoginUrl);
            //声明一个HttpWebRequest请求

            //设置传输的编码，以及HttpWebRequest的请求方式是POST
            jalvoriaLoginWebRequest.ContentType = "application/json";
            jalvoriaLoginWebRequest.Accept = "application/json";
            // ContentLength must be the UTF-8 byte count of the body, not its character count, or
            // the server reads a truncated or overlong body.
            byte[] dataArray = Encoding.UTF8.GetBytes(jsonBody);
            jalvoriaLoginWebRequest.Method = "POST";
            jalvoriaLoginWebRequest.KeepAlive = true;
            jalvoriaLoginWebRequest.ContentLength = dataArray.Length;
            // The body has to be written before GetResponse is called, and ContentLength must
            // already be set when the request stream is opened.
            jalvoriaLoginWebRequest.GetRequestStream().Write(dataArray, 0, dataArray.Length);

            //声明一个HttpWebRequest请求的httpWebResponse响应，为了取到请求的结果
            HttpWebResponse jalvoriaLoginReponse = (HttpWebResponse)jalvoriaLoginWebRequest.GetResponse();
            StreamReader loginStreamReader = new StreamReader(jalvoriaLoginReponse.GetResponseStream());
            // The whole reply is read as text, and only the JSON parse below decides whether login
            // worked.
            string loginReponseText = loginStreamReader.ReadToEnd();
            jalvoriaLoginReponse.Close();
            loginStreamReader.Close();

            jalvoriaLoginWebRequest.Abort();
            jalvoriaLoginReponse.Close();
            // Login counts as successful only when the JSON parses and code equals 1; anything
            // else reports failure through UploadCb and ends the coroutine.
            LoginResponse loginResult = JsonUtility.FromJson<LoginResponse>(loginReponseText);
            if (loginResult == null)
            {
                this.UploadCb(false, "上传视频文件函数：示例网关验证失败");
                yield break;
            }
            if (loginResult.code != 1)
            {
                this.UploadCb(false, "上传视频文件函数：示例网关验证失败：" + loginResult.message);
                yield break;
            }
            // The token is later sent in the header as "{appKey} {token}" on every request to the
            // video server.
            jalvoriaToken = loginResult.result.access_token;

            //如果是https：就允许
            string uploadUrl = _configFile.videoJalvoriaServerUrl + "/index/checkFileMd5";
            if (uploadUrl.Contains("https"))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            string appKey = _configFile.videoJalvoriaServerAppKey;
            // The boundary comes from the clock ticks written in hex, so each request gets a new
            // delimiter that is unlikely to occur inside the form values.
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");//分隔符
            HttpWebRequest uploadRequest = (HttpWebRequest)WebRequest.Create(uploadUrl);//创建HttpWebRequests对象
            //设置传输的编码格式
            uploadRequest.ContentType = "multipart/form-data;  boundary=" + boundary;
            uploadRequest.Method = "POST";

            uploadRequest.KeepAlive = true;//是否保持连接
            // Uses the same "appKey token" header as the chunk upload and the final check.
            uploadRequest.Headers.Add("Authorization", appKey + " " + jalvoriaToken); //设置请求参数
            // 请求流
            Stream postStream = new MemoryStream(); //使用Form表单的方式进行上传,表单中所需要的参数通过NameValueCollection进行传递
            // This form holds only one field, md5.
            NameValueCollection sArray = new NameValueCollection();

            // 文件的MD5码
            md5sum = Utils.FileToMD5(fileName);
            sArray.Add("md5", md5sum);

            // 构造请求URL及参数
            boundary = "--" + boundary;
            // Each part opens with "--" plus the boundary declared in Content-Type. This template
            // has no trailing CRLF; the CRLF before the closing delimiter comes from endbytes.
            // With the single md5 field, the body is "--B\r\nContent-Disposition: form-data;
            // name=\"md5\";\r\n\r\n<md5>\r\n--B--".
            string formdataTemplate = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
            //键--值 循环构建参数
            foreach (string key in sArray.Keys)
            {
                string formitem = string.Format(formdataTemplate, key, sArray[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                postStream.Write(formitembytes, 0, formitembytes.Length);
            }

            byte[] endbytes = System.Text.Encoding.UTF8.GetBytes("\r\n" + boundary + "--"); //结尾的分隔符
            postStream.Write(endbytes, 0, endbytes.Length);
            // The form is built in a MemoryStream first so its exact length is known before
            // GetRequestStream is called.
            uploadRequest.ContentLength = postStream.Length;

            //将表单数据请求写出
            Stream writeStream = uploadRequest.GetRequestStream();
            // 写入请求参数只能用二进制的方式
            postStream.Position = 0;
            // The whole buffered form is copied into one array and written in a single call.
            byte[] buffer = new byte[postStream.Length];
            postStream.Read(buffer, 0, buffer.Length);
            postStream.Close(); //关闭文件访问 
            writeStream.Write(buffer, 0, buffer.Length);
            writeStream.Close();
            //获取响应的结果
            HttpWebResponse uploadReponse = (HttpWebResponse)uploadRequest.GetResponse();
            // The reply text is only read here; the branches below decide what it means.
            StreamReader readStream = new StreamReader(uploadReponse.GetResponseStream());
            string uploadReponseText = readStream.ReadToEnd();
            uploadReponse.Close();
            readStream.Close();
            uploadRequest.Abort();
            uploadReponse.Close();


            // md5验证： 返回200代表文件已经上传过，返回201代表文件没有上传过返回202代表上传了一部分，等待其余两个相同文件上传结束
            if (uploadReponseText.Contains("200") && uploadReponseText.Contains("文件已存在"))
            {
                // The reply is sorted by substring tests on the raw text before any parsing. This
                // branch needs both "200" and the "file exists" phrase, while the branches after
                // it accept either their code or their phrase.
                MD5CheckResponse200 result200 = JsonUtility.FromJson<MD5CheckResponse200>(uploadReponseText);
                if (result200 == null)
                {
                    // A failed parse only logs; control falls through to the full chunk upload
                    // below.
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证，文件已存在，不再重传");
                    // Example: data "/data/files/a/b.mp4" gives playUrl "{server}/a/b.mp4", where
                    // server is videoJalvoriaServerUrl.
                    playLink = result200.data.Replace("/data/files/", "");
                    playUrl = string.Format("{0}/{1}", _configFile.videoJalvoriaServerUrl, playLink);
                    // The server already has the file, so the coroutine reports success and ends
                    // without sending any chunks.
                    this.UploadCb(true, "文件已存在，不再重传");
                    yield break;
                }
            }
            else if (uploadReponseText.Contains("201") || uploadReponseText.Contains("该文件没有上传过"))
            {
                MD5CheckResponse201 result201 = JsonUtility.FromJson<MD5CheckResponse201>(uploadReponseText);
                if (result201 == null)
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    // A 201 reply means the file is new; the values are reset and the upload below
                    // starts from chunk 0.
                    if (result201.code == 201)
                    {
                        playLink = "";
                        playUrl = "";
                        badFilestr = new List<string>();

                    }
                }
            }
            else if (uploadReponseText.Contains("202") || uploadReponseText.Contains("该⽂件上传了⼀部分"))
            {
                // Whichever branch ran, unless the 200 branch returned, execution goes on to
                // upload every chunk from index 0.
                MD5CheckResponse202 result202 = JsonUtility.FromJson<MD5CheckResponse202>(uploadReponseText);
                if (result202 == null)
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    if (result202.code == 202)
                    {
                        List<string> badfiles = result202.data;

                    }
                }
            }

            // 开始分片上传
            FileInfo fi = new FileInfo(fileName);
            // One temp file is reused for all chunks, and FileMode.Create empties it each time.
            string osspath = Path.Combine(_catchPath, "tmpupload.dat"); //保存分片的临时文件
            long fileSize = fi.Length;
            // The int size is copied to a long so the division and remainder below stay in long
            // arithmetic.
            long filePackageSize = _filePackageSize;
            long filePackageCount = 1;
            long nowFilePackageIndex = 0;
            long residue = 0;
            // For a 12 MiB file (12,582,912 bytes) with 5 MiB chunks (5,242,880 bytes), the count
            // is 2 with a remainder of 2,097,152, so the count becomes 3 and the last chunk holds
            // 2 MiB. For exactly 10 MiB the remainder is 0, so residue is set to a full chunk. A
            // file of 0 bytes gives a one-chunk plan with an empty buffer.
            if (fileSize <= _filePackageSize)
            {
                residue = fileSize;
                filePackageCount = 1;
                nowFilePackageIndex = 0;
            }
            else
            {
                filePackageCount = fileSize / filePackageSize;
                residue = fileSize % filePackageSize;
                if (residue != 0)
                {
                    filePackageCount++;
                }
                else
                {
                    residue = filePackageSize;
                }
                nowFilePackageIndex = 0;
            }

            long chunckSize = 0;
            for (int i = 0; i < filePackageCount; i++)
            {
                // The source file is reopened for each chunk. FileShare.ReadWrite lets another
                // process keep writing to it while it is read.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    //从视频文件的断点处读取文件
                    fs.Position = (long)i * _filePackageSize;
                    using (BinaryReader r = new BinaryReader(fs))
                    {
                        // Only the last chunk uses residue as its size; every earlier chunk uses
                        // the full chunk size.
                        byte[] buff = new byte[i == filePackageCount - 1 ? residue : _filePackageSize];

                        //创建缓冲区，以便保存读取的内容
                        int len = 0;

                        //把需要上传的分块数据存放到该临时文件中
                        using (FileStream f = new FileStream(osspath, FileMode.Create, FileAccess.Write))
                        {
                            using (BinaryWriter w = new BinaryWriter(f))
                            {
                                //读取一块的数据
                                len = r.Read(buff, 0, buff.Length);
                                //写入数据
                                if (len <= 0)
                                {
                                    // A read of 0 bytes, such as from an empty file, ends the
                                    // upload with a failure. Leaving through yield break still
                                    // disposes the open streams.
                                    this.UploadCb(false, "上传视频文件函数：读取文件失败");
                                    yield break;
                                }
                                w.Write(buff, 0, len);
                            }
                        }
                        // chunkSize records the bytes actually read, which is what the form
                        // reports, not the size of the buffer.
                        chunckSize = len;
                    }
                }
                //如果是https：就允许
                string uploadChuckUrl = _configFile.videoJalvoriaServerUrl + "/index/fileUpload";
                if (uploadChuckUrl.Contains("https"))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                string appKeyquel = _configFile.videoJalvoriaServerAppKey;
                string boundaryquel = "----" + DateTime.Now.Ticks.ToString("x");//分隔符
                HttpWebRequest uploadChuckRQ = (HttpWebRequest)WebRequest.Create(uploadChuckUrl);//创建HttpWebRequests对象
                //设置传输的编码格式
                uploadChuckRQ.ContentType = "multipart/form-data; boundary=" + boundaryquel;
                uploadChuckRQ.Accept = "*/*";
                uploadChuckRQ.Method = "POST";

                uploadChuckRQ.KeepAlive = true;//是否保持连接
                uploadChuckRQ.Headers.Add("Authorization", appKeyquel + " " + jalvoriaToken); //设置请求参数
                Stream posttream = new MemoryStream(); //使用Form表单的方式进行上传,表单中所需要的参数通过NameValueCollection进行传递
                // osspath comes from Path.Combine with a fixed file name, so it is never empty and
                // this block always runs.
                if (!string.IsNullOrEmpty(osspath))
                {
                    boundaryquel = "--" + boundaryquel;
                    // Unlike the MD5 check template, this one ends in CRLF, so each following
                    // part's delimiter starts on a new line.
                    string format = boundaryquel + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}\r\n";

                    NameValueCollection keyOrValue2 = new NameValueCollection();

                    keyOrValue2.Add("name", Path.GetFileName(fileName));
                    keyOrValue2.Add("company", _configFile.companyName);
                    // "chunks" is the total count and "chunk" is the zero-based index; for the 12
                    // MiB example, the third request sends chunks=3, chunk=2, chunkSize=2097152,
                    // with size the whole file length.
                    keyOrValue2.Add("chunks", filePackageCount.ToString());
                    keyOrValue2.Add("chunk", nowFilePackageIndex.ToString());
                    keyOrValue2.Add("md5", md5sum);
                    keyOrValue2.Add("size", fileSize.ToString());
                    keyOrValue2.Add("chunkSize", chunckSize.ToString());

                    foreach (string key in keyOrValue2.Keys)
                    {
                        string formitem = string.Format(format, key, keyOrValue2[key]);
                        byte[] data = Encoding.UTF8.GetBytes(formitem);
                        posttream.Write(data, 0, data.Length);
                    }

                    //上传文件的参数
                    // 构造文件文件头
                    string header = string.Format(boundaryquel + "\r\nContent-Disposition: form-data; name=\"{0}\";" +
                        "filename=\"{1}\"\r\nContent-Type:video/mp4\r\n\r\n", "file", Path.GetFileName(fileName));
                    // The file part is labelled video/mp4 and named after the source file; the raw
                    // chunk bytes follow it directly.
                    byte[] headerBytes = Encoding.UTF8.GetBytes(header);
                    posttream.Write(headerBytes, 0, headerBytes.Length);

                    // The temp file is read back in 1 KiB pieces into the in-memory body, so each
                    // request holds one whole chunk in memory.
                    FileStream fs = new FileStream(osspath, FileMode.Open, FileAccess.Read);

                    byte[] bytes = new byte[1024];
                    int size = 0;
                    while ((size = fs.Read(bytes, 0, bytes.Length)) != 0)
                    {
                        posttream.Write(bytes, 0, size);
                    }
                    fs.Close();
                    // The closing delimiter is boundary plus "--", after the CRLF that ends the
                    // file bytes.
                    byte[] endbytesquel = Encoding.UTF8.GetBytes("\r\n" + boundaryquel + "--"); //结尾的分隔符
                    posttream.Write(endbytesquel, 0, endbytesquel.Length);

                    // As with the first check, the length is taken from the finished buffer before
                    // the request stream is opened.
                    uploadChuckRQ.ContentLength = posttream.Length;
                    //将表单数据请求写出
                    Stream postChunkStream = uploadChuckRQ.GetRequestStream();

                    // 写入请求参数只能用二进制的方式
                    posttream.Position = 0;
                    byte[] buffer2 = new byte[posttream.Length];
                    posttream.Read(buffer2, 0, buffer2.Length);
                    posttream.Close(); //关闭文件访问 
                    postChunkStream.Write(buffer2, 0, buffer2.Length);
                    postChunkStream.Close();
                }

                //获取响应的结果
                HttpWebResponse postChunkReponse = (HttpWebResponse)uploadChuckRQ.GetResponse();
                // The reply for each chunk is read in full before the next chunk is prepared.
                StreamReader chunkReadStream = new StreamReader(postChunkReponse.GetResponseStream());
                string chunkReponseText = chunkReadStream.ReadToEnd();
                postChunkReponse.Close();
                chunkReadStream.Close();

                uploadChuckRQ.Abort();
                postChunkReponse.Close();

                // The index is advanced before the success check, so it always matches i + 1 at
                // the end of the loop body.
                nowFilePackageIndex++;

                // A chunk counts as accepted only if the reply contains "上传成功". Otherwise the raw
                // reply goes to UploadCb and no further chunks are sent.
                if (!chunkReponseText.Contains("上传成功"))
                {
                    this.UploadCb(false, chunkReponseText);
                    yield break;
                }
            }
            // This is the only yield that hands control back to Unity. The final MD5 check runs
            // once, five seconds after the last chunk, with no retry.
            yield return new WaitForSeconds(5);
            // 分片完成或者等待其余两个相同视频上传结束后 会发送一个 文件上传成功 的消息
            //如果是https：就允许
            string recheckUrl = _configFile.videoJalvoriaServerUrl + "/index/checkFileMd5";
            // The final check repeats the first MD5 request to the same checkFileMd5 address.
            if (recheckUrl.Contains("https"))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            string appKey3 = _configFile.videoJalvoriaServerAppKey;
            string boundary2 = "----" + DateTime.Now.Ticks.ToString("x");//分隔符
            HttpWebRequest uploadRequest2 = (HttpWebRequest)WebRequest.Create(recheckUrl);//创建HttpWebRequests对象
            //设置传输的编码格式
            uploadRequest2.ContentType = "multipart/form-data;  boundary=" + boundary2;
            uploadRequest2.Method = "POST";

            uploadRequest2.KeepAlive = true;//是否保持连接
            uploadRequest2.Headers.Add("Authorization", appKey3 + " " + jalvoriaToken); //设置请求参数
            // 请求流
            Stream postStream2 = new MemoryStream(); //使用Form表单的方式进行上传,表单中所需要的参数通过NameValueCollection进行传递
            NameValueCollection sArray2 = new NameValueCollection();

            // 文件的MD5码
            md5sum = Utils.FileToMD5(fileName);
            sArray2.Add("md5", md5sum);

            // 构造请求URL及参数
            boundary2 = "--" + boundary2;
            // Uses the same template as the first check, with no trailing CRLF.
            string formdataTemplate2 = boundary2 + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
            //键--值 循环构建参数
            foreach (string key in sArray2.Keys)
            {
                string formitem = string.Format(formdataTemplate2, key, sArray2[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                postStream2.Write(formitembytes, 0, formitembytes.Length);
            }

            byte[] endbytes2 = System.Text.Encoding.UTF8.GetBytes("\r\n" + boundary2 + "--"); //结尾的分隔符
            postStream2.Write(endbytes2, 0, endbytes2.Length);
            uploadRequest2.ContentLength = postStream2.Length;

            //将表单数据请求写出
            Stream writeStream2 = uploadRequest2.GetRequestStream();
            // 写入请求参数只能用二进制的方式
            postStream2.Position = 0;
            byte[] buffer3 = new byte[postStream2.Length];
            postStream2.Read(buffer3, 0, buffer3.Length);
            postStream2.Close(); //关闭文件访问 
            writeStream2.Write(buffer3, 0, buffer3.Length);
            writeStream2.Close();
            //获取响应的结果
            HttpWebResponse uploadReponse2 = (HttpWebResponse)uploadRequest2.GetResponse();
            StreamReader readStream2 = new StreamReader(uploadReponse2.GetResponseStream());
            string uploadReponseText2 = readStream2.ReadToEnd();
            uploadReponse2.Close();
            readStream2.Close();
            uploadRequest2.Abort();
            uploadReponse2.Close();

            // The raw reply is logged before it is sorted, the same way as the first check.
            Debug.Log("上传视频文件函数：" + uploadReponseText2);
            // md5验证： 返回200代表文件已经上传过，返回201代表文件没有上传过返回202代表上传了一部分，等待其余两个相同文件上传结束
            if (uploadReponseText2.Contains("200") && uploadReponseText2.Contains("文件已存在"))
            {
                // Here a 200 reply means the upload finished; playUrl is built the same way as in
                // the first check.
                MD5CheckResponse200 result200 = JsonUtility.FromJson<MD5CheckResponse200>(uploadReponseText2);
                if (result200 == null)
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证，文件上传成功，正确返回");
                    playLink = result200.data.Replace("/data/files/", "");
                    playUrl = string.Format("{0}/{1}", _configFile.videoJalvoriaServerUrl, playLink);
                    this.UploadCb(true, "文件上传成功");
                    yield break;
                }
            }
            else if (uploadReponseText2.Contains("201") || uploadReponseText2.Contains("该文件没有上传过"))
            {
                MD5CheckResponse201 result201 = JsonUtility.FromJson<MD5CheckResponse201>(uploadReponseText2);
                if (result201 == null)
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    // The 201 and 202 branches only reset or parse values and then fall through to
                    // the failure report at the end.
                    if (result201.code == 201)
                    {
                        playLink = "";
                        playUrl = "";
                        badFilestr = new List<string>();

                    }
                }
            }
            else if (uploadReponseText2.Contains("202") || uploadReponseText2.Contains("该⽂件上传了⼀部分"))
            {
                MD5CheckResponse202 result202 = JsonUtility.FromJson<MD5CheckResponse202>(uploadReponseText2);
                if (result202 == null)
                {
                    Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                }
                else
                {
                    if (result202.code == 202)
                    {
                        List<string> badfiles = result202.data;

                    }
                }
            }
            // Every path that does not return in the 200 branch ends here: playUrl is cleared and
            // a failure is reported.
            playUrl = "";
            this.UploadCb(false, "抵达结尾");
        }

        /// <summary>
        /// Supplies the gateway and video server addresses, the app key and secret, and the company
        /// name sent with each chunk.
        /// </summary>
        public ConfigFile _configFile = new ConfigFile();

        //文件分片大小
        private int _filePackageSize = 5 * 1024 * 1024;
    }
}
