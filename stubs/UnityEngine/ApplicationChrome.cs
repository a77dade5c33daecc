/*
 * Stand-in for ApplicationChrome, which styles Android's system bars on a phone; see README. It
 * keeps the four values that GameManager sets, for the player to show.
 */
public static class ApplicationChrome
{
    public enum States
    {
        Visible,
        TranslucentOverContent
    }

    public static States navigationBarState;
    public static States statusBarState;
    public static uint navigationBarColor;
    public static uint statusBarColor;
}
