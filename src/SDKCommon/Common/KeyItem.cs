namespace ValriVik.SDKCommon.Common
{
    /// <summary>
    /// The key of a shortcut, without its modifiers, as a Keys key code.
    /// </summary>
    public class KeyItem
    {
        public int KeyChar;

        public KeyItem(int p_charCode)
        {
            KeyChar = p_charCode;
        }
    }
}
