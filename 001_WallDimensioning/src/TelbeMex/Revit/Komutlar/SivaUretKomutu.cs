using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelbeMex.Core.Yerellestirme;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class SivaUretKomutu : KomutTemeli
{
    /// <summary>
    /// Manual transaction mode, so the command must open and commit its own transactions to write
    /// to the model.
    /// </summary>
    protected override string KomutAdi => Dil.S("Komut_SivaUret");

    /// <summary>
    /// Rooms with zero area are skipped; these are usually unplaced or unenclosed rooms with no
    /// boundary to measure.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<Room> TumOdalar(Document doc) =>
        ElementHelpers.GetElementsByCategory(doc, BuiltInCategory.OST_Rooms)
            .OfType<Room>()
            .Where(r => r.Area > 0);
}
