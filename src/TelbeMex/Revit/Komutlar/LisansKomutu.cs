/*
 * Revit external command that only opens the licence window; it is not derived from KomutTemeli,
 * so no open-document or licence check runs first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelbeMex.UI;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class LisansKomutu : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        LisansPenceresi.Goster();
        return Result.Succeeded;
    }
}
