// Stands in for the speech-rating service (Global.ScoreServer, wordscore.php): rates a recording by its loudness and voiced share, since no package can rate speech.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLayer;

namespace WordServer
{
    public partial class Server
    {
        private const double FrameSeconds = 0.02;
        // Frames louder than this (dBFS) count as voiced; LoudDb and above scores full marks.
        private const double VoiceDb = -45;
        private const double FaintDb = -50;
        private const double LoudDb = -20;
        // A recording voiced in at least this share of its frames is not marked down for gaps.
        private const double FullShare = 0.6;

        // Form fields voice (base64 MP3), s_id, type, mode, text → SuggestedScore, PronAccuracy,
        // PronFluency and Words[{Word, PronAccuracy, PronFluency, PhoneInfos[{Phone, Stress, DetectedStress, PronAccuracy}]}].
        private object Score(Dictionary<string, string> form)
        {
            string voice, text;
            form.TryGetValue("voice", out voice);
            form.TryGetValue("text", out text);
            double[] frameDb = FrameLevels(voice);
            if (frameDb == null) {
                return Error(1);
            }

            string[] words = (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int totalLetters = Math.Max(1, words.Sum(w => w.Length));
            List<object> wordList = new List<object>();
            int letterPos = 0;
            foreach (string word in words) {
                int wa = frameDb.Length * letterPos / totalLetters;
                int wb = frameDb.Length * (letterPos + word.Length) / totalLetters;
                List<object> phones = new List<object>();
                for (int i = 0; i < word.Length; i++) {
                    if (!char.IsLetter(word[i])) {
                        continue;
                    }
                    int pa = frameDb.Length * (letterPos + i) / totalLetters;
                    int pb = frameDb.Length * (letterPos + i + 1) / totalLetters;
                    phones.Add(new Dictionary<string, object> {
                        { "Phone", word[i].ToString() },
                        { "Stress", false },
                        { "DetectedStress", false },
                        { "PronAccuracy", Rate(frameDb, pa, pb) }
                    });
                }
                wordList.Add(new Dictionary<string, object> {
                    { "Word", word },
                    { "PronAccuracy", Rate(frameDb, wa, wb) },
                    { "PronFluency", Share(frameDb, wa, wb) },
                    { "PhoneInfos", phones }
                });
                letterPos += word.Length;
            }
            double score = Rate(frameDb, 0, frameDb.Length);
            return new Dictionary<string, object> {
                { "SuggestedScore", score },
                { "PronAccuracy", score },
                { "PronFluency", Share(frameDb, 0, frameDb.Length) },
                { "Words", wordList }
            };
        }

        // The level in dBFS of each 20 ms frame of the decoded recording; null when it can't be decoded.
        private static double[] FrameLevels(string voice)
        {
            List<float> samples = new List<float>();
            int rate;
            try {
                // A '+' of the base64 text that reached the server unescaped has become a space.
                byte[] mp3 = Convert.FromBase64String((voice ?? string.Empty).Replace(' ', '+'));
                using (MpegFile file = new MpegFile(new MemoryStream(mp3))) {
                    rate = file.SampleRate;
                    int channels = file.Channels;
                    float[] buffer = new float[4096 * channels];
                    int n;
                    while ((n = file.ReadSamples(buffer, 0, buffer.Length)) > 0) {
                        for (int i = 0; i + channels <= n; i += channels) {
                            float s = 0;
                            for (int c = 0; c < channels; c++) {
                                s += buffer[i + c];
                            }
                            samples.Add(s / channels);
                        }
                    }
                }
            }
            catch (Exception) {
                return null;
            }
            if (samples.Count == 0 || rate <= 0) {
                return null;
            }
            int frameLen = Math.Max(1, (int)(rate * FrameSeconds));
            double[] db = new double[(samples.Count + frameLen - 1) / frameLen];
            for (int f = 0; f < db.Length; f++) {
                double sum = 0;
                int end = Math.Min(samples.Count, (f + 1) * frameLen);
                for (int i = f * frameLen; i < end; i++) {
                    sum += samples[i] * samples[i];
                }
                double rms = Math.Sqrt(sum / (end - f * frameLen));
                db[f] = rms > 0 ? 20 * Math.Log10(rms) : double.NegativeInfinity;
            }
            return db;
        }

        // 0–100 for frames [a, b): the mean level of the voiced frames scaled from FaintDb to LoudDb,
        // marked down when fewer than FullShare of the frames are voiced.
        private static double Rate(double[] db, int a, int b)
        {
            Range(db, ref a, ref b);
            double[] voiced = db.Skip(a).Take(b - a).Where(x => x > VoiceDb).ToArray();
            if (voiced.Length == 0) {
                return 0;
            }
            double level = Math.Clamp((voiced.Average() - FaintDb) / (LoudDb - FaintDb), 0, 1) * 100;
            double share = (double)voiced.Length / (b - a);
            return Math.Round(level * Math.Min(1, share / FullShare), 1);
        }

        // 0–1: the share of voiced frames in [a, b).
        private static double Share(double[] db, int a, int b)
        {
            Range(db, ref a, ref b);
            return Math.Round((double)db.Skip(a).Take(b - a).Count(x => x > VoiceDb) / (b - a), 2);
        }

        // At least one frame, inside the recording.
        private static void Range(double[] db, ref int a, ref int b)
        {
            a = Math.Clamp(a, 0, db.Length - 1);
            b = Math.Clamp(Math.Max(b, a + 1), a + 1, db.Length);
        }
    }
}
