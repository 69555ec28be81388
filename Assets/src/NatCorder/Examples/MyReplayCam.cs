/*
 * Records the cameras in camArray, plus audio from a looping AudioSource, into an MP4, then passes
 * the file path and size to the upload dialog. Start fills that source from the default
 * microphone, while SetAudioClip and OnMixedAudioFrameHandler can instead write a received audio
 * frame into it. StartRecording needs the source created by Start, and StopRecording needs the
 * recorder and inputs built by StartRecording.
 */
using agora_gaming_rtc;
using NatCorder.Clocks;
using NatCorder.Inputs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = System.Object;

namespace NatCorder.Examples
{
public class MyReplayCam : MonoBehaviour
{

    public Camera[] camArray;
    private static MyReplayCam replayerCam;
    public static MyReplayCam Ins { get { return replayerCam; } }

    private int videoWidth = 1024;//视频宽度
    private int videoHeight = 1024;//视频高度
    private bool recordMicrophone;//录音的属性
    private IMediaRecorder recorder;//视频数据组装的对象实例
    private CameraInput cameraInput;//相机的input类型
    private AudioInput audioInput;//音频的input类型
    private AudioSource microphoneSource;//麦克风的音源
    private Camera cam;//相机
    private bool needSetAudioclip;
    AudioListener audioListener;
    AudioFrame audioFrame;
    private void Awake()
    {
        // This is set before the platform check, so Ins is assigned even when the object is then
        // disabled on phones, where OnEnable and Start do not run.
        replayerCam = this;

        if(UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        recordMicrophone = true;
        audioListener = Camera.main.GetComponent<AudioListener>();
        if(GetComponent<Camera>() != null)
        {
            cam = GetComponent<Camera>();
        }
        else
        {
            cam = Camera.main;
        }
    }

    //录屏开始前，添加音源，为录屏组装声音准备
    private IEnumerator Start()
    {
        microphoneSource = gameObject.AddComponent<AudioSource>();
     
        // Muted so the looping microphone clip is not heard locally while it plays.
        microphoneSource.mute = microphoneSource.loop = true;
        microphoneSource.bypassEffects = microphoneSource.bypassListenerEffects = false;
        
        // Uses the default device with a 10-second looping buffer at the output sample rate.
        microphoneSource.clip = Microphone.Start(null, true, 10, AudioSettings.outputSampleRate);
        // Waits until the microphone has written samples before playing the clip.
        yield return new WaitUntil(() => Microphone.GetPosition(null) > 0);
        microphoneSource.Play();
    }

    //停止录音
    private void OnDestroy()
    {
        if(microphoneSource != null)
        {
            microphoneSource.Stop();
        }
        
        Microphone.End(null);
    }
    public void SetAudioClip(AudioFrame _audioFrame)
    {
        needSetAudioclip = true;

        audioFrame = _audioFrame;
    }

    float[] ByteToFloat(byte[] buffer)
    {
        float[] floatArr = new float[buffer.Length / 4];

        int index = 0;
        // Trailing bytes that do not make a full float are skipped: 10 bytes give two floats, read
        // from offsets 0 and 4.
        for (int i = 0; i + 3 < buffer.Length; i += 4)//一个Float值由连续四个byte组成，因此这里是+4遍历
        {
            var tempArr = new byte[] { buffer[i], buffer[i + 1], buffer[i + 2], buffer[i + 3] };
            // BitConverter reads each four-byte group in the machine's byte order.
            floatArr[index++] = BitConverter.ToSingle(tempArr, 0);
        }

        return floatArr;

    }

    //录屏开始
    public void StartRecording()
    {
        Debug.Log("系统提示:开始录屏");
        var framerate = 30;
        var sampleRate = recordMicrophone ? AudioSettings.outputSampleRate : 0;
        // For Mono and Stereo, the AudioSpeakerMode value equals the channel count, 1 and 2.
        var channelCount = recordMicrophone ? (int)AudioSettings.speakerMode : 0;
        var clock = new RealtimeClock();
        // Start recording
        recorder = new MP4Recorder(videoWidth, videoHeight, framerate, sampleRate, channelCount, 5909760, 3);  
        cameraInput = new CameraInput(recorder, clock, camArray);//相机的input在后续裁切保留下部分，因此这里使用ReplayCam的相机信息
        audioInput = recordMicrophone ? new AudioInput(recorder, clock, microphoneSource, true) : null;
        // Unmuted only while microphone audio is being recorded.
        microphoneSource.mute = audioInput == null;
        Debug.Log("系统提示:开始录屏执行结束");
    }

    public async void StopRecording()
    {
        Debug.Log("系统提示:停止录屏");
        microphoneSource.mute = true;
        // The inputs are disposed before awaiting FinishWriting, which yields the path of the
        // written file.
        audioInput?.Dispose();
        cameraInput.Dispose();

        var path = await recorder.FinishWriting();//视频文件组装完成,获取返回的视频存储路径

        Debug.Log("系统提示:path"+path);
        OnRecordingFinish(path);//录屏文件显示处理，并跳转到文件上传与分享对话框
        Global.Ins.ChatUIMan.AddChatItem("系统提示:停止录屏执行结束", "远端用户");
    }

    //上传并分享的对话框
    void OnRecordingFinish(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);



        float  size  = bytes.Length;
        // Converts bytes to megabytes, so 5242880 bytes gives 5.00.
        size = size / 1024.0f / 1024.0f;
        var mbSize = "文件大小：" + size.ToString("0.00");

        Global.Ins.UpLoadUIMan.ShowUploadTips(path, mbSize);
       

        
    }



    private void Update()
    {
    }


    //混音的时候，将混音后的声音赋值给microphoneSource，这样在加入到视频的过程中就有声音了
    void OnMixedAudioFrameHandler()
    {
        // The flag makes sure each stored frame is written into the clip at most once.
        if (!needSetAudioclip) return;
        needSetAudioclip = false;
        if(microphoneSource.clip == null)
        {
            // A clip is built from the frame's format only when the source has none.
            microphoneSource.clip = AudioClip.Create("audio",audioFrame.samples, audioFrame.channels,audioFrame.samplesPerSec,false);
        }
        // Samples are overwritten from offset 0, and Play restarts the clip from its beginning.
        microphoneSource.clip.SetData(ByteToFloat(audioFrame.buffer), 0);
        microphoneSource.Play();
    }

}
}
