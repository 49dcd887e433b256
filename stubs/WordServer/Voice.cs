// Stands in for the voice server (Global.VoiceServer): blank MP3 placeholders for the lexicon's word and sentence recordings, which are missing art.
using System.Collections.Generic;
using System.IO;
using NAudio.Lame;
using NAudio.Wave;

namespace WordServer
{
    public partial class Server
    {
        private const int VoiceRate = 16000;
        private readonly Dictionary<string, byte[]> voiceCache = new Dictionary<string, byte[]>();

        // path: {normal|slow}/{voice}/{word|sen}/{folder}/{id}.mp3; null when there is no such file.
        private byte[] VoiceFile(string path)
        {
            lock (voiceCache) {
                byte[] data;
                if (voiceCache.TryGetValue(path, out data)) {
                    return data;
                }
                string[] p = path.Split('/');
                int id;
                if (p.Length != 5 || (p[0] != "normal" && p[0] != "slow") || p[1] == string.Empty
                    || !p[4].EndsWith(".mp3") || !int.TryParse(p[4].Substring(0, p[4].Length - 4), out id) || id <= 0
                    || p[3] != (id / 100).ToString("D3")) {
                    return null;
                }
                string text;
                if (p[2] == "word" && lexicon.Words.ContainsKey(id)) {
                    text = lexicon.Words[id].Text;
                }
                else if (p[2] == "sen" && lexicon.Sentences.ContainsKey(id)) {
                    text = lexicon.Sentences[id].Eng;
                }
                else {
                    return null;
                }
                data = Silence(0.3 + 0.08 * text.Length);
                voiceCache[path] = data;
                return data;
            }
        }

        // Silence of the given length, 16 kHz mono, MP3-encoded.
        private static byte[] Silence(double seconds)
        {
            byte[] pcm = new byte[(int)(VoiceRate * seconds) * 2];
            MemoryStream mp3 = new MemoryStream();
            using (LameMP3FileWriter writer = new LameMP3FileWriter(mp3, new WaveFormat(VoiceRate, 16, 1), 32)) {
                writer.Write(pcm, 0, pcm.Length);
            }
            return mp3.ToArray();
        }
    }
}
