// Stand-in for Unity's UnityEngine.JsonUtility (engine not available here): (de)serialises [Serializable] classes and
// structs by Unity's field rules (public or [SerializeField] fields, lists, arrays, nested [Serializable] types).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object pObject)
        {
            if (pObject == null)
            {
                return "";
            }
            using (MemoryStream lStream = new MemoryStream())
            {
                using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(lWriter, pObject, pObject.GetType(), 0);
                }
                return Encoding.UTF8.GetString(lStream.ToArray());
            }
        }

        public static T FromJson<T>(string pJson)
        {
            if (string.IsNullOrEmpty(pJson))
            {
                return default(T);
            }
            try
            {
                using (JsonDocument lDocument = JsonDocument.Parse(pJson))
                {
                    if (lDocument.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    return (T)Read(lDocument.RootElement, typeof(T), null, 0);
                }
            }
            catch (JsonException lException)
            {
                throw new ArgumentException("JSON parse error: " + lException.Message);
            }
        }

        static void Write(Utf8JsonWriter pWriter, object pValue, Type pType, int pDepth)
        {
            if (pType == typeof(string))
            {
                pWriter.WriteStringValue((string)pValue ?? "");
            }
            else if (pType == typeof(bool))
            {
                pWriter.WriteBooleanValue((bool)pValue);
            }
            else if (pType.IsEnum || pType == typeof(char))
            {
                pWriter.WriteNumberValue(Convert.ToInt64(pValue));
            }
            else if (pType == typeof(float))
            {
                pWriter.WriteNumberValue((float)pValue);
            }
            else if (pType == typeof(double))
            {
                pWriter.WriteNumberValue((double)pValue);
            }
            else if (pType == typeof(ulong))
            {
                pWriter.WriteNumberValue((ulong)pValue);
            }
            else if (pType.IsPrimitive)
            {
                pWriter.WriteNumberValue(Convert.ToInt64(pValue));
            }
            else if (typeof(Object).IsAssignableFrom(pType))
            {
                pWriter.WriteStartObject();
                // Unity writes the object's instance ID here. This stub writes GetHashCode
                // instead, which the stub's Object takes from the runtime identity hash, so the
                // number matches no instance ID. A null reference writes 0.
                pWriter.WriteNumber("instanceID", pValue == null ? 0 : pValue.GetHashCode());
                pWriter.WriteEndObject();
            }
            else if (Serial.Element(pType) != null)
            {
                pWriter.WriteStartArray();
                if (pValue != null)
                {
                    foreach (object lItem in (IList)pValue)
                    {
                        Write(pWriter, lItem, Serial.Element(pType), pDepth + 1);
                    }
                }
                pWriter.WriteEndArray();
            }
            else
            {
                pWriter.WriteStartObject();
                if (pDepth <= 7)
                {
                    pValue = pValue ?? Serial.New(pType);
                    foreach (FieldInfo lField in Serial.Fields(pValue.GetType()))
                    {
                        pWriter.WritePropertyName(lField.Name);
                        Write(pWriter, lField.GetValue(pValue), lField.FieldType, pDepth + 1);
                    }
                }
                pWriter.WriteEndObject();
            }
        }

        static object Read(JsonElement pElement, Type pType, object pCurrent, int pDepth)
        {
            switch (pElement.ValueKind)
            {
                case JsonValueKind.String:
                    if (pType == typeof(string))
                    {
                        return pElement.GetString();
                    }
                    return pType.IsEnum ? Enum.Parse(pType, pElement.GetString()) : pCurrent;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return pType == typeof(bool) ? pElement.GetBoolean() : pCurrent;
                case JsonValueKind.Number:
                    if (pType.IsEnum)
                    {
                        return Enum.ToObject(pType, pElement.GetInt64());
                    }
                    if (pType == typeof(string) || !pType.IsPrimitive || pType == typeof(bool))
                    {
                        return pCurrent;
                    }
                    return pType == typeof(float) || pType == typeof(double)
                        ? Convert.ChangeType(pElement.GetDouble(), pType)
                        : Convert.ChangeType(pElement.TryGetInt64(out long lWhole) ? lWhole : (long)pElement.GetDouble(), pType);
                case JsonValueKind.Array:
                    Type lElement = Serial.Element(pType);
                    if (lElement == null)
                    {
                        return pCurrent;
                    }
                    int lCount = pElement.GetArrayLength();
                    IList lList = pType.IsArray ? Array.CreateInstance(lElement, lCount) : (IList)Activator.CreateInstance(pType);
                    int i = 0;
                    foreach (JsonElement lItem in pElement.EnumerateArray())
                    {
                        object lValue = Read(lItem, lElement, lElement.IsValueType ? Activator.CreateInstance(lElement) : null, pDepth + 1);
                        if (pType.IsArray)
                        {
                            lList[i++] = lValue;
                        }
                        else
                        {
                            lList.Add(lValue);
                        }
                    }
                    return lList;
                case JsonValueKind.Object:
                    // A UnityEngine.Object target type gets back the current value. So FromJson<T>
                    // for such a T returns null in this stub, whereas Unity throws an
                    // ArgumentException because it cannot deserialise into new instances of those
                    // types.
                    if (typeof(Object).IsAssignableFrom(pType) || pType.IsPrimitive || pType == typeof(string) || Serial.Element(pType) != null || pDepth > 7)
                    {
                        return pCurrent;
                    }
                    object lTarget = pCurrent ?? Serial.New(pType);
                    foreach (FieldInfo lField in Serial.Fields(lTarget.GetType()))
                    {
                        JsonElement lValue;
                        if (pElement.TryGetProperty(lField.Name, out lValue))
                        {
                            lField.SetValue(lTarget, Read(lValue, lField.FieldType, lField.GetValue(lTarget), pDepth + 1));
                        }
                    }
                    return lTarget;
                default:
                    return pCurrent;
            }
        }
    }
}
