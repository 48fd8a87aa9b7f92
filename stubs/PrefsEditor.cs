// Small replacement for PrefsEditor's SecurePlayerPrefs: the values are kept through PlayerPrefs, not encrypted.
using UnityEngine;

namespace PrefsEditor
{
    public static class SecurePlayerPrefs
    {
        public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static void Save() => PlayerPrefs.Save();

        public static Vector3? GetVector3(string key, Vector3 defaultValue) =>
            new Vector3(PlayerPrefs.GetFloat(key + ".x", defaultValue.x), PlayerPrefs.GetFloat(key + ".y", defaultValue.y), PlayerPrefs.GetFloat(key + ".z", defaultValue.z));

        public static void SetVector3(string key, Vector3 value)
        {
            PlayerPrefs.SetFloat(key + ".x", value.x);
            PlayerPrefs.SetFloat(key + ".y", value.y);
            PlayerPrefs.SetFloat(key + ".z", value.z);
        }
    }
}
