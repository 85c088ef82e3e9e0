using Autodesk.Revit.Attributes;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public partial class SivaMetrajKomutu : KomutTemeli
{
    /// <summary>
    /// The name is looked up through Dil at each read, so it follows the current language setting.
    /// </summary>
    protected override string KomutAdi => Dil.S("Metraj_KomutAdi");
}
