/*
 * Plays a sound file for a terminal signal when the options allow it, and sets the device wave-out
 * volume first. ProcessSignal reads option keys built from the signal number and calls ExecSignal.
 * ExecSignal resolves the file against the application folder, sets SignalVolume and passes the
 * path to PlaySound2. The static lastNotifyed timestamp is shared by every instance and limits
 * timed playback to one sound per NOTIFY_INTERVAL_SEC. VolumeToInternal maps volume levels to the
 * raw values written with waveOutSetVolume.
 */
using System;
using System.Runtime.InteropServices;
using ClientTypesWM;
using GlobalTypesWM;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypesWM.Options;

namespace Max.Signaling
{
    public class SignalPlayer
    {
        [DllImport("Coredll.dll", EntryPoint = "PlaySound", SetLastError = true)]
        private static extern int corePlaySound(string szSound, IntPtr hMod, int flags);


        [Flags]
        enum Flags
        {
            SND_SYNC = 0x0000,  /* play synchronously (default) */
            SND_ASYNC = 0x0001,  /* play asynchronously */
            SND_LOOP = 0x0008,  /* loop the sound until next sndPlaySound */
            SND_FILENAME = 0x00020000, /* name is file name */
        }


        /// <summary>
        /// Levels go up in steps of 20. ProcessSignal builds them as the option value × 20, so only
        /// option values 0 to 5 give a defined member.
        /// </summary>
        public enum Volume
        {
            Off = 0,
            Low = 20,
            Normal = 40,
            Medium = 60,
            High = 80,
            VeryHigh = 100,
        }

        /// <summary>
        /// Raw wave-out volume values, where the low and high words hold the left and right channel
        /// levels. Each step raises both channels by one fifth of full scale, so LOW is 0x3333 per
        /// channel.
        /// </summary>
        public enum Volumes : uint
        {
            OFF = 0x00000000,       //0
            LOW = 0x33333333,       //(((0xFFFFFFFF / 10)*2)*1)/2
            NORMAL = 0x66666666,    //(((0xFFFFFFFF / 10)*2)*2)/2
            MEDIUM = 0x99999999,    //(((0xFFFFFFFF / 10)*2)*3)/2
            HIGH = 0xCCCCCCCC,      //(((0xFFFFFFFF / 10)*2)*4)/2
            VERY_HIGH = 0xFFFFFFFF, //0xFFFFFFFF
        }

        const int NOTIFY_INTERVAL_SEC = 5; //интерфал не грохотания

        [DllImport("coredll.dll")]
        private static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);
        [DllImport("coredll.dll")]
        private static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        public SignalPlayer(TerminalOptions options)
        {
            GlobalTypes.TestParams.ArgNotNull(options);
            Options = options;
        }

        /// <summary>
        /// Starts at MinValue, so the first timed signal is far enough in the past to play.
        /// </summary>
        static DateTime lastNotifyed = DateTime.MinValue;

        TerminalOptions Options { get; set; }

        public void ProcessSignal(SignalForTerminal signal)
        {
            try
            {

                if (signal == SignalForTerminal.None)
                {
                    return;
                }

                TerminalOptions tOp = Options;
                // Both the general switch and the per-signal switch default to true when the
                // option is missing. The per-signal key uses the signal's byte value, such as
                // PLAY_SOUND_FOR_3.
                if (tOp.GetValue_Boolean("play_melody_for_new_order", true) && Options.GetValue_Boolean(string.Format("PLAY_SOUND_FOR_{0}", (byte)signal), true))
                {
                    string sound = Options.GetValue(string.Format("MELODY_{0}", (byte)signal), "").ToString();
                    // The default 5 becomes 5 × 20 = 100, which is VeryHigh. A stored 7 gives 140,
                    // which VolumeToInternal rejects with NotSupportedException; the catch below
                    // reports it.
                    int volume = Options.GetValue_Int32("melody_volume_for_new_order", 5);
                    ExecSignal(true, (Volume)(volume * 20), sound, true);
                }
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка при обработке сигнала: " + signal, ex);
            }
        }

        static void PlaySound2(string filename, bool checkTimeout)
        {
            if (checkTimeout)
            {
                // A signal within 5 seconds of the previous attempt is dropped but still resets
                // the timestamp. Signals that keep arriving every 3 seconds therefore play only
                // the first one.
                if ((DateTime.UtcNow - lastNotifyed).TotalSeconds > NOTIFY_INTERVAL_SEC)
                {
                    lastNotifyed = DateTime.UtcNow;
                    // PlaySync blocks the calling thread until the file has finished playing.
                    System.Media.SoundPlayer q = new System.Media.SoundPlayer(filename);
                    using (q)
                        q.PlaySync();
                }
                else
                {
                    lastNotifyed = DateTime.UtcNow;
                }
            }
            else
            {
                // SND_FILENAME treats the string as a file path, and SND_ASYNC returns at once
                // while the sound plays.
                corePlaySound(filename, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_FILENAME));
            }
        }

        private static uint VolumeToInternal(Volume volume)
        {
            switch (volume)
            {
                case Volume.Off:
                    return (uint)Volumes.OFF;
                case Volume.Low:
                    return (uint)Volumes.LOW;
                case Volume.Normal:
                    return (uint)Volumes.NORMAL;
                case Volume.Medium:
                    return (uint)Volumes.MEDIUM;
                case Volume.High:
                    return (uint)Volumes.HIGH;
                case Volume.VeryHigh:
                    return (uint)Volumes.VERY_HIGH;
                default:
                    throw new NotSupportedException("Данная громкость звука не поддерживается: " + volume);
            }
        }

        private static void PlaySound(string filename, Volume volume, bool checkTimeout)
        {
            if (checkTimeout)
            {
                if ((DateTime.UtcNow - lastNotifyed).TotalSeconds > NOTIFY_INTERVAL_SEC)
                {
                    lastNotifyed = DateTime.UtcNow;
                    SignalVolume = VolumeToInternal(volume);
                    corePlaySound(filename, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_FILENAME));
                }
                else
                {
                    lastNotifyed = DateTime.UtcNow;
                    return;
                }
            }
            else
            {
                corePlaySound(filename, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_FILENAME));
            }
        }

        public static void ExecSignal(bool doSignal, Volume volume, string fileName, bool checkTimeout)
        {
            // Nothing happens when signalling is off, the name is empty or the file is missing
            // from the application folder. The volume is applied before PlaySound2, even when the
            // time limit then drops the sound.
            if (doSignal && !string.IsNullOrEmpty(fileName) && System.IO.File.Exists(System.IO.Path.Combine(PlatformUtils.GetAppPath(), fileName)))
            {
                SignalVolume=VolumeToInternal(volume);
                PlaySound2(System.IO.Path.Combine(PlatformUtils.GetAppPath(), fileName), checkTimeout);
            }
        }
        private static uint signalVolume = 0;
        /// <summary>
        /// Громкость сигнала
        /// </summary>
        public static uint SignalVolume
        {
            // Reads the live device volume, so the result reflects changes made outside this
            // class.
            get
            {
                waveOutGetVolume(IntPtr.Zero, out signalVolume);
                return signalVolume;
            }
            set
            {
                // Writes to the device only when the requested value differs from the current
                // device volume.
                waveOutGetVolume(IntPtr.Zero, out signalVolume);
                if (signalVolume != value)
                {
                    signalVolume = value;
                    waveOutSetVolume(IntPtr.Zero, value);
                }
            }
        }

    }
}
