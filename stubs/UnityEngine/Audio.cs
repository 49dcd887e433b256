// Stands in for Unity's AudioClip, AudioSource, AudioType and Microphone (no sound is made; playing lasts the clip's length on the host clock).
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13,
        WAV = 20,
    }

    /// <summary>PCM samples as floats, interleaved by channel.</summary>
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency == 0 ? 0 : samples / (float)frequency; }
        }

        /// <summary>
        /// The stream argument is ignored and every sample is held in memory; unlike Unity, which
        /// reports an error, a length or channel count of zero or below is not checked here.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>Copies from sample offsetSamples on (wrapping round like Unity) into data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0)
                return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[(start + i) % this.data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0)
                return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                this.data[(start + i) % this.data.Length] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool mute;
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;

        public void Play()
        {
            if (clip == null)
                return;
            playing = true;
            startedAt = Host.clock;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>True from Play until the clip's length has passed (always while looping) or Stop.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                    return false;
                return loop || Host.clock - startedAt < clip.length;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!isPlaying)
                    return 0;
                double t = Host.clock - startedAt;
                return clip.length > 0 ? (float)(t % clip.length) : 0;
            }
        }
    }

    /// <summary>
    /// One device, only when the host was given a recording (Host.MicrophoneWav, 16-bit PCM WAV): a started
    /// recording holds that file's sound, mono, at the asked frequency, at most lengthSec long.
    /// </summary>
    public static class Microphone
    {
        const string DeviceName = "Microphone";
        static AudioClip recording;
        static double recordingSince;

        public static string[] devices
        {
            get { return string.IsNullOrEmpty(Host.MicrophoneWav) ? new string[0] : new string[] { DeviceName }; }
        }

        /// <summary>
        /// The device name and loop are ignored, and the clip holds the whole recording at once
        /// rather than filling as time passes; it is also shorter than lengthSec times frequency
        /// when the file is, whereas Unity's clip always has that length.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (devices.Length == 0)
            {
                Debug.LogError("Microphone: no device");
                return null;
            }
            float[] mono = ReadMono(Host.MicrophoneWav, frequency);
            int count = Math.Min(mono.Length, lengthSec * frequency);
            recording = AudioClip.Create(DeviceName, count, 1, frequency, false);
            if (count > 0)
            {
                float[] part = new float[count];
                Array.Copy(mono, part, count);
                recording.SetData(part, 0);
            }
            recordingSince = Host.clock;
            return recording;
        }

        /// <summary>
        /// Stays true until End, even without loop once lengthSec has passed, where Unity stops the
        /// recording.
        /// </summary>
        public static bool IsRecording(string deviceName)
        {
            return recording != null;
        }

        public static void End(string deviceName)
        {
            recording = null;
        }

        /// <summary>The sample the recording has reached on the host clock.</summary>
        public static int GetPosition(string deviceName)
        {
            if (recording == null || recording.samples == 0)
                return 0;
            long pos = (long)((Host.clock - recordingSince) * recording.frequency);
            // Held at the last sample, where Unity wraps a looping recording back to the start.
            return (int)Math.Min(pos, recording.samples - 1);
        }

        /// <summary>The WAV's samples, channels averaged, resampled linearly to frequency.</summary>
        static float[] ReadMono(string wavPath, int frequency)
        {
            List<float> mono = new List<float>();
            int rate;
            using (WaveFileReader reader = new WaveFileReader(wavPath))
            {
                ISampleProvider provider = reader.ToSampleProvider();
                int ch = provider.WaveFormat.Channels;
                rate = provider.WaveFormat.SampleRate;
                float[] buffer = new float[4096 * ch];
                int read;
                while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i + ch <= read; i += ch)
                    {
                        float sum = 0;
                        for (int c = 0; c < ch; c++)
                            sum += buffer[i + c];
                        mono.Add(sum / ch);
                    }
                }
            }
            if (rate == frequency || mono.Count == 0)
                return mono.ToArray();
            int outCount = (int)((long)mono.Count * frequency / rate);
            float[] result = new float[outCount];
            for (int i = 0; i < outCount; i++)
            {
                double src = (double)i * rate / frequency;
                int i0 = (int)src;
                int i1 = Math.Min(i0 + 1, mono.Count - 1);
                double f = src - i0;
                result[i] = (float)(mono[i0] * (1 - f) + mono[i1] * f);
            }
            return result;
        }
    }
}
