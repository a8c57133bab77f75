using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValriVik.BIS;
using ValriVik.SDKCommon.Common;
using Xunit;
using Mods = ValriVik.BIS.HotKeyHelper.KeyModifiers;

namespace ValriVik.Tests
{
    [Collection("App")]
    public class ShortcutTests
    {
        private readonly AppFixture m_app;

        public ShortcutTests(AppFixture p_app)
        {
            m_app = p_app;
        }

        private IntPtr Holder(Mods p_modifiers, Keys p_key, out int p_id)
        {
            IntPtr hwnd;
            return User32Stub.StubFindHotKey((uint)p_modifiers, (uint)p_key, out hwnd, out p_id) ? hwnd : IntPtr.Zero;
        }

        /// <summary>Delivers WM_HOTKEY to a window as the system does: through its message queue.</summary>
        private static void PostHotKey(IntPtr p_hwnd, int p_id)
        {
            Type xplatUI = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            MethodInfo post = xplatUI.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(method => method.Name == "PostMessage" && method.GetParameters().Length == 4);
            post.Invoke(null, new object[] { p_hwnd, Enum.ToObject(post.GetParameters()[1].ParameterType, 0x0312), (IntPtr)p_id, IntPtr.Zero });
        }

        [Fact]
        public void Start_RegistersTheSavedShortcutAgain()
        {
            int id;
            Assert.Equal(m_app.Ui(() => m_app.Form.Handle), Holder(Mods.Ctrl | Mods.Alt, Keys.F9, out id));
            Assert.Equal(m_app.Form.RegUpperLowerLangKeyConst, id);
            Assert.True(m_app.Form.UpperHotKeyItem.IsEnabled);
        }

        [Fact]
        public void SetKey_SavesAndHolds_RefusesADuplicate_RemoveReleases()
        {
            const Keys combination = Keys.Control | Keys.Shift | Keys.R;
            ValriVikSettings settings = ValriVikSettings.Default;
            m_app.Ui(() => HotKeyHelper.Instance.SetKey(Mods.Ctrl | Mods.Shift, Keys.R, (int)combination, WorkKeyModeEnum.reverselang));
            settings.Reload();
            Assert.True(settings.ReverseHotKeyIsEnabled);
            Assert.Equal((int)combination, settings.ReverseHotKey);
            int id;
            Assert.Equal(m_app.Form.Handle, Holder(Mods.Ctrl | Mods.Shift, Keys.R, out id));
            Assert.Equal(m_app.Form.RegReverseLangKeyConst, id);

            long logLength = File.Exists(Logger.Instance.LogFilePath) ? new FileInfo(Logger.Instance.LogFilePath).Length : 0;
            m_app.Ui(() => HotKeyHelper.Instance.SetKey(Mods.Ctrl | Mods.Shift, Keys.R, (int)combination, WorkKeyModeEnum.virtuallang));
            Holder(Mods.Ctrl | Mods.Shift, Keys.R, out id);
            Assert.Equal(m_app.Form.RegReverseLangKeyConst, id);
            Assert.Contains("ERROR duplicated hotkey!", File.ReadAllText(Logger.Instance.LogFilePath).Substring((int)logLength));

            m_app.Ui(() => HotKeyHelper.Instance.RemoveKey(WorkKeyModeEnum.reverselang));
            m_app.Ui(() => HotKeyHelper.Instance.RemoveKey(WorkKeyModeEnum.virtuallang));
            settings.Reload();
            Assert.False(settings.ReverseHotKeyIsEnabled);
            Assert.Equal(IntPtr.Zero, Holder(Mods.Ctrl | Mods.Shift, Keys.R, out id));
        }

        [Fact]
        public void PressedShortcut_RunsItsAction_WhileEnabled()
        {
            int id;
            IntPtr hwnd = Holder(Mods.Ctrl | Mods.Alt, Keys.F9, out id);
            m_app.Clipboard = "Hello";
            PostHotKey(hwnd, id);
            Assert.True(AppFixture.WaitFor(() => m_app.Clipboard == "hELLO", 3000));

            m_app.Ui(() => m_app.Form.chkEnabled.Checked = false);
            PostHotKey(hwnd, id);
            System.Threading.Thread.Sleep(300);
            m_app.Ui(() => m_app.Form.chkEnabled.Checked = true);
            Assert.Equal("hELLO", m_app.Clipboard);
        }

        [Fact]
        public void TextActions_FollowTheirRules()
        {
            Action<WorkKeyModeEnum> run = mode => m_app.Ui(() => m_app.Form.DoRunOperationByWorkKeyMode(mode));
            m_app.Clipboard = "Caps lOCK 1";
            run(WorkKeyModeEnum.upperlowerlang);
            Assert.Equal("cAPS Lock 1", m_app.Clipboard);
            run(WorkKeyModeEnum.reverselang);
            Assert.Equal("1 kcoL SPAc", m_app.Clipboard);

            run(WorkKeyModeEnum.snippetSavelang);
            m_app.Clipboard = "other";
            ValriVikSettings.Default.Reload();
            run(WorkKeyModeEnum.snippetLoadlang);
            Assert.Equal("1 kcoL SPAc", m_app.Clipboard);

            // An empty clipboard leaves the saved snippet as it was.
            m_app.Ui(Clipboard.Clear);
            run(WorkKeyModeEnum.snippetSavelang);
            run(WorkKeyModeEnum.snippetLoadlang);
            Assert.Equal("1 kcoL SPAc", m_app.Clipboard);

            User32Stub.StubSetForegroundWindow((IntPtr)0x5000, "Editor", 1, default(User32Stub.Rect), default(User32Stub.Rect));
            User32Stub.StubSetKeyboardLayouts(new[] { (IntPtr)0x04090409, (IntPtr)0x040D040D }, 2);
            run(WorkKeyModeEnum.virtuallang);
            Assert.Equal(0x040D040D, CommonFunc.getActiveLang());
        }
    }
}
