/*
 * Reports whether an element carries a wall key, by delegating to WallKeys; the document and
 * settings arguments are not used.
 */
using Autodesk.Revit.DB;
using TelbeMex.Core.Config;

namespace WallDimensioning;

public static class ElementFilters
{
    private static bool IsKeyedElement(Document doc, Element element, SivaAyarlari ayarlar)
    {
        return WallKeys.HasWallKey(element);
    }
}
