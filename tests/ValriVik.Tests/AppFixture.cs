using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ValriVik.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValriVik.Tests
{
    /// <summary>
    /// Starts FrmMain as Program does, on a thread of its own, after saving one shortcut as
    /// enabled (Ctrl + Alt + F9 for the case swap); the saved settings are reset at the end.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public const Keys SavedUpperHotKey = Keys.Control | Keys.Alt | Keys.F9;

        public AppFixture()
        {
            ValriVikSettings.Default.Reset();
            ValriVikSettings.Default.UpperHotKeyIsEnabled = true;
            ValriVikSettings.Default.UpperHotKey = (int)SavedUpperHotKey;
            ValriVikSettings.Default.Save();
            var loaded = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                Form = new FrmMain();
                Form.Load += (sender, e) => loaded.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(loaded.WaitOne(30000), "FrmMain did not load");
        }

        public FrmMain Form { get; private set; }

        public T Ui<T>(Func<T> p_func)
        {
            return (T)Form.Invoke(p_func);
        }

        public void Ui(Action p_action)
        {
            Form.Invoke(p_action);
        }

        public string Clipboard
        {
            get { return Ui(() => System.Windows.Forms.Clipboard.GetText()); }
            set { Ui(() => System.Windows.Forms.Clipboard.SetText(value)); }
        }

        public static bool WaitFor(Func<bool> p_condition, int p_milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(p_milliseconds);
            while (!p_condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            Ui(Form.Close);
            ValriVikSettings.Default.Reset();
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>The user32 stand-in's calls for tests.</summary>
    internal static class User32Stub
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left, Top, Right, Bottom;

            public Rect(int p_left, int p_top, int p_right, int p_bottom)
            {
                Left = p_left; Top = p_top; Right = p_right; Bottom = p_bottom;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool StubFindHotKey(uint modifiers, uint vk, out IntPtr hwnd, out int id);

        [DllImport("user32.dll")]
        public static extern void StubSetForegroundWindow(IntPtr hwnd, string title, uint processId, Rect rect, Rect caret);

        [DllImport("user32.dll")]
        public static extern void StubSetKeyboardLayouts(IntPtr[] hkls, int count);

        [DllImport("user32.dll")]
        public static extern IntPtr StubSendMouse(uint message, int x, int y);
    }
}
