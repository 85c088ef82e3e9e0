using Autodesk.Revit.Attributes;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class DisSivaKomutu : KomutTemeli
{
    /// <summary>
    /// Manual transaction mode, so any model change needs an explicitly started transaction.
    /// </summary>
    protected override string KomutAdi => Dil.S("Komut_DisSiva");
}
