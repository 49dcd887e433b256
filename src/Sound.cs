/*
 * Static helpers that play and stop AudioSources and fill their clips, either from Resources or
 * from voice MP3s cached under Application.persistentDataPath. DownNetAudio walks
 * AppData.StudyWordList and builds server paths with GetWordPath and GetSenPath. It downloads
 * missing files from Global.VoiceServer and, unless preloading, loads them as the words' and
 * sentences' clips; IsDownComplete turns true when it finishes. Global.User.VoiceEngine and
 * EnableVoiceSlow choose the cache folder. Most helpers catch and log errors instead of throwing.
 */
using UnityEngine;
using System.Collections;

 
using System;
using System.Collections.Generic;

using System.IO;

//声音管理器
public class Sound
{
    /// <summary>
    /// Set only at the end of DownNetAudio; nothing here sets it back to false.
    /// </summary>
    public static bool IsDownComplete = false;
    /// <summary>
    /// Work list for DownNetAudio, refilled from AppData.StudyWordList when it starts and consumed
    /// from the front.
    /// </summary>
    public static List<int> WordIdQueue = new List<int>();

    /// <summary>
    /// Holds the FileInfo of the cache file that DownNetAudio checked most recently.
    /// </summary>
    public static FileInfo file;

    //播放
    public static void Play(AudioSource audio)
    {
        try
        {
            if (audio.clip != null)
            {
                Global.Log("play clip ok!");

                audio.Play();
            }
            else
            {
                Global.Warn("play clip is null");
            }
        }
        catch (Exception ex)
        {
            Global.Error("Play Error" + ex);
        }
    }

    //停止
    public static void Stop(AudioSource audio)
    {
        try
        {
           
            if (audio.clip != null)
            {

                if (audio.isPlaying)
                {
                    audio.Stop();
                }

            }
            else
            {
            }
        }
        catch (Exception ex)
        {
            Global.Error("stop Error" + ex);
        }
    }

     

    //得到clip的播放时长
    public static float Length(AudioClip clip, float f = 0)
    {
        // Returns f when there is no clip; for example, Length(null, 2f) gives 2.
        if (clip == null)
        {
            return f;
        }
        return clip.length;
    }
 
    //加载音频字符
    public static void LoadChar(AudioSource audio, string c)
    {
        try
        {
            string engine = string.Empty; 

            // Maps the user's voice to one of three character-clip sets: emily and alice use
            // bridget, and nancy uses kate. Any other value leaves engine empty, which gives the
            // path "audio//char/" + c.
            if (Global.User.VoiceEngine == "paul")
            {  
                  engine = "paul";
            }
            else  if (Global.User.VoiceEngine == "kate")
            {  
                    engine = "kate";
               
            }
            else  if (Global.User.VoiceEngine == "bridget")
            {  
                    engine = "bridget";
               
            }
            else  if (Global.User.VoiceEngine == "emily")
            {  
                    engine = "bridget";
               
            }
            else  if (Global.User.VoiceEngine == "nancy")
            {  
                    engine = "kate";
               
            }
            else  if (Global.User.VoiceEngine == "alice")
            {  
                    engine = "bridget";
               
            }
            // Resources.Load returns null when nothing exists at that path, so the clip becomes
            // null rather than throwing.
            audio.clip = Resources.Load<AudioClip>("audio/" + engine + "/char/" + c);
        }
        catch (Exception ex)
        {
            Global.Error("LoadChar: " + ex.ToString());
        }
    }
    public static void LoadLocalAudio(AudioSource audio, string resName)
    {
        try
        {
           
            audio.clip = Resources.Load<AudioClip>("audio/" +resName);
        }
        catch (Exception ex)
        {
            Global.Error("LoadChar: " + ex);
        }
    }

    /// <summary>
    /// Fetches the voice of each word of the round and of its sentences into the cache under
    /// persistentDataPath, skipping what is already cached; unless isPreload, the cached files are
    /// then loaded as the words' and sentences' clips. A failed download is logged and skipped.
    /// </summary>
    public static System.Collections.IEnumerator DownNetAudio(bool isPreload)
    {
        // Working on a copy lets words be removed as they finish without touching
        // AppData.StudyWordList.
        WordIdQueue.Clear();
        WordIdQueue.AddRange(AppData.StudyWordList);
        while (WordIdQueue.Count > 0)
        {
            AppData.WordInfo word = AppData.GetWordById(WordIdQueue[0]);
            WordIdQueue.RemoveAt(0);
            if (word == null)
            {
                continue;
            }

            // -1 is the word itself, 0 and up its sentences.
            for (int i = -1; i < word.SenList.Count; i++)
            {
                string path = (i == -1) ? GetWordPath(word.Word) : GetSenPath(word.SenList[i].SenId);
                // An empty path means the word was not found or path building failed, so that clip
                // is skipped.
                if (path == string.Empty)
                {
                    continue;
                }
                // The cache drops the leading "mp3/" of the server path.
                string localPath = Application.persistentDataPath + "/" + path.Substring(4) + ".mp3";
                file = new FileInfo(localPath);
                // Files already in the cache are not fetched again.
                if (!file.Exists)
                {
                    WWW www = new WWW(Global.VoiceServer + path + ".mp3");
                    // Yielding the WWW suspends the coroutine until the download finishes.
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Global.Warn("DownNetAudio " + path + ": " + www.error);
                        // Moves on to the next sentence of the same word and leaves this clip
                        // unset.
                        continue;
                    }
                    File.WriteAllBytes(localPath, www.bytes);
                }

                if (!isPreload)
                {
                    WWW local = new WWW("file://" + localPath);
                    yield return local;
                    // Decodes the cached file as MPEG audio; the two false arguments ask for a 2D
                    // clip that is not streamed.
                    AudioClip clip = local.GetAudioClip(false, false, AudioType.MPEG);
                    if (i == -1)
                    {
                        word.WordAudio = clip;
                    }
                    else
                    {
                        word.SenList[i].SenAudio = clip;
                    }
                }
            }
        }
        IsDownComplete = true;
    }
    public static string GetWordPath(string word)
    {
        try
        {
            // Matching is against lower-case entries of AppData.WordIdList, and the first match
            // wins.
            word = word.ToLower();
            int wordId = 0;

            foreach(AppData.WordIdInfo wi in AppData.WordIdList)
            {
                if(wi.Word == word)
                {
                   wordId = wi.WordId;
                   break;
                }
            }
         
            // Zero also means "not found", so a word whose id is 0 gets no path.
            if (wordId == 0)
            {
                return string.Empty;
            }

            // Files are grouped 100 ids to a folder, named id / 100 padded to three digits: 12345
            // gives "123", 4567 gives "045", 42 gives "000", and 123456 gives "1234".
            int num = wordId / 100;
            string numStr = string.Empty;
            if(num < 10)
            {
                numStr = "00" + num.ToString();
            }
            else if(num >= 10 && num < 100)
            {
                numStr = "0" + num.ToString();
            }
            else
            {
                numStr = num.ToString();
            }
            string speedPath;
            // A value of 1 selects the slow recordings; 0 and any other value use normal.
            if (Global.User.EnableVoiceSlow == 0)
            {
                speedPath = "normal";
            }
            else if (Global.User.EnableVoiceSlow == 1)
            {
                speedPath = "slow";
            }
            else
            {
                speedPath = "normal";
            }

            // Unlike LoadChar, VoiceEngine is used unmapped. For example, slow with kate and id
            // 4567 gives "slow/kate/word/045".
            string dPath = speedPath + "/" + Global.User.VoiceEngine + "/word/" + numStr;

            // The local cache folder is created here as a side effect, so DownNetAudio can write
            // the file straight into it.
            if (!Directory.Exists(Application.persistentDataPath + "/" + dPath))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + dPath);
            }
            // The "mp3/" prefix belongs to the server path only; DownNetAudio strips those four
            // characters for the local file.
            return "mp3/" + dPath + "/" + wordId;
        }
        catch (Exception ex)
        {
            Global.Error("GetCharacterPath: " + ex);
        }
        return string.Empty;
    }
    public static string GetSenPath(int senId)
    {
        try
        {
            // Uses the same 100-per-folder layout as GetWordPath but takes senId directly with no
            // lookup, so an id of 0 still gives "…/sen/000/0".
            int num = senId / 100;
            string numStr = string.Empty;

            if (num < 10)
            {
                numStr = "00" + num.ToString();
            }
            else if (num >= 10 && num < 100)
            {
                numStr = "0" + num.ToString();
            }
            else
            {
                numStr  = num.ToString();
            }

            string speedPath;

            if (Global.User.EnableVoiceSlow == 0)
            {
                speedPath = "normal";
            }
            else if (Global.User.EnableVoiceSlow == 1)
            {
                speedPath = "slow";
            }
            else
            {
                speedPath = "normal";
            }

            string dPath = speedPath + "/" + Global.User.VoiceEngine + "/sen/" + numStr;

            if (!Directory.Exists(Application.persistentDataPath + "/" + dPath))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + dPath);
            }
            return "mp3/" + dPath + "/" + senId;
        }
        catch (Exception ex)
        {
            Global.Error("GetSenPath: " + ex);
        }
        return string.Empty;
    }

    public static string LoadCorrectVoice(string voice)
    {
        // Returns voice unchanged if it names an entry in Global.VoiceList, otherwise the first
        // entry's name; an empty VoiceList throws at the fallback.
        foreach (Global.VoiceInfo vi in Global.VoiceList)
        {
            if (voice == vi.VoiceName)
            {
                Global.Log("Sound GetCorrectVoice : " + vi.VoiceName);
                return vi.VoiceName;
            }
        }

        Global.Log("Sound GetCorrectVoice : " + Global.VoiceList[0].VoiceName);
        return Global.VoiceList[0].VoiceName;
    }

}
