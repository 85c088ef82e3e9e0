/*
 * Turns the plaster take-off from SivaMetrajKomutu.Metraj into a Revit schedule. Yurut asks which
 * sheet to use only when sheets exist and the schedule is not on any sheet yet. MetrajTablosu then
 * works inside one transaction. It binds the shared parameters if any are missing and writes each
 * estimate row's values onto its plaster element. It removes views that block the schedule name,
 * creates or refreshes the schedule named MetrajTabloAdi, and places it on the chosen sheet. The
 * pos summary table is added after the transaction, using the estimate's zones.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.UI;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class MetrajTabloKomutu : KomutTemeli
{
    protected override string KomutAdi => Dil.S("Metraj_TabloKomutAdi");

    /// <summary>Metraj (SivaMetrajKomutu ile aynı), tablo hiçbir paftada değilse pafta sorusu, tablo işi, sonuç penceresi.</summary>
    protected override Result Yurut(ExternalCommandData veri, UIDocument uidoc, SivaAyarlari cfg)
    {
        Document doc = uidoc.Document;
        // Metraj also sets Dil.CsvDili from the user's CSV preference as a side effect; only its
        // Estimate is used here.
        Estimate tahmin = SivaMetrajKomutu.Metraj(doc, cfg).Tahmin;
        // An empty estimate stops here, before any dialog or transaction.
        if (tahmin.Rooms.Count == 0)
        {
            Mesaj.Bilgi(Dil.S("Metraj_SivaYok"));
            return Result.Cancelled;
        }
        ViewSheet pafta = null;
        ViewSchedule mevcut = ScheduleHelpers.FindScheduleByName(doc, cfg.MetrajTabloAdi);
        List<ViewSheet> paftalar = ElementHelpers.GetElementsOfType<ViewSheet>(doc).ToList();
        // An already placed schedule is never moved, so the sheet question is skipped for it.
        if (paftalar.Count > 0 && (mevcut == null || ScheduleHelpers.GetSheetsForSchedule(doc, mevcut).Count == 0))
        {
            // Option 0 means "do not place", so sheet k is option k+1; for example, choosing 2
            // picks paftalar[1].
            int? secim = SecimPenceresi.Goster(Dil.S("Metraj_PaftaSecimi"), new[] { Dil.S("Metraj_PaftayaKoyma") }.Concat(paftalar.Select(PaftaAdi)).ToList());
            // Closing the dialog cancels before anything is written to the model.
            if (secim == null)
            {
                return Result.Cancelled;
            }
            pafta = secim.Value == 0 ? null : paftalar[secim.Value - 1];
        }
        SonucPenceresi.Goster(MetrajTablosu(doc, cfg, tahmin, pafta));
        return Result.Succeeded;
    }

    private static string PaftaAdi(ViewSheet pafta) => Dil.F("Metraj_Pafta", pafta.SheetNumber, ElementHelpers.GetName(pafta));

    /// <summary>
    /// Pencereler arasındaki iş, tek işlemde: eksikse paylaşılan parametreler bağlanır; metrajın her satırı kendi sıva
    /// elemanına SVT_ parametreleri olarak yazılır (alanlar iç birime çevrilerek); adı tutan lejant/çizim görünümleri
    /// silinir; tablo kurulur veya yenilenir; pafta verildiyse tablo ona konur; ardından rapor.
    /// </summary>
    internal ReportBuilder MetrajTablosu(Document doc, SivaAyarlari cfg, Estimate tahmin, ViewSheet pafta)
    {
        var rapor = new ReportBuilder { Title = Dil.S("Metraj_TabloRaporBasligi") };
        using (var islem = new TransactionScope(doc, KomutAdi))
        {
            // Binding runs only when at least one spec name is unbound; the report then gives the
            // parameter file path.
            if (!SharedParameters.HasAllParameters(doc))
            {
                SharedParameters.BindParameters(doc).ForEach(u => rapor.AddWarning(u));
                rapor.AddLine(Dil.S("Metraj_PaylasilanParametre"), SharedParameters.GetParameterFilePath());
            }
            int yazilan = 0;
            foreach (RoomRecord satir in tahmin.Rooms)
            {
                // The row's Id is turned back into an ElementId to find the plaster element that
                // receives the values.
                Element e = doc.GetElement(ElementHelpers.ToElementId(satir.Id));
                string tip = ElementHelpers.GetTypeName(doc, e);
                // Satırın poz numarası ResolvePozNo'dur (PozNo); net, söve ve sıva alanı m² olarak NetArea, SoveArea ve PlasterArea'dadır.
                var degerler = new Dictionary<string, object>
                {
                    { "SVT_POZ", satir.PozNo },
                    { "SVT_POZ_ADI", cfg.GetPozName(tip, satir.Category) },
                    { "SVT_MAHAL", LocationLocalizer.LocalizeActive(satir.Location) },
                    { "SVT_NET_ALAN", UnitConverter.FromSquareMeters(satir.NetArea) },
                    { "SVT_SOVE_ALAN", UnitConverter.FromSquareMeters(satir.SoveArea) },
                    { "SVT_SIVA_ALANI", UnitConverter.FromSquareMeters(satir.PlasterArea) },
                };
                // Counts elements with at least one value written, not the individual values;
                // areas are written after conversion from m² to internal units.
                if (SharedParameters.SetParameterValues(e, degerler) > 0)
                {
                    yazilan++;
                }
            }
            rapor.AddLine(Dil.S("Metraj_ParametresiYazilan"), yazilan);

            // Views that already use the schedule's name are deleted before EnsureSchedule, and
            // the count appears in a warning.
            int silinen = ScheduleHelpers.DeleteViewsNamed(doc, cfg.MetrajTabloAdi);
            if (silinen > 0)
            {
                rapor.AddWarning(Dil.S("Metraj_Uyari_LegendKaldirildi"), cfg.MetrajTabloAdi, silinen);
            }
            var (tablo, yeni) = ScheduleHelpers.EnsureSchedule(doc, cfg.MetrajTabloAdi);
            rapor.AddLine(Dil.S(yeni ? "Metraj_YeniOlusturuldu" : "Metraj_Yenilendi"), ElementHelpers.GetName(tablo));
            if (ScheduleHelpers.IsDecimalSymbolComma(doc) == false)
            {
                rapor.AddWarning(Dil.S("Metraj_Uyari_OndalikNokta"));
            }
            // With no sheet chosen, the report instead lists the sheets that already show this
            // schedule.
            if (pafta != null)
            {
                ScheduleHelpers.PlaceScheduleOnSheet(doc, tablo, pafta);
                rapor.AddLine(Dil.S("Metraj_Yerlesti"), PaftaAdi(pafta));
            }
            else if (ScheduleHelpers.GetSheetsForSchedule(doc, tablo).Count > 0)
            {
                rapor.AddLine(Dil.S("Metraj_BuTabloPaftalarda"), string.Join(", ", ScheduleHelpers.GetSheetsForSchedule(doc, tablo).Select(PaftaAdi)));
            }
            islem.CommitTransactions();
        }

        // Built from the in-memory estimate after the commit, not read back from the written
        // parameters.
        ReportTable poz = rapor.AddTable(Dil.S("Metraj_TablodakiPozOzeti"), Dil.S("Schedule_PozNo"), Dil.S("Ortak_Adet"),
            Dil.S("Schedule_NetAlan"), Dil.S("Schedule_SoveAlan"), Dil.S("Schedule_SivaAlani"));
        foreach (var kv in tahmin.Zones)
        {
            poz.AddRow(kv.Key, kv.Value.Count.ToString(), NumberFormatter.FormatTwoDecimals(kv.Value.NetArea),
                NumberFormatter.FormatTwoDecimals(kv.Value.SoveArea), NumberFormatter.FormatTwoDecimals(kv.Value.PlasterArea));
        }
        rapor.AddHighlight(Dil.S("Metraj_Not_TabloPozMiktari"));
        return rapor;
    }
}
