using Autodesk.Revit.Attributes;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class MetrajTabloKomutu : KomutTemeli
{
    /// <summary>
    /// Manual transaction mode; writes require the command to start its own transaction.
    /// </summary>
    protected override string KomutAdi => Dil.S("Metraj_TabloKomutAdi");
}
