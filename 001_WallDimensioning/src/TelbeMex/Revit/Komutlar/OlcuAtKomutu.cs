using Autodesk.Revit.Attributes;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class OlcuAtKomutu : KomutTemeli
{
    /// <summary>
    /// Manual transaction mode, so placing anything in the model requires an explicit transaction.
    /// </summary>
    protected override string KomutAdi => Dil.S("Olcu_IslemAdi");
}
