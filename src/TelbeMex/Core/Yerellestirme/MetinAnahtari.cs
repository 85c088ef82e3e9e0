/*
 * Declares the program's text keys as string constants in one static class, so code can refer to a
 * key through a field instead of repeating a literal. Every constant's value is exactly its own
 * identifier, so for any member X, nameof(MetinAnahtari.X) and MetinAnahtari.X give the same
 * string. Keys form families named by the segment before the first underscore, such as Ortak,
 * Lisans, AyarAlan, Csv, Metraj, Olcu, Serit and Uretim. Many keys carry further segments such as
 * _Sutun_, _Not_ or _Aciklama. The class holds no state and no methods, so there is no call order
 * to respect.
 */
namespace TelbeMex.Core.Yerellestirme
{
    /// <summary>Çok dilli metin anahtarları.</summary>
    public static class MetinAnahtari
    {
        /// <summary>
        /// Every member is const, so the compiler copies its value into each place that uses it,
        /// including other assemblies. Editing a value here reaches those assemblies only when they
        /// are recompiled. Const strings can also serve as switch case labels, attribute arguments
        /// and optional-parameter defaults. Ortak_AyrintiGunlukte and Ortak_Ayrinti are separate
        /// keys even though one value begins with the other, because string equality compares whole
        /// strings, not prefixes.
        /// </summary>
        public const string Ortak_AyrintiGunlukte = "Ortak_AyrintiGunlukte";
        public const string Ortak_Ayrinti   = "Ortak_Ayrinti";
        public const string Ortak_Gunluk    = "Ortak_Gunluk";
        /// <summary>
        /// This opening block is unsorted. Several of its families continue in the sectioned blocks
        /// further down: Kural, Lisans, Malzeme, Metraj, Olcu, Ortak, Sp and Uretim. Before adding
        /// a key, search the whole class for its full value. Two fields holding the same string
        /// would compile, but they would name one and the same text.
        /// </summary>
        public const string DisSiva_Onay      = "DisSiva_Onay";
        public const string Kapsam_AktifKat   = "Kapsam_AktifKat";
        /// <summary>
        /// Kapsam_SeciliOdalar and Kapsam_TumOdalar share their last segment with
        /// Olcu_Secenek_SeciliOdalar and Olcu_Secenek_TumOdalar, declared later. The prefixes
        /// differ, so the four values are unequal and each one resolves on its own.
        /// </summary>
        public const string Kapsam_SeciliOdalar = "Kapsam_SeciliOdalar";
        public const string Kapsam_Soru       = "Kapsam_Soru";
        public const string Kapsam_TumOdalar  = "Kapsam_TumOdalar";
        /// <summary>
        /// Each of the four Kategori_ keys ends in Sivasi. The Poz_ keys declared later end
        /// differently (IcDuvar, KirisAlti, KirisYan, Tavan, DisCephe). Swapping the prefix of a
        /// Kategori_ key therefore never yields a Poz_ key; for example, Kategori_KirisAltiSivasi
        /// becomes Poz_KirisAltiSivasi, which no member holds.
        /// </summary>
        public const string Kategori_DuvarSivasi   = "Kategori_DuvarSivasi";
        public const string Kategori_KirisAltiSivasi = "Kategori_KirisAltiSivasi";
        public const string Kategori_KirisYanSivasi  = "Kategori_KirisYanSivasi";
        public const string Kategori_TavanSivasi   = "Kategori_TavanSivasi";
        /// <summary>
        /// Komut_DisSiva and Komut_SivaUret share their stems with the Serit_DisSiva_ and
        /// Serit_SivaUret_ keys in the Serit block. They are still independent values, because the
        /// Serit_ keys add a third segment (_Aciklama, _Ipucu or _Metin).
        /// </summary>
        public const string Komut_DisSiva = "Komut_DisSiva";
        public const string Komut_SivaUret = "Komut_SivaUret";
        public const string Kural_Baslik = "Kural_Baslik";
        public const string Kural_KenarKurali = "Kural_KenarKurali";
        /// <summary>
        /// Kural_Not_Kaynak and the two keys after it have a second segment, Not, which they share
        /// with Kural_Not_KapsamDisi and Kural_Not_Kenar in the later Kural run. Splitting any of
        /// these at the first underscore gives the family Kural; splitting at the second gives
        /// Kural_Not. Kural_Sutun_Deger and Kural_Sutun_Olcut follow the same pattern with Sutun.
        /// </summary>
        public const string Kural_Not_Kaynak = "Kural_Not_Kaynak";
        public const string Kural_Not_Nrm2Sove = "Kural_Not_Nrm2Sove";
        public const string Kural_Not_UygunlukIddiasiYok = "Kural_Not_UygunlukIddiasiYok";
        public const string Kural_Sutun_Deger = "Kural_Sutun_Deger";
        public const string Kural_Sutun_Olcut = "Kural_Sutun_Olcut";
        /// <summary>
        /// Lisans_AnahtarEtiketi and Lisans_BaskaCihaz sit above the Lisans marker, so the marker
        /// does not bound the family. Most Lisans keys are in a second, longer run after the second
        /// Kural run. Lisans_BaskaCihaz, Lisans_BaskaCihazKisa and Lisans_Durum_BaskaCihaz are
        /// three distinct values.
        /// </summary>
        public const string Lisans_AnahtarEtiketi = "Lisans_AnahtarEtiketi";
        public const string Lisans_BaskaCihaz = "Lisans_BaskaCihaz";
        // ---- Lisans / etkinleştirme
        public const string Lisans_BaskaUrun = "Lisans_BaskaUrun";
        public const string Lisans_Baslik = "Lisans_Baslik";
        public const string Lisans_Cihazlar = "Lisans_Cihazlar";
        public const string Lisans_DestekSatiri = "Lisans_DestekSatiri";
        /// <summary>
        /// Lisans_Durum is a key in its own right, and it is also the start of
        /// Lisans_DurumSorgulaniyor and of the seven Lisans_Durum_ keys in the later run. Code that
        /// matched keys by prefix rather than by equality would therefore catch all nine.
        /// </summary>
        public const string Lisans_Durum = "Lisans_Durum";
        public const string Lisans_Etkinlestir = "Lisans_Etkinlestir";
        public const string Lisans_Etkinlestirildi = "Lisans_Etkinlestirildi";
        public const string Lisans_Gecerli = "Lisans_Gecerli";
        public const string Lisans_GelistirmeCihazi = "Lisans_GelistirmeCihazi";
        public const string Lisans_GelistirmeMesaji = "Lisans_GelistirmeMesaji";
        public const string Lisans_Gizlilik = "Lisans_Gizlilik";
        public const string Lisans_KapiMesaji = "Lisans_KapiMesaji";
        public const string Lisans_KapiUyarisi = "Lisans_KapiUyarisi";
        public const string Lisans_LisansinizYok = "Lisans_LisansinizYok";
        public const string Lisans_PencereBasligi = "Lisans_PencereBasligi";
        public const string Lisans_SuresiDoldu = "Lisans_SuresiDoldu";
        public const string Mahal_DisCephe = "Mahal_DisCephe";
        /// <summary>
        /// Malzeme_Ic has a single sibling, Malzeme_Dis. That key is declared on its own between
        /// the second Lisans run and the Metraj section, so this two-member family is split across
        /// the class.
        /// </summary>
        public const string Malzeme_Ic = "Malzeme_Ic";
        public const string Metraj_Gorunum = "Metraj_Gorunum";
        /// <summary>
        /// These Metraj_ keys belong with the Metraj section below. Metraj_ModAktif sits apart from
        /// its related values Metraj_ModEksik, Metraj_ModFazla, Metraj_Sutun_Mod and
        /// Metraj_Uyari_ModFarki, so search by stem as well as by position.
        /// </summary>
        public const string Metraj_KomutAdi         = "Metraj_KomutAdi";
        public const string Metraj_MahalBazinda     = "Metraj_MahalBazinda";
        public const string Metraj_ModAktif = "Metraj_ModAktif";
        /// <summary>
        /// Metraj_Uyari_KaplamaKisa is the Kisa form of Metraj_Uyari_Kaplama, declared further
        /// down. The same Kisa suffix follows Lisans_Aktifsiz, Lisans_BaskaCihaz,
        /// Lisans_SaatKurcalandi and Metraj_Uyari_AtlananBos. In every such pair the short and the
        /// long value are separate keys.
        /// </summary>
        public const string Metraj_Uyari_KaplamaKisa = "Metraj_Uyari_KaplamaKisa";
        /// <summary>
        /// Olcu_BinaZinciri and Olcu_Tablo_BinaZinciri differ only by the Tablo segment.
        /// Uyari_BinaZinciriDuvarYok and Uyari_BinaZinciriUretilemedi reuse the same stem under the
        /// Uyari prefix, so four distinct keys contain BinaZinciri.
        /// </summary>
        public const string Olcu_BinaZinciri   = "Olcu_BinaZinciri";
        public const string Olcu_DisCizgi = "Olcu_DisCizgi";
        /// <summary>
        /// Olcu_Sutun_Eksen is the only Olcu_Sutun_ key outside the Olcu section, which holds the
        /// other ten.
        /// </summary>
        public const string Olcu_Sutun_Eksen          = "Olcu_Sutun_Eksen";
        public const string Olcu_SoruBasligi          = "Olcu_SoruBasligi";
        public const string Olcu_Uretilemeyen         = "Olcu_Uretilemeyen";
        /// <summary>
        /// Ortak_Iptal is an Ortak key outside the Ortak section. So are the three Ortak keys that
        /// open the class.
        /// </summary>
        public const string Ortak_Iptal = "Ortak_Iptal";
        /// <summary>
        /// Sp_DosyaAcilamadi and Sp_Mahal open the Sp family, which continues with seven more keys
        /// after the Sove run.
        /// </summary>
        public const string Sp_DosyaAcilamadi   = "Sp_DosyaAcilamadi";
        public const string Sp_Mahal    = "Sp_Mahal";
        /// <summary>
        /// Uretim_Sutun_AtlananSegment is one of six Uretim_Sutun_ keys; the other five sit near
        /// the end of the Uretim section.
        /// </summary>
        public const string Uretim_Sutun_AtlananSegment = "Uretim_Sutun_AtlananSegment";
        /// <summary>
        /// The Uyari_ family comes in two unsorted runs, twelve keys here and eighteen after the
        /// Hata_ run, thirty in all. Keys such as Egri_UyariDis or Metraj_Uyari_Kaplama contain
        /// Uyari but do not start with Uyari_, so they are not part of this family.
        /// </summary>
        public const string Uyari_BinaZinciriDuvarYok  = "Uyari_BinaZinciriDuvarYok";
        public const string Uyari_BinaZinciriUretilemedi = "Uyari_BinaZinciriUretilemedi";
        public const string Uyari_BoslukAcilamadi = "Uyari_BoslukAcilamadi";
        public const string Uyari_BoslukZinciriUretilemedi = "Uyari_BoslukZinciriUretilemedi";
        public const string Uyari_DisDuvarUretilemedi  = "Uyari_DisDuvarUretilemedi";
        public const string Uyari_DisKolonYuzuUretilemedi = "Uyari_DisKolonYuzuUretilemedi";
        public const string Uyari_DisOlcuDuvarYok      = "Uyari_DisOlcuDuvarYok";
        public const string Uyari_DuvarUretilemedi     = "Uyari_DuvarUretilemedi";
        public const string Uyari_EksenOkunamadi   = "Uyari_EksenOkunamadi";
        public const string Uyari_IcDuvarAtlandi = "Uyari_IcDuvarAtlandi";
        public const string Uyari_IcYonBulunamadi = "Uyari_IcYonBulunamadi";
        public const string Uyari_JoinOlmadi           = "Uyari_JoinOlmadi";
        /// <summary>
        /// The seventeen Hata_ keys form one run. Hata_Bilinmeyen and Hata_Bilinmiyor are two keys
        /// with different values: each resolves on its own, and using one in place of the other
        /// selects a different entry.
        /// </summary>
        public const string Hata_AcikProjeYok          = "Hata_AcikProjeYok";
        public const string Hata_Bilinmeyen            = "Hata_Bilinmeyen";
        public const string Hata_Bilinmiyor  = "Hata_Bilinmiyor";
        public const string Hata_DisDuvarYok = "Hata_DisDuvarYok";
        public const string Hata_DisSivaHepsiElendi    = "Hata_DisSivaHepsiElendi";
        public const string Hata_DosemeTipiYok  = "Hata_DosemeTipiYok";
        public const string Hata_GorunumdeMahalYok     = "Hata_GorunumdeMahalYok";
        public const string Hata_KomutTamamlanamadi    = "Hata_KomutTamamlanamadi";
        public const string Hata_MahalYok              = "Hata_MahalYok";
        public const string Hata_NewDimension          = "Hata_NewDimension";
        public const string Hata_OdaSecin              = "Hata_OdaSecin";
        public const string Hata_OlcuTipiYok           = "Hata_OlcuTipiYok";
        public const string Hata_OlcuYalnizPlan        = "Hata_OlcuYalnizPlan";
        public const string Hata_PlanGorunumuGerekli   = "Hata_PlanGorunumuGerekli";
        public const string Hata_SivaDosemeTipiKurulamadi  = "Hata_SivaDosemeTipiKurulamadi";
        public const string Hata_TemelDuvarTipiYok     = "Hata_TemelDuvarTipiYok";
        public const string Hata_YuzReferansiYok       = "Hata_YuzReferansiYok";
        /// <summary>
        /// This second Uyari_ run is as unsorted as the first. Uyari_KirisArkasiBoslukAcilamadi
        /// here and Uyari_BoslukAcilamadi in the first run end the same way but are unequal
        /// strings.
        /// </summary>
        public const string Uyari_KirisAltUretilemedi  = "Uyari_KirisAltUretilemedi";
        public const string Uyari_KirisArkasiBoslukAcilamadi = "Uyari_KirisArkasiBoslukAcilamadi";
        public const string Uyari_KirisArkasiEgri      = "Uyari_KirisArkasiEgri";
        public const string Uyari_KirisOkunamadi   = "Uyari_KirisOkunamadi";
        public const string Uyari_KirisYanUretilemedi  = "Uyari_KirisYanUretilemedi";
        /// <summary>
        /// Uyari_KolonDuvarJoinKurulamadi shares the KolonDuvarJoin stem with
        /// AyarAlan_KolonDuvarJoin and Uretim_KolonDuvarJoin. For string comparison these three
        /// values are unrelated.
        /// </summary>
        public const string Uyari_KolonDuvarJoinKurulamadi            = "Uyari_KolonDuvarJoinKurulamadi";
        public const string Uyari_KolonYuzuUretilemedi = "Uyari_KolonYuzuUretilemedi";
        public const string Uyari_KrsKalintisi         = "Uyari_KrsKalintisi";
        public const string Uyari_NetOlcuUretilemedi   = "Uyari_NetOlcuUretilemedi";
        /// <summary>
        /// The seven Uyari_Tavan keys, unlike the rest of this run, follow code-point order:
        /// Katisi, Kotu, Parcasi, Sinir, Uretilemedi.
        /// </summary>
        public const string Uyari_TavanKatisiKurulamadi = "Uyari_TavanKatisiKurulamadi";
        public const string Uyari_TavanKotuOkunamadi   = "Uyari_TavanKotuOkunamadi";
        public const string Uyari_TavanKotuTahmini     = "Uyari_TavanKotuTahmini";
        public const string Uyari_TavanParcasiUretilemedi = "Uyari_TavanParcasiUretilemedi";
        public const string Uyari_TavanSinirOkunamadi  = "Uyari_TavanSinirOkunamadi";
        public const string Uyari_TavanSinirYok = "Uyari_TavanSinirYok";
        public const string Uyari_TavanUretilemedi     = "Uyari_TavanUretilemedi";
        public const string Uyari_UcKapagiUretilemedi  = "Uyari_UcKapagiUretilemedi";
        public const string Uyari_YayDuvarOlculemedi   = "Uyari_YayDuvarOlculemedi";
        /// <summary>
        /// Olcu_Tablo_BinaZinciri is one of three Olcu_Tablo_ keys; Olcu_Tablo_DisCephe and
        /// Olcu_Tablo_IcMahal are in the Olcu section.
        /// </summary>
        public const string Olcu_Tablo_BinaZinciri     = "Olcu_Tablo_BinaZinciri";

        /// <summary>
        /// Abonelik_Yenileme is the only Abonelik key, and the two Atlandi_ keys after it are the
        /// only members of their family. None of the three sits under a section marker.
        /// </summary>
        public const string Abonelik_Yenileme = "Abonelik_Yenileme";
        public const string Atlandi_CamCephe = "Atlandi_CamCephe";
        public const string Atlandi_CelikKolon = "Atlandi_CelikKolon";

        // ---- Ayarlar
        public const string AyarAlan_DisKalinlikCm = "AyarAlan_DisKalinlikCm";
        /// <summary>
        /// In this block each AyarAlan_ key is directly followed by the same value plus _Aciklama,
        /// which gives thirty-four pairs. For example, AyarAlan_MinSegmentCm is followed by
        /// AyarAlan_MinSegmentCm_Aciklama, so the second value is the first with "_Aciklama"
        /// appended. A new field key added without its partner would be the only one lacking it.
        /// </summary>
        public const string AyarAlan_DisKalinlikCm_Aciklama = "AyarAlan_DisKalinlikCm_Aciklama";
        public const string AyarAlan_DisKolonSivasi = "AyarAlan_DisKolonSivasi";
        public const string AyarAlan_DisKolonSivasi_Aciklama = "AyarAlan_DisKolonSivasi_Aciklama";
        public const string AyarAlan_DisMalzemeAdi = "AyarAlan_DisMalzemeAdi";
        public const string AyarAlan_DisMalzemeAdi_Aciklama = "AyarAlan_DisMalzemeAdi_Aciklama";
        public const string AyarAlan_DisTipAdi = "AyarAlan_DisTipAdi";
        public const string AyarAlan_DisTipAdi_Aciklama = "AyarAlan_DisTipAdi_Aciklama";
        public const string AyarAlan_DuvarTipAdi = "AyarAlan_DuvarTipAdi";
        public const string AyarAlan_DuvarTipAdi_Aciklama = "AyarAlan_DuvarTipAdi_Aciklama";
        public const string AyarAlan_KirisAltTipAdi = "AyarAlan_KirisAltTipAdi";
        public const string AyarAlan_KirisAltTipAdi_Aciklama = "AyarAlan_KirisAltTipAdi_Aciklama";
        public const string AyarAlan_KirisKalinlikCm = "AyarAlan_KirisKalinlikCm";
        public const string AyarAlan_KirisKalinlikCm_Aciklama = "AyarAlan_KirisKalinlikCm_Aciklama";
        public const string AyarAlan_KirisTipAdi = "AyarAlan_KirisTipAdi";
        public const string AyarAlan_KirisTipAdi_Aciklama = "AyarAlan_KirisTipAdi_Aciklama";
        public const string AyarAlan_KolonDuvarJoin = "AyarAlan_KolonDuvarJoin";
        public const string AyarAlan_KolonDuvarJoin_Aciklama = "AyarAlan_KolonDuvarJoin_Aciklama";
        public const string AyarAlan_MalzemeAdi = "AyarAlan_MalzemeAdi";
        public const string AyarAlan_MalzemeAdi_Aciklama = "AyarAlan_MalzemeAdi_Aciklama";
        public const string AyarAlan_MetrajTabloAdi = "AyarAlan_MetrajTabloAdi";
        public const string AyarAlan_MetrajTabloAdi_Aciklama = "AyarAlan_MetrajTabloAdi_Aciklama";
        public const string AyarAlan_MinSegmentCm = "AyarAlan_MinSegmentCm";
        public const string AyarAlan_MinSegmentCm_Aciklama = "AyarAlan_MinSegmentCm_Aciklama";
        /// <summary>
        /// AyarAlan_OlcumKurali shares the OlcumKurali segment with the four
        /// AyarSecenek_OlcumKurali_ keys below. The five AyarAlan_Serbest keys after it share
        /// Serbest with AyarSecenek_OlcumKurali_Serbest.
        /// </summary>
        public const string AyarAlan_OlcumKurali = "AyarAlan_OlcumKurali";
        public const string AyarAlan_OlcumKurali_Aciklama = "AyarAlan_OlcumKurali_Aciklama";
        public const string AyarAlan_PozAdlari = "AyarAlan_PozAdlari";
        public const string AyarAlan_PozAdlari_Aciklama = "AyarAlan_PozAdlari_Aciklama";
        public const string AyarAlan_PozNolari = "AyarAlan_PozNolari";
        public const string AyarAlan_PozNolari_Aciklama = "AyarAlan_PozNolari_Aciklama";
        public const string AyarAlan_SerbestEsikM2 = "AyarAlan_SerbestEsikM2";
        public const string AyarAlan_SerbestEsikM2_Aciklama = "AyarAlan_SerbestEsikM2_Aciklama";
        public const string AyarAlan_SerbestKenardakiDusulur = "AyarAlan_SerbestKenardakiDusulur";
        public const string AyarAlan_SerbestKenardakiDusulur_Aciklama = "AyarAlan_SerbestKenardakiDusulur_Aciklama";
        public const string AyarAlan_SerbestKismiAltM2 = "AyarAlan_SerbestKismiAltM2";
        public const string AyarAlan_SerbestKismiAltM2_Aciklama = "AyarAlan_SerbestKismiAltM2_Aciklama";
        public const string AyarAlan_SerbestKismiOran = "AyarAlan_SerbestKismiOran";
        public const string AyarAlan_SerbestKismiOran_Aciklama = "AyarAlan_SerbestKismiOran_Aciklama";
        public const string AyarAlan_SerbestKismiUstM2 = "AyarAlan_SerbestKismiUstM2";
        public const string AyarAlan_SerbestKismiUstM2_Aciklama = "AyarAlan_SerbestKismiUstM2_Aciklama";
        public const string AyarAlan_SivaKalinlikCm = "AyarAlan_SivaKalinlikCm";
        public const string AyarAlan_SivaKalinlikCm_Aciklama = "AyarAlan_SivaKalinlikCm_Aciklama";
        public const string AyarAlan_SoveDahil = "AyarAlan_SoveDahil";
        public const string AyarAlan_SoveDahil_Aciklama = "AyarAlan_SoveDahil_Aciklama";
        public const string AyarAlan_SoveDerinlikCm = "AyarAlan_SoveDerinlikCm";
        public const string AyarAlan_SoveDerinlikCm_Aciklama = "AyarAlan_SoveDerinlikCm_Aciklama";
        public const string AyarAlan_SoveKapanisCm = "AyarAlan_SoveKapanisCm";
        public const string AyarAlan_SoveKapanisCm_Aciklama = "AyarAlan_SoveKapanisCm_Aciklama";
        public const string AyarAlan_SoveModelle = "AyarAlan_SoveModelle";
        public const string AyarAlan_SoveModelle_Aciklama = "AyarAlan_SoveModelle_Aciklama";
        /// <summary>
        /// AyarAlan_SovePaylasim ends in Paylasim, while the option keys below use SovePaylasimi.
        /// Likewise AyarAlan_TavanKotSirasi does not match the TavanKotKaynagi option segment. So
        /// joining a field key's stem to an option name does not produce an existing AyarSecenek
        /// key.
        /// </summary>
        public const string AyarAlan_SovePaylasim = "AyarAlan_SovePaylasim";
        public const string AyarAlan_SovePaylasim_Aciklama = "AyarAlan_SovePaylasim_Aciklama";
        public const string AyarAlan_TavanAltindaKes = "AyarAlan_TavanAltindaKes";
        public const string AyarAlan_TavanAltindaKes_Aciklama = "AyarAlan_TavanAltindaKes_Aciklama";
        public const string AyarAlan_TavanBindirmeCm = "AyarAlan_TavanBindirmeCm";
        public const string AyarAlan_TavanBindirmeCm_Aciklama = "AyarAlan_TavanBindirmeCm_Aciklama";
        public const string AyarAlan_TavanKalinlikCm = "AyarAlan_TavanKalinlikCm";
        public const string AyarAlan_TavanKalinlikCm_Aciklama = "AyarAlan_TavanKalinlikCm_Aciklama";
        public const string AyarAlan_TavanKotSirasi = "AyarAlan_TavanKotSirasi";
        public const string AyarAlan_TavanKotSirasi_Aciklama = "AyarAlan_TavanKotSirasi_Aciklama";
        public const string AyarAlan_TavanTipAdi = "AyarAlan_TavanTipAdi";
        public const string AyarAlan_TavanTipAdi_Aciklama = "AyarAlan_TavanTipAdi_Aciklama";
        public const string AyarAlan_TavanUret = "AyarAlan_TavanUret";
        public const string AyarAlan_TavanUret_Aciklama = "AyarAlan_TavanUret_Aciklama";
        public const string AyarAlan_TipOnEki = "AyarAlan_TipOnEki";
        public const string AyarAlan_TipOnEki_Aciklama = "AyarAlan_TipOnEki_Aciklama";
        public const string AyarAlan_VarsayilanYukseklikCm = "AyarAlan_VarsayilanYukseklikCm";
        public const string AyarAlan_VarsayilanYukseklikCm_Aciklama = "AyarAlan_VarsayilanYukseklikCm_Aciklama";
        /// <summary>
        /// The Ayarlar block is in ordinal (code-point) order, not dictionary order. The AyarAlan,
        /// AyarGrup and AyarSecenek runs come before the Ayar_ run because their fifth character is
        /// an uppercase letter (0x41 to 0x5A), which is below '_' (0x5F). New keys placed the same
        /// way stay easy to find.
        /// </summary>
        public const string AyarGrup_DilBolge = "AyarGrup_DilBolge";
        public const string AyarGrup_Genel = "AyarGrup_Genel";
        public const string AyarGrup_Metraj = "AyarGrup_Metraj";
        public const string AyarGrup_Siva = "AyarGrup_Siva";
        public const string AyarGrup_Tavan = "AyarGrup_Tavan";
        /// <summary>
        /// Each AyarSecenek_ key has three segments: the prefix, a group name, and an option. There
        /// are three groups here: OlcumKurali with four options, SovePaylasimi with two, and
        /// TavanKotKaynagi with five. Splitting a key at its last underscore gives the option name.
        /// </summary>
        public const string AyarSecenek_OlcumKurali_Din18350 = "AyarSecenek_OlcumKurali_Din18350";
        public const string AyarSecenek_OlcumKurali_Nrm2 = "AyarSecenek_OlcumKurali_Nrm2";
        public const string AyarSecenek_OlcumKurali_Serbest = "AyarSecenek_OlcumKurali_Serbest";
        public const string AyarSecenek_OlcumKurali_Turkiye = "AyarSecenek_OlcumKurali_Turkiye";
        public const string AyarSecenek_SovePaylasimi_Bol = "AyarSecenek_SovePaylasimi_Bol";
        public const string AyarSecenek_SovePaylasimi_Tam = "AyarSecenek_SovePaylasimi_Tam";
        /// <summary>
        /// Four TavanKotKaynagi option names (Ceiling, Doseme, Duvar, Kat) recur as final segments
        /// of the TavanKot_ keys near the end of the class. Bbox appears only here and in
        /// Ayar_BboxUyari, and OdaUstSiniri appears only under TavanKot_.
        /// </summary>
        public const string AyarSecenek_TavanKotKaynagi_Bbox = "AyarSecenek_TavanKotKaynagi_Bbox";
        public const string AyarSecenek_TavanKotKaynagi_Ceiling = "AyarSecenek_TavanKotKaynagi_Ceiling";
        public const string AyarSecenek_TavanKotKaynagi_Doseme = "AyarSecenek_TavanKotKaynagi_Doseme";
        public const string AyarSecenek_TavanKotKaynagi_Duvar = "AyarSecenek_TavanKotKaynagi_Duvar";
        public const string AyarSecenek_TavanKotKaynagi_Kat = "AyarSecenek_TavanKotKaynagi_Kat";
        /// <summary>
        /// The twenty-eight Ayar_ keys follow the AyarSecenek run, as ordinal order requires.
        /// Ayar_Aciklama is a key in its own right and not a partner of any other key.
        /// </summary>
        public const string Ayar_Aciklama = "Ayar_Aciklama";
        public const string Ayar_AralikDisi = "Ayar_AralikDisi";
        public const string Ayar_Asagi = "Ayar_Asagi";
        public const string Ayar_Baslik = "Ayar_Baslik";
        public const string Ayar_BboxUyari = "Ayar_BboxUyari";
        public const string Ayar_BosBirakilamaz = "Ayar_BosBirakilamaz";
        /// <summary>
        /// Ayar_CsvBolgesiAciklama joins Aciklama without an underscore, unlike the AyarAlan pairs.
        /// Appending "_Aciklama" to Ayar_CsvBolgesi therefore gives a value that no member holds.
        /// </summary>
        public const string Ayar_CsvBolgesi = "Ayar_CsvBolgesi";
        public const string Ayar_CsvBolgesiAciklama = "Ayar_CsvBolgesiAciklama";
        /// <summary>
        /// Ayar_CsvDilIleAyni sorts before Ayar_CsvEn, Ayar_CsvEs and Ayar_CsvTr because 'D' (0x44)
        /// is below 'E' and 'T'. The four keys are siblings under the Csv stem.
        /// </summary>
        public const string Ayar_CsvDilIleAyni = "Ayar_CsvDilIleAyni";
        public const string Ayar_CsvEn = "Ayar_CsvEn";
        public const string Ayar_CsvEs = "Ayar_CsvEs";
        public const string Ayar_CsvTr = "Ayar_CsvTr";
        /// <summary>
        /// Ayar_Dil comes before Ayar_DilNotu, Ayar_DilOtomatik and Ayar_DilYenidenBaslat because a
        /// string that is a prefix of another sorts ahead of it.
        /// </summary>
        public const string Ayar_Dil = "Ayar_Dil";
        public const string Ayar_DilNotu = "Ayar_DilNotu";
        public const string Ayar_DilOtomatik = "Ayar_DilOtomatik";
        public const string Ayar_DilYenidenBaslat = "Ayar_DilYenidenBaslat";
        public const string Ayar_DosyaYolu = "Ayar_DosyaYolu";
        public const string Ayar_Kaydedildi = "Ayar_Kaydedildi";
        public const string Ayar_Kaydedilemedi = "Ayar_Kaydedilemedi";
        /// <summary>
        /// These three keys carry Sutunu as a suffix, whereas the Olcu, Kural, Metraj, Rapor and
        /// Uretim families use Sutun as a separate underscore segment. A search for "_Sutun_"
        /// therefore skips them.
        /// </summary>
        public const string Ayar_PozAdSutunu = "Ayar_PozAdSutunu";
        public const string Ayar_PozNoSutunu = "Ayar_PozNoSutunu";
        public const string Ayar_PozTipSutunu = "Ayar_PozTipSutunu";
        public const string Ayar_PozVarsayilan = "Ayar_PozVarsayilan";
        public const string Ayar_SayiDegil = "Ayar_SayiDegil";
        public const string Ayar_TipAdiGuncellendi = "Ayar_TipAdiGuncellendi";
        public const string Ayar_Varsayilanlar = "Ayar_Varsayilanlar";
        public const string Ayar_VarsayilanlarSoru = "Ayar_VarsayilanlarSoru";
        public const string Ayar_Yukari = "Ayar_Yukari";

        /// <summary>
        /// The four Cephe_ keys are in ordinal order (Bati, Dogu, Guney, Kuzey) and sit under no
        /// section marker.
        /// </summary>
        public const string Cephe_Bati = "Cephe_Bati";
        public const string Cephe_Dogu = "Cephe_Dogu";
        public const string Cephe_Guney = "Cephe_Guney";
        public const string Cephe_Kuzey = "Cephe_Kuzey";

        // ---- CSV
        public const string Csv_Aciklama = "Csv_Aciklama";
        /// <summary>
        /// Csv_Brut, Csv_Net, Csv_Hacim, Csv_Kat and Csv_Mahal end like Rapor_Sutun_Brut,
        /// Rapor_Sutun_Net, Rapor_Sutun_Hacim, Rapor_Sutun_Kat and Schedule_Mahal. Each prefix
        /// makes a separate value, so these groups share no key.
        /// </summary>
        public const string Csv_Brut = "Csv_Brut";
        public const string Csv_EklenenBosluk = "Csv_EklenenBosluk";
        public const string Csv_Eleman = "Csv_Eleman";
        public const string Csv_FaturaAlani = "Csv_FaturaAlani";
        public const string Csv_Hacim = "Csv_Hacim";
        /// <summary>
        /// Csv_Kat precedes Csv_Kategori because it is a prefix of it. The same rule puts Csv_Mahal
        /// before Csv_MahalOzeti.
        /// </summary>
        public const string Csv_Kat = "Csv_Kat";
        public const string Csv_Kategori = "Csv_Kategori";
        public const string Csv_KuralEsasi = "Csv_KuralEsasi";
        public const string Csv_Mahal = "Csv_Mahal";
        public const string Csv_MahalOzeti = "Csv_MahalOzeti";
        public const string Csv_Net = "Csv_Net";
        public const string Csv_OlcuEsasi = "Csv_OlcuEsasi";
        public const string Csv_PozOzeti = "Csv_PozOzeti";
        public const string Csv_SivaAlani = "Csv_SivaAlani";
        public const string Csv_Sove = "Csv_Sove";
        public const string Csv_TipPoz = "Csv_TipPoz";
        /// <summary>
        /// Each of the three Csv_Toplam keys ends like an existing plain Csv_ key:
        /// Csv_ToplamFaturaAlani matches Csv_FaturaAlani, Csv_ToplamSivaAlani matches
        /// Csv_SivaAlani, and Csv_ToplamUzunluk matches Csv_Uzunluk.
        /// </summary>
        public const string Csv_ToplamFaturaAlani = "Csv_ToplamFaturaAlani";
        public const string Csv_ToplamSivaAlani = "Csv_ToplamSivaAlani";
        public const string Csv_ToplamUzunluk = "Csv_ToplamUzunluk";
        public const string Csv_Uzunluk = "Csv_Uzunluk";
        public const string Csv_Yukseklik = "Csv_Yukseklik";

        // ---- Deneme sürümü
        public const string Deneme_Aciklama = "Deneme_Aciklama";
        /// <summary>
        /// Deneme_Basladi, Deneme_Baslat and Deneme_Baslik order as shown for two reasons. After
        /// the shared "Basl", 'a' is below 'i'. After "Basla", 'd' is below 't'. Deneme_Bitti and
        /// Deneme_Durum_Bitti differ only by the Durum segment and are separate keys.
        /// </summary>
        public const string Deneme_Basladi = "Deneme_Basladi";
        public const string Deneme_Baslat = "Deneme_Baslat";
        public const string Deneme_Baslik = "Deneme_Baslik";
        public const string Deneme_Bitti = "Deneme_Bitti";
        public const string Deneme_Durum_Bitti = "Deneme_Durum_Bitti";
        public const string Deneme_Durum_Suruyor = "Deneme_Durum_Suruyor";
        public const string Deneme_Kalan = "Deneme_Kalan";
        public const string Deneme_SonGun = "Deneme_SonGun";
        public const string Deneme_ZatenKullanildi = "Deneme_ZatenKullanildi";

        // ---- Eğri elemanlar
        public const string Egri_Baslik = "Egri_Baslik";
        /// <summary>
        /// Egri_UyariDis and Egri_UyariOda join Uyari to the next word without an underscore, so
        /// listing keys by the Uyari_ prefix misses them. Egri_Yer_DisCephe is the only Egri key
        /// with three segments. Egri_RaporSatiri and Egri_TavanRaporSatiri are distinct values.
        /// </summary>
        public const string Egri_DevamEderseniz = "Egri_DevamEderseniz";
        public const string Egri_Gerekce = "Egri_Gerekce";
        public const string Egri_JoinAtlandi = "Egri_JoinAtlandi";
        public const string Egri_Kapsam = "Egri_Kapsam";
        public const string Egri_RaporOzet = "Egri_RaporOzet";
        public const string Egri_RaporSatiri = "Egri_RaporSatiri";
        public const string Egri_TavanAtlandi = "Egri_TavanAtlandi";
        public const string Egri_TavanRaporSatiri = "Egri_TavanRaporSatiri";
        /// <summary>
        /// The three Egri_Tur keys (Elips, Spline, Yay) are adjacent and in ordinal order.
        /// </summary>
        public const string Egri_TurElips = "Egri_TurElips";
        public const string Egri_TurSpline = "Egri_TurSpline";
        public const string Egri_TurYay = "Egri_TurYay";
        public const string Egri_UyariDis = "Egri_UyariDis";
        public const string Egri_UyariOda = "Egri_UyariOda";
        public const string Egri_VeDahaFazla = "Egri_VeDahaFazla";
        public const string Egri_Yer_DisCephe = "Egri_Yer_DisCephe";

        /// <summary>
        /// This second Kural_ run continues the Kural keys from the top of the class. Kural_Kismi
        /// and Kural_KismiBant are separate values, as are Kural_Fark and Kural_FarkYok.
        /// Kural_Not_KapsamDisi and Kural_Not_Kenar join the three Kural_Not_ keys declared
        /// earlier.
        /// </summary>
        public const string Kural_Atif = "Kural_Atif";
        public const string Kural_Dusulen = "Kural_Dusulen";
        public const string Kural_Dusulmeyen = "Kural_Dusulmeyen";
        public const string Kural_Esik = "Kural_Esik";
        public const string Kural_Fark = "Kural_Fark";
        public const string Kural_FarkYok = "Kural_FarkYok";
        public const string Kural_FaturaToplam = "Kural_FaturaToplam";
        public const string Kural_FizikselToplam = "Kural_FizikselToplam";
        public const string Kural_Kismi = "Kural_Kismi";
        public const string Kural_KismiBant = "Kural_KismiBant";
        public const string Kural_Not_KapsamDisi = "Kural_Not_KapsamDisi";
        public const string Kural_Not_Kenar = "Kural_Not_Kenar";
        public const string Kural_Olculemeyen = "Kural_Olculemeyen";

        /// <summary>
        /// This second Lisans_ run is sorted by code point, not by culture-aware comparison.
        /// Lisans_DurumSorgulaniyor precedes the Lisans_Durum_ keys because 'S' is 0x53 and '_' is
        /// 0x5F. Lisans_AnahtariGirin follows Lisans_AnahtarYapistir because lowercase 'i' (0x69)
        /// is above uppercase 'Y' (0x59).
        /// </summary>
        public const string Lisans_Aktifsiz = "Lisans_Aktifsiz";
        public const string Lisans_AktifsizKisa = "Lisans_AktifsizKisa";
        public const string Lisans_AnahtarBos = "Lisans_AnahtarBos";
        public const string Lisans_AnahtarGecersiz = "Lisans_AnahtarGecersiz";
        public const string Lisans_AnahtarGizli = "Lisans_AnahtarGizli";
        public const string Lisans_AnahtarKabulEdilmedi = "Lisans_AnahtarKabulEdilmedi";
        public const string Lisans_AnahtarMaskeli = "Lisans_AnahtarMaskeli";
        public const string Lisans_AnahtarYapistir = "Lisans_AnahtarYapistir";
        public const string Lisans_AnahtariGirin = "Lisans_AnahtariGirin";
        public const string Lisans_BaskaCihazKisa = "Lisans_BaskaCihazKisa";
        public const string Lisans_Bitis = "Lisans_Bitis";
        public const string Lisans_BitisTarihi = "Lisans_BitisTarihi";
        /// <summary>
        /// Lisans_CevrimdisiDoldu and Lisans_Durum_CevrimdisiDoldu are different keys. The same
        /// pairing of a plain Lisans_ key with a Lisans_Durum_ key of the same ending exists for
        /// Aktifsiz, BaskaCihaz, CihazLimiti and SuresiDoldu. Lisans_Durum_EtkinCevrimdisi and
        /// Lisans_Durum_Gecersiz have no such plain partner.
        /// </summary>
        public const string Lisans_CevrimdisiDoldu = "Lisans_CevrimdisiDoldu";
        public const string Lisans_CevrimdisiKalan = "Lisans_CevrimdisiKalan";
        public const string Lisans_CevrimdisiKayitYok = "Lisans_CevrimdisiKayitYok";
        /// <summary>
        /// The CihazCikar keys come before Lisans_CihazLimiti and Lisans_CihazSayaci, which in turn
        /// come before Lisans_CihaziCikar. The reason is that the lowercase 'i' after "Cihaz" sorts
        /// above every uppercase letter.
        /// </summary>
        public const string Lisans_CihazCikarOnay = "Lisans_CihazCikarOnay";
        public const string Lisans_CihazCikarSoru = "Lisans_CihazCikarSoru";
        public const string Lisans_CihazCikarildi = "Lisans_CihazCikarildi";
        public const string Lisans_CihazLimiti = "Lisans_CihazLimiti";
        public const string Lisans_CihazSayaci = "Lisans_CihazSayaci";
        public const string Lisans_CihaziCikar = "Lisans_CihaziCikar";
        public const string Lisans_DurumSorgulaniyor = "Lisans_DurumSorgulaniyor";
        public const string Lisans_Durum_Aktifsiz = "Lisans_Durum_Aktifsiz";
        public const string Lisans_Durum_BaskaCihaz = "Lisans_Durum_BaskaCihaz";
        public const string Lisans_Durum_CevrimdisiDoldu = "Lisans_Durum_CevrimdisiDoldu";
        public const string Lisans_Durum_CihazLimiti = "Lisans_Durum_CihazLimiti";
        public const string Lisans_Durum_EtkinCevrimdisi = "Lisans_Durum_EtkinCevrimdisi";
        public const string Lisans_Durum_Gecersiz = "Lisans_Durum_Gecersiz";
        public const string Lisans_Durum_SuresiDoldu = "Lisans_Durum_SuresiDoldu";
        public const string Lisans_EtkinlestirmeBasarisiz = "Lisans_EtkinlestirmeBasarisiz";
        public const string Lisans_KontrolEdilemedi = "Lisans_KontrolEdilemedi";
        public const string Lisans_SaatKurcalandi = "Lisans_SaatKurcalandi";
        public const string Lisans_SaatKurcalandiKisa = "Lisans_SaatKurcalandiKisa";
        public const string Lisans_SatinAl = "Lisans_SatinAl";
        public const string Lisans_SunucuyaUlasilamadi = "Lisans_SunucuyaUlasilamadi";
        public const string Lisans_YanitOkunamadi = "Lisans_YanitOkunamadi";
        public const string Lisans_YapilandirmaEksik = "Lisans_YapilandirmaEksik";

        public const string Malzeme_Dis = "Malzeme_Dis";

        // ---- Metraj
        public const string Metraj_BuTabloPaftalarda = "Metraj_BuTabloPaftalarda";
        /// <summary>
        /// The Metraj section contains three subfamilies: Metraj_Not_ with eight keys,
        /// Metraj_Sutun_ with three, and Metraj_Uyari_ with nine here plus Metraj_Uyari_KaplamaKisa
        /// near the top. Ordinal order puts Metraj_PaftaYeriKorundu before Metraj_PaftayaKoyma
        /// because 'Y' (0x59) is below 'y' (0x79).
        /// </summary>
        public const string Metraj_CsvSuzgeci = "Metraj_CsvSuzgeci";
        public const string Metraj_CsvYazilamadi = "Metraj_CsvYazilamadi";
        public const string Metraj_CsvYazildi = "Metraj_CsvYazildi";
        public const string Metraj_EskiSivaUyarisi = "Metraj_EskiSivaUyarisi";
        public const string Metraj_KaydetBasligi = "Metraj_KaydetBasligi";
        public const string Metraj_MahalOzetiTablo = "Metraj_MahalOzetiTablo";
        public const string Metraj_Mahalsiz = "Metraj_Mahalsiz";
        public const string Metraj_ModEksik = "Metraj_ModEksik";
        public const string Metraj_ModFazla = "Metraj_ModFazla";
        public const string Metraj_Not_Brut = "Metraj_Not_Brut";
        public const string Metraj_Not_Net = "Metraj_Not_Net";
        public const string Metraj_Not_OlcuEsasi = "Metraj_Not_OlcuEsasi";
        /// <summary>
        /// Metraj_Not_PozMiktari and Metraj_Not_TabloPozMiktari are distinct keys. Olcu_PozMiktari,
        /// in the Olcu section, is a third value with the same ending.
        /// </summary>
        public const string Metraj_Not_PozMiktari = "Metraj_Not_PozMiktari";
        public const string Metraj_Not_Sove = "Metraj_Not_Sove";
        public const string Metraj_Not_SovePaylasimi = "Metraj_Not_SovePaylasimi";
        public const string Metraj_Not_TabloPozMiktari = "Metraj_Not_TabloPozMiktari";
        public const string Metraj_Not_Uzunluk = "Metraj_Not_Uzunluk";
        public const string Metraj_Pafta = "Metraj_Pafta";
        public const string Metraj_PaftaSecimi = "Metraj_PaftaSecimi";
        public const string Metraj_PaftaYeriKorundu = "Metraj_PaftaYeriKorundu";
        public const string Metraj_PaftayaKoyma = "Metraj_PaftayaKoyma";
        public const string Metraj_ParametresiYazilan = "Metraj_ParametresiYazilan";
        public const string Metraj_PaylasilanParametre = "Metraj_PaylasilanParametre";
        public const string Metraj_PozOzetiTablo = "Metraj_PozOzetiTablo";
        public const string Metraj_RaporBasligi = "Metraj_RaporBasligi";
        public const string Metraj_SivaElemaniYok = "Metraj_SivaElemaniYok";
        public const string Metraj_SivaYok = "Metraj_SivaYok";
        public const string Metraj_SovePaylasimiTablo = "Metraj_SovePaylasimiTablo";
        public const string Metraj_Sutun_Mod = "Metraj_Sutun_Mod";
        public const string Metraj_Sutun_Pozlar = "Metraj_Sutun_Pozlar";
        public const string Metraj_Sutun_ToplamSove = "Metraj_Sutun_ToplamSove";
        public const string Metraj_TabloKomutAdi = "Metraj_TabloKomutAdi";
        public const string Metraj_TabloRaporBasligi = "Metraj_TabloRaporBasligi";
        public const string Metraj_TablodakiPozOzeti = "Metraj_TablodakiPozOzeti";
        public const string Metraj_Uyari_AtlananBos = "Metraj_Uyari_AtlananBos";
        public const string Metraj_Uyari_AtlananBosKisa = "Metraj_Uyari_AtlananBosKisa";
        /// <summary>
        /// Metraj_Uyari_Kaplama, Metraj_Uyari_KaplamaKisa and Olcu_KaplamaUyarisi all contain
        /// Kaplama but are three unrelated strings. The same is true of Metraj_Uyari_AtlananBos and
        /// its Kisa form.
        /// </summary>
        public const string Metraj_Uyari_Kaplama = "Metraj_Uyari_Kaplama";
        public const string Metraj_Uyari_LegendKaldirildi = "Metraj_Uyari_LegendKaldirildi";
        public const string Metraj_Uyari_ModFarki = "Metraj_Uyari_ModFarki";
        public const string Metraj_Uyari_OndalikNokta = "Metraj_Uyari_OndalikNokta";
        public const string Metraj_Uyari_PaftayaKonamadi = "Metraj_Uyari_PaftayaKonamadi";
        public const string Metraj_Uyari_PozNoYok = "Metraj_Uyari_PozNoYok";
        public const string Metraj_Uyari_SoveDahilDegil = "Metraj_Uyari_SoveDahilDegil";
        public const string Metraj_YeniOlusturuldu = "Metraj_YeniOlusturuldu";
        public const string Metraj_Yenilendi = "Metraj_Yenilendi";
        public const string Metraj_Yerlesemedi = "Metraj_Yerlesemedi";
        public const string Metraj_Yerlesti = "Metraj_Yerlesti";

        // ---- Ölçü
        public const string Olcu_CepheHatasi = "Olcu_CepheHatasi";
        /// <summary>
        /// The Olcu section contains Olcu_Not_ with four keys, Olcu_Secenek_ with four, Olcu_Sutun_
        /// with ten, Olcu_Tablo_ with two and three Olcu_Yenilenen keys. The five Olcu_Sove keys
        /// (SoveAktif, SoveDerinligi, SoveDiger, SoveKaynakKalinlik, SovePaylasimModu) add no extra
        /// underscore segment.
        /// </summary>
        public const string Olcu_ElenenNet = "Olcu_ElenenNet";
        public const string Olcu_Gorunum = "Olcu_Gorunum";
        public const string Olcu_IslemAdi = "Olcu_IslemAdi";
        public const string Olcu_KaplamaUyarisi = "Olcu_KaplamaUyarisi";
        public const string Olcu_NetVeZincir = "Olcu_NetVeZincir";
        public const string Olcu_Not_DisOlcu = "Olcu_Not_DisOlcu";
        public const string Olcu_Not_Eksik = "Olcu_Not_Eksik";
        public const string Olcu_Not_IcOlcu = "Olcu_Not_IcOlcu";
        public const string Olcu_Not_KabaYapi = "Olcu_Not_KabaYapi";
        public const string Olcu_OlcuTipi = "Olcu_OlcuTipi";
        public const string Olcu_PozMiktari = "Olcu_PozMiktari";
        public const string Olcu_RaporBasligi = "Olcu_RaporBasligi";
        public const string Olcu_Secenek_DisCepheler = "Olcu_Secenek_DisCepheler";
        public const string Olcu_Secenek_IcVeDis = "Olcu_Secenek_IcVeDis";
        public const string Olcu_Secenek_SeciliOdalar = "Olcu_Secenek_SeciliOdalar";
        public const string Olcu_Secenek_TumOdalar = "Olcu_Secenek_TumOdalar";
        public const string Olcu_SoveAktif = "Olcu_SoveAktif";
        public const string Olcu_SoveDerinligi = "Olcu_SoveDerinligi";
        public const string Olcu_SoveDiger = "Olcu_SoveDiger";
        public const string Olcu_SoveKaynakKalinlik = "Olcu_SoveKaynakKalinlik";
        public const string Olcu_SovePaylasimModu = "Olcu_SovePaylasimModu";
        public const string Olcu_Sutun_BlokOlcusu = "Olcu_Sutun_BlokOlcusu";
        public const string Olcu_Sutun_Cephe = "Olcu_Sutun_Cephe";
        public const string Olcu_Sutun_DolulukBosluk = "Olcu_Sutun_DolulukBosluk";
        public const string Olcu_Sutun_Mahal = "Olcu_Sutun_Mahal";
        public const string Olcu_Sutun_NetDegerler = "Olcu_Sutun_NetDegerler";
        public const string Olcu_Sutun_NetOlcu = "Olcu_Sutun_NetOlcu";
        public const string Olcu_Sutun_Parca = "Olcu_Sutun_Parca";
        /// <summary>
        /// Olcu_Sutun_Zincir precedes Olcu_Sutun_ZincirBoyu and Olcu_Sutun_ZincirParcasi because it
        /// is their common prefix. The same rule places Olcu_Sutun_NetDegerler before
        /// Olcu_Sutun_NetOlcu, since 'D' is below 'O'.
        /// </summary>
        public const string Olcu_Sutun_Zincir = "Olcu_Sutun_Zincir";
        public const string Olcu_Sutun_ZincirBoyu = "Olcu_Sutun_ZincirBoyu";
        public const string Olcu_Sutun_ZincirParcasi = "Olcu_Sutun_ZincirParcasi";
        public const string Olcu_Tablo_DisCephe = "Olcu_Tablo_DisCephe";
        public const string Olcu_Tablo_IcMahal = "Olcu_Tablo_IcMahal";
        public const string Olcu_TarifeBasligi = "Olcu_TarifeBasligi";
        public const string Olcu_TarifeMetni = "Olcu_TarifeMetni";
        /// <summary>
        /// The Olcu_Yenilenen keys (Bina, Dis, Ic) are separate from Uretim_YenilenenDis and
        /// Uretim_YenilenenDuvar. Olcu_YenilenenDis and Uretim_YenilenenDis share an ending but
        /// have different prefixes.
        /// </summary>
        public const string Olcu_YenilenenBina = "Olcu_YenilenenBina";
        public const string Olcu_YenilenenDis = "Olcu_YenilenenDis";
        public const string Olcu_YenilenenIc = "Olcu_YenilenenIc";

        // ---- Ortak
        public const string Ortak_Adet = "Ortak_Adet";
        /// <summary>
        /// The Ortak section holds nineteen keys. Four more Ortak keys are declared at the top of
        /// the class. Ortak_Kopyala and Ortak_PanoyaKopyala are distinct values, as are Ortak_Adet
        /// and Schedule_Adet, and Ortak_Toplam and Schedule_GenelToplam.
        /// </summary>
        public const string Ortak_Bilgi = "Ortak_Bilgi";
        public const string Ortak_Devam = "Ortak_Devam";
        public const string Ortak_DevamEdilsinMi = "Ortak_DevamEdilsinMi";
        public const string Ortak_Evet = "Ortak_Evet";
        public const string Ortak_Hata = "Ortak_Hata";
        public const string Ortak_Hayir = "Ortak_Hayir";
        public const string Ortak_Kapat = "Ortak_Kapat";
        public const string Ortak_Kaydet = "Ortak_Kaydet";
        public const string Ortak_Kopyala = "Ortak_Kopyala";
        public const string Ortak_ModelDegismedi = "Ortak_ModelDegismedi";
        public const string Ortak_PanoyaKopyala = "Ortak_PanoyaKopyala";
        public const string Ortak_Tamam = "Ortak_Tamam";
        public const string Ortak_Toplam = "Ortak_Toplam";
        public const string Ortak_UrunAdi = "Ortak_UrunAdi";
        public const string Ortak_Uyari = "Ortak_Uyari";
        public const string Ortak_Uygula = "Ortak_Uygula";
        public const string Ortak_Var = "Ortak_Var";
        public const string Ortak_Yok = "Ortak_Yok";

        /// <summary>
        /// The five Poz_ keys are in ordinal order and sit under no section marker. Their endings
        /// differ from the Kategori_ keys, as noted there.
        /// </summary>
        public const string Poz_DisCephe = "Poz_DisCephe";
        public const string Poz_IcDuvar = "Poz_IcDuvar";
        public const string Poz_KirisAlti = "Poz_KirisAlti";
        public const string Poz_KirisYan = "Poz_KirisYan";
        public const string Poz_Tavan = "Poz_Tavan";

        /// <summary>
        /// This group has six Rapor_Sutun_ keys and Rapor_UyarilarBasligi.
        /// Rapor_Sutun_ToplamSivaAlani and Csv_ToplamSivaAlani share an ending but are different
        /// keys.
        /// </summary>
        public const string Rapor_Sutun_Brut = "Rapor_Sutun_Brut";
        public const string Rapor_Sutun_Detay = "Rapor_Sutun_Detay";
        public const string Rapor_Sutun_Hacim = "Rapor_Sutun_Hacim";
        public const string Rapor_Sutun_Kat = "Rapor_Sutun_Kat";
        public const string Rapor_Sutun_Net = "Rapor_Sutun_Net";
        public const string Rapor_Sutun_ToplamSivaAlani = "Rapor_Sutun_ToplamSivaAlani";
        public const string Rapor_UyarilarBasligi = "Rapor_UyarilarBasligi";

        /// <summary>
        /// There are nine Schedule_ keys. Schedule_NetAlan, Schedule_SivaAlani and
        /// Schedule_SoveAlan end like Sp_NetAlan, Sp_SivaAlani and Sp_SoveAlan, and Schedule_Mahal
        /// ends like Sp_Mahal and Csv_Mahal. Each is still its own value.
        /// </summary>
        public const string Schedule_Adet = "Schedule_Adet";
        public const string Schedule_Baslik = "Schedule_Baslik";
        public const string Schedule_GenelToplam = "Schedule_GenelToplam";
        public const string Schedule_ImalatinCinsi = "Schedule_ImalatinCinsi";
        public const string Schedule_Mahal = "Schedule_Mahal";
        public const string Schedule_NetAlan = "Schedule_NetAlan";
        public const string Schedule_PozNo = "Schedule_PozNo";
        public const string Schedule_SivaAlani = "Schedule_SivaAlani";
        public const string Schedule_SoveAlan = "Schedule_SoveAlan";

        // ---- Şerit sekmesi
        public const string Serit_Ayarlar_Aciklama = "Serit_Ayarlar_Aciklama";
        /// <summary>
        /// The Serit block groups eight stems (Ayarlar, DisSiva, Lisans, MetrajTablo, NativeTest,
        /// OlcuAt, SivaMetraj, SivaUret). Each stem has an _Aciklama, an _Ipucu and a _Metin key,
        /// twenty-four keys in all. Within a triple those three suffixes appear in ordinal order.
        /// For example, Serit_OlcuAt plus "_Ipucu" gives Serit_OlcuAt_Ipucu.
        /// </summary>
        public const string Serit_Ayarlar_Ipucu = "Serit_Ayarlar_Ipucu";
        public const string Serit_Ayarlar_Metin = "Serit_Ayarlar_Metin";
        public const string Serit_DisSiva_Aciklama = "Serit_DisSiva_Aciklama";
        public const string Serit_DisSiva_Ipucu = "Serit_DisSiva_Ipucu";
        public const string Serit_DisSiva_Metin = "Serit_DisSiva_Metin";
        public const string Serit_Lisans_Aciklama = "Serit_Lisans_Aciklama";
        public const string Serit_Lisans_Ipucu = "Serit_Lisans_Ipucu";
        public const string Serit_Lisans_Metin = "Serit_Lisans_Metin";
        public const string Serit_MetrajTablo_Aciklama = "Serit_MetrajTablo_Aciklama";
        public const string Serit_MetrajTablo_Ipucu = "Serit_MetrajTablo_Ipucu";
        public const string Serit_MetrajTablo_Metin = "Serit_MetrajTablo_Metin";
        public const string Serit_NativeTest_Aciklama = "Serit_NativeTest_Aciklama";
        public const string Serit_NativeTest_Ipucu = "Serit_NativeTest_Ipucu";
        public const string Serit_NativeTest_Metin = "Serit_NativeTest_Metin";
        public const string Serit_OlcuAt_Aciklama = "Serit_OlcuAt_Aciklama";
        public const string Serit_OlcuAt_Ipucu = "Serit_OlcuAt_Ipucu";
        public const string Serit_OlcuAt_Metin = "Serit_OlcuAt_Metin";
        /// <summary>
        /// Serit_Panel, Serit_PanelGelistirme and Serit_Sekme carry none of the triple suffixes and
        /// bring the block to twenty-seven keys. Serit_Sekme sorts before Serit_SivaMetraj_Aciklama
        /// because 'e' is below 'i'.
        /// </summary>
        public const string Serit_Panel = "Serit_Panel";
        public const string Serit_PanelGelistirme = "Serit_PanelGelistirme";
        public const string Serit_Sekme = "Serit_Sekme";
        public const string Serit_SivaMetraj_Aciklama = "Serit_SivaMetraj_Aciklama";
        public const string Serit_SivaMetraj_Ipucu = "Serit_SivaMetraj_Ipucu";
        public const string Serit_SivaMetraj_Metin = "Serit_SivaMetraj_Metin";
        public const string Serit_SivaUret_Aciklama = "Serit_SivaUret_Aciklama";
        public const string Serit_SivaUret_Ipucu = "Serit_SivaUret_Ipucu";
        public const string Serit_SivaUret_Metin = "Serit_SivaUret_Metin";

        /// <summary>
        /// There are seven Sove_ keys in ordinal order. Sove_Uretildi precedes
        /// Sove_UretilemeyenSegment because, after "Uretil", 'd' is below 'e'. Csv_Sove and
        /// Metraj_Not_Sove are not part of this family.
        /// </summary>
        public const string Sove_EskiSilindi = "Sove_EskiSilindi";
        public const string Sove_KapanisCozulemedi = "Sove_KapanisCozulemedi";
        public const string Sove_KasaTamKapatiyor = "Sove_KasaTamKapatiyor";
        public const string Sove_Modellenmedi = "Sove_Modellenmedi";
        public const string Sove_Uretildi = "Sove_Uretildi";
        public const string Sove_UretilemeyenSegment = "Sove_UretilemeyenSegment";
        public const string Sove_YaklasikOlcu = "Sove_YaklasikOlcu";

        /// <summary>
        /// This second Sp_ run holds seven keys; two more are in the opening block.
        /// Sp_ParametreBaglanamadi and Sp_ParametreBaglanamadiHata are separate values, as are
        /// Sp_PozAdi and Sp_PozKodu.
        /// </summary>
        public const string Sp_NetAlan = "Sp_NetAlan";
        public const string Sp_ParametreBaglanamadi = "Sp_ParametreBaglanamadi";
        public const string Sp_ParametreBaglanamadiHata = "Sp_ParametreBaglanamadiHata";
        public const string Sp_PozAdi = "Sp_PozAdi";
        public const string Sp_PozKodu = "Sp_PozKodu";
        public const string Sp_SivaAlani = "Sp_SivaAlani";
        public const string Sp_SoveAlan = "Sp_SoveAlan";

        /// <summary>
        /// Four of the five TavanKot_ endings (Ceiling, Doseme, Duvar, Kat) match the
        /// AyarSecenek_TavanKotKaynagi_ options. OdaUstSiniri has no option counterpart.
        /// </summary>
        public const string TavanKot_Ceiling = "TavanKot_Ceiling";
        public const string TavanKot_Doseme = "TavanKot_Doseme";
        public const string TavanKot_Duvar = "TavanKot_Duvar";
        public const string TavanKot_Kat = "TavanKot_Kat";
        public const string TavanKot_OdaUstSiniri = "TavanKot_OdaUstSiniri";

        /// <summary>
        /// The two Tip_ keys are the whole Tip family. Tip_KalinlikGuncellendi and
        /// Ayar_TipAdiGuncellendi both end in Guncellendi but sit under different prefixes.
        /// </summary>
        public const string Tip_KalinlikGuncellendi = "Tip_KalinlikGuncellendi";
        public const string Tip_KullaniciTipiCakismasi = "Tip_KullaniciTipiCakismasi";

        // ---- Üretim raporu
        public const string Uretim_AsmaTavandaKesilen = "Uretim_AsmaTavandaKesilen";
        /// <summary>
        /// In the Uretim section, Uretim_DisKaynak is the base of Uretim_DisKaynak_Otomatik and
        /// Uretim_DisKaynak_Secilen, the only variants here formed with an extra underscore
        /// segment. Uretim_YenilenenDis and Uretim_YenilenenDuvar close the section.
        /// </summary>
        public const string Uretim_AyrintiliGunluk = "Uretim_AyrintiliGunluk";
        public const string Uretim_BosKirintiSilindi = "Uretim_BosKirintiSilindi";
        public const string Uretim_DisKaynak = "Uretim_DisKaynak";
        public const string Uretim_DisKaynak_Otomatik = "Uretim_DisKaynak_Otomatik";
        public const string Uretim_DisKaynak_Secilen = "Uretim_DisKaynak_Secilen";
        public const string Uretim_DisKolonKapali = "Uretim_DisKolonKapali";
        public const string Uretim_DisKolonSivasi = "Uretim_DisKolonSivasi";
        public const string Uretim_DisPozNotu = "Uretim_DisPozNotu";
        public const string Uretim_DisRaporBasligi = "Uretim_DisRaporBasligi";
        public const string Uretim_DisUretilenDuvar = "Uretim_DisUretilenDuvar";
        public const string Uretim_JoinBirlesim = "Uretim_JoinBirlesim";
        public const string Uretim_KapiPencereBoslugu = "Uretim_KapiPencereBoslugu";
        public const string Uretim_KirisArkasiDusuldu = "Uretim_KirisArkasiDusuldu";
        public const string Uretim_KirisSivasi = "Uretim_KirisSivasi";
        public const string Uretim_KirisinBoldugusTavan = "Uretim_KirisinBoldugusTavan";
        public const string Uretim_KolonDuvarJoin = "Uretim_KolonDuvarJoin";
        /// <summary>
        /// Uretim_KolonSivasi and Uretim_Sutun_KolonSivasi are separate keys, as are
        /// Uretim_KirisSivasi and Uretim_Sutun_KirisSivasi. Uretim_DisKolonSivasi is a third key
        /// with the KolonSivasi ending.
        /// </summary>
        public const string Uretim_KolonSivasi = "Uretim_KolonSivasi";
        public const string Uretim_KullanilanTip = "Uretim_KullanilanTip";
        public const string Uretim_OdaTablosuBaslik = "Uretim_OdaTablosuBaslik";
        public const string Uretim_RaporBasligi = "Uretim_RaporBasligi";
        public const string Uretim_SivaYapistirma = "Uretim_SivaYapistirma";
        /// <summary>
        /// These five Uretim_Sutun_ keys, together with Uretim_Sutun_AtlananSegment in the opening
        /// block, make up the six column keys of the Uretim family.
        /// </summary>
        public const string Uretim_Sutun_KirisSivasi = "Uretim_Sutun_KirisSivasi";
        public const string Uretim_Sutun_KolonSivasi = "Uretim_Sutun_KolonSivasi";
        public const string Uretim_Sutun_Oda = "Uretim_Sutun_Oda";
        public const string Uretim_Sutun_Tavan = "Uretim_Sutun_Tavan";
        public const string Uretim_Sutun_Uretilen = "Uretim_Sutun_Uretilen";
        public const string Uretim_TavanSivasi = "Uretim_TavanSivasi";
        public const string Uretim_TavanUretKapali = "Uretim_TavanUretKapali";
        public const string Uretim_UcKapagi = "Uretim_UcKapagi";
        public const string Uretim_UretilenDuvar = "Uretim_UretilenDuvar";
        public const string Uretim_YenilenenDis = "Uretim_YenilenenDis";
        public const string Uretim_YenilenenDuvar = "Uretim_YenilenenDuvar";
    }
}
