/*
 * Places automatic dimensions in a plan view. Yurut requires a plan with a level and asks for one
 * of four scopes. OlcuAt then runs a DimensionSession inside one transaction. The session removes
 * earlier automatic dimensions, then, for interior scopes, builds the building chain and each
 * room's dimensions, and, for exterior scopes, the facade dimensions. Rapor turns the session's
 * counters and row lists into the result report after the commit.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.UI;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class OlcuAtKomutu : KomutTemeli
{
    protected override string KomutAdi => Dil.S("Olcu_IslemAdi");

    /// <summary>Kapsam seçenekleri bu sırayla sorulur: tüm odalar, seçili odalar, iç ve dış, yalnız dış cepheler.</summary>
    private const int SeciliOdalar = 1, IcVeDis = 2, DisCepheler = 3;

    protected override Result Yurut(ExternalCommandData veri, UIDocument uidoc, SivaAyarlari cfg)
    {
        // Only plan views are accepted; any other active view cancels with a warning.
        if (!(uidoc.ActiveView is ViewPlan plan))
        {
            Mesaj.Uyari(Dil.S("Hata_OlcuYalnizPlan"));
            return Result.Cancelled;
        }
        // A plan without a generating level is refused as well.
        if (plan.GenLevel == null)
        {
            Mesaj.Uyari(Dil.S("Hata_PlanGorunumuGerekli"));
            return Result.Cancelled;
        }

        // The answer indices follow the constants: 0 all rooms, 1 selected rooms, 2 interior and
        // exterior, 3 facades only.
        int? kapsam = SecimPenceresi.Goster(Dil.S("Olcu_SoruBasligi"), new[]
        {
            Dil.S("Olcu_Secenek_TumOdalar"), Dil.S("Olcu_Secenek_SeciliOdalar"),
            Dil.S("Olcu_Secenek_IcVeDis"), Dil.S("Olcu_Secenek_DisCepheler"),
        });
        if (kapsam == null)
            return Result.Cancelled;

        // OlcuAt returns null only when an interior scope finds no rooms; hata then holds the
        // localised message.
        ReportBuilder rapor = OlcuAt(uidoc.Document, plan, kapsam.Value, Secim(uidoc), cfg, out string hata);
        if (rapor == null)
        {
            Mesaj.Uyari(hata);
            return Result.Cancelled;
        }
        SonucPenceresi.Goster(rapor);
        return Result.Succeeded;
    }

    /// <summary>
    /// Kapsam sorusu ile rapor penceresi arasındaki iş: odalar, tek işlem, eski otomatik ölçülerin silinmesi,
    /// bina zinciri, oda ölçüleri, cepheler ve rapor. Ölçülecek oda yoksa null döner ve hatayı verir.
    /// </summary>
    internal ReportBuilder OlcuAt(Document doc, ViewPlan gorunum, int kapsam, IList<Element> secim, SivaAyarlari cfg, out string hata)
    {
        // Trace: scope 0 or 1 gives interior only, 2 gives both, and 3 gives exterior only.
        bool ic = kapsam != DisCepheler, dis = kapsam >= IcVeDis;
        var odalar = new List<Room>();
        if (ic)
        {
            // Selected elements that are not rooms are dropped by OfType; the other interior
            // scopes take the rooms visible in this view.
            IEnumerable<Element> adaylar = kapsam == SeciliOdalar
                ? secim
                : ElementHelpers.GetElementsByCategoryInScope(doc, gorunum.Id, BuiltInCategory.OST_Rooms);
            // Alanı sıfır odalar (yerleşmemiş ya da kapanmamış) ölçülmez.
            odalar = adaylar.OfType<Room>().Where(r => r.Area > 0).ToList();
            // The emptiness check applies only to interior scopes, so facades-only continues with
            // an empty room list.
            if (odalar.Count == 0)
            {
                hata = Dil.S(kapsam == SeciliOdalar ? "Hata_OdaSecin" : "Hata_GorunumdeMahalYok");
                return null;
            }
        }
        hata = null;

        // Declared outside the using block so that Rapor can read its counters after the
        // transaction ends.
        DimensionSession oturum;
        using (var islem = new TransactionScope(doc, KomutAdi))
        {
            oturum = new DimensionSession(doc, cfg, gorunum);
            // Earlier dimensions are removed before any new ones are created, so the new ones are
            // not removed with them.
            oturum.RemoveEarlier(odalar, ic, dis);
            if (ic)
            {
                // The building chain is built once, before the per-room dimensions.
                oturum.BuildBuildingChain();
                foreach (Room oda in odalar)
                    oturum.DimensionRoom(oda);
            }
            if (dis)
                oturum.DimensionFacades();
            islem.CommitTransactions();
        }
        // The report is built only after the commit, from the session's state.
        return Rapor(oturum, gorunum, cfg, ic, dis);
    }

    private static ReportBuilder Rapor(DimensionSession oturum, View gorunum, SivaAyarlari cfg, bool ic, bool dis)
    {
        var rapor = new ReportBuilder { Title = Dil.S("Olcu_RaporBasligi") };
        rapor.AddLine(Dil.F("Olcu_Gorunum", ElementHelpers.GetName(gorunum)));
        rapor.AddLine(Dil.F("Olcu_OlcuTipi", cfg.IcOlcuTipAdi, cfg.DisOlcuTipAdi, cfg.BinaOlcuTipAdi));
        if (oturum.RemovedInterior > 0) rapor.AddLine(Dil.F("Olcu_YenilenenIc", oturum.RemovedInterior));
        if (oturum.RemovedBuilding > 0) rapor.AddLine(Dil.F("Olcu_YenilenenBina", oturum.RemovedBuilding));
        if (oturum.RemovedExterior > 0) rapor.AddLine(Dil.F("Olcu_YenilenenDis", oturum.RemovedExterior));
        // The building chain line appears only when interior dimensioning runs and
        // IcOlcuBinaZincir is on.
        if (ic && cfg.IcOlcuBinaZincir) rapor.AddLine(Dil.F("Olcu_BinaZinciri", oturum.BuildingCount));
        if (ic) rapor.AddLine(Dil.F("Olcu_NetVeZincir", oturum.NetCount, oturum.ChainCount));
        if (oturum.EliminatedNetCount > 0) rapor.AddLine(Dil.F("Olcu_ElenenNet", oturum.EliminatedNetCount));
        if (dis) rapor.AddLine(Dil.F("Olcu_DisCizgi", oturum.FacadeCount));
        if (oturum.FailedCount > 0) rapor.AddLine(Dil.F("Olcu_Uretilemeyen", oturum.FailedCount));

        // Tablo skips empty row lists, so a scope with no rows adds no table.
        Tablo(rapor, "Olcu_Tablo_BinaZinciri", oturum.BuildingRows, "Olcu_Sutun_Eksen", "Olcu_Sutun_ZincirParcasi", "Olcu_Sutun_ZincirBoyu");
        Tablo(rapor, "Olcu_Tablo_IcMahal", oturum.RoomRows, "Olcu_Sutun_Mahal", "Olcu_Sutun_NetOlcu", "Olcu_Sutun_NetDegerler", "Olcu_Sutun_Zincir");
        Tablo(rapor, "Olcu_Tablo_DisCephe", oturum.FacadeRows, "Olcu_Sutun_Cephe", "Olcu_Sutun_Parca", "Olcu_Sutun_ZincirBoyu");
        foreach (string uyari in oturum.Warnings)
            rapor.AddWarning(uyari);
        return rapor;
    }

    /// <summary>Satırı olan tablo, başlık ve sütun anahtarlarının metinleriyle eklenir.</summary>
    private static void Tablo(ReportBuilder rapor, string baslik, List<string[]> satirlar, params string[] sutunlar)
    {
        // With no rows, neither the heading nor the columns are added.
        if (satirlar.Count == 0)
            return;
        // Heading and column keys are localised through Dil.S before the table is created.
        ReportTable tablo = rapor.AddTable(Dil.S(baslik), sutunlar.Select(Dil.S).ToArray());
        foreach (string[] satir in satirlar)
            tablo.AddRow(satir);
    }
}
