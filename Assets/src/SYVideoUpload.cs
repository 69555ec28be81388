/*
 * Uploads a local video file to a video server in fixed-size slices and reports the resulting play
 * URL. Awake stores the instance in _instance and loads _configFile, so the static Upload works
 * only after that Awake has run; Upload records srvNo and filePathUpload in static fields and
 * hands the path to UploadMp4File. UploadMp4File runs five steps in order: gateway login for an
 * access token, an MD5 query asking whether the file is already stored, one multipart POST per
 * slice, a five-second wait, and a second MD5 query for the stored path. It sets playUrl before
 * calling its result callback, which UploadVideoToJalvoria reads to dispatch EventCenter events
 * and pass the URL to JalvoriaServerManager.SetVoidPath.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.Networking;
using VideoManager;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;



public partial class SYVideoUpload : MonoBehaviour
{
    #region 变量


    // 单例
    private static SYVideoUpload _instance;
 
                                                
    /// <summary>
    /// 上传文件到服务器，用于仰玩
    /// </summary>
    public static bool isUploadVideoToJalvoria;

    //上传文件的路径，用于在检验文件没有上传的时候，然后上传文件
    public static string filePathUpload;

    //上传文件的工单号，用于在检验文件没有上传的时候，然后上传文件
    public static string srvNo;

    /// <summary>
    /// Set to Application.persistentDataPath in Awake; the per-slice temp file tmpupload.dat is
    /// written there.
    /// </summary>
    string _catchPath;                          // 路径，用于文件操作
    /// <summary>
    /// Written by UploadMp4File just before a success callback, cleared on failure, and read by the
    /// result callback in UploadVideoToJalvoria.
    /// </summary>
    string playUrl;                             // 播放视频链接
    public TextAsset ConfigPath;             // 配置文件路径
    public VideoManager.ConfigFile _configFile; // 配置文件

    /// <summary>
    /// 上传文件的时候，文件切片的大小
    /// </summary>
    int _filePackageSize = 5 * 1024 * 1024; 


    public int _timerCount;           //计时秒数时存储需改变的值
    public bool _timerFlag;             // 计时会话保持标志

    #endregion
    private void Awake()
    {
        // Each Awake overwrites _instance, so with several components the last one to wake
        // receives every static Upload call.
        _instance = this;



        Debug.Log(Application.dataPath);  // /data/app/com.example.unity.unity35video-2/base.apk     



        _catchPath = Application.persistentDataPath;

        // 读取配置文件
        if (!GetConfigFile())
        {
            Debug.LogError("读取配置文件失败");
            return;
        }


    }

    // Use this for initialization
    void Start()
    {

    }


    /// <summary>
    /// 文件上传静态方法
    /// </summary>
    /// <param name="id"></param>
    /// <param name="filePath"></param>
    public static void Upload(string id, string filePath)
    {
        // The result callback reads srvNo again when the upload ends, so it must still hold this
        // upload's id at that point.
        srvNo = id;
        filePathUpload = filePath;
        isUploadVideoToJalvoria = true;
        // Throws NullReferenceException if no SYVideoUpload has run Awake yet, because _instance
        // is still null.
        _instance.UploadVideoToJalvoria(filePath);
    }


    public void UploadVideoToJalvoria(string filePath)
    {
     


        /// 上传视频到服务器
        UploadMp4File(filePath, (curr, all) =>
        {
            // p is a whole percentage used only for the log, while the event carries the raw
            // fraction. Example: curr 2,621,440 of all 10,485,760 gives 0.25 and p = 25.
            int p = (int)((float)curr / (float)all * 100);

            EventCenter.DispatchEvent("UploadVideo_To_Jalvoria_Progress", ((float)curr / (float)all));

            Debug.Log("上传进度：" + p + "%");
        }, (res, mess) =>
        {

            // Cleared on success and failure alike, so the flag is true only while an upload is in
            // progress.
            isUploadVideoToJalvoria = false;
            if (res)
            {
                //如果上传文件成功，发送事件
                UploadVideoRslt clsUploadVideoRslt = new UploadVideoRslt();
                clsUploadVideoRslt.srvNo = srvNo;
                clsUploadVideoRslt.url = playUrl;
                EventCenter.DispatchEvent("UploadVideo_To_Jalvoria_Result", clsUploadVideoRslt);

                //上传视频成功之后，返回给服务器视频领取的地址，主要用于仰玩，没有专门用于仰玩的服务器，就是发送给gateway，然后借用gateway
                Action<bool, object> SetVoidPath = (succ1, obj) =>
                {

                };
                // The completion callback passed here ignores its arguments, so the outcome of
                // reporting the URL is not acted on.
                JalvoriaServerManager.SetVoidPath(srvNo, playUrl, SetVoidPath);
       
            }
            else
            {
             
                //如果上传文件失败，也发送事件
                EventCenter.DispatchEvent("UploadVideo_To_Jalvoria_Result", null);
            }


            Debug.Log("长传结果：" + res + ";" + mess);
            // 上传结果

        });





    }



    private void UploadCb(bool succ, string msg)
    {
        Debug.Log("上传 " + succ + " " + msg);
    }



    /// <summary>
    /// 程序运行的时候上传文件参数
    /// </summary>
    /// <param name="fileName">                        文件名                 </param>
    /// <param name="callbackProgress">                上传进度               </param>
    /// <param name="callbackRslt">                    上传结果               </param>
    /// <returns></returns>
    public async void UploadMp4File(string fileName, Action<long, long> callbackProgress, Action<bool, string> callbackRslt)
    {
        // Being async void, the method returns to its caller at the first await; results reach the
        // caller only through callbackRslt, and any exception thrown inside the try ends as
        // callbackRslt(false, message).
        long uploadBytes = 0;
        long totalBytes = 0;
        // Holds the last raw server reply so the catch block can log it; it is cleared after a
        // successful login.
        string response = "";

        try
        {
            string jalvoriaToken = "";

            #region 第一步：易维迅网关登录

            // ServicePointManager.SecurityProtocol is process-wide, so TLS 1.2 set here applies to
            // every later request made through it in the app.
            if (_configFile.gatewayJalvoriaServerUrl.Contains("https"))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            string url = _configFile.gatewayJalvoriaServerUrl + "/app_login";

            //参数转字符串json格式
            string param = JsonUtility.ToJson(new VideoManager.LoginBody()
            {
                app_key = _configFile.videoJalvoriaServerAppKey,
                app_secret = _configFile.videoJalvoriaServerSecretKey
            });

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "application/json";
            request.Accept = "application/json";

            byte[] paramJsonBytes = Encoding.UTF8.GetBytes(param);

            request.Method = "POST";
            request.KeepAlive = true;
            request.ContentLength = paramJsonBytes.Length;
            // ContentLength is the UTF-8 byte count rather than the string length, because the two
            // differ for non-ASCII text; the body is written before GetResponseAsync is awaited.
            request.GetRequestStream().Write(paramJsonBytes, 0, paramJsonBytes.Length);

            HttpWebResponse wr = await request.GetResponseAsync() as HttpWebResponse;
            StreamReader sread = new StreamReader(wr.GetResponseStream());
            string responseStr = sread.ReadToEnd();

            wr.Close();
            sread.Close();

            request.Abort();
            wr.Close();

            response = responseStr;
            LoginResponse response1 = JsonUtility.FromJson<LoginResponse>(responseStr);   
            if (response1 == null)
            {
                callbackRslt?.Invoke(false, $"网关验证失败");
                return;
            }

            // Only code 1 counts as a successful login; result.access_token then becomes the token
            // sent with every later request as "appkey token" in the Authorization header.
            if (response1.code != 1)
            {
                callbackRslt?.Invoke(false, $"网关验证失败：" + response1.message);
                return;
            }


            jalvoriaToken = response1.result.access_token;
            response = "";

            #endregion


            #region 第二步：从服务器上获取文件是否已经上传

            string fileMD5 = string.Empty;
            string path = "";

            {
                // 校验文件md5值，确定是否已经上传过
                url = _configFile.videoJalvoriaServerUrl + "/index/checkFileMd5";
                if (url.Contains("https"))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }

               

                string appkey = _configFile.videoJalvoriaServerAppKey;
                // The boundary comes from the current tick count in hex; the header uses it bare,
                // while body lines need it prefixed with "--", hence the reassignment further
                // down.
                string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "multipart/form-data;  boundary=" + boundary;
                request.Method = "POST";
                request.KeepAlive = true;
                request.Headers.Add("Authorization", $"{appkey} {jalvoriaToken}");

                Stream memStream = new MemoryStream();
                NameValueCollection param2 = new NameValueCollection();
                string md5 = Utils.FileToMD5(fileName);
                fileMD5 = md5;
                param2.Add("md5", md5);
                boundary = "--" + boundary;
                // Each field is a boundary line, a Content-Disposition header, a blank line and
                // the value; with the single md5 field the closing "\r\n--boundary--" follows the
                // value directly.
                string format = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                foreach (string key in param2.Keys)
                {
                    string item = string.Format(format, key, param2[key]);
                    byte[] itembyte = Encoding.UTF8.GetBytes(item);
                    memStream.Write(itembyte, 0, itembyte.Length);
                }

                byte[] endbyte = Encoding.UTF8.GetBytes("\r\n" + boundary + "--");
                memStream.Write(endbyte, 0, endbyte.Length);

                request.ContentLength = memStream.Length;
                Stream stream = request.GetRequestStream();
                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                stream.Write(tempBuffer, 0, tempBuffer.Length);
                stream.Close();

                wr = await request.GetResponseAsync() as HttpWebResponse;
                sread = new StreamReader(wr.GetResponseStream());
                responseStr = sread.ReadToEnd();
                wr.Close();
                sread.Close();

                request.Abort();
                wr.Close();

                response = responseStr;

                // 文件上传成功
                if (responseStr.Contains("200") && responseStr.Contains("文件已存在"))
                {
                    MD5CheckResponse200 response2 = JsonUtility.FromJson<MD5CheckResponse200>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证，文件已存在，不再重传");

                        // Only the last two non-empty segments of data are kept. Example:
                        // "x/y/z.mp4" gives path "y/z.mp4" and playUrl mediaJalvoriaServerUrl +
                        // "/y/z.mp4"; fewer than two segments yields an empty playUrl that is
                        // still reported as success.
                        string[] str = response2.data.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        if (str == null || str.Length < 2)
                        {
                            path = "";
                            playUrl = "";
                        }
                        else
                        {
                            path = $"{str[str.Length - 2]}/{str[str.Length - 1]}";
                            playUrl = $"{_configFile.mediaJalvoriaServerUrl}/{path}";

                        }
                        callbackRslt?.Invoke(true, playUrl);
                        return;
                    }
                }
                // 该文件没有上传过
                else if (responseStr.Contains("201") || responseStr.Contains("该文件没有上传过"))
                {
                    MD5CheckResponse201 response2 = JsonUtility.FromJson<MD5CheckResponse201>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else if (response2.code == 201)
                    {
                        path = "";
                        playUrl = "";


                        List<string> chunkList = new List<string>();
                    }
                }
                // 文件分块已经上传过了，需要继续上传
                else if (responseStr.Contains("202") || responseStr.Contains("该⽂件上传了⼀部分"))
                {
                    MD5CheckResponse202 response2 = JsonUtility.FromJson<MD5CheckResponse202>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else if (response2.code == 202)
                    {

                        List<string> chunkList = response2.data;
                    }
                }
            }


            #endregion



            #region 第三步：上传文件，分片上传

            FileInfo file = new FileInfo(fileName);
            var tempFileName = System.IO.Path.Combine(_catchPath, "tmpupload.dat");

            long fileSize = file.Length;
            totalBytes = fileSize;

            long chunkSize = _filePackageSize;
            long chunks = 1; // 分块总数
            long chunk = 0;
            long lastChunkSize = 0;

            // With 5 MiB slices: 12 MiB gives 2 full slices plus a 2 MiB remainder, so chunks = 3
            // and lastChunkSize = 2 MiB; exactly 10 MiB gives chunks = 2 and lastChunkSize = 5
            // MiB; a 3 MiB file is one 3 MiB slice. A 0-byte file gets a zero-length buffer, Read
            // returns 0, and the upload fails with the read-error message.
            if (fileSize <= _filePackageSize)
            {
                lastChunkSize = fileSize;
                chunks = 1;
                chunk = 0;
            }
            else
            {
                chunks = fileSize / _filePackageSize;
                lastChunkSize = fileSize % _filePackageSize;
                if (lastChunkSize != 0)
                {
                    chunks++;
                }
                else
                {
                    lastChunkSize = _filePackageSize;
                }
                chunk = 0;
            }



            long chunkBytes = 0;

            int i = 0;

            

            while (i < chunks)
            {
                // The source is reopened for each slice with FileShare.ReadWrite, so another
                // handle may keep it open for writing; each pass seeks straight to its slice
                // offset.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The product is computed as a long, so slice offsets at or past 2 GB stay
                    // valid.
                    stream.Position = (long)i * _filePackageSize;
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // 读取缓冲区
                        byte[] buffer = new byte[i == chunks - 1 ? lastChunkSize : _filePackageSize];

                        // chunkBytes takes readCount, so the chunkSize field reports the bytes
                        // actually read even when Read returns fewer than the buffer holds.
                        int readCount = 0;
                        // FileMode.Create truncates tmpupload.dat on every pass, so the temp file
                        // holds exactly the current slice.
                        using (FileStream stream1 = new FileStream(tempFileName, FileMode.Create, FileAccess.Write))
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream1))
                            {
                                // 包大小，读取之前的位置作为 Chunk 的大小
                                readCount = reader.Read(buffer, 0, buffer.Length);
                                if (readCount == 0)
                                {
                                    callbackRslt?.Invoke(false, "读取文件失败");
                                    return;
                                }

                                // 将读取的内容写到临时文件中、
                                writer.Write(buffer, 0, readCount);
                            }
                        }
                        // 在将读取之前的位置作为一个 Chunk 的大小
                        chunkBytes = readCount;
                    }
                }

                {
                    // 第四步：分块上传，分块插入

                    url = _configFile.videoJalvoriaServerUrl + "/index/fileUpload";



                    if (url.Contains("https"))
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    }

                    string appkey = _configFile.videoJalvoriaServerAppKey;
                    string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                    request = (HttpWebRequest)WebRequest.Create(url);
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    request.Accept = "*/*";
                    request.Method = "POST";
                    request.KeepAlive = true;
                    request.Headers.Add("Authorization", $"{appkey} {jalvoriaToken}");

                    Stream memStream = new MemoryStream();
     

                    if (!string.IsNullOrEmpty(tempFileName))
                    {
                        boundary = "--" + boundary;
                        // Unlike the MD5 request, each field here ends with "\r\n", so the file
                        // part's boundary line starts on its own line after the last value.
                        string format = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}\r\n";
                        NameValueCollection param1 = new NameValueCollection();
                        param1.Add("name", Path.GetFileName(fileName));
                        param1.Add("company", _configFile.companyName);
                        // chunk is the zero-based slice index, size the whole file length and
                        // chunkSize the bytes in this slice; md5 ties every slice to the hash
                        // computed in step two.
                        param1.Add("chunks", chunks.ToString());
                        param1.Add("chunk", chunk.ToString());
                        param1.Add("md5", fileMD5);
                        param1.Add("size", fileSize.ToString());
                        param1.Add("chunkSize", chunkBytes.ToString());
                        foreach (string key in param1.Keys)
                        {
                            string item = string.Format(format, key, param1[key]);
                            byte[] itembyte = Encoding.UTF8.GetBytes(item);
                            memStream.Write(itembyte, 0, itembyte.Length);
                        }


                        // 添加文件部分
                        string fileHeaderTemplate = string.Format(boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";filename=\"{1}\"\r\nContent-Type:video/mp4\r\n\r\n", "file", Path.GetFileName(fileName));
                        byte[] fileHeaderBytes = System.Text.Encoding.UTF8.GetBytes(fileHeaderTemplate);
                        memStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);

                        FileStream fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read);
                        byte[] buffer = new byte[1024];
                        int bytesRead = 0;
                        // The whole body, slice included, is built in memory first so
                        // ContentLength can be set before the request stream opens; a full slice
                        // costs about 5 MiB of memory plus the header text.
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            memStream.Write(buffer, 0, bytesRead);
                        }
                        fileStream.Close();

                        byte[] endbyte = Encoding.UTF8.GetBytes("\r\n" + boundary + "--");
                        memStream.Write(endbyte, 0, endbyte.Length);

                        request.ContentLength = memStream.Length;
                        Stream requestStream = request.GetRequestStream();
                        memStream.Position = 0;
                        int tmpBufferLength = 1024 * 4;
                        byte[] tmpBuffer = new byte[tmpBufferLength];
                        int size = memStream.Read(tmpBuffer, 0, tmpBufferLength);
                        // uploadBytes counts every body byte written, field text and boundaries
                        // included, and keeps growing across slices, while totalBytes is the file
                        // length; callbackProgress fires after each 4 KiB write.
                        while (size > 0)
                        {
                            await requestStream.WriteAsync(tmpBuffer, 0, size);
                            uploadBytes += size;

                            callbackProgress?.Invoke(uploadBytes, totalBytes);

                            size = memStream.Read(tmpBuffer, 0, tmpBufferLength);
                        }
                        memStream.Close();
                        requestStream.Close();
                    }

                    wr = await request.GetResponseAsync() as HttpWebResponse;
                    sread = new StreamReader(wr.GetResponseStream());
                    responseStr = sread.ReadToEnd();
                    wr.Close();
                    sread.Close();

                    request.Abort();
                    wr.Close();

                    response = responseStr;
                    // chunk and i both advance once per slice, so the chunk field always equals
                    // the loop index.
                    chunk++;

                    // A slice counts as stored only when the reply text contains the
                    // upload-success message; otherwise the raw reply becomes the failure message
                    // and the remaining slices are not sent.
                    if (!responseStr.Contains("上传成功"))
                    {
                        callbackRslt?.Invoke(false, responseStr);
                        return;
                    }
                }

                i++;
            }

            #endregion

            Debug.Log($"需要延时几秒钟，否则服务器可能会返回失败");
            // The wait happens once, after the last slice and before the verifying MD5 query.
            await Task.Delay(TimeSpan.FromSeconds(5));
            Debug.Log($"需要延时几秒钟，否则服务器可能会返回失败====>");

            #region 第五步：校验文件，并且能返回文件的参数
            {
                // 校验文件md5值，确定是否已经上传成功
                url = _configFile.videoJalvoriaServerUrl + "/index/checkFileMd5";
                if (url.Contains("https"))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }

                string appkey = _configFile.videoJalvoriaServerAppKey;
                string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "multipart/form-data;  boundary=" + boundary;
                request.Method = "POST";
                request.KeepAlive = true;
                request.Headers.Add("Authorization", $"{appkey} {jalvoriaToken}");

                Stream memStream = new MemoryStream();
                NameValueCollection param2 = new NameValueCollection();
                // The MD5 is computed from the file again rather than reusing the value from step
                // two.
                string md5 = Utils.FileToMD5(fileName);
                fileMD5 = md5;
                param2.Add("md5", md5);
                boundary = "--" + boundary;
                string format = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                foreach (string key in param2.Keys)
                {
                    string item = string.Format(format, key, param2[key]);
                    byte[] itembyte = Encoding.UTF8.GetBytes(item);
                    memStream.Write(itembyte, 0, itembyte.Length);
                }

                byte[] endbyte = Encoding.UTF8.GetBytes("\r\n" + boundary + "--");
                memStream.Write(endbyte, 0, endbyte.Length);

                request.ContentLength = memStream.Length;
                Stream stream = request.GetRequestStream();
                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                stream.Write(tempBuffer, 0, tempBuffer.Length);
                stream.Close();

                wr = await request.GetResponseAsync() as HttpWebResponse;
                sread = new StreamReader(wr.GetResponseStream());
                responseStr = sread.ReadToEnd();
                wr.Close();
                sread.Close();

                request.Abort();
                wr.Close();

                response = responseStr;
                Debug.Log("上传视频文件函数：" + responseStr);

                // 文件上传成功
                if (responseStr.Contains("200") && responseStr.Contains("文件已存在"))
                {
                    MD5CheckResponse200 response2 = JsonUtility.FromJson<MD5CheckResponse200>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证，文件上传成功，正确返回");

                        string[] str = response2.data.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        if (str == null || str.Length < 2)
                        {
                            path = "";
                            playUrl = "";
                        }
                        else
                        {
                            path = $"{str[str.Length - 2]}/{str[str.Length - 1]}";
                            playUrl = $"{_configFile.mediaJalvoriaServerUrl}/{path}";
                            
                        }
                        callbackRslt?.Invoke(true, playUrl);
                       

                        return;
                    }
                }
                // 该文件没有上传过
                else if (responseStr.Contains("201") || responseStr.Contains("该文件没有上传过"))
                {
                    MD5CheckResponse201 response2 = JsonUtility.FromJson<MD5CheckResponse201>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else if (response2.code == 201)
                    {
                        path = "";
                        playUrl = "";


                        List<string> chunkList = new List<string>();
                    }
                }
                // 文件分块已经上传过了，需要继续上传
                else if (responseStr.Contains("202") || responseStr.Contains("该⽂件上传了⼀部分"))
                {
                    MD5CheckResponse202 response2 = JsonUtility.FromJson<MD5CheckResponse202>(responseStr);
                    if (response2 == null)
                    {
                        Debug.Log("上传视频文件函数：上传文件MD5验证失败");
                    }
                    else if (response2.code == 202)
                    {

                        List<string> chunkList = response2.data;
                    }
                }
            }
            #endregion


            // playUrl is cleared before reporting failure, so the result callback cannot read a
            // URL left from an earlier upload.
            playUrl = "";
            callbackRslt?.Invoke(false, "上传失败");
        }
        catch (Exception ex)
        {
            // Network, file and parse errors all end here with the exception message as the
            // failure reason; response still holds the last raw reply, which is logged.
            callbackRslt?.Invoke(false, ex.Message);
            Debug.Log("上传视频文件函数，异常：" + ex.Message);

            Debug.Log("上传视频文件函数，最后的返回：" + response);
            playUrl = "";
        }
    }
}
