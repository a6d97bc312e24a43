/*
 * Plays pooled sound effects, one looping background track and a shuffled background playlist, and
 * keeps the sound, music, volume and vibration settings in PlayerPrefs. InitSound must run first:
 * it creates the pool of AudioSources and the background source on one persistent GameObject.
 * Effects are looked up by id in SoundConfig, loaded from a bundle and played on the first idle
 * source. The playlist is driven by a TimeCalculationInfo countdown that starts the next track
 * when the current track's length has elapsed, until StopBGM stops it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnitySendAndroid;

public class SoundManager
{

    static SoundManager instance;
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoundManager();
            }
            return instance;
        }
    }

    Transform soundPar;
    List<AudioSource> audioList = new List<AudioSource>();
    /// <summary>
    /// Pool size. When all 30 sources are playing, a new effect is dropped.
    /// </summary>
    int maxSound = 30;

    AudioSource backSound;

    float backVolume = 1;
    public float setBakcVolume
    {
        get
        {
            // The getter re-reads the saved Volume pref, which is 0 when never set. The setter
            // saves the value and applies it to the background source, so InitSound must have run.
            backVolume = PlayerPrefs.GetFloat("Volume");
            return backVolume;
        }
        set
        {
            backVolume = value;
            PlayerPrefs.SetFloat("Volume", backVolume);
            backSound.volume = backVolume;
        }
    }
    float SoundVolume = 1;
    public float setSoundVolume
    {
        get
        {
            // Effect volume comes only from isSound: 1 when sound is on, 0 when it is off.
            return isSound?1:0;
        }
        set
        {
            SoundVolume = value;
        }
    }
    /// <summary>
    /// 初始化声音
    /// </summary>
    public void InitSound()
    {
        // Uses an AudioManager object if the scene has one, otherwise creates a new object. Either
        // way, the object survives scene loads.
        GameObject go = GameObject.Find("AudioManager");
        if (go == null)
        {
            go = new GameObject("SoundManager");
        }
        if (go != null)
        {
            GameObject.DontDestroyOnLoad(go);
            soundPar = go.transform;
        }
        for (int i = 0; i < maxSound; i++)
        {
            var sound = go.AddComponent<AudioSource>();
            audioList.Add(sound);
        }
        backSound = go.AddComponent<AudioSource>();
    }

    /// <summary>
    /// 播放声音文件
    /// </summary>
    /// <param name="soundid">声音id</param>
    /// <param name="isLoop">是否循环</param>
    /// <param name="volume">大小</param>
    public void PlaySound(int soundid, bool isLoop = false, float volume = 1.0f)
    {
        string soundpath = SoundConfig.Instance.GetText(soundid);
        if (!string.IsNullOrEmpty(soundpath))
        {
            AudioSource audiosource = GetFreeAudio();
            if (audiosource != null)
            {
                BundleManager.Instance.LoadSoundInBundle(soundpath, o =>
                {
                    if (o != null)
                    {
                        audiosource.clip = o;
                        audiosource.loop = isLoop;
                        // The requested volume is multiplied by 0 or 1, so effects are silent when
                        // sound is off.
                        audiosource.volume = volume * setSoundVolume;
                        audiosource.Play();
                    }
                });
            }
        }
    }

    public void StopSound(int soundid)
    {
        string soundpath = SoundConfig.Instance.GetText(soundid);
        if (!string.IsNullOrEmpty(soundpath))
        {
            // Matches the first pooled source whose clip name equals the configured path string.
            var audiosource = GetSoundAudio(soundpath);
            if (audiosource != null)
            {
                audiosource.Stop();
                audiosource.clip = null;
            }
        }
    }

    public void PlayBackSound(string soundName, float volume = 1)
    {
        BundleManager.Instance.LoadSoundInBundle(soundName, o =>
        {
            if (o != null)
            {
                backSound.clip = o;
                backSound.loop = true;
                // The volume is saved to prefs and read back before it is applied. For example,
                // volume 0.6 with sound on stores and plays at 0.6.
                setBakcVolume = volume * setSoundVolume;
                backSound.volume = setBakcVolume;
                backSound.Play();
            }
        });
    }

    protected List<string> playBgms;

    protected bool stoped = false;

    public void PlayBGMList(params string[] bgms)
    {
        // The pool is refilled from bgms only when empty, so each track plays once before any
        // repeats. Each call removes one random track.
        if (playBgms == null || playBgms.Count == 0)
        {
            playBgms = null;
            playBgms = new List<string>(bgms);
        }
        var index = UnityEngine.Random.Range(0, playBgms.Count);
        PlayBackSound(playBgms[index], 0.6f);
        playBgms.RemoveAt(index);
        stoped = false;
        // The countdown uses the background clip's length in milliseconds, so 95.5 s gives 95500.
        // When it ends, the method calls itself with the same list unless the app has stopped or
        // StopBGM has run.
        int totaltime = Mathf.FloorToInt(backSound.clip.length * 1000);
        timeCalculation.SetInfo(0, totaltime, (id) =>
        {
            if (!Application.isPlaying || stoped) return;
            PlayBGMList(bgms);
        });
    }

    public void StopBGM()
    {
        // SetStop zeroes the countdown without firing its end action, so the playlist does not
        // continue.
        stoped = true;
        playBgms = null;
        if (backSound != null)
        {
            backSound.Stop();
        }
        timeCalculation.SetStop();
    }

    public void SetBackVolume(float value)
    {
        // Scales the saved volume: a stored 0.6 and a value of 0.5 save and apply 0.3.
        setBakcVolume = value * setBakcVolume;
        backSound.volume = setBakcVolume;
    }

    AudioSource GetSoundAudio(string soundName)
    {
        for (int i = 0; i < audioList.Count; i++)
        {
            if (audioList[i].clip?.name == soundName)
            {
                return audioList[i];
            }
        }
        return null;
    }

    AudioSource GetFreeAudio()
    {
        for (int i = 0; i < audioList.Count; i++)
        {
            if (!audioList[i].isPlaying)
            {
                return audioList[i];
            }
        }
        return null;
    }

    public void StartVibrator(long[] shock, int index = -1)
    {
        AndroidCall.OnVibrator(shock, index);
    }

    public bool isShock
    {
        get
        {
            // Vibration is on only when Shock is saved as 1, so it stays off until it is set.
            int setvalue = PlayerPrefs.GetInt("Shock");
            if (setvalue != 1)
            {
                return false;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt("Shock", value ? 1 : 0);
        }

    }

    public bool isMusic
    {
        get
        {
            int setvalue = PlayerPrefs.GetInt("Music");
            if (setvalue == 1)
            {
                return true;
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetInt("Music", value ? 1 : 0);
            if (value)
            {
                // Turning music on or off also sets the background volume to 0.6 or 0.
                setBakcVolume = 0.6f;
            }
            else
            {
                setBakcVolume = 0;
            }

        }
    }

    public bool isSound
    {
        get
        {
            // Sound is stored inverted, with 0 meaning on, so an unset Sound key reads as on.
            // Setting it also resets the background volume to 0.6 or 0.
            int setvalue = PlayerPrefs.GetInt("Sound");
            if (setvalue != 0)
            {
                return false;
            }
            return true;
        }
        set
        {
            setBakcVolume = value ? 0.6f : 0;
            PlayerPrefs.SetInt("Sound", value ? 0 : 1);
        }
    }

    protected TimeCalculationInfo timeCalculation = new TimeCalculationInfo();
    public void Dispose()
    {

    }
}
