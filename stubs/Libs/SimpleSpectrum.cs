// Stands in for the SimpleSpectrum asset: only its microphone restart; no spectrum is drawn.
using UnityEngine;

public class SimpleSpectrum : MonoBehaviour
{
    // Recording format the score server expects.
    private const int MicFrequency = 16000;
    private const int MicLengthSec = 10;

    public AudioSource audioSource;

    // Restarts recording from the first microphone (the default device when there is none named)
    // into audioSource.clip as a looping 16 kHz mono clip. Without a microphone nothing happens.
    public void RestartMicrophone()
    {
        if (Microphone.devices.Length == 0) {
            return;
        }
        string device = Microphone.devices[0];
        Microphone.End(device);
        audioSource.clip = Microphone.Start(device, true, MicLengthSec, MicFrequency);
    }
}
