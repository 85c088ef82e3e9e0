/*
 * Builds the plaster take-off from the add-in's own walls and floors. Metraj filters them by type
 * prefix and key marker and makes one item per element and one opening per wall insert. It hands
 * these to EstimateBuilder and returns the items, the openings, the estimate and the types that
 * have no pos number. MetrajTabloKomutu also calls Metraj, which sets Dil.CsvDili as a side
 * effect. Yurut writes the estimate to a CSV file the user chooses and then shows the report from
 * Rapor. The command is read-only and never changes the model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Estimating;
using Microsoft.Win32;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.UI;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public partial class SivaMetrajKomutu : KomutTemeli
{
    protected override string KomutAdi => Dil.S("Metraj_KomutAdi");

    /// <summary>Metraj -> CSV dosyası (kullanıcının seçtiği yere) -> rapor penceresi.</summary>
    protected override Result Yurut(ExternalCommandData veri, UIDocument uidoc, SivaAyarlari cfg)
    {
        // An estimate with no rows ends with an info message, before the save dialog opens.
        var metraj = Metraj(uidoc.Document, cfg);
        if (metraj.Tahmin.Rooms.Count == 0)
        {
            Mesaj.Bilgi(Dil.S("Metraj_SivaYok"));
            return Result.Cancelled;
        }
        // The default file name is MetrajTabloAdi plus ".csv".
        var kaydet = new SaveFileDialog
        {
            Title = Dil.S("Metraj_KaydetBasligi"),
            Filter = Dil.S("Metraj_CsvSuzgeci"),
            FileName = cfg.MetrajTabloAdi + ".csv",
            DefaultExt = ".csv"
        };
        // ShowDialog returns a nullable bool, so both cancel and no result end the command.
        if (kaydet.ShowDialog() != true)
        {
            return Result.Cancelled;
        }
        // The report exists before the write, so a write failure becomes a warning line rather
        // than a failed command.
        var rapor = Rapor(metraj.Tahmin, cfg, metraj.PozNosuzTipler);
        try
        {
            CsvYaz(kaydet.FileName, metraj.Tahmin, cfg);
            rapor.AddLine(Dil.F("Metraj_CsvYazildi", kaydet.FileName));
        }
        catch (System.Exception ex)
        {
            // The command still returns Succeeded after a write error; the exception goes to the
            // log and to the report.
            Logger.WriteError(KomutAdi, ex);
            rapor.AddWarning(Dil.F("Metraj_CsvYazilamadi", ex.Message));
        }
        SonucPenceresi.Goster(rapor);
        return Result.Succeeded;
    }

    /// <summary>
    /// Eklentinin ürettiği sıva (tipi TipOnEki ile, anahtarı Marker ile başlayan duvar ve döşemeler): eleman başına
    /// bir kalem, içindeki her boşluk için bir açıklık ve EstimateBuilder'ın hesabı. PozNosuzTipler poz numarası
    /// girilmemiş tiplerdir. MetrajTabloKomutu da bu çağrıyı kullanır.
    /// </summary>
    public static (List<ProjectDetails> Kalemler, List<Estimating.Opening> Acikliklar, Estimate Tahmin, SortedSet<string> PozNosuzTipler) Metraj(Document doc, SivaAyarlari cfg)
    {
        // Poz adları ve "mahalsiz" etiketi CSV dilinde okunur; CSV dili tercihe göre belirlenir.
        Dil.CsvDili = Dil.KodCoz(KullaniciTercihi.CsvAdi(KullaniciTercihi.EtkinCsv));
        var kalemler = new List<ProjectDetails>();
        var acikliklar = new List<Estimating.Opening>();
        // Ordinal and sorted, so each type without a pos number is listed once, in a stable order.
        var pozNosuz = new SortedSet<string>(System.StringComparer.Ordinal);
        foreach (Element e in WallKeys.EnumerateWallsAndFloors(doc))
        {
            string tip = ElementHelpers.GetTypeName(doc, e);
            string anahtar = WallKeys.ReadWallKey(e);
            // Type names are matched to TipOnEki case-insensitively, while keys are matched to
            // Marker case-sensitively; an element without a key is skipped.
            if (!RevitElementLookup.StartsWithIgnoreCase(tip, cfg.TipOnEki) || anahtar == null || !anahtar.StartsWith(cfg.Marker, System.StringComparison.Ordinal))
            {
                continue;
            }
            // Üçüncü parça sıvanın kaynağıdır: "KIRIS <id>" duvarda yan, döşemede alt yüz; "TAVAN" tavan; gerisi duvar sıvası.
            string kaynak = anahtar.Split('|').ElementAtOrDefault(2) ?? "";
            var duvar = e as Wall;
            string kategori = kaynak.StartsWith("KIRIS ", System.StringComparison.Ordinal)
                ? (duvar != null ? PlasterLabels.BeamSidePlaster : PlasterLabels.BeamUnderPlaster)
                : (duvar == null && kaynak == "TAVAN" ? PlasterLabels.CeilingPlaster : PlasterLabels.WallPlaster);
            // ResolvePozNo returns the type name itself when no pos number is set, so that
            // equality marks the type.
            string pozNo = cfg.ResolvePozNo(tip);
            if (pozNo == tip)
            {
                pozNosuz.Add(tip);
            }
            // Gross area starts equal to net area; for walls, each opening's area is added to it
            // below.
            double net = UnitConverter.ToSquareMeters(ElementHelpers.GetParameterDouble(e, BuiltInParameter.HOST_AREA_COMPUTED));
            var kalem = new ProjectDetails
            {
                Id = ElementHelpers.GetIdValue(e.Id),
                Level = ElementHelpers.GetName(doc.GetElement(e.LevelId)),
                Location = WallKeys.GetWallLocationLabel(doc, e, cfg.Marker),
                PozNo = pozNo,
                Category = kategori,
                GrossArea = net,
                NetArea = net,
                Volume = UnitConverter.ToCubicMeters(ElementHelpers.GetParameterDouble(e, BuiltInParameter.HOST_VOLUME_COMPUTED)),
                Notes = cfg.GetPozNameForCsv(tip, kategori)
            };
            BoundingBoxXYZ kutu = e.get_BoundingBox(null);
            // Floors get no openings and no height; they are added here and skipped past the
            // insert loop.
            if (duvar == null)
            {
                // Döşemenin yüksekliği yoktur (CSV'de '-'); uzunluğu plandaki uzun kenarıdır.
                kalem.Length = kutu == null ? 0 : UnitConverter.ToMeters(System.Math.Max(kutu.Max.X - kutu.Min.X, kutu.Max.Y - kutu.Min.Y));
                kalemler.Add(kalem);
                continue;
            }
            kalem.Length = UnitConverter.ToMeters(GeometryUtils.GetWallLength(duvar));
            // Height is the bounding box's Z extent in metres, or 0 without a box.
            kalem.Height = kutu == null ? 0 : UnitConverter.ToMeters(kutu.Max.Z - kutu.Min.Z);
            // Bir boşluğun iki yüzündeki sıvalar ana duvardaki konum anahtarını paylaşır; Böl paylaşımı söveyi bölüştürür.
            Wall ana = WallKeys.FindWallFromKey(doc, duvar);
            // Reveal depth: SoveDerinlikCm 12 gives 0.12 m; 0 or less falls back to the host
            // wall's width, or to 0 when no host wall is found.
            double derinlik = cfg.SoveDerinlikCm > 0 ? cfg.SoveDerinlikCm / 100.0 : (ana == null ? 0 : UnitConverter.ToMeters(ana.Width));
            foreach (WallOpeningReader.InsertInfo bosluk in WallOpeningReader.FindWallInserts(doc, duvar))
            {
                // Opening areas are converted once and used both for the gross area and for the
                // opening's measured area.
                double alan = UnitConverter.ToSquareMeters(bosluk.Area);
                kalem.GrossArea += alan;
                acikliklar.Add(new Estimating.Opening
                {
                    Id = kalem.Id,
                    Label = WallOpeningReader.BuildLocationKey(ana, bosluk.CenterElevation, bosluk.Location),
                    Perimeter = UnitConverter.ToMeters(bosluk.Perimeter),
                    SoveDepth = derinlik,
                    Width = UnitConverter.ToMeters(bosluk.Width),
                    Height = UnitConverter.ToMeters(bosluk.Height),
                    MeasuredArea = alan,
                    IsAtEdge = bosluk.TouchesWallEnd
                });
            }
            kalemler.Add(kalem);
        }
        // The estimate is computed from the same item and opening lists that are returned.
        return (kalemler, acikliklar, EstimateBuilder.BuildReport(kalemler, acikliklar, cfg), pozNosuz);
    }

    /// <summary>Metrajın CSV'si, Excel'in UTF-8 tanıması için BOM ile.</summary>
    public static void CsvYaz(string yol, Estimate tahmin, SivaAyarlari cfg)
    {
        // Writes the BOM bytes from CsvReportWriter, then the text encoded without a preamble; an
        // existing file at the path is overwritten.
        File.WriteAllBytes(yol, CsvReportWriter.Utf8Bom.Concat(new System.Text.UTF8Encoding(false).GetBytes(CsvReportWriter.ExportCsv(tahmin, cfg))).ToArray());
    }

    /// <summary>Poz ve mahal özetleri, iki paylaşım modunun söve toplamları ve metrajın gerekçe verdiği uyarılar.</summary>
    public static ReportBuilder Rapor(Estimate tahmin, SivaAyarlari cfg, IEnumerable<string> pozNosuzTipler)
    {
        var rapor = new ReportBuilder { Title = Dil.S("Metraj_RaporBasligi") };
        var poz = rapor.AddTable(Dil.S("Metraj_PozOzetiTablo"), Dil.S("Csv_TipPoz"), Dil.S("Ortak_Adet"), Dil.S("Csv_ToplamUzunluk"),
            Dil.S("Csv_Brut"), Dil.S("Csv_Net"), Dil.S("Csv_Sove"), Dil.S("Csv_ToplamSivaAlani"));
        foreach (var kv in tahmin.Zones)
        {
            var o = kv.Value;
            poz.AddRow(kv.Key, o.Count.ToString(), NumberFormatter.FormatTwoDecimals(o.Length), NumberFormatter.FormatTwoDecimals(o.GrossArea),
                NumberFormatter.FormatTwoDecimals(o.NetArea), NumberFormatter.FormatTwoDecimals(o.SoveArea), NumberFormatter.FormatTwoDecimals(o.PlasterArea));
        }
        var mahal = rapor.AddTable(Dil.S("Metraj_MahalOzetiTablo"), Dil.S("Csv_Mahal"), Dil.S("Csv_Eleman"), Dil.S("Csv_Net"), Dil.S("Csv_Sove"), Dil.S("Csv_SivaAlani"));
        foreach (var kv in tahmin.Materials)
        {
            var o = kv.Value;
            mahal.AddRow(LocationLocalizer.LocalizeActive(kv.Key), o.Quantity.ToString(), NumberFormatter.FormatTwoDecimals(o.NetArea),
                NumberFormatter.FormatTwoDecimals(o.SoveArea), NumberFormatter.FormatTwoDecimals(o.PlasterArea));
        }
        var paylasim = rapor.AddTable(Dil.S("Metraj_SovePaylasimiTablo"), Dil.S("Metraj_Sutun_Mod"), Dil.S("Metraj_Sutun_ToplamSove"));
        // Two rows: the active reveal-sharing mode marked as active, and cfg.TersPaylasim with the
        // totals it would give.
        paylasim.AddRow(Dil.S("AyarSecenek_SovePaylasimi_" + tahmin.Mode) + " " + Dil.S("Metraj_ModAktif"), NumberFormatter.FormatTwoDecimals(Allocator.Total(tahmin.SoveAreas)));
        paylasim.AddRow(Dil.S("AyarSecenek_SovePaylasimi_" + cfg.TersPaylasim), NumberFormatter.FormatTwoDecimals(Allocator.Total(tahmin.OtherModeSoveAreas)));
        if (tahmin.SkippedCount > 0)
        {
            rapor.AddWarning(Dil.F("Metraj_Uyari_AtlananBos", tahmin.SkippedCount));
        }
        // Only types that actually appear as zone keys are named in the warning.
        var nosuz = pozNosuzTipler.Where(tahmin.Zones.ContainsKey).ToList();
        if (nosuz.Count > 0)
        {
            rapor.AddWarning(Dil.F("Metraj_Uyari_PozNoYok", string.Join(", ", nosuz)));
        }
        // Söve dahil değilken boşluklu sıvanın söve alanı metraja girmez.
        if (!cfg.SoveDahil && tahmin.Deductions.Items.Count > 0)
        {
            rapor.AddWarning(Dil.S("Metraj_Uyari_SoveDahilDegil"));
        }
        return rapor;
    }
}
