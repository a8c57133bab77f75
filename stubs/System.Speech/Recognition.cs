// Stand-in for the Windows-only System.Speech recognizer, which Mono does not have: only the
// members ValriVik uses. It recognizes no speech; it reports the input's audio level. The default
// audio device is the 16-bit PCM WAV file named by the environment variable SPEECH_INPUT_WAV
// (none: no input), read in real time in frames of 100 ms.
using System;
using System.IO;
using System.Threading;

namespace System.Speech.Recognition
{
    public enum RecognizeMode
    {
        Single,
        Multiple
    }

    public class Grammar
    {
    }

    public class DictationGrammar : Grammar
    {
    }

    public class RecognitionResult
    {
        public string Text { get; internal set; }
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        public RecognitionResult Result { get; internal set; }
    }

    public class SpeechHypothesizedEventArgs : EventArgs
    {
    }

    public class SpeechRecognitionRejectedEventArgs : EventArgs
    {
    }

    public class SpeechDetectedEventArgs : EventArgs
    {
    }

    public class AudioLevelUpdatedEventArgs : EventArgs
    {
        public AudioLevelUpdatedEventArgs(int audioLevel)
        {
            AudioLevel = audioLevel;
        }

        /// <summary>The frame's peak amplitude on a scale of 0 to 100.</summary>
        public int AudioLevel { get; private set; }
    }

    public class SpeechRecognitionEngine : IDisposable
    {
        private const int FrameMilliseconds = 100;
        private string m_inputPath;
        private volatile bool m_disposed;

        public event EventHandler<AudioLevelUpdatedEventArgs> AudioLevelUpdated;

        public void LoadGrammar(Grammar grammar)
        {
        }

        public void UnloadGrammar(Grammar grammar)
        {
        }

        public void SetInputToDefaultAudioDevice()
        {
            m_inputPath = Environment.GetEnvironmentVariable("SPEECH_INPUT_WAV");
        }

        /// <summary>Stops reading the input, within one frame.</summary>
        public void Dispose()
        {
            m_disposed = true;
        }

        /// <summary>Reads the input on a background thread until it ends or the engine is disposed.</summary>
        public void RecognizeAsync(RecognizeMode mode)
        {
            if (string.IsNullOrEmpty(m_inputPath))
            {
                return;
            }
            string path = m_inputPath;
            new Thread(() => ReadInput(path)) { IsBackground = true }.Start();
        }

        private void ReadInput(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                int sampleRate = 0, channels = 1;
                // RIFF header, then chunks: "fmt " gives the format, "data" holds the samples.
                reader.ReadBytes(12);
                while (true)
                {
                    string chunkId = new string(reader.ReadChars(4));
                    int chunkSize = reader.ReadInt32();
                    if (chunkId == "data")
                    {
                        break;
                    }
                    byte[] chunk = reader.ReadBytes(chunkSize + (chunkSize & 1));
                    if (chunkId == "fmt ")
                    {
                        channels = BitConverter.ToInt16(chunk, 2);
                        sampleRate = BitConverter.ToInt32(chunk, 4);
                    }
                }
                int frameBytes = sampleRate * channels * 2 * FrameMilliseconds / 1000;
                DateTime start = DateTime.Now;
                for (int frame = 1; ; frame++)
                {
                    byte[] samples = reader.ReadBytes(frameBytes);
                    if (samples.Length < 2 || m_disposed)
                    {
                        return;
                    }
                    int peak = 0;
                    for (int i = 0; i + 1 < samples.Length; i += 2)
                    {
                        peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(samples, i)));
                    }
                    TimeSpan wait = start.AddMilliseconds(frame * FrameMilliseconds) - DateTime.Now;
                    if (wait > TimeSpan.Zero)
                    {
                        Thread.Sleep(wait);
                    }
                    AudioLevelUpdated?.Invoke(this, new AudioLevelUpdatedEventArgs(Math.Min(peak * 100 / 32768, 100)));
                }
            }
        }
    }
}
