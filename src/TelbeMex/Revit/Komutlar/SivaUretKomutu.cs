/*
 * Generates interior plaster for a set of rooms. Yurut asks for the scope and resolves the rooms.
 * SivaUret then works in one transaction: it finds or creates four plaster types, deletes the
 * earlier plaster keyed to these rooms and builds new plaster with RoomWallBuilder. It then joins
 * the overlaps, optionally joins columns and models reveals, and commits. When nothing is created,
 * the transaction is not committed and the report says the model is unchanged. TumOdalar is also
 * used by DisSivaKomutu for its room test.
 */
using System.Globalization;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.UI;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class SivaUretKomutu : KomutTemeli
{
    protected override string KomutAdi => Dil.S("Komut_SivaUret");

    /// <summary>
    /// Rooms with zero area are left out of every scope that uses this list.
    /// </summary>
    internal static System.Collections.Generic.IEnumerable<Room> TumOdalar(Document doc) =>
        ElementHelpers.GetElementsByCategory(doc, BuiltInCategory.OST_Rooms)
            .OfType<Room>()
            .Where(r => r.Area > 0);

    /// <summary>Kapsam sorusu, mahaller, iş, sonuç penceresi.</summary>
    protected override Result Yurut(ExternalCommandData veri, UIDocument uidoc, SivaAyarlari cfg)
    {
        // Answer indices: 0 all rooms, 1 active level, 2 selected rooms; the default branch
        // handles 0.
        int? kapsam = SecimPenceresi.Goster(Dil.S("Kapsam_Soru"), new[] { Dil.S("Kapsam_TumOdalar"), Dil.S("Kapsam_AktifKat"), Dil.S("Kapsam_SeciliOdalar") });
        if (kapsam == null)
        {
            return Result.Cancelled;
        }
        Document doc = uidoc.Document;
        List<Room> odalar;
        string hata;
        switch (kapsam.Value)
        {
            case 1:
                // The active view's level; a view without one (not a plan) has no rooms in scope.
                ElementId katId = uidoc.ActiveView?.GenLevel?.Id;
                odalar = TumOdalar(doc).Where(r => katId != null && r.LevelId == katId).ToList();
                hata = "Hata_GorunumdeMahalYok";
                break;
            case 2:
                odalar = Secim(uidoc).OfType<Room>().ToList();
                hata = "Hata_OdaSecin";
                break;
            default:
                odalar = TumOdalar(doc).ToList();
                hata = "Hata_MahalYok";
                break;
        }
        // Each scope has its own error key, chosen in the switch above.
        if (odalar.Count == 0)
        {
            Mesaj.Hata(Dil.S(hata));
            return Result.Cancelled;
        }
        SonucPenceresi.Goster(SivaUret(doc, odalar, cfg));
        return Result.Succeeded;
    }

    /// <summary>
    /// Kapsam sorusu ile sonuç penceresi arasındaki iş, tek işlemde: sıva tipleri, bu mahallerin önceki
    /// sıvasının silinmesi, üretim, birleştirme, söveler ve rapor. Hiçbir şey üretilmezse işlem onaylanmaz ve
    /// rapor modelin değişmediğini söyler.
    /// </summary>
    internal ReportBuilder SivaUret(Document doc, IList<Room> odalar, SivaAyarlari cfg)
    {
        var rapor = new ReportBuilder { Title = Dil.S("Uretim_RaporBasligi") };
        var notlar = new List<string>();
        using (var islem = new TransactionScope(doc, KomutAdi))
        {
            // Four types are prepared; the beam side and beam underside types both use
            // KirisKalinlikCm.
            WallType duvarTipi = RevitElementLookup.FindOrCreateWallType(doc, cfg.DuvarTipAdi, cfg.SivaKalinlikCm, cfg.MalzemeAdi, cfg.TipOnEki, notlar);
            FloorType tavanTipi = RevitElementLookup.FindOrCreateFloorType(doc, cfg.TavanTipAdi, cfg.TavanKalinlikCm, cfg.MalzemeAdi, cfg.TipOnEki, notlar);
            WallType kirisTipi = RevitElementLookup.FindOrCreateWallType(doc, cfg.KirisTipAdi, cfg.KirisKalinlikCm, cfg.MalzemeAdi, cfg.TipOnEki, notlar);
            FloorType kirisAltTipi = RevitElementLookup.FindOrCreateFloorType(doc, cfg.KirisAltTipAdi, cfg.KirisKalinlikCm, cfg.MalzemeAdi, cfg.TipOnEki, notlar);
            // Keys read "marker|room id|...", so the room ids pick this run's rooms' earlier plaster.
            int silinen = WallKeys.DeleteMatchingElements(doc, cfg.Marker, odalar.Select(o => ElementHelpers.GetIdValue(o.Id).ToString(CultureInfo.InvariantCulture)).ToList());

            // Build fills the counters, row lists, warnings, notes and CreatedElements that the
            // report reads below.
            var uretici = new RoomWallBuilder(doc, cfg);
            uretici.Build(odalar, duvarTipi, tavanTipi, kirisTipi, kirisAltTipi);
            var uyarilar = new List<string>(uretici.Warnings);
            // With nothing created, the deletion above is not committed, and only the room table,
            // warnings and notes follow.
            if (uretici.CreatedElements.Count == 0)
            {
                rapor.AddLine(Dil.S("Ortak_ModelDegismedi"));
            }
            else
            {
                // Joins are attempted only on this run's created elements, and their warnings go
                // into uyarilar.
                int birlesim = ElementJoiner.JoinOverlappingElements(doc, uretici.CreatedElements, cfg.TipOnEki, uyarilar);
                // Columns cut the plaster walls they overlap.
                int kolonBirlesim = cfg.KolonDuvarJoin
                    ? uretici.CreatedElements.OfType<Wall>().Sum(d => ElementJoiner.JoinElementWithCategories(doc, d, null, new[] { BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns }))
                    : 0;
                // Söve şeritleri (SoveModelle), onaydan önce: yanlar duvar, lento ve denizlik tavan sıvası tipinde.
                SoveProcessor sove = cfg.SoveModelle ? new SoveProcessor(doc, cfg) : null;
                // Reveals are modelled inside the same transaction, before the commit.
                sove?.Process(duvarTipi, tavanTipi);
                islem.CommitTransactions();

                rapor.AddLine(Dil.S("Uretim_KullanilanTip"), duvarTipi.Name, tavanTipi.Name, kirisTipi.Name, kirisAltTipi.Name);
                rapor.AddLine(Dil.S("Uretim_YenilenenDuvar"), silinen);
                rapor.AddLine(Dil.S("Uretim_UretilenDuvar"), uretici.WallCount);
                rapor.AddLine(Dil.S("Uretim_KolonSivasi"), uretici.ColumnFaceCount);
                rapor.AddLine(Dil.S("Uretim_KirisSivasi"), uretici.BeamCount);
                if (cfg.TavanUret)
                {
                    rapor.AddLine(Dil.S("Uretim_TavanSivasi"), uretici.CeilingCount);
                    rapor.AddLine(Dil.S("Uretim_KirisinBoldugusTavan"), uretici.SplitCeilingCount);
                }
                else
                {
                    rapor.AddLine(Dil.S("Uretim_TavanUretKapali"));
                }
                if (cfg.TavanAltindaKes)
                {
                    rapor.AddLine(Dil.S("Uretim_AsmaTavandaKesilen"), uretici.HeightSetCount);
                }
                rapor.AddLine(Dil.S("Uretim_UcKapagi"), uretici.EndCapCount);
                rapor.AddLine(Dil.S("Uretim_KapiPencereBoslugu"), uretici.CopiedOpenings, uretici.SkippedOpenings);
                // Area cut behind beams is reported in m², converted from internal units.
                rapor.AddLine(Dil.S("Uretim_KirisArkasiDusuldu"), uretici.CutCount, UnitConverter.ToSquareMeters(uretici.CutArea));
                rapor.AddLine(Dil.S("Uretim_JoinBirlesim"), birlesim);
                if (cfg.KolonDuvarJoin)
                {
                    rapor.AddLine(Dil.S("Uretim_KolonDuvarJoin"), kolonBirlesim);
                }
                (sove?.GetMessages() ?? new[] { Dil.S("Sove_Modellenmedi") }).ToList().ForEach(m => rapor.AddLine(m));
                uyarilar.AddRange(sove?.GetWarnings() ?? new string[0]);
            }
            // The room table is added in both branches, including when nothing was created.
            ReportTable tablo = rapor.AddTable(Dil.S("Uretim_OdaTablosuBaslik"), Dil.S("Uretim_Sutun_Oda"), Dil.S("Uretim_Sutun_Uretilen"),
                Dil.S("Uretim_Sutun_AtlananSegment"), Dil.S("Uretim_Sutun_KolonSivasi"), Dil.S("Uretim_Sutun_KirisSivasi"), Dil.S("Uretim_Sutun_Tavan"));
            foreach (string[] satir in uretici.RoomRows)
            {
                tablo.AddRow(satir);
            }
            uyarilar.ForEach(u => rapor.AddWarning(u));
            // Notes from creating the types come first, then the builder's notes, all as
            // highlights.
            notlar.Concat(uretici.Notes).ToList().ForEach(n => rapor.AddHighlight(n));
        }
        return rapor;
    }
}
