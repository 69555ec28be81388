/// <summary>
/// Panel variant with the shared file browser behaviour, under its own name.
/// </summary>
public class UIFileViewPc_white : UIFileViewBase{
    public const string NAME = "UIFileViewPc_white";
}
