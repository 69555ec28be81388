// Stand-in for the AndroidStatusBar snippet: off Android it only holds the requested status bar state.
public class AndroidStatusBar
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    public static States statusBarState { get; set; }
}
