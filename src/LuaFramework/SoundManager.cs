/*
 * Plays AudioClips as 2D sounds, each on its own child GameObject with an AudioSource, tracked in
 * dictAudio by key. PlaySound restarts a matching entry, replaces an entry of another play type,
 * or calls AddSound to build a new source. StopSound destroys an entry and SetVolume changes one.
 * Each frame Update checks every entry by its play type, collects finished keys in listRemove and
 * deletes them after the loop, with custom loops run by DoCustomLoop. The temp and remove fields
 * are scratch storage for Update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 声音播放控制
/// </summary>

namespace LuaFramework {
    /// <summary>
    /// fEndTime, fIntervalTimeStamp and fInterval are set only for eCustomLoop and are compared
    /// against Time.time.
    /// </summary>
    public class AudioInfo {
        public string strKEY;
        public ESoundPlayType ePlayType;
        public GameObject goAudioSource;
        public float fEndTime;
        public float fIntervalTimeStamp;
        public float fInterval;
    }

    public class SoundManager : Manager {

        /// <summary>
        /// Keyed by AudioInfo.strKEY: the instance ID string for eOverlayOnce entries, the audio
        /// name otherwise.
        /// </summary>
        private Dictionary<string, AudioInfo> dictAudio = null;
        private List<string> listRemove = null;
        private AudioInfo tempAudioInfo = null;
        private AudioSource tempAudioSource = null;

        private string strTempKey = string.Empty;
        private bool bRemove = false;
        private int iRemoveCount = 0;

        // Use this for initialization
        void Awake() {
            // 实例化
            dictAudio = new Dictionary<string, AudioInfo>();
            listRemove = new List<string>();
        }

        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
            foreach (KeyValuePair<string, AudioInfo> kvp in dictAudio) {
                bRemove = false;
                strTempKey = kvp.Key;
                tempAudioInfo = kvp.Value;
                tempAudioSource = tempAudioInfo.goAudioSource.GetComponent<AudioSource>();

                switch (tempAudioInfo.ePlayType) {
                    // One-shot entries are removed once their source has stopped playing.
                    case ESoundPlayType.eSimpleOnce:
                    case ESoundPlayType.eOverlayOnce:
                        bRemove = !tempAudioSource.isPlaying;
                        break;
                    // eSimpleLoop entries are never removed here, only by StopSound or by
                    // PlaySound with a different type.
                    case ESoundPlayType.eSimpleLoop:
                        break;
                    case ESoundPlayType.eCustomLoop:
                        bRemove = DoCustomLoop(tempAudioInfo, tempAudioSource);
                        break;
                }

                if (bRemove) {
                    if (!listRemove.Contains(strTempKey)) {
                        listRemove.Add(strTempKey);
                    }
                }
            }

            // 删除已结束的资源
            iRemoveCount = listRemove.Count;
            // Removal happens after the foreach because changing a Dictionary while enumerating it
            // throws InvalidOperationException.
            for (int i = 0; i < iRemoveCount; i++) {
                strTempKey = listRemove[i];
                tempAudioInfo = dictAudio[strTempKey];
                // DestroyImmediate removes the source object now rather than at the end of the
                // frame.
                GameObject.DestroyImmediate(tempAudioInfo.goAudioSource);
                tempAudioInfo.goAudioSource = null;
                dictAudio.Remove(strTempKey);
                tempAudioInfo = null;
                strTempKey = string.Empty;
            }
            listRemove.Clear();
        }
        public string GotStringNotEmoji(string sendstr)
        {
            // \p{Cs} matches UTF-16 surrogate code units, so every character above U+FFFF is
            // dropped, which covers many emoji: "hi😀" becomes "hi".
            return System.Text.RegularExpressions.Regex.Replace(sendstr, @"\p{Cs}", string.Empty);
        }

        /// <summary>
        /// 播放声音 - 长度均为调用方负责传入 单位毫秒
        /// </summary>
        public void PlaySound(string strAudioName, AudioClip _audioClip, int iType, float fDuration, float fInterval) {
            // iType is cast without a range check; a value matching no case in Update's switch is
            // never removed there.
            ESoundPlayType eType = (ESoundPlayType)iType;

            AudioInfo PlayAudioInfo = null;
            // eOverlayOnce entries are stored under instance IDs, so a lookup by name does not
            // find them and each call adds another source, letting copies overlap.
            if (dictAudio.TryGetValue(strAudioName, out PlayAudioInfo)) {
                if (PlayAudioInfo != null) {
                    AudioSource tempAudioSource = PlayAudioInfo.goAudioSource.GetComponent<AudioSource>();
                    // 存在相同资源
                    if (eType == PlayAudioInfo.ePlayType) {
                        if (eType == ESoundPlayType.eCustomLoop) {
                            PlayAudioInfo.fEndTime = Time.time + fDuration;
                            PlayAudioInfo.fIntervalTimeStamp = 0f;
                            PlayAudioInfo.fInterval = fInterval;
                        }
                        // 如果类型相同 播放类型为单次或者特殊循环
                        tempAudioSource.time = 0f;
                        tempAudioSource.Play();
                    }
                    else {
                        // 如果类型不同 先把原来的删除，在创建一个新的
                        // 先把原来的删除
                        tempAudioSource.Stop();
                        // A different type needs different loop settings, so the entry is
                        // destroyed and rebuilt by AddSound with the new clip.
                        GameObject.DestroyImmediate(PlayAudioInfo.goAudioSource);
                        PlayAudioInfo.goAudioSource = null;
                        dictAudio.Remove(strAudioName);
                        PlayAudioInfo = null;
                        // 再创建一个新的
                        AddSound(strAudioName, _audioClip, eType, fDuration, fInterval);
                    }
                }
                else {
                    Debug.Log("############ ERROR ####### null AudioInfo!!");
                }
            }
            else {
                AddSound(strAudioName, _audioClip, eType, fDuration, fInterval);
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void StopSound(string strAudioName) {
            AudioInfo tempAudioInfo = null;
            if (dictAudio.TryGetValue(strAudioName, out tempAudioInfo)) {
                // An unknown name does nothing.
                if (tempAudioInfo != null) {
                    AudioSource tempAudioSource = tempAudioInfo.goAudioSource.GetComponent<AudioSource>();
                    tempAudioSource.Stop();
                    GameObject.DestroyImmediate(tempAudioInfo.goAudioSource);
                    tempAudioInfo.goAudioSource = null;
                    dictAudio.Remove(strAudioName);
                    tempAudioInfo = null;
                }
            }
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        public void SetVolume(string strAudioName, float fVolume) {
            AudioInfo tempAudioInfo = null;
            if (dictAudio.TryGetValue(strAudioName, out tempAudioInfo)) {
                if (tempAudioInfo != null) {
                    // Only an existing source changes; a source built later by AddSound starts at
                    // AudioSource's default volume.
                    AudioSource tempAudioSource = tempAudioInfo.goAudioSource.GetComponent<AudioSource>();
                    tempAudioSource.volume = fVolume;
                }
            }
        }

        /// <summary>
        /// 添加声音资源 播放（调用播放接口并非承诺可以播放）
        /// </summary>
        private void AddSound(string strAudioName, AudioClip _audioClip, ESoundPlayType eType, float fDuration, float fInterval) {
            AudioInfo _AudioInfo = new AudioInfo();
            _AudioInfo.ePlayType = eType;
            _AudioInfo.goAudioSource = new GameObject();
            _AudioInfo.goAudioSource.transform.SetParent(this.transform);

            AudioSource _AudioSource = _AudioInfo.goAudioSource.AddComponent<AudioSource>();
            _AudioSource.playOnAwake = false;//不激活
            // spatialBlend 0 makes the source fully 2D, so its position does not affect loudness.
            _AudioSource.spatialBlend = 0;//设置为2D声音 无衰减
            // Only eSimpleLoop uses AudioSource looping; eCustomLoop replays are driven by
            // DoCustomLoop instead.
            if (eType == ESoundPlayType.eSimpleLoop) {
                _AudioSource.loop = true;//无限循环
            }
            else {
                //每次运行程序操作设置都将被重置
                _AudioSource.loop = false;
            }

            _AudioSource.clip = _audioClip;

            if (eType == ESoundPlayType.eCustomLoop) {
                // Example: at Time.time 10 with fDuration 5 the entry expires at 15; a zero stamp
                // lets the first replay happen as soon as the clip stops, if Time.time is at least
                // fInterval.
                _AudioInfo.fEndTime = Time.time + fDuration;
                _AudioInfo.fIntervalTimeStamp = 0f;
                _AudioInfo.fInterval = fInterval;
            }

            // 修复重复播放异常
            if (eType == ESoundPlayType.eOverlayOnce) {
                int iSourceID = _AudioInfo.goAudioSource.GetInstanceID();
                _AudioInfo.strKEY = iSourceID.ToString();
            }
            else {
                _AudioInfo.strKEY = strAudioName;
            }
            _AudioInfo.goAudioSource.name = _AudioInfo.strKEY;
            _AudioSource.Play();

            // Add throws on a duplicate key; PlaySound calls AddSound only when the name is absent
            // or its entry was just removed.
            dictAudio.Add(_AudioInfo.strKEY, _AudioInfo);
        }

        /// <summary>
        /// 用户自定义循环播放方式 Return是否删除
        /// </summary>
        private bool DoCustomLoop(AudioInfo _AudioInfo, AudioSource _AudioSource) {
            // 正在播放中
            if (_AudioSource.isPlaying) {
                // A playing source is kept even past fEndTime; expiry is checked only between
                // plays.
                return false;
            }

            // 播放持续时间完毕则删除之
            if (Time.time >= _AudioInfo.fEndTime) {
                return true;
            }
            // 间隔时间到，进行循环播放
            else if (Time.time - _AudioInfo.fIntervalTimeStamp >= _AudioInfo.fInterval) {
                _AudioSource.time = 0f;
                _AudioSource.Play();
                _AudioInfo.fIntervalTimeStamp = Time.time;
            }
            return false;
        }
    }
}
