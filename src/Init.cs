/*
 * Sets up the Windows client once at startup. Awake writes the version numbers, the client type
 * and the platform into Global. In a built player it then sizes, restyles and places the game
 * window through user32; inside the editor it clears all PlayerPrefs instead. Last, if
 * Global.DebugFile exists, its text can switch on debug mode and replace the three server
 * addresses held in Global.
 */
using UnityEngine;
using System;

using System.Runtime.InteropServices;
using System.IO;

public class Init : MonoBehaviour
{
    /// <summary>
    /// Top-left corner of the window, in screen pixels, passed to SetWindowPos; only x and y are
    /// used, and the Rect's size is ignored.
    /// </summary>
    public Rect screenPosition;
    const uint SWP_SHOWWINDOW = 0x0040;
    const int GWL_STYLE = -16;

    private const int WS_BORDER = 1;
    private const int WS_POPUP = 0x800000;
    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowLong(IntPtr hwnd, int _nIndex, int dwNewLong);

    //操作窗口
    [DllImport("user32.dll")]
    static extern bool SetWindowPos(
         IntPtr hWnd,             // window handle
         int hWndInsertAfter,    // placement-order handle
         int X,                  // horizontal position
         int Y,                  // vertical position
         int cx,                 // width
         int cy,                 // height
         uint uFlags);           // window positioning flags
    //找窗口
    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    private void Awake()
    {
        //设置版本号
        Global.MajorVer = 4;
        Global.MinorVer = 30;
        Global.RevisionVer = 0;

        #region Set window size
         
        bool bShowWindow = false;
        
        Global.ClientType = Global.CLIENT_TYPE_WIN;
        Global.Platform = Global.PLATFORM_WIN;
        //屏幕分辨率

        if (!Application.isEditor)   //非Editor模式
        {
            bShowWindow = true; 
        }

        if (bShowWindow)
        {
            Resolution[] resolutions = Screen.resolutions;

            // Requests the last entry of Screen.resolutions in windowed mode (false); Unity lists
            // that array from smallest to largest.
            Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, false);

            SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);//去掉外边框
            // An hWndInsertAfter of 0 puts the window at the top of the z-order. The size comes
            // from Screen.currentResolution, which in windowed mode is the desktop mode, not the
            // size requested above.
            SetWindowPos(GetForegroundWindow(), 0, ((int)screenPosition.x), ((int)screenPosition.y), Screen.currentResolution.width,
                 Screen.currentResolution.height, SWP_SHOWWINDOW);
        }
        else
        {
            PlayerPrefs.DeleteAll();
            Debug.Log("======================PlayerPrefs  DeleteAll===================");
        }

        // Global.DebugFile is read relative to the working directory.
        if (File.Exists(Global.DebugFile))
        {
            string key = File.ReadAllText(Global.DebugFile);

            // This is a plain substring test, so DEBUGMODE=1 counts wherever it appears in the
            // file.
            if (key.IndexOf("DEBUGMODE=1") != -1)
            {
                Global.DebugMode = 1;
            }

            // SERVER=, VOICESERVER= and SCORESERVER= lines replace the built-in server addresses.
            foreach (string line in key.Split('\n'))
            {
                // Takes the text after the first '='. Trim also strips the carriage return that
                // Split('\n') leaves on CRLF files, so "SERVER= abc \r" gives "abc".
                string value = line.Substring(line.IndexOf('=') + 1).Trim();
                // VOICESERVER= and SCORESERVER= lines do not start with SERVER=, so each prefix
                // matches only its own key; if a key repeats, the last line wins.
                if (line.StartsWith("SERVER="))
                {
                    Global.Server = value;
                }
                else if (line.StartsWith("VOICESERVER="))
                {
                    Global.VoiceServer = value;
                }
                else if (line.StartsWith("SCORESERVER="))
                {
                    Global.ScoreServer = value;
                }
            }
        }
        #endregion

    }
}
