// Stand-in for the MediaPlayerCtrl video player component. No video is decoded: a loaded file "plays" by
// advancing its position with game time over a fixed duration (DurationMs). Load makes it READY on the
// next frame and calls OnReady; reaching the end stops it in END and calls OnEnd. Positions are in ms.
using UnityEngine;

public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoReady();
    public delegate void VideoEnd();

    /// <summary>The length every loaded file is given.</summary>
    public static int DurationMs = 30000;

    public string m_strFileName;
    public VideoReady OnReady;
    public VideoEnd OnEnd;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    bool loading;
    float positionMs;
    float volume = 1f;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        positionMs = 0;
        loading = !string.IsNullOrEmpty(strFileName);
        state = loading ? MEDIAPLAYER_STATE.NOT_READY : MEDIAPLAYER_STATE.ERROR;
    }

    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.END) positionMs = 0;
        if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR) state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED) state = MEDIAPLAYER_STATE.STOPPED;
        positionMs = 0;
    }

    public void UnLoad()
    {
        loading = false;
        positionMs = 0;
        state = MEDIAPLAYER_STATE.NOT_READY;
    }

    public void SetVolume(float fVolume) { volume = Mathf.Clamp01(fVolume); }

    public int GetSeekPosition() { return IsLoaded ? (int)positionMs : 0; }

    public int GetDuration() { return IsLoaded ? DurationMs : 0; }

    public void SeekTo(int iSeek)
    {
        if (IsLoaded) positionMs = Mathf.Clamp(iSeek, 0, DurationMs);
    }

    public MEDIAPLAYER_STATE GetCurrentState() { return state; }

    public bool isMoviePlaying() { return state == MEDIAPLAYER_STATE.PLAYING; }

    public bool isEnded() { return state == MEDIAPLAYER_STATE.END; }

    bool IsLoaded => state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR;

    void Update()
    {
        if (loading)
        {
            loading = false;
            state = MEDIAPLAYER_STATE.READY;
            if (OnReady != null) OnReady();
        }
        else if (state == MEDIAPLAYER_STATE.PLAYING)
        {
            positionMs += Time.deltaTime * 1000f;
            if (positionMs >= DurationMs)
            {
                positionMs = DurationMs;
                state = MEDIAPLAYER_STATE.END;
                if (OnEnd != null) OnEnd();
            }
        }
    }
}
