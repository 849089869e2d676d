// Stand-in for Unity's UnityEngine.Application, SystemInfo, AndroidJavaClass/AndroidJavaObject and WWW (engine and
// phone not available here): opening a URL or starting an Android intent prints what the phone would do.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine
{
    public static class Application
    {
        public static string identifier
        {
            get { return "de.cynera.buymore"; }
        }

        public static void OpenURL(string pUrl)
        {
            Console.WriteLine("OpenURL: " + pUrl);
        }

        /// <summary>
        /// Quit sends OnApplicationQuit at once and stops Host.Run, but no OnDisable or OnDestroy
        /// follow, unlike Unity, which tears down every object after it.
        /// </summary>
        public static void Quit()
        {
            if (Host.quitRequested)
            {
                return;
            }
            Host.SendQuit();
            PlayerPrefs.Save();
            Host.quitRequested = true;
        }
    }

    public static class SystemInfo
    {
        const string DeviceKey = "UnityEngine.SystemInfo.deviceUniqueIdentifier";

        public static string deviceUniqueIdentifier
        {
            get
            {
                // The id is a random GUID kept in PlayerPrefs, so deleting that key changes it,
                // unlike Unity's id from the device.
                if (!PlayerPrefs.HasKey(DeviceKey))
                {
                    PlayerPrefs.SetString(DeviceKey, Guid.NewGuid().ToString("N"));
                }
                return PlayerPrefs.GetString(DeviceKey);
            }
        }

        public static string deviceModel
        {
            get { return "Stand-in Phone"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 10 / API-29"; }
        }
    }

    public class AndroidJavaObject
    {
        readonly string mClassName;
        readonly List<string> mParts = new List<string>();

        public AndroidJavaObject(string pClassName, params object[] pArgs)
        {
            mClassName = pClassName;
        }

        public void Call(string pMethodName, params object[] pArgs)
        {
            if (pMethodName == "startActivity" && pArgs.Length > 0)
            {
                Console.WriteLine("Intent: " + string.Join(" ", ((AndroidJavaObject)pArgs[0]).mParts));
            }
        }

        public T Call<T>(string pMethodName, params object[] pArgs)
        {
            if (pMethodName == "setAction")
            {
                mParts.Insert(0, Convert.ToString(pArgs[0]));
            }
            else if (pMethodName == "setType")
            {
                mParts.Add("type=" + pArgs[0]);
            }
            else if (pMethodName == "putExtra")
            {
                mParts.Add(Convert.ToString(pArgs[0]).Replace("EXTRA_", "").ToLowerInvariant() + "=" + pArgs[1]);
            }
            return this is T lThis ? lThis : default(T);
        }

        public T GetStatic<T>(string pFieldName)
        {
            // A string field gives its own name, not its Java value.
            object lValue = typeof(T) == typeof(string) ? pFieldName : new AndroidJavaObject(mClassName + "." + pFieldName);
            return lValue is T lResult ? lResult : default(T);
        }

        public T CallStatic<T>(string pMethodName, params object[] pArgs)
        {
            AndroidJavaObject lResult = new AndroidJavaObject(mClassName);
            if (pMethodName == "createChooser" && pArgs.Length > 1)
            {
                lResult.mParts.AddRange(((AndroidJavaObject)pArgs[0]).mParts);
                lResult.mParts.Add("chooser=" + pArgs[1]);
            }
            return lResult is T lTyped ? lTyped : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string pClassName) : base(pClassName)
        {
        }
    }

    public sealed class WWW
    {
        public static string EscapeURL(string pText)
        {
            return WebUtility.UrlEncode(pText);
        }
    }
}
