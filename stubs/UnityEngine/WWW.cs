// Stands in for Unity's WWW and WWWForm: real HTTP (done at once, in the constructor), file:// reads, MP3 decoding with NLayer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;
using NLayer;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        /// <summary>
        /// Unity's WWW has no timeout. Here a request still running after 60 seconds ends with the
        /// timeout's message in error.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        /// <summary>Null on success; the failure (connection, or an HTTP status other than 2xx) otherwise.</summary>
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }

        public WWW(string url)
        {
            Fetch(url, null, null);
        }

        public WWW(string url, byte[] postData)
        {
            Fetch(url, postData, null);
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Fetch(url, postData, headers);
        }

        public WWW(string url, WWWForm form)
        {
            Fetch(url, form.data, form.headers);
        }

        void Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            bytes = new byte[0];
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring("file://".Length);
                    if (File.Exists(path))
                        bytes = File.ReadAllBytes(path);
                    else
                        error = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            contentType = h.Value;
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = client.Send(request))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                error = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            finally
            {
                isDone = true;
            }
        }

        /// <summary>Form escaping: UTF-8, space as '+', other reserved characters as %xx.</summary>
        public static string EscapeURL(string s)
        {
            return HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        public AudioClip GetAudioClip()
        {
            return GetAudioClip(false, false, AudioType.UNKNOWN);
        }

        public AudioClip GetAudioClip(bool threeD)
        {
            return GetAudioClip(threeD, false, AudioType.UNKNOWN);
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return GetAudioClip(threeD, stream, AudioType.UNKNOWN);
        }

        /// <summary>Decodes the downloaded MP3; null (with an error logged) when it can't be decoded.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // threeD and audioType are ignored, and the bytes are always read as MP3. Unity also
            // decodes WAV and Ogg Vorbis, choosing by audioType or the URL.
            try
            {
                List<float> samples = new List<float>();
                using (MpegFile mp3 = new MpegFile(new MemoryStream(bytes)))
                {
                    float[] buffer = new float[8192];
                    int read;
                    while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < read; i++)
                            samples.Add(buffer[i]);
                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(url), samples.Count / mp3.Channels, mp3.Channels, mp3.SampleRate, stream);
                    clip.SetData(samples.ToArray(), 0);
                    return clip;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("GetAudioClip " + url + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Does nothing, unlike Unity's Dispose, which aborts a running download. Here nothing is
        /// still running once the constructor returns.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Fields posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
                body.Append('&');
            body.Append(HttpUtility.UrlEncode(fieldName, Encoding.UTF8)).Append('=').Append(HttpUtility.UrlEncode(value, Encoding.UTF8));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(body.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
