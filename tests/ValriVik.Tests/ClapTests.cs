using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ValriVik.SDKCommon.Common;
using Xunit;

namespace ValriVik.Tests
{
    [Collection("App")]
    public class ClapTests
    {
        private const int SampleRate = 8000;
        private readonly AppFixture m_app;

        public ClapTests(AppFixture p_app)
        {
            m_app = p_app;
        }

        /// <summary>
        /// Silence with two 20 ms bursts, the first at 520 ms, then 500 ms more of silence; the
        /// result is how long it lasts, in milliseconds.
        /// </summary>
        private static int WriteClaps(string p_path, int p_gapMilliseconds)
        {
            int length = 520 + p_gapMilliseconds + 500;
            var samples = new short[SampleRate * length / 1000];
            foreach (int start in new[] { 520, 520 + p_gapMilliseconds })
            {
                for (int i = 0; i < SampleRate / 50; i++)
                {
                    samples[SampleRate * start / 1000 + i] = (short)(i % 2 == 0 ? 30000 : -30000);
                }
            }
            using (var writer = new BinaryWriter(File.Create(p_path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(SampleRate);
                writer.Write(SampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples.Length * 2);
                foreach (short sample in samples)
                {
                    writer.Write(sample);
                }
            }
            return length;
        }

        [DllImport("libc")]
        private static extern int readlink(string p_path, byte[] p_target, int p_size);

        /// <summary>How many of this process's open files are the given file.</summary>
        private static int OpenHandles(string p_path)
        {
            var target = new byte[4096];
            return Directory.GetFileSystemEntries("/proc/self/fd").Count(fd =>
            {
                int length = readlink(fd, target, target.Length);
                return length > 0 && Encoding.UTF8.GetString(target, 0, length) == p_path;
            });
        }

        [Theory]
        [InlineData(300, true, "ba")]
        [InlineData(800, true, "ab")]
        [InlineData(300, false, "ab")]
        public void DoubleClap_RunsTheChosenActionOnce(int p_gapMilliseconds, bool p_clapsOn, string p_expected)
        {
            string path = Path.Combine(Path.GetTempPath(), "valrivik-claps.wav");
            int length = WriteClaps(path, p_gapMilliseconds);
            Environment.SetEnvironmentVariable("SPEECH_INPUT_WAV", path);
            m_app.Clipboard = "ab";
            m_app.Ui(() =>
            {
                m_app.Form.cmbClapsOperation.SelectedIndex = (int)WorkKeyModeEnum.reverselang;
                m_app.Form.numTimeBetweenClaps.Value = 5;
                m_app.Form.chkClaps.Checked = p_clapsOn;
            });
            Thread.Sleep(length + 300);
            m_app.Ui(() => m_app.Form.chkClaps.Checked = false);
            Assert.Equal(p_expected, m_app.Clipboard);
        }

        [Fact]
        public void TurningClapsOff_ReleasesTheMicrophone()
        {
            string path = Path.Combine(Path.GetTempPath(), "valrivik-release.wav");
            WriteClaps(path, 3000);
            Environment.SetEnvironmentVariable("SPEECH_INPUT_WAV", path);
            foreach (bool on in new[] { true, false, true, false })
            {
                m_app.Ui(() => m_app.Form.chkClaps.Checked = on);
                Thread.Sleep(400);
                Assert.Equal(on ? 1 : 0, OpenHandles(path));
            }
        }
    }
}
