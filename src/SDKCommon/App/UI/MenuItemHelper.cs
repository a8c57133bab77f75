using ValriVik.UI;

namespace ValriVik.SDKCommon.App.UI
{
    /// <summary>
    /// Hands the main window to the parts that have no reference to it; FrmMain sets it at start.
    /// </summary>
    public class MenuItemHelper
    {
        private static readonly MenuItemHelper m_instance = new MenuItemHelper();

        public static MenuItemHelper Instance
        {
            get { return m_instance; }
        }

        public FrmMain FrmMain { get; set; }
    }
}
