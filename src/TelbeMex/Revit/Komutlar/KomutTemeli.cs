using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Estimating;
using TelbeMex.Core;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing;
using TelbeMex.Licensing.Yerel;
using TelbeMex.UI;

namespace TelbeMex.Revit.Komutlar;

/// <summary>
/// Tüm SIVA komutlarının ortak gövdesi.
/// Her komut yalnız <see cref="KomutAdi"/> ve <see cref="Yurut(ExternalCommandData,
/// UIDocument, Core.Config.SivaAyarlari)"/> sağlar.
/// </summary>
public abstract partial class KomutTemeli : IExternalCommand
{
    protected abstract string KomutAdi { get; }

    protected abstract Result Yurut(ExternalCommandData veri, UIDocument uidoc, Core.Config.SivaAyarlari cfg);

    /// <summary>
    /// Açık belge ve lisans kapısı geçilirse ayarlar okunur, günlüğe başlık yazılır ve komut yürütülür.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        UIDocument uidoc = commandData.Application.ActiveUIDocument;
        if (uidoc?.Document == null)
        {
            Mesaj.Hata(Dil.S("Hata_AcikProjeYok"));
            return Result.Cancelled;
        }
        // A command runs only with a usable licence; offline grace and trial run with a warning.
        var lisans = FeatureGate.KomutIzni();
        if (!lisans.IsUsable)
        {
            Mesaj.Uyari(Dil.F("Lisans_KapiMesaji", lisans.Message));
            return Result.Cancelled;
        }
        if (lisans.Status != LicenseStatus.Gecerli)
            Mesaj.Uyari(Dil.F("Lisans_KapiUyarisi", lisans.Message));
        try
        {
            var cfg = SettingsStore.Load();
            Logger.WriteHeader(KomutAdi, typeof(KomutTemeli).Assembly.GetName().Version.ToString(), commandData.Application.Application.VersionNumber);
            return Yurut(commandData, uidoc, cfg);
        }
        catch (System.Exception ex)
        {
            Logger.WriteError(KomutAdi, ex);
            message = KisaHata(ex);
            Mesaj.Hata(Dil.F("Hata_KomutTamamlanamadi", KomutAdi, KisaHata(ex)));
            return Result.Failed;
        }
    }

    private static string KisaHata(System.Exception ex)
    {
        // A null exception or a null message falls back to the localized "unknown error" text.
        string mesaj = ex?.Message ?? Dil.S("Hata_Bilinmeyen");
        // Messages are cut to 300 characters plus an ellipsis, so a 500-character message shows
        // its first 300 characters followed by "…".
        return mesaj.Length <= 300 ? mesaj : mesaj.Substring(0, 300) + "…";
    }

    /// <summary>Seçili elementler.</summary>
    protected static System.Collections.Generic.List<Element> Secim(UIDocument uidoc)
    {
        var doc = uidoc.Document;
        // Ids whose element no longer resolves are dropped, so the list can be shorter than the
        // selection and can also be empty.
        return uidoc.Selection.GetElementIds().Select(id => doc.GetElement(id)).Where(e => e != null).ToList();
    }
}
