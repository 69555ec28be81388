using System;

/// <summary>
/// 打开文件对话框. This desktop player has no dialog of its own: the path the user chooses comes
/// from NextPath, which the start (or a test) sets. No NextPath, or an empty answer, is a
/// cancelled dialog: the callback gets "".
/// </summary>
public static class OpenFileDialogUtil
{
    public static Func<string> NextPath;

    public static void SelectFile(Action<string> onPath)
    {
        string path = NextPath != null ? NextPath() : null;
        onPath(path ?? "");
    }
}
