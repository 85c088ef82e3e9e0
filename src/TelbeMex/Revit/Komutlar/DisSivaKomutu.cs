using System.Globalization;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Revit.Siva;
using TelbeMex.UI;
using WallDimensioning;

namespace TelbeMex.Revit.Komutlar;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public partial class DisSivaKomutu : KomutTemeli
{
    /// <summary>
    /// Manual transaction mode, so any model change needs an explicitly started transaction.
    /// </summary>
    protected override string KomutAdi => Dil.S("Komut_DisSiva");

    /// <summary>Kaynak duvarlar, onay sorusu, iş, sonuç penceresi.</summary>
    protected override Result Yurut(ExternalCommandData veri, UIDocument uidoc, SivaAyarlari cfg)
    {
        Document doc = uidoc.Document;
        List<Wall> secili = Secim(uidoc).OfType<Wall>().ToList();
        var uyarilar = new List<string>();
        List<(Wall Duvar, XYZ Dis)> duvarlar = KaynakDuvarlar(doc, secili, cfg, uyarilar, out string hata);
        if (hata != null)
        {
            Mesaj.Hata(Dil.S(hata));
            return Result.Cancelled;
        }
        if (!Mesaj.EvetHayir(Dil.F("DisSiva_Onay", duvarlar.Count)))
        {
            return Result.Cancelled;
        }
        SonucPenceresi.Goster(DisSivaUret(doc, duvarlar, secili.Count > 0, cfg, uyarilar));
        return Result.Succeeded;
    }

    /// <summary>
    /// Sıvanacak duvarlar ve dış yüzlerinin yönü: seçili duvarlar, seçim yoksa dış olduğu bulunan her duvar.
    /// Giydirme cephe, eklentinin kendi sıvası (TipOnEki) ve eğri duvar elenir, seçili iç duvar uyarıyla
    /// atlanır. Kaynak duvar yoksa ya da hepsi elendiyse hata anahtarını verir.
    /// </summary>
    internal static List<(Wall Duvar, XYZ Dis)> KaynakDuvarlar(Document doc, IList<Wall> secili, SivaAyarlari cfg, IList<string> uyarilar, out string hata)
    {
        RoomSampling.RoomPointTest odada = OdadaTesti(doc);
        var kaynaklar = (secili.Count > 0 ? secili : ElementHelpers.GetElementsOfType<Wall>(doc))
            .Select(d => (Duvar: d, Sonuc: Durum(d, odada)))
            .Where(k => secili.Count > 0 || k.Sonuc.Durum == DuvarDurumu.Dis).ToList();
        var duvarlar = new List<(Wall Duvar, XYZ Dis)>();
        foreach (var (duvar, (durum, dis)) in kaynaklar)
        {
            long id = ElementHelpers.GetIdValue(duvar.Id);
            if (!ElementJoiner.IsJoinCandidate(doc, duvar, cfg.TipOnEki))
            {
                continue;
            }
            if (!((duvar.Location as LocationCurve)?.Curve is Line))
            {
                uyarilar.Add(Dil.F("Egri_UyariDis", id));
            }
            else if (durum == DuvarDurumu.Ic)
            {
                uyarilar.Add(Dil.F("Uyari_IcDuvarAtlandi", id));
            }
            else
            {
                duvarlar.Add((duvar, dis));
            }
        }
        hata = kaynaklar.Count == 0 ? "Hata_DisDuvarYok" : duvarlar.Count == 0 ? "Hata_DisSivaHepsiElendi" : null;
        return duvarlar;
    }

    /// <summary>
    /// Onay ile sonuç penceresi arasındaki iş, tek işlemde: dış sıva tipi, önceki dış cephe sıvasının
    /// silinmesi, her duvarın dış yüzüne boşluklarıyla bir sıva duvarı, DisKolonSivasi açıksa hiçbir mahale
    /// düşmeyen kolon yüzleri ve rapor. Hiçbir şey üretilmezse işlem onaylanmaz.
    /// </summary>
    internal ReportBuilder DisSivaUret(Document doc, IList<(Wall Duvar, XYZ Dis)> duvarlar, bool secili, SivaAyarlari cfg, IList<string> uyarilar)
    {
        var rapor = new ReportBuilder { Title = Dil.S("Uretim_DisRaporBasligi") };
        var notlar = new List<string>();
        double kalinlik = UnitConverter.FromCentimeters(cfg.DisKalinlikCm);
        List<Element> kolonlar = cfg.DisKolonSivasi
            ? ElementHelpers.GetElementsByCategory(doc, BuiltInCategory.OST_Columns).Concat(ElementHelpers.GetElementsByCategory(doc, BuiltInCategory.OST_StructuralColumns)).ToList()
            : new List<Element>();
        using (var islem = new TransactionScope(doc, KomutAdi))
        {
            WallType tip = RevitElementLookup.FindOrCreateWallType(doc, cfg.DisTipAdi, cfg.DisKalinlikCm, cfg.DisMalzemeAdi, cfg.TipOnEki, notlar);
            // The automatic run renews every earlier exterior plaster; a selection renews only that of the
            // selected walls and of the columns, so the other walls keep theirs.
            int silinen = secili
                ? WallKeys.DeleteMatchingElements(doc, cfg.Marker, duvarlar.Select(d => (Element)d.Duvar).Concat(kolonlar).Select(e => StatusCodes.DisPrefix + ElementHelpers.GetIdValue(e.Id).ToString(CultureInfo.InvariantCulture)).ToList())
                : ElementHelpers.DeleteElements(doc, WallKeys.CollectIdsByPrefix(doc, cfg.Marker, StatusCodes.DisPrefix).Select(ElementHelpers.ToElementId).ToList());

            int duvarSayisi = 0, kolonSayisi = 0, acilan = 0, acilamayan = 0;
            foreach (var (duvar, dis) in duvarlar)
            {
                long id = ElementHelpers.GetIdValue(duvar.Id);
                var eksen = (Line)((LocationCurve)duvar.Location).Curve;
                // The plaster is centred half the host width plus half its own thickness off the host's
                // location line, so it lies on the outer face.
                Wall siva;
                try
                {
                    siva = Wall.Create(doc, eksen.CreateTransformed(Transform.CreateTranslation(dis.Multiply(duvar.Width / 2.0 + kalinlik / 2.0))), tip.Id, duvar.LevelId,
                        ElementHelpers.GetParameterDouble(duvar, BuiltInParameter.WALL_USER_HEIGHT_PARAM), ElementHelpers.GetParameterDouble(duvar, BuiltInParameter.WALL_BASE_OFFSET), false, false);
                }
                catch (Exception ex)
                {
                    uyarilar.Add(Dil.F("Uyari_DisDuvarUretilemedi", id, ex.Message));
                    continue;
                }
                WallParameters.CopyWallParameters(siva, duvar);
                WallParameters.ClearWallOffset(siva);
                WallKeys.WriteWallKey(siva, WallKeys.FormatExteriorKey(cfg.Marker, id, LocationLocalizer.ExternalFacadeLabel));
                var (aktarilan, atlanan) = WallOpeningReader.TransferOpenings(doc, duvar, siva, eksen, uyarilar);
                acilan += aktarilan;
                acilamayan += atlanan;
                duvarSayisi++;
            }

            RoomSampling.RoomPointTest odada = OdadaTesti(doc);
            foreach (Element kolon in kolonlar)
            {
                long id = ElementHelpers.GetIdValue(kolon.Id);
                foreach (BoundingBox yuz in GeometryUtils.GetPlanarFaceData(kolon))
                {
                    // Sampled at the face's mid height, just beyond the plaster thickness off the face.
                    foreach (Interval aralik in RoomSampling.SampleBandIntervals(p => !odada(p), yuz, kalinlik, (yuz.MinZ + yuz.MaxZ) / 2.0).Where(i => !(i.Length < RoomSampling.MinStep)))
                    {
                        try
                        {
                            if (WallCreator.CreateWall(doc, yuz, aralik.Start, aralik.End, kalinlik, tip, WallKeys.FormatExteriorKey(cfg.Marker, id, "KOLON")) != null)
                            {
                                kolonSayisi++;
                            }
                        }
                        catch (Exception ex)
                        {
                            uyarilar.Add(Dil.F("Uyari_DisKolonYuzuUretilemedi", id, ex.Message));
                        }
                    }
                }
            }

            if (duvarSayisi + kolonSayisi == 0)
            {
                rapor.AddLine(Dil.S("Ortak_ModelDegismedi"));
            }
            else
            {
                islem.CommitTransactions();
                rapor.AddLine(Dil.F("Uretim_YenilenenDis", silinen));
                rapor.AddLine(Dil.F("Uretim_DisUretilenDuvar", duvarSayisi));
                rapor.AddLine(Dil.F("Uretim_KapiPencereBoslugu", acilan, acilamayan));
                rapor.AddLine(cfg.DisKolonSivasi ? Dil.F("Uretim_DisKolonSivasi", kolonSayisi) : Dil.S("Uretim_DisKolonKapali"));
            }
            rapor.AddLine(Dil.F("Uretim_DisKaynak", Dil.S(secili ? "Uretim_DisKaynak_Secilen" : "Uretim_DisKaynak_Otomatik")));
            rapor.AddHighlight(Dil.F("Uretim_DisPozNotu", tip.Name, cfg.ResolvePozNo(cfg.DisTipAdi)));
            notlar.ForEach(n => rapor.AddHighlight(n));
            uyarilar.ToList().ForEach(u => rapor.AddWarning(u));
        }
        return rapor;
    }

    /// <summary>Nokta, alanı olan mahallerden birinin içinde mi.</summary>
    private static RoomSampling.RoomPointTest OdadaTesti(Document doc)
    {
        List<RoomSampling.RoomPointTest> testler = SivaUretKomutu.TumOdalar(doc).Select(RoomSampling.CreateRoomPointTest).ToList();
        return p => testler.Any(t => t(p));
    }

    /// <summary>
    /// Duvarın iki yüzü boyunca, yüzden 10 cm açıkta ve duvarın orta yüksekliğinde mahal yoklanır: yalnız bir
    /// yanında mahal varsa Dis (dış yön mahalsiz yan), iki yanında da varsa Ic, hiçbirinde yoksa Serbest (dış
    /// yön duvarın kendi dış yüzü, Orientation).
    /// </summary>
    private static (DuvarDurumu Durum, XYZ Dis) Durum(Wall duvar, RoomSampling.RoomPointTest odada)
    {
        Curve egri = (duvar.Location as LocationCurve)?.Curve;
        BoundingBoxXYZ kutu = duvar.get_BoundingBox(null);
        if (egri == null || kutu == null)
        {
            return (DuvarDurumu.Serbest, duvar.Orientation);
        }
        double z = (kutu.Min.Z + kutu.Max.Z) / 2.0;
        XYZ Normal(double t) => XYZ.BasisZ.CrossProduct(egri.ComputeDerivatives(t, true).BasisX).Normalize();
        // Each side is sampled along the whole wall about every 15 cm, so a room beside part of it counts.
        bool[] mahal = new[] { 1.0, -1.0 }.Select(yan => RoomSampling.SamplePredicateIntervals(odada, t =>
        {
            XYZ p = egri.Evaluate(t, true).Add(Normal(t).Multiply(yan * (duvar.Width / 2.0 + UnitConverter.FromCentimeters(10))));
            return new XYZ(p.X, p.Y, z);
        }, 0.0, 1.0, 0.5 / egri.Length).Count > 0).ToArray();
        if (mahal[0] == mahal[1])
        {
            return mahal[0] ? (DuvarDurumu.Ic, null) : (DuvarDurumu.Serbest, duvar.Orientation);
        }
        return (DuvarDurumu.Dis, mahal[0] ? Normal(0.5).Negate() : Normal(0.5));
    }
}
