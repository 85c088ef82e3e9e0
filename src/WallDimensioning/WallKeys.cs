/*
 * Builds and parses pipe-separated keys stored in the instance comments parameter of elements,
 * linking each created element back to a source id and, for some key shapes, to a host wall. Every
 * Format method puts a marker in field 0 and an element id in field 1, written as "DIS-" plus the
 * id for exterior keys. The later methods read that same comment, split it on '|', and use field 1
 * and beyond to find a wall, build a room label, delete matching elements or collect ids. Marker
 * matching is an ordinal prefix test, so marker "L" also matches keys that begin "LX|".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;

namespace WallDimensioning;

public static class WallKeys
{
    /// <summary>
    /// Builds "marker|id|source", adding "|H&lt;hostWallId&gt;" only when hostWallId is given, e.g.
    /// ("L", 12, "A", 345) gives "L|12|A|H345".
    /// </summary>
    public static string FormatWallKey(string marker, long elementId, string source, long? hostWallId)
    {
        // Invariant formatting keeps the ids readable by the invariant long.TryParse used in
        // FindWallFromKey and GetWallLocationLabel.
        string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", marker, elementId, source);
        if (hostWallId.HasValue)
        {
            key += string.Format(CultureInfo.InvariantCulture, "|H{0}", hostWallId.Value);
        }

        return key;
    }

    public static string FormatColumnKey(string marker, long elementId, long columnId)
    {
        // ("L", 12, 7) gives "L|12|KOLON 7". Column, beam, ceiling, end-cap and side keys carry a
        // word in field 2, and FindWallFromKey resolves none of them.
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|KOLON {2}", marker, elementId, columnId);
    }

    public static string FormatBeamKey(string marker, long elementId, long beamId)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|KIRIS {2}", marker, elementId, beamId);
    }

    public static string FormatCeilingKey(string marker, long elementId)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|TAVAN", marker, elementId);
    }

    public static string FormatSideKey(string marker, long elementId, string source, string side)
    {
        // Source and side share field 2, joined by a space, e.g. ("L", 12, "A", "SAG") gives
        // "L|12|A SAG".
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2} {3}", marker, elementId, source, side);
    }

    public static string FormatEndCapKey(string marker, long elementId, long hostWallId)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|UC {2}", marker, elementId, hostWallId);
    }

    public static string FormatExteriorKey(string marker, long elementId, string source)
    {
        // ("L", 12, "A") gives "L|DIS-12|A". FindWallFromKey, GetWallLocationLabel and
        // CollectIdsByPrefix look for the "DIS-" form in field 1.
        return string.Format(CultureInfo.InvariantCulture, "{0}|DIS-{1}|{2}", marker, elementId, source);
    }

    public static string ReadWallKey(Element element)
    {
        // Any text stored in the instance comments parameter, including text typed there by hand,
        // is read as a key.
        return ElementHelpers.GetParameterString(element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
    }

    public static bool HasWallKey(Element element)
    {
        return !string.IsNullOrEmpty(ReadWallKey(element));
    }

    public static void WriteWallKey(Element element, string value)
    {
        // Replaces the whole comments value with the key.
        ElementHelpers.SetStringParameter(element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, value);
    }

    public static Wall FindWallFromKey(Document document, Element element)
    {
        string key = ReadWallKey(element);
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        string[] parts = key.Split('|');
        string wallIdText = null;
        // The host form is checked first: "L|12|A|H345" yields 345. Only without it does an
        // exterior key such as "L|DIS-12|A" yield 12.
        if (parts.Length > 3 && parts[3].StartsWith("H", StringComparison.Ordinal))
        {
            wallIdText = parts[3].Substring(1);
        }
        else if (parts.Length > 1 && parts[1].StartsWith("DIS-", StringComparison.Ordinal))
        {
            wallIdText = parts[1].Substring(4);
        }

        // Column, beam, ceiling, end cap and side keys match neither shape, so they resolve
        // to no wall.
        if (string.IsNullOrEmpty(wallIdText))
        {
            return null;
        }

        // Id text that is not numeric gives null instead of an exception.
        if (!long.TryParse(wallIdText, NumberStyles.Integer, CultureInfo.InvariantCulture, out long wallIdRaw))
        {
            return null;
        }

        try
        {
            // The as cast gives null when the id names an element that is not a wall.
            return document.GetElement(ElementHelpers.ToElementId(wallIdRaw)) as Wall;
        }
        catch
        {
            return null;
        }
    }

    public static string GetWallLocationLabel(Document document, Element element, string marker)
    {
        string key = ReadWallKey(element);
        // Only keys that start with the given marker are described; any other key gives
        // an empty label.
        if (string.IsNullOrEmpty(key) || !key.StartsWith(marker, StringComparison.Ordinal))
        {
            return "";
        }

        string[] parts = key.Split('|');
        if (parts.Length < 2)
        {
            return "";
        }

        // Field 1 names the source element, whose room number and name make up the label. An
        // exterior key gets the fixed facade label and no lookup.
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

        // Missing parameters become empty strings, and Trim removes the joining space, so a source
        // with only a number 101 gives "101".
        string number = ElementHelpers.GetParameterString(sourceElement, BuiltInParameter.ROOM_NUMBER) ?? "";
        string name = ElementHelpers.GetParameterString(sourceElement, BuiltInParameter.ROOM_NAME) ?? "";
        return (number + " " + name).Trim();
    }

    /// <summary>
    /// Collects walls and floors whose key starts with the marker and whose field 1 exactly matches
    /// an entry in matchByTarget, or whose field 2 matches an entry in matchByRoom. It returns
    /// whatever ElementHelpers.DeleteElements returns for those ids.
    /// </summary>
    public static int DeleteMatchingElements(Document document, string marker, ICollection<string> matchByTarget, ICollection<string> matchByRoom = null)
    {
        List<ElementId> ids = new List<ElementId>();
        foreach (Element element in EnumerateWallsAndFloors(document))
        {
            string key = ReadWallKey(element);
            if (string.IsNullOrEmpty(key) || !key.StartsWith(marker, StringComparison.Ordinal))
            {
                continue;
            }

            string[] parts = key.Split('|');
            // The target test runs first and the room test only when it misses, so each element is
            // added at most once. Either collection may be null, which skips that test.
            if (parts.Length > 1 && matchByTarget != null && matchByTarget.Contains(parts[1]))
            {
                ids.Add(element.Id);
            }
            else if (matchByRoom != null && parts.Length > 2 && matchByRoom.Contains(parts[2]))
            {
                ids.Add(element.Id);
            }
        }

        return ElementHelpers.DeleteElements(document, ids);
    }

    public static List<long> CollectIdsByPrefix(Document document, string marker, string target)
    {
        List<long> ids = new List<long>();
        foreach (Element element in EnumerateWallsAndFloors(document))
        {
            string key = ReadWallKey(element);
            if (string.IsNullOrEmpty(key) || !key.StartsWith(marker, StringComparison.Ordinal))
            {
                continue;
            }

            string[] parts = key.Split('|');
            // Field 1 is compared as a prefix, so target "DIS-" takes every exterior key under the
            // marker, and target "12" also matches "120". The ids returned are those of the
            // elements carrying the keys.
            if (parts.Length > 1 && parts[1].StartsWith(target, StringComparison.Ordinal))
            {
                ids.Add(ElementHelpers.GetIdValue(element.Id));
            }
        }

        return ids;
    }

    /// <summary>
    /// Yields walls first, then floors, lazily. Keys on elements of any other class are never seen
    /// by the delete or collect scans.
    /// </summary>
    internal static IEnumerable<Element> EnumerateWallsAndFloors(Document document)
    {
        foreach (Wall wall in ElementHelpers.GetElementsOfType<Wall>(document))
        {
            yield return wall;
        }

        foreach (Floor floor in ElementHelpers.GetElementsOfType<Floor>(document))
        {
            yield return floor;
        }
    }
}
