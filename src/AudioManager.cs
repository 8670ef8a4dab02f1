using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// BGMと効果音の管理。
/// Sound effects are built into the app (Resources) and registered by name at Awake; BGM and
/// jingles come as "sound/..." asset bundles through AssetResources. Volumes come from UserInfo
/// (a volume of 0 means that sound is off). BGM plays on one AudioSource, sound effects as
/// one-shots on another.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// 名前 → 効果音。Modal and the buttons read clips by name ("sound/S-2").
    /// </summary>
    public Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// 起動時に登録する内蔵効果音。
    /// </summary>
    public string[] seNames = new string[] {
        "sound/S-1", "sound/S-2", "sound/S-3", "sound/S-4", "sound/S-5", "sound/S-6", "sound/S-7",
        "sound/S-12", "sound/S-13", "sound/S-15", "sound/S-17", "sound/S-34", "sound/S-35",
        "sound/S-36", "sound/S-37", "sound/S-39", "sound/S-41", "sound/S-43", "sound/S-44",
        "sound/S-45", "sound/S-46", "sound/S-47", "sound/S-48", "sound/S-49", "sound/S-50",
        "sound/S-51", "sound/S-52", "sound/S-53", "sound/S-54", "sound/S-55", "sound/S-56",
        "sound/S-61",
    };

    /// <summary>
    /// 再生中のBGM（止まっている間はnull）。UserInfo sets its volume when the BGM volume changes.
    /// </summary>
    public AudioSource currentBgm;

    /// <summary>
    /// 最後に指定されたループBGM。Kept while BGM is off or stopped, so turning BGM on again
    /// replays it.
    /// </summary>
    public string recentBgmName;

    /// <summary>
    /// Name of the BGM currently playing (null when stopped).
    /// </summary>
    public string currentBgmName;

    private AudioSource bgmSource;
    private AudioSource seSource;
    private bool loaded;

    public bool isPlayBGM
    {
        get { return UserInfo.Instance.BGMEnable; }
    }

    public bool isPlaySoundEffect
    {
        get { return UserInfo.Instance.SoundEnable; }
    }

    void Awake()
    {
        foreach (string _name in seNames)
        {
            if (!clips.ContainsKey(_name))
            {
                clips.Add(_name, Resources.Load(_name) as AudioClip);
            }
        }
        bgmSource = gameObject.AddComponent<AudioSource>();
        seSource = gameObject.AddComponent<AudioSource>();
        loaded = true;
    }

    void Update()
    {
        // BGM音量が0にされたら止める
        if (currentBgm != null && !isPlayBGM)
        {
            StopBGM();
        }
    }

    /// <summary>
    /// 内蔵効果音の登録が済んだか（Common.IsPrepared が待つ）。
    /// </summary>
    public bool IsLoaded()
    {
        return loaded;
    }

    /// <summary>
    /// BGMを再生する。The clip is the registered one or the loaded bundle's (load it first, e.g. with
    /// PlayBGMCoroutine). The same looping BGM already playing only gets its volume updated.
    /// </summary>
    /// <param name="_name">アセット名 ("sound/B-2")</param>
    /// <param name="_loop">ループするか（ジングルはfalse）</param>
    /// <param name="_volume">BGM音量に掛ける倍率</param>
    /// <param name="_delay">再生開始までの秒数</param>
    /// <param name="_pitch">ピッチ</param>
    public void PlayBGM(string _name, bool _loop = true, float _volume = 1f, float _delay = 0f, float _pitch = 1f)
    {
        if (string.IsNullOrEmpty(_name))
        {
            return;
        }
        if (_loop)
        {
            recentBgmName = _name;
        }
        if (!isPlayBGM)
        {
            StopBGM();
            return;
        }

        float _bgmVolume = UserInfo.Instance.BGMVolume * _volume;
        if (currentBgm != null && currentBgmName == _name && currentBgm.loop && _loop)
        {
            currentBgm.volume = _bgmVolume;
            return;
        }

        bgmSource.clip = GetClip(_name);
        bgmSource.loop = _loop;
        bgmSource.pitch = _pitch;
        bgmSource.volume = _bgmVolume;
        bgmSource.PlayDelayed(_delay);
        currentBgm = bgmSource;
        currentBgmName = _name;
    }

    /// <summary>
    /// Loads the BGM bundle (waiting while it loads) and plays it looped.
    /// </summary>
    public IEnumerator PlayBGMCoroutine(string _name)
    {
        if (string.IsNullOrEmpty(_name))
        {
            yield break;
        }
        AssetResources _resources = SingletonAppMonoBehaviour<AssetResources>.instance;
        if (!clips.ContainsKey(_name) && !_resources.IsLoaded(_name))
        {
            yield return _resources.StartCoroutine(_resources.LoadAssetBundleByNameCoroutine(_name));
            while (_resources.IsLoading(_name))
            {
                yield return null;
            }
        }
        PlayBGM(_name, true);
    }

    /// <summary>
    /// PlayBGMCoroutine started on this object (e.g. the BGM preview of the settings).
    /// </summary>
    public void WaitAndPlayBgm(string _name)
    {
        StartCoroutine(PlayBGMCoroutine(_name));
    }

    public void StopBGM()
    {
        bgmSource.Stop();
        currentBgm = null;
        currentBgmName = null;
    }

    /// <summary>
    /// 効果音を鳴らす（効果音がオフなら鳴らさない）。
    /// </summary>
    /// <param name="_volume">効果音音量に掛ける倍率</param>
    /// <param name="_delay">再生開始までの秒数</param>
    /// <param name="_pitch">ピッチ</param>
    public void PlaySE(string _name, float _volume = 1f, float _delay = 0f, float _pitch = 1f)
    {
        if (string.IsNullOrEmpty(_name) || !isPlaySoundEffect)
        {
            return;
        }
        seSource.pitch = _pitch;
        seSource.PlayOneShot(GetClip(_name), UserInfo.Instance.SoundVolume * _volume);
    }

    private AudioClip GetClip(string _name)
    {
        AudioClip _clip;
        if (clips.TryGetValue(_name, out _clip) && _clip != null)
        {
            return _clip;
        }
        AssetResources _resources = SingletonAppMonoBehaviour<AssetResources>.instance;
        if (_resources != null && _resources.IsLoaded(_name))
        {
            return _resources.GetContents<UnityEngine.Object>(_name) as AudioClip;
        }
        return null;
    }
}
