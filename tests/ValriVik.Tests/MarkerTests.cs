using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using ValriVik.UI;
using Xunit;
using Rect = ValriVik.Tests.User32Stub.Rect;

namespace ValriVik.Tests
{
    [Collection("App")]
    public class MarkerTests
    {
        private const uint WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202;
        private static readonly Rect Caret = new Rect(20, 30, 22, 46);
        private readonly AppFixture m_app;

        public MarkerTests(AppFixture p_app)
        {
            m_app = p_app;
            User32Stub.StubSetKeyboardLayouts(new[] { (IntPtr)0x040D040D }, 1);
        }

        private frmLangMarker Marker
        {
            get { return (frmLangMarker)typeof(LangMarkerMgr).GetField("m_frmLangMarker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LangMarkerMgr.Instance); }
        }

        private static void SetWindow(string p_title, int p_processId, int p_left)
        {
            User32Stub.StubSetForegroundWindow((IntPtr)0x5000, p_title, (uint)p_processId, new Rect(p_left, 100, p_left + 500, 400), Caret);
        }

        /// <summary>A left click through the kept mouse hook, on the window's thread as the system calls it.</summary>
        private void Mouse(uint p_message)
        {
            m_app.Ui(() => User32Stub.StubSendMouse(p_message, 0, 0));
        }

        [Fact]
        public void Click_ShowsTheLanguageBelowTheCaret_ThenHides()
        {
            SetWindow("Editor", Process.GetCurrentProcess().Id, 100);
            Mouse(WM_LBUTTONDOWN);
            Mouse(WM_LBUTTONUP);
            Assert.True(AppFixture.WaitFor(() => m_app.Ui(() => Marker.Visible), 1000));
            Assert.Equal("HE", m_app.Ui(() => Marker.lblLang.Text));
            Assert.Equal(new Point(120, 146), m_app.Ui(() => Marker.Location));
            Assert.True(AppFixture.WaitFor(() => !m_app.Ui(() => Marker.Visible), 2000));
        }

        [Theory]
        [InlineData("explorer")]
        [InlineData("untitled")]
        [InlineData("title drag")]
        [InlineData("switched off")]
        [InlineData("option off")]
        public void Click_ShowsNothing(string p_case)
        {
            Process explorer = null;
            SetWindow(p_case == "untitled" ? "" : "Editor", Process.GetCurrentProcess().Id, 100);
            if (p_case == "explorer")
            {
                string path = Path.Combine(Path.GetTempPath(), "explorer");
                File.Copy("/bin/sleep", path, true);
                explorer = Process.Start(path, "10");
                SetWindow("Desktop", explorer.Id, 100);
            }
            m_app.Ui(() =>
            {
                m_app.Form.chkEnabled.Checked = p_case != "switched off";
                m_app.Form.chkShowCurrentLanguageMarker.Checked = p_case != "option off";
            });
            Mouse(WM_LBUTTONDOWN);
            if (p_case == "title drag")
            {
                SetWindow("Editor", Process.GetCurrentProcess().Id, 150);
                Mouse(WM_MOUSEMOVE);
                SetWindow("Editor", Process.GetCurrentProcess().Id, 200);
                Mouse(WM_MOUSEMOVE);
            }
            Mouse(WM_LBUTTONUP);
            Thread.Sleep(200);
            bool shown = m_app.Ui(() => Marker.Visible);
            m_app.Ui(() =>
            {
                m_app.Form.chkEnabled.Checked = true;
                m_app.Form.chkShowCurrentLanguageMarker.Checked = true;
            });
            explorer?.Kill();
            Assert.False(shown);
        }
    }
}
