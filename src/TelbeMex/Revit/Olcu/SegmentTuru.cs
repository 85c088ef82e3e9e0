/*
 * Declares three enums: SegmentTuru with the fixed values 0 and 1, plus EgriBaglam and
 * DuvarDurumu.
 */
namespace TelbeMex.Revit.Olcu
{
    public enum SegmentTuru
    {
        Duvar = 0,
        Kolon = 1,
    }
}

namespace TelbeMex.Revit.Siva
{
    public enum EgriBaglam { OdaSiniri, DisDuvar, Kiris }

    public enum DuvarDurumu { Dis, Ic, Serbest }
}
