/*
 * Holds the file-tree record used by the file browser views, an extension that maps its type code
 * string to FILEDATA_TYPE, and the portrait file view's named class.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public static class FileDataUtils
{
    public static FILEDATA_TYPE Type(this FileData data)
    {
        switch (data.Type)
        {
            case "0": return FILEDATA_TYPE.Folder;
            case "001": return FILEDATA_TYPE.Pdf;
            case "002": return FILEDATA_TYPE.Jpg;
            case "003": return FILEDATA_TYPE.Png;
            case "005": return FILEDATA_TYPE.Video;
            // Any code not listed, including null, maps to Unknown.
            default: return FILEDATA_TYPE.Unknown;
        }
    } 
}

public class FileData
{
    public string FID;
    public string Type;
    public string Name;
    public string ParentID;
    public string Img;
    public string Url;
    public float DLprogress;
    public FileData ParentFile;//本地根据文件夹层级关系手动添加的父文件
    /// <summary>
    /// Starts empty so children can be appended without a null check.
    /// </summary>
    public List<FileData> SubFileList = new List<FileData>();
    public GameObject obj;
    public Sprite spr;
    public bool NeedDownLoad = true;
}

public class UIFileView : UIFileViewBase
{
    public const string NAME = "UIFileView";
}
