using System.Configuration;
using ValriVik.SDKCommon.Common;

namespace ValriVik
{
    /// <summary>
    /// The user's settings, kept between runs; under Mono they are saved below ~/.local/share/.
    /// </summary>
    internal sealed class ValriVikSettings : ApplicationSettingsBase
    {
        private static readonly ValriVikSettings m_default = (ValriVikSettings)Synchronized(new ValriVikSettings());

        public static ValriVikSettings Default
        {
            get { return m_default; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool chkShowCurrentLanguageMarker
        {
            get { return (bool)this["chkShowCurrentLanguageMarker"]; }
            set { this["chkShowCurrentLanguageMarker"] = value; }
        }

        /// <summary>On the recognizer's AudioLevel scale, 0 to 100; added to the running average of the room's level.</summary>
        [UserScopedSetting, DefaultSettingValue("40")]
        public int ClapsVolumeTreshold
        {
            get { return (int)this["ClapsVolumeTreshold"]; }
            set { this["ClapsVolumeTreshold"] = value; }
        }

        /// <summary>Tenths of a second: 5 allows up to 500 ms between the two claps.</summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public int TimeBetweenClaps
        {
            get { return (int)this["TimeBetweenClaps"]; }
            set { this["TimeBetweenClaps"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsClapsEnable
        {
            get { return (bool)this["IsClapsEnable"]; }
            set { this["IsClapsEnable"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("talklang")]
        public WorkKeyModeEnum ClapsOperation
        {
            get { return (WorkKeyModeEnum)this["ClapsOperation"]; }
            set { this["ClapsOperation"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Snippet
        {
            get { return (string)this["Snippet"]; }
            set { this["Snippet"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool VirtualHotKeyIsEnabled
        {
            get { return (bool)this["VirtualHotKeyIsEnabled"]; }
            set { this["VirtualHotKeyIsEnabled"] = value; }
        }

        /// <summary>The combination as a Keys value: key code | Control | Alt | Shift, with HotKeyUc.WinKeyFlag for the Windows key.</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int VirtualHotKey
        {
            get { return (int)this["VirtualHotKey"]; }
            set { this["VirtualHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TalkHotKeyIsEnabled
        {
            get { return (bool)this["TalkHotKeyIsEnabled"]; }
            set { this["TalkHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int TalkHotKey
        {
            get { return (int)this["TalkHotKey"]; }
            set { this["TalkHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UpperHotKeyIsEnabled
        {
            get { return (bool)this["UpperHotKeyIsEnabled"]; }
            set { this["UpperHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int UpperHotKey
        {
            get { return (int)this["UpperHotKey"]; }
            set { this["UpperHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ReverseHotKeyIsEnabled
        {
            get { return (bool)this["ReverseHotKeyIsEnabled"]; }
            set { this["ReverseHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ReverseHotKey
        {
            get { return (int)this["ReverseHotKey"]; }
            set { this["ReverseHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WebSearchHotKeyIsEnabled
        {
            get { return (bool)this["WebSearchHotKeyIsEnabled"]; }
            set { this["WebSearchHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int WebSearchHotKey
        {
            get { return (int)this["WebSearchHotKey"]; }
            set { this["WebSearchHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WebTranslateHotKeyIsEnabled
        {
            get { return (bool)this["WebTranslateHotKeyIsEnabled"]; }
            set { this["WebTranslateHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int WebTranslateHotKey
        {
            get { return (int)this["WebTranslateHotKey"]; }
            set { this["WebTranslateHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool QRCodeHotKeyIsEnabled
        {
            get { return (bool)this["QRCodeHotKeyIsEnabled"]; }
            set { this["QRCodeHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int QRCodeHotKey
        {
            get { return (int)this["QRCodeHotKey"]; }
            set { this["QRCodeHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SnippetSaveHotKeyIsEnabled
        {
            get { return (bool)this["SnippetSaveHotKeyIsEnabled"]; }
            set { this["SnippetSaveHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SnippetSaveHotKey
        {
            get { return (int)this["SnippetSaveHotKey"]; }
            set { this["SnippetSaveHotKey"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SnippetLoadHotKeyIsEnabled
        {
            get { return (bool)this["SnippetLoadHotKeyIsEnabled"]; }
            set { this["SnippetLoadHotKeyIsEnabled"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SnippetLoadHotKey
        {
            get { return (int)this["SnippetLoadHotKey"]; }
            set { this["SnippetLoadHotKey"] = value; }
        }
    }
}
