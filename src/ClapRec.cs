using System;
using System.Timers;
using System.Speech.Synthesis;
using System.Speech.Recognition;
using System.Linq;
using ValriVik.SDKCommon.Common;
using ValriVik.UI;

namespace ValriVik
{
    /// <summary>
    /// Detects double claps from microphone audio levels, and reads text aloud through a shared
    /// synthesizer.
    /// </summary>
    class ClapRec
    {
        //Only the last 10 values have been processed
        static float averageLevel = 1;
        static int count = 1;
        static Timer listenTimer;                                  //timer is used to activate  double clap based speech recognition for short period of time
        static SpeechRecognitionEngine clapDetector;
        static bool secondclap = false;
        static DateTime olddt = DateTime.Now;
        static DateTime dt;
        static DictationGrammar dictationGrammar = new DictationGrammar();
        static SpeechSynthesizer reader = new SpeechSynthesizer();
        public static FrmMain m_frmMain;
        public static void SpeakText(string p_text)
        {
            try
            {
                // Rate ranges from -10 to 10, with 0 as the normal speed.
                reader.Rate = -1; // A little slowness so that the questioner can understand
                reader.SpeakAsync(p_text);
            }
            catch (Exception ex)
            {
            }
            finally
            {
            }
        }
        public static void Stop_SpeakText()
        {
            try
            {
                reader.SpeakAsyncCancelAll();
            }
            catch (Exception ex)
            {
            }
            finally
            {
            }
        }

        public static void CreateSpeechRecognitionEngine(bool isEnable)
        {
            try
            {
                if (isEnable)
                {
                    // This keeps a running engine from being replaced. It needs Init to have been
                    // called first, and it does not start while the main form is disabled.
                    if (clapDetector != null || !m_frmMain.IsEnabled)
                        return;

                    clapDetector = new SpeechRecognitionEngine();
                    //Uses a dictation symbol grammar as room sound will err to such foreign language voices
                    try
                    {
                        clapDetector.LoadGrammar(dictationGrammar);
                    }
                    catch (Exception ex)
                    {
                    }
                    clapDetector.AudioLevelUpdated += new EventHandler<AudioLevelUpdatedEventArgs>(recognizer_AudioLevelUpdated);
                    clapDetector.SetInputToDefaultAudioDevice();

                    clapDetector.RecognizeAsync(RecognizeMode.Multiple);
                }
                else
                {
                    if (clapDetector != null)
                    {
                        clapDetector.UnloadGrammar(dictationGrammar);
                        clapDetector.AudioLevelUpdated -= recognizer_AudioLevelUpdated;
                        // Stops recognition and releases the microphone.
                        clapDetector.Dispose();
                    }
                    // After this, a later enable call creates a new engine.
                    clapDetector = null;
                }

            }
            catch (Exception ex)
            {
                // A start that failed leaves no engine behind, so a later enable call tries again.
                if (isEnable && clapDetector != null)
                {
                    clapDetector.Dispose();
                    clapDetector = null;
                }
                Logger.Instance.Log(ex, "CreateSpeechRecognitionEngine");
            }
        }

        public static void Init(FrmMain p_frmMain)
        {
            m_frmMain = p_frmMain;
        }
        static void clapDetector_SpeechDetected(object sender, SpeechDetectedEventArgs e)
        {

        }
        static void clapDetector_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {

        }
        // These can be used to learn false positives
        static void clapDetector_SpeechHypothesized(object sender, SpeechHypothesizedEventArgs e)
        {

        }
        static void clapDetector_SpeechRecognitionRejected(object sender, SpeechRecognitionRejectedEventArgs e)
        {

        }
        static void recognizer_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            Console.WriteLine(e.Result.Text + ": Yes, master?");
            clapDetector.RecognizeAsync(RecognizeMode.Multiple);
        }
        static void recognizer_AudioLevelUpdated(object sender, AudioLevelUpdatedEventArgs e)
        {
            int _volume_treshold = ValriVikSettings.Default.ClapsVolumeTreshold;
            // The setting is in tenths of a second, e.g. 5 gives a 500 ms window.
            int _double_clap_time_interval = ValriVikSettings.Default.TimeBetweenClaps * 100;
            // count is not necessary because the timer can serve to record recent triggers. However if the sensitivity is low then it may be needed.
            try
            {
                // The threshold is added to the running average, so steady background noise raises
                // the level a clap has to reach.
                if (e.AudioLevel >= (_volume_treshold + averageLevel))
                {
                    // Loud sounds can sometimes trigger at consecutive levels over 200 which causes a false + but clapping sounds clearly greater than 600
                    dt = DateTime.Now;
                    // Milliseconds since the previous loud sample, across midnight too.
                    long time_dif = (long)(dt - olddt).TotalMilliseconds;

                    //	Double clap when minimum 100 ms passed and less than lessthan _double_clap_time_interval between the 2 claps
                    if ((100 < time_dif) && (time_dif < _double_clap_time_interval) && (!secondclap))
                    {
                        // This blocks any new double clap until OnTimedEvent clears it one second
                        // later. A new timer is created for each double clap.
                        secondclap = true;
                        Console.WriteLine("DOUBLE CLAP DETECTED. I'm listening...");
                        listenTimer = new Timer(1000);  //Tiggered by the timer to allow command recognition for only 1 second
                        listenTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                        listenTimer.Enabled = true;
                        try
                        {
                            // Detection always runs, but the chosen action only runs when the form
                            // and the clap option are both enabled.
                            if (m_frmMain.IsEnabled && FrmMain.IsClapsEnable)
                            {
                                m_frmMain.DoRunOperationByWorkKeyMode(FrmMain.ClapsOperation);
                            }
                        }
                        catch (Exception ex) { }
                    }
                    // Every loud sample moves the reference time, including the second clap of a
                    // pair. So once secondclap is cleared, a further clap can pair with it.
                    olddt = dt;
                }
                // Running average of recent audio levels. count climbs to 10 and then resets to 0,
                // so the next sample replaces the average outright: (0 * averageLevel + level) / 1
                // = level. Example: averageLevel 2, count 1, level 4 gives (2 + 4) / 2 = 3 and
                // count 2.
                // The 0.1 floor keeps the average from dropping to zero.
                averageLevel = Math.Max((count * averageLevel + e.AudioLevel) / ++count, 0.1f);
                if (count == 10) count = 0;

            }
            catch (Exception ex) { }
        }
        static private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Console.WriteLine("I'm not listening anymore. Please do a double clap to activate me again");
            // Stopping the timer makes it fire only once.
            listenTimer.Stop();
            secondclap = false;
        }
    }
}
