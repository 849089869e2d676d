/*
 * Static helpers for the game's UI and save data. They convert between a product ID and its
 * segment and position, with four products per segment and IDs counted from 1, toggle visibility
 * for lists of UI items, and look up key/value pairs in the save game's entry list. They also
 * format durations as text and split comma-separated strings.
 */
using System.Linq;
using UnityEngine;

public static class ToolCollection
{
    public static int GetProductIndexByID(int pSegment, int pID)
    {
        // Inverse of GetProductIDbyIndex: for segment 1 and ID 7, 7 - 4 = 3, so the index is 2.
        int tCorBundle = pID - (pSegment * 4);
        return tCorBundle - 1;
    }

    public static int GetProductSegmentByID(int pID)
    {
        // IDs 1..4 give segment 0 and IDs 5..8 give segment 1; ID 7 gives floor(6 / 4) = 1.
        return Mathf.FloorToInt((float)(pID - 1) / 4f);
    }

    public static int GetProductIDbyIndex(int pSegment, int pIndex)
    {
        return (pSegment * 4) + pIndex + 1;
    }

    public static void SetCombosVisible(this PopUpProduct.SegmentItemStruct pSegment, bool pVisible)
    {
        for (int i = 0; i < pSegment.productItems.Count; i++)
        {
            for (int j = 0; j < pSegment.productItems[i].comboItems.Count; j++)
            {
                pSegment.productItems[i].comboItems[j].gameObject.SetActive(pVisible);
            }
        }
    }

    public static void SetComboVisible(this System.Collections.Generic.List<ComboItem> pComboItems, bool pVisible)
    {
        for (int i = 0; i < pComboItems.Count; i++)
        {
            pComboItems[i].gameObject.SetActive(pVisible);
        }
    }

    public static void SetComboHeadVisible(this System.Collections.Generic.List<ComboHeadLineItem> pComboItems, bool pVisible)
    {
        for (int i = 0; i < pComboItems.Count; i++)
        {
            pComboItems[i].gameObject.SetActive(pVisible);
        }
    }
    
    public static void SetProductVisible(this System.Collections.Generic.List<PopUpProduct.ProductItemStruct> pComboItems, bool pVisible)
    {
        for (int i = 0; i < pComboItems.Count; i++)
        {
            pComboItems[i].productItem.gameObject.SetActive(pVisible);
        }
    }

    public static void SetTransformVisible(this System.Collections.Generic.List<Transform> pComboItems, bool pVisible)
    {
        for (int i = 0; i < pComboItems.Count; i++)
        {
            pComboItems[i].gameObject.SetActive(pVisible);
        }
    }

    /// <summary>
    /// Appends without checking for an existing key, so the same key can hold several entries.
    /// </summary>
    public static void Add(this System.Collections.Generic.List<SaveGameManager.Mall.PseudoDictionaryEntry> dict, int pKey, int pValue)
    {
        SaveGameManager.Mall.PseudoDictionaryEntry rEntry = new SaveGameManager.Mall.PseudoDictionaryEntry();

        rEntry.key = pKey;
        rEntry.value = pValue;

        dict.Add(rEntry);
    }

    public static bool ContainsKeyValue(this System.Collections.Generic.List<SaveGameManager.Mall.PseudoDictionaryEntry> dict, int pKey, int pValue)
    {
        for (int i = 0; i < dict.Count; i++)
        {
            if (dict[i].key == pKey)
            {
                if(dict[i].value == pValue)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes every entry that matches both key and value; stepping i back after RemoveAt
    /// re-checks the element that shifted into the freed slot, which would otherwise be skipped.
    /// </summary>
    public static void RemoveKeyValue(this System.Collections.Generic.List<SaveGameManager.Mall.PseudoDictionaryEntry> dict, int pKey, int pValue)
    {
        for (int i = 0; i < dict.Count; i++)
        {
            if (dict[i].key == pKey)
            {
                if (dict[i].value == pValue)
                {
                    dict.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Steps are hundredths of a second. 372550 steps give 1 hour (360000), 2 minutes (12000), 5
    /// seconds (500) and 50 left over, so the result is 01:02:05:50h. Hours and minutes are left
    /// out when zero, and the unit names the largest part shown, so 150 steps give 01:50s.
    /// </summary>
    public static string StepsToTime(int pSteps, bool pIncludeUnit = true)
    {
        int tHours = Mathf.FloorToInt((float)pSteps / (60f * 60f * 100f));

        pSteps -= tHours * 100 * 60 * 60;

        int tMinutes = Mathf.FloorToInt((float)pSteps / (60f * 100f));

        pSteps -= tMinutes * 100 * 60;

        int tSeconds = Mathf.FloorToInt((float)pSteps / 100f);

        pSteps -= tSeconds * 100;

        string rOut = string.Empty;
        
        if (tHours > 0)
        {
            rOut += string.Format("{0:D2}:", tHours);
        }

        if (tHours > 0 || tMinutes > 0)
        {
            rOut += string.Format("{0:D2}:", tMinutes);
        }

        rOut += string.Format("{0:D2}:", tSeconds);
        rOut += string.Format("{0:D2}", pSteps);

        if (pIncludeUnit)
        {
            if (tHours > 0)
            {
                rOut += "h";
            }
            else if (tMinutes > 0)
            {
                rOut += "m";
            }
            else
            {
                rOut += "s";
            }
        }

        return rOut;
    }

    /// <summary>
    /// Zero parts are left out; the magnitude test uses Duration, while the printed numbers come
    /// from the span itself. One day and five minutes gives 1d 5m once the trailing space is cut,
    /// and a span with no nonzero part shown, such as 30 seconds with pSeconds false, returns 0
    /// seconds.
    /// </summary>
    public static string ToReadableString(this System.TimeSpan pSpan, bool pSeconds = true)
    {
        string rOut = string.Empty;

        if (pSeconds)
        {
            rOut = string.Format("{0}{1}{2}{3}",
                pSpan.Duration().Days > 0 ? string.Format("{0:0}d ", pSpan.Days) : string.Empty,
                pSpan.Duration().Hours > 0 ? string.Format("{0:0}h ", pSpan.Hours) : string.Empty,
                pSpan.Duration().Minutes > 0 ? string.Format("{0:0}m ", pSpan.Minutes) : string.Empty,
                pSpan.Duration().Seconds > 0 ? string.Format("{0:0}s", pSpan.Seconds) : string.Empty);
        }

        else
        {
            rOut = string.Format("{0}{1}{2}",
                pSpan.Duration().Days > 0 ? string.Format("{0:0}d ", pSpan.Days) : string.Empty,
                pSpan.Duration().Hours > 0 ? string.Format("{0:0}h ", pSpan.Hours) : string.Empty,
                pSpan.Duration().Minutes > 0 ? string.Format("{0:0}m ", pSpan.Minutes) : string.Empty);
        }


        if (rOut.EndsWith(" "))
        {
            rOut = rOut.Substring(0, rOut.Length - 1);
        }

        if (string.IsNullOrEmpty(rOut))
        {
            rOut = "0 seconds";
        }

        return rOut;
    }

    public static string RemoveWhitespace(this string input)
    {
        return new string(input.ToCharArray()
            .Where(c => !System.Char.IsWhiteSpace(c))
            .ToArray());
    }

    public static string[] ConvertStringToArray(this string input)
    {
        string[] words = input.Split(',');

        return words;
    }

    /// <summary>
    /// int.Parse throws FormatException for any piece that isn't an integer, including an empty
    /// input or a trailing comma; spaces around a number are accepted.
    /// </summary>
    public static int[] ConvertStringToIntArray(this string input)
    {
        var stringArray = input.Split(',');
        return stringArray.Select(int.Parse).ToArray();
    }
}
