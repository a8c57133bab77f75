// Stand-in for the Windows-only System.Speech synthesizer, which Mono does not have: only the
// members ValriVik calls. The text is spoken by espeak-ng (Debian package espeak-ng).
using System;
using System.Diagnostics;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        private readonly object m_lock = new object();
        private Process m_process;

        /// <summary>From -10 (slowest) to 10 (fastest); 0 is the normal speed.</summary>
        public int Rate { get; set; }

        /// <summary>Starts espeak-ng on the text and returns at once.</summary>
        public void SpeakAsync(string textToSpeak)
        {
            var startInfo = new ProcessStartInfo("espeak-ng", "--stdin -s " + (175 + Rate * 15))
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            lock (m_lock)
            {
                m_process = Process.Start(startInfo);
                m_process.StandardInput.Write(textToSpeak);
                m_process.StandardInput.Close();
            }
        }

        /// <summary>Stops what is being spoken.</summary>
        public void SpeakAsyncCancelAll()
        {
            lock (m_lock)
            {
                if (m_process != null && !m_process.HasExited)
                {
                    m_process.Kill();
                }
                m_process = null;
            }
        }
    }
}
