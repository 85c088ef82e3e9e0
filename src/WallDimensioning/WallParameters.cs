/*
 * Copies and adjusts walls' vertical constraints through Revit built-in parameters.
 * CopyWallParameters takes a base level and offset from a source wall or family instance, plus
 * either a top level with offset or an unconnected height. TrySetWallHeight only lowers an
 * existing wall's top to a given elevation. CopyWallParameters, TrySetWallHeight and
 * DisallowEndJoins swallow exceptions, the first two then reporting false.
 */
using Autodesk.Revit.DB;

namespace WallDimensioning;

public static class WallParameters
{
    private const BuiltInParameter WallOffsetParameter = (BuiltInParameter)(-1001007);

    /// <summary>
    /// For a wall source it returns true even when the base level is skipped. For a family instance
    /// it returns true only when a top level was copied, so a base-only copy still reports false.
    /// Values already written before an exception stay written.
    /// </summary>
    public static bool CopyWallParameters(Wall wall, Element source)
    {
        ElementId invalidElementId = ElementId.InvalidElementId;
        try
        {
            Wall sourceWall = source as Wall;
            if (sourceWall != null)
            {
                Parameter baseParameter = sourceWall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                if (baseParameter != null && baseParameter.AsElementId() != invalidElementId)
                {
                    ElementHelpers.SetElementIdParameter(wall, BuiltInParameter.WALL_BASE_CONSTRAINT, baseParameter.AsElementId());
                }
                ElementHelpers.SetDoubleParameter(wall, BuiltInParameter.WALL_BASE_OFFSET, ElementHelpers.GetParameterDouble(sourceWall, BuiltInParameter.WALL_BASE_OFFSET));
                // A source without a top level is height-driven, so its unconnected height is
                // copied instead of a top offset.
                Parameter topParameter = sourceWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                if (topParameter != null && topParameter.AsElementId() != invalidElementId)
                {
                    ElementHelpers.SetElementIdParameter(wall, BuiltInParameter.WALL_HEIGHT_TYPE, topParameter.AsElementId());
                    ElementHelpers.SetDoubleParameter(wall, BuiltInParameter.WALL_TOP_OFFSET, ElementHelpers.GetParameterDouble(sourceWall, BuiltInParameter.WALL_TOP_OFFSET));
                }
                else
                {
                    ElementHelpers.SetDoubleParameter(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM, ElementHelpers.GetParameterDouble(sourceWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM));
                }
                return true;
            }
            FamilyInstance familyInstance = source as FamilyInstance;
            if (familyInstance != null)
            {
                Parameter baseLevelParameter = familyInstance.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Parameter topLevelParameter = familyInstance.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                if (baseLevelParameter != null && baseLevelParameter.AsElementId() != invalidElementId)
                {
                    ElementHelpers.SetElementIdParameter(wall, BuiltInParameter.WALL_BASE_CONSTRAINT, baseLevelParameter.AsElementId());
                    ElementHelpers.SetDoubleParameter(wall, BuiltInParameter.WALL_BASE_OFFSET, ElementHelpers.GetParameterDouble(familyInstance, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM));
                }
                if (topLevelParameter != null && topLevelParameter.AsElementId() != invalidElementId)
                {
                    ElementHelpers.SetElementIdParameter(wall, BuiltInParameter.WALL_HEIGHT_TYPE, topLevelParameter.AsElementId());
                    ElementHelpers.SetDoubleParameter(wall, BuiltInParameter.WALL_TOP_OFFSET, ElementHelpers.GetParameterDouble(familyInstance, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM));
                    return true;
                }
            }
        }
        catch
        {
        }
        return false;
    }

    /// <summary>
    /// Returns false without changes when there is no base level, when the current top is not more
    /// than 0.5 cm above topZ, when the new height would be under 1 cm, or when the needed
    /// parameter is missing or read-only. Example: level 0, base offset 0, unconnected height 10
    /// and topZ 8 give a height of 8.
    /// </summary>
    public static bool TrySetWallHeight(Document document, Wall wall, double topZ)
    {
        try
        {
            Parameter baseParameter = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
            Level baseLevel = (baseParameter == null) ? null : (document.GetElement(baseParameter.AsElementId()) as Level);
            if (baseLevel == null)
            {
                return false;
            }
            double baseZ = GeometryUtils.GetLevelElevation(baseLevel) + ElementHelpers.GetParameterDouble(wall, BuiltInParameter.WALL_BASE_OFFSET);
            Parameter topParameter = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            Level topLevel = null;
            if (topParameter != null && topParameter.AsElementId() != ElementId.InvalidElementId)
            {
                topLevel = (document.GetElement(topParameter.AsElementId()) as Level);
            }
            // The current top is the top level plus top offset, or, without a top level, the base
            // plus the unconnected height.
            double currentTop = (topLevel != null) ? (GeometryUtils.GetLevelElevation(topLevel) + ElementHelpers.GetParameterDouble(wall, BuiltInParameter.WALL_TOP_OFFSET)) : (baseZ + ElementHelpers.GetParameterDouble(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM));
            if (currentTop <= topZ + UnitConverter.FromCentimeters(0.5))
            {
                return false;
            }
            double newHeight = topZ - baseZ;
            if (newHeight < UnitConverter.FromCentimeters(1.0))
            {
                return false;
            }
            if (topLevel != null)
            {
                Parameter topOffsetParameter = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                if (topOffsetParameter == null || ((APIObject)topOffsetParameter).IsReadOnly)
                {
                    return false;
                }
                // A wall with a top level keeps that level; only the offset moves, so the top
                // lands at topZ.
                topOffsetParameter.Set(topZ - GeometryUtils.GetLevelElevation(topLevel));
            }
            else
            {
                Parameter heightParameter = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                if (heightParameter == null || ((APIObject)heightParameter).IsReadOnly)
                {
                    return false;
                }
                heightParameter.Set(topZ - baseZ);
            }
            return true;
        }
        catch
        {
        }
        return false;
    }

    /// <summary>
    /// Writes the integer 0 to the parameter held in WallOffsetParameter; CreateWall calls this
    /// right after creating each wall.
    /// </summary>
    public static void ClearWallOffset(Wall wall)
    {
        ElementHelpers.SetIntParameter(wall, WallOffsetParameter, 0);
    }

    public static void DisallowEndJoins(Wall wall)
    {
        // Each end, 0 and 1, gets its own try, so a failure at one end still lets the other be
        // set.
        for (int i = 0; i < 2; i++)
        {
            try
            {
                WallUtils.DisallowWallJoinAtEnd(wall, i);
            }
            catch
            {
            }
        }
    }
}
