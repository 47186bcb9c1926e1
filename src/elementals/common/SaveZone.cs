/*
 * Stores named save keys in FileBasedPrefs, each holding one flag string, and switches scene
 * objects and events to match. Awake applies the stored values with each flag's awake event.
 * SetFlag checks and stores a flag, and with applyInstantly it reapplies everything using the
 * instant events. UpdateFlagObjects handles default flags first, then each key's other flags, then
 * multi-key entries, so later entries win when they toggle the same object.
 */
using MyBox;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class SaveZone : MonoBehaviour
{
    [System.Serializable]
    public class SetFlagSettings
    {
        public string flag;
        public bool on;
        public bool applyInstantly;
    }

    [System.Serializable]
    private class SaveKey
    {
        public string key;
        public SaveFlag defaultFlag;
        public SaveFlag[] flags;

        [ButtonMethod]
        public void ResetFlags()
        {
            Debug.Log("Deleted key: " + key);
            FileBasedPrefs.DeleteKey(key);
        }

        public void SetFlag(string flag)
        {
            // Only the default flag or a listed flag may be stored; anything else is logged and
            // ignored.
            if (flag == defaultFlag.flag || flags.FirstOrDefault(x => x.flag == flag) != null)
            {
                FileBasedPrefs.SetString(key, flag);
                Debug.Log("Set flag: " + key + ":" + flag);
            }
            else Debug.LogError("no such flag defined: " + key + ":" + flag);
        }
    }

    [System.Serializable]
    private class SaveFlag
    {
        public string flag;
        public GameObject activeIfFlag;
        public GameObject inActiveIfFlag;
        public UnityEvent onFlagAwake;
        public UnityEvent onFlagInstantly;

        public bool IsFlag(string key, string defaultFlag)
        {
            // An unset key reads as the given default, so the default flag counts as current until
            // another value is saved.
            return FileBasedPrefs.GetString(key, defaultFlag) == flag;
        }

        internal void UpdateObject(bool isFlag, bool instantly)
        {
            if (activeIfFlag)
                activeIfFlag.gameObject.SetActive(isFlag);

            if (inActiveIfFlag)
                inActiveIfFlag.gameObject.SetActive(!isFlag);

            // Events fire only for the current flag, while the objects are toggled either way.
            if (isFlag)
            {
                if (instantly)
                {
                    onFlagInstantly?.Invoke();
                }
                else
                {
                    onFlagAwake?.Invoke();
                }
            }
        }
    }

    [System.Serializable]
    class MultiKey
    {
        public string[] keys;
        public SaveFlag targetFlag;

        public void UpdateObject(bool instantly)
        {
            // The target flag is active only when every listed key holds it; unset keys read as
            // empty text and so do not match a non-empty flag.
            targetFlag.UpdateObject(keys.All(x => targetFlag.IsFlag(x, "")), instantly);
        }
    }

    public static SaveZone Instance;

    [SerializeField] private SaveKey[] _saveKeys;
    [SerializeField] private MultiKey[] _multikey;
    [SerializeField, Space] private string _debugSetFlag;

    [ButtonMethod]
    public void DebugSetFlag()
    {
        SetFlagSimple(_debugSetFlag);
    }

    [ButtonMethod]
    public void ResetAllKeys()
    {
        _saveKeys.ForEach((x) => x.ResetFlags());
    }

    private void Awake()
    {
        Instance = this;
        // Applies the saved state at load, using the awake events.
        UpdateFlagObjects(false);
    }

    public void SetFlag(string key, string flag, bool applyInstantly = false)
    {
        var keyOb = _saveKeys.FirstOrDefault((x) => x.key == key);
        if (keyOb != null)
        {
            keyOb.SetFlag(flag);
            if(applyInstantly)
                UpdateFlagObjects(true);
        }
        else Debug.LogError("No such key defined: " + key);
    }

    void UpdateFlagObjects(bool instantly = false)
    {
        foreach (var key in _saveKeys)
        {
            key.defaultFlag.UpdateObject(key.defaultFlag.IsFlag(key.key, key.defaultFlag.flag), instantly);

            foreach (var flag in key.flags)
            {
                flag.UpdateObject(flag.IsFlag(key.key, key.defaultFlag.flag), instantly);
            }
        }

        if (_multikey != null && _multikey.Length != 0)
        {
            foreach (var mKey in _multikey)
            {
                mKey.UpdateObject(instantly);
            }
        }
    }

    public void SetFlagSimple(string keyflag)
    {
        // Expects "key:flag". For example, "door:open" sets key door to flag open without
        // reapplying objects.
        var split = keyflag.Split(':');
        SetFlag(split[0], split[1]);
    }

    public void SetFlagSimpleInstantly(string keyflag)
    {
        var split = keyflag.Split(':');
        SetFlag(split[0], split[1], true);
    }

    public void ChangeSong(AudioClip clip)
    {
        // Finds the crossfade script through the MainCameraScript above the main camera; if none
        // is found, nothing changes.
        var fadeScript = Camera.main.GetComponentInParent<MainCameraScript>().GetComponentInChildren<BGMCrossFadeScript>();
        if (fadeScript)
            fadeScript.ChangeSong(clip);
    }

    public void ChangeSongInstantly(AudioClip clip)
    {
        BGMCrossFadeScript.Instance.FadeTo(clip);
    }
}
