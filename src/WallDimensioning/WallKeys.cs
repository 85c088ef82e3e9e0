using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;

namespace WallDimensioning;

public static class WallKeys
{
    /// <summary>
    /// Builds "line|id|who", adding "|H&lt;half&gt;" only when half is given, e.g. ("L", 12, "A",
    /// 345) gives "L|12|A|H345".
    /// </summary>
    public static string FormatWallKey(string line, long elementId, string who, long? half)
    {
        string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", line, elementId, who);
        if (half.HasValue)
        {
            key += string.Format(CultureInfo.InvariantCulture, "|H{0}", half.Value);
        }

        return key;
    }

    public static string FormatColumnKey(string line, long elementId, long noon)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|KOLON {2}", line, elementId, noon);
    }

    public static string FormatBeamKey(string line, long elementId, long noon)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|KIRIS {2}", line, elementId, noon);
    }

    public static string FormatCeilingKey(string line, long elementId)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|TAVAN", line, elementId);
    }

    public static string FormatKeyWithInlineBuffer(string line, long elementId, string who, string room)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2} {3}", line, elementId, who, room);
    }

    public static string FormatUncutKey(string line, long elementId, long noon)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|UC {2}", line, elementId, noon);
    }

    /// <summary>
    /// The "DIS-" prefix on the id part marks an outer-face key; readers test for it before parsing
    /// the id as a number.
    /// </summary>
    public static string FormatDistanceKey(string line, long elementId, string who)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|DIS-{1}|{2}", line, elementId, who);
    }

    public static string ReadWallKey(Element elemIleriz)
    {
        return ElementHelpers.GetParameterString(elemIleriz, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
    }

    public static bool HasWallKey(Element elemIleriz)
    {
        return !string.IsNullOrEmpty(ReadWallKey(elemIleriz));
    }

    public static void WriteWallKey(Element elemIleriz, string value)
    {
        ElementHelpers.SetStringParameter(elemIleriz, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, value);
    }

    public static Wall FindWallFromKey(Document document, Element elemIleriz)
    {
        string panoKey = ReadWallKey(elemIleriz);
        if (string.IsNullOrEmpty(panoKey))
        {
            return null;
        }

        string[] parts = panoKey.Split('|');
        string wallIdText = null;
        // Keys carrying a trailing "|H<id>" part from FormatWallKey take the wall id from that
        // part, so a four-part key such as "L|12|A|H345" resolves to element 345.
        if (parts.Length > 3 && parts[3].StartsWith("H", StringComparison.Ordinal))
        {
            wallIdText = parts[3].Substring(1);
        }
        else if (parts.Length > 1 && parts[1].StartsWith("DIS-", StringComparison.Ordinal))
        {
            wallIdText = parts[1].Substring(4);
        }

        // Column, beam, ceiling, uncut and inline-buffer keys match neither shape, so they resolve
        // to no wall.
        if (string.IsNullOrEmpty(wallIdText))
        {
            return null;
        }

        if (!long.TryParse(wallIdText, NumberStyles.Integer, CultureInfo.InvariantCulture, out long wallIdRaw))
        {
            return null;
        }

        try
        {
            // A wrong-typed element or a failing lookup both give null rather than throwing.
            return document.GetElement(ElementHelpers.ToElementId(wallIdRaw)) as Wall;
        }
        catch
        {
            return null;
        }
    }

    public static string GetWallLocationLabel(Document document, Element elemIleriz, string directionPrefix)
    {
        string panoKey = ReadWallKey(elemIleriz);
        // Only keys that start with the given direction prefix are described; any other key gives
        // an empty label.
        if (string.IsNullOrEmpty(panoKey) || !panoKey.StartsWith(directionPrefix, StringComparison.Ordinal))
        {
            return "";
        }

        string[] parts = panoKey.Split('|');
        if (parts.Length < 2)
        {
            return "";
        }

        // The second part holds either the source element id or the outer-face "DIS-" marker.
        string target = parts[1];
        if (target.StartsWith("DIS-", StringComparison.Ordinal))
        {
            return Estimating.LocationLocalizer.ExternalFacadeLabel;
        }

        if (!long.TryParse(target, NumberStyles.Integer, CultureInfo.InvariantCulture, out long sourceIdRaw))
        {
            return "";
        }

        Element sourceElement;
        try
        {
            sourceElement = document.GetElement(ElementHelpers.ToElementId(sourceIdRaw));
        }
        catch
        {
            return "";
        }

        if (sourceElement == null)
        {
            return "";
        }

        string num = ElementHelpers.GetParameterString(sourceElement, BuiltInParameter.ROOM_NUMBER) ?? "";
        string name = ElementHelpers.GetParameterString(sourceElement, BuiltInParameter.ROOM_NAME) ?? "";
        // Trim drops the separating space when the room number or name is missing, so an element
        // without either gives "".
        return (num + " " + name).Trim();
    }

    /// <summary>
    /// Deletes every wall or floor whose key has the prefix and whose second part is in
    /// matchByTarget, or whose third part is in matchByRoom, and returns the count from
    /// DeleteElements.
    /// </summary>
    public static int SelectMatchingElements(Document document, string directionPrefix, ICollection<string> matchByTarget, ICollection<string> matchByRoom = null)
    {
        List<ElementId> list = new List<ElementId>();
        foreach (Element item in EnumeratePanoLines(document))
        {
            string panoKey = ReadWallKey(item);
            if (string.IsNullOrEmpty(panoKey) || !panoKey.StartsWith(directionPrefix, StringComparison.Ordinal))
            {
                continue;
            }

            string[] parts = panoKey.Split('|');
            if (parts.Length > 1 && matchByTarget != null && matchByTarget.Contains(parts[1]))
            {
                list.Add(item.Id);
            }
            else if (matchByRoom != null && parts.Length > 2 && matchByRoom.Contains(parts[2]))
            {
                list.Add(item.Id);
            }
        }

        return ElementHelpers.DeleteElements(document, list);
    }

    public static List<long> CollectIdsByPrefix(Document document, string directionPrefix, string target)
    {
        List<long> list = new List<long>();
        foreach (Element item in EnumeratePanoLines(document))
        {
            string panoKey = ReadWallKey(item);
            if (string.IsNullOrEmpty(panoKey) || !panoKey.StartsWith(directionPrefix, StringComparison.Ordinal))
            {
                continue;
            }

            string[] parts = panoKey.Split('|');
            // Prefix matching here, so a target of "DIS-" collects every outer-face key at once.
            if (parts.Length > 1 && parts[1].StartsWith(target, StringComparison.Ordinal))
            {
                list.Add(ElementHelpers.GetIdValue(item.Id));
            }
        }

        return list;
    }

    /// <summary>
    /// Only walls and floors are scanned, so keys written to other element kinds are never found or
    /// cleared.
    /// </summary>
    internal static IEnumerable<Element> EnumeratePanoLines(Document document)
    {
        foreach (Wall item in ElementHelpers.GetElementsOfType<Wall>(document))
        {
            yield return item;
        }

        foreach (Floor item2 in ElementHelpers.GetElementsOfType<Floor>(document))
        {
            yield return item2;
        }
    }
}
