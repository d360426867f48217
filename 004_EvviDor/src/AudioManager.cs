/*
 * Loads a JSON list of audio-type-to-path pairs from Resources once, when the singleton is first
 * accessed, and plays clips by type. Each clip is loaded from its path on first request and then
 * cached per type, so later plays of that type reuse it. Playback goes either through a
 * caller-supplied AudioSource or through a one-shot clip at a world position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class AudioInfo : ISerializationCallbackReceiver
{
    /// <summary>
    /// Unity does not store this field; OnAfterDeserialize rebuilds it from AudioTypeString, and
    /// OnBeforeSerialize never writes it back.
    /// </summary>
    [NonSerialized]
    public AudioType AudioType;

    public string AudioTypeString;

    public string Path;
    public void OnBeforeSerialize()
    {
        Debug.Log("OnBeforeSerialize");
    }

    public void OnAfterDeserialize()
    {
        // Enum.Parse throws if the string names no member of AudioType, so every config entry must
        // use an exact member name.
        AudioType = (AudioType)Enum.Parse(typeof(AudioType), AudioTypeString);
    }
}

[Serializable]
public  class AudioTypeJson
{
    public List<AudioInfo> InfoList=new List<AudioInfo>();
}

public class AudioManager
{
    private static AudioManager _instance;

    private readonly Dictionary<AudioType, AudioClip> _audioClipDic=new Dictionary<AudioType, AudioClip>();
    private readonly Dictionary<AudioType, string> _audioPathDic=new Dictionary<AudioType, string>(); 

    private  AudioManager()
    {
        ParseAudioTypeJson();
    }

    public static AudioManager Instance
    {
        // The instance is created on first access, and its constructor reads the config at that
        // point.
        get { return _instance ?? (_instance = new AudioManager()); }
    }

    private void ParseAudioTypeJson()
    {
        var jsonAsset=Resources.Load<TextAsset>("Sound/AudioConfig"); //加载的文件后缀名要改成.txt才能识别
        var json = JsonUtility.FromJson<AudioTypeJson>(jsonAsset.text);

        foreach (var info in json.InfoList)
        {
            // Dictionary.Add throws if the config lists the same type twice.
            _audioPathDic.Add(info.AudioType, info.Path);
        }
    }

    public void PlayAudio(AudioType type,AudioSource source)
    {
        AudioClip clip;
        _audioClipDic.TryGetValue(type,out clip);

        // A cached null counts as a miss, so a failed load is tried again on every play.
        if (clip == null)
        {
            string audioPath;
            _audioPathDic.TryGetValue(type, out audioPath);
            clip = Resources.Load<AudioClip>(audioPath);
            // A null clip from a failed earlier load may already sit under this key, and Add would
            // throw on the duplicate.
            if (_audioClipDic.ContainsKey(type))
            {
                _audioClipDic[type] = clip;
            }
            else
            {
                _audioClipDic.Add(type, clip);
            }
        }

        source.clip = clip;
        source.Play();
    }

    public void PlayAudio(AudioType type, Vector3 pos)
    {
        AudioClip clip;
        _audioClipDic.TryGetValue(type,out clip);

        if (clip == null)
        {
            string audioPath;
            _audioPathDic.TryGetValue(type, out audioPath);
            clip = Resources.Load<AudioClip>(audioPath);
            if (_audioClipDic.ContainsKey(type))
            {
                _audioClipDic[type] = clip;
            }
            else
            {
                _audioClipDic.Add(type, clip);
            }
        }

        AudioSource.PlayClipAtPoint(clip,pos);
    }
}
