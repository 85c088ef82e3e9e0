/*
 * Revit external command that only opens the settings window; it is not derived from KomutTemeli,
 * so no open-document or licence check runs first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelbeMex.UI;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class AyarlarKomutu : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        AyarlarPenceresi.Goster();
        return Result.Succeeded;
    }
}
