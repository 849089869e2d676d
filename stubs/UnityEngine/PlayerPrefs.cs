// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not available here): kept in memory and persisted as a JSON
// file (path from the PLAYERPREFS_PATH environment variable, default playerprefs.json beside the player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;

        public static bool HasKey(string pKey)
        {
            return Values().ContainsKey(pKey);
        }

        public static int GetInt(string pKey, int pDefaultValue = 0)
        {
            object lValue;
            return Values().TryGetValue(pKey, out lValue) && lValue is int ? (int)lValue : pDefaultValue;
        }

        public static void SetInt(string pKey, int pValue)
        {
            Values()[pKey] = pValue;
        }

        public static string GetString(string pKey, string pDefaultValue = "")
        {
            object lValue;
            return Values().TryGetValue(pKey, out lValue) && lValue is string ? (string)lValue : pDefaultValue;
        }

        public static void SetString(string pKey, string pValue)
        {
            Values()[pKey] = pValue ?? "";
        }

        public static void DeleteKey(string pKey)
        {
            Values().Remove(pKey);
        }

        public static void DeleteAll()
        {
            Values().Clear();
        }

        public static void Save()
        {
            string lPath = Path.GetFullPath(FilePath());
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(lPath));
                File.WriteAllText(lPath + ".tmp", JsonSerializer.Serialize(Values(), new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                File.Move(lPath + ".tmp", lPath, true);
            }
            catch (Exception lException)
            {
                Debug.LogError("PlayerPrefs could not be saved to " + lPath + ": " + lException.Message);
            }
        }

        static void Load()
        {
            sValues = new Dictionary<string, object>();
            string lPath = FilePath();
            if (!File.Exists(lPath))
            {
                return;
            }
            try
            {
                using (JsonDocument lDocument = JsonDocument.Parse(File.ReadAllText(lPath)))
                {
                    foreach (JsonProperty lProperty in lDocument.RootElement.EnumerateObject())
                    {
                        if (lProperty.Value.ValueKind == JsonValueKind.String)
                        {
                            sValues[lProperty.Name] = lProperty.Value.GetString();
                        }
                        else if (lProperty.Value.ValueKind == JsonValueKind.Number && lProperty.Value.TryGetInt32(out int lNumber))
                        {
                            sValues[lProperty.Name] = lNumber;
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                Debug.LogWarning("PlayerPrefs file " + lPath + " could not be read: " + lException.Message);
            }
        }

        static Dictionary<string, object> Values()
        {
            if (sValues == null)
            {
                Load();
            }
            return sValues;
        }

        static string FilePath()
        {
            string lPath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
            return string.IsNullOrEmpty(lPath) ? Path.Combine(AppContext.BaseDirectory, "playerprefs.json") : lPath;
        }
    }
}
