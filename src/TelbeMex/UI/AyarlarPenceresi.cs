/*
 * Builds and shows the modal settings dialog. It has one card per catalog setting, grouped by
 * setting group, and a section with language and CSV-region choices. Every card edits one shared
 * settings object loaded from the store. The defaults button swaps in a fresh object and reloads
 * every card. Save validates the cards in order, writes the settings, then stores the language and
 * CSV choices. Cancel closes without writing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using App.Progress;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.UI;

/// <summary>
/// Ayarlar penceresi — SettingCatalog'daki her ayar, grubuna göre bir kart; dil ve CSV bölgesi.
/// </summary>
public static class AyarlarPenceresi
{
    public static void Goster()
    {
        SettingsStore.ResetCache();
        // Kartlar bu nesneye yazar; "varsayılanlar" yeni bir SivaAyarlari ile değiştirir.
        var hedef = SettingsStore.Load();
        var kartlar = new List<SettingEditor>();
        var pencere = Tema.Pencere("TelbeMex — " + Dil.S("Ayar_Baslik"), 760, 760);

        var icerik = new StackPanel { Margin = new Thickness(20) };
        icerik.Children.Add(Tema.Baslik(Dil.S("Ayar_Baslik")));
        icerik.Children.Add(Aciklama(Dil.S("Ayar_Aciklama")));
        foreach (AyarGrubu grup in Enum.GetValues(typeof(AyarGrubu)))
        {
            var bolum = new StackPanel();
            bolum.Children.Add(Tema.Metin(Dil.S("AyarGrup_" + grup), Tema.Vurgu, true));
            foreach (var ayar in SettingCatalog.GetByGroup(grup))
            {
                var kart = SettingEditor.Create(ayar, hedef);
                ((FrameworkElement)kart.GetView()).Margin = new Thickness(0, 10, 0, 0);
                kartlar.Add(kart);
                bolum.Children.Add(kart.GetView());
            }
            icerik.Children.Add(Bolum(bolum));
        }

        // Dil ve CSV bölgesi (KullaniciTercihi)
        var dilBolumu = new StackPanel();
        dilBolumu.Children.Add(Tema.Metin(Dil.S("AyarGrup_DilBolge"), Tema.Vurgu, true));
        dilBolumu.Children.Add(Tema.Metin(Dil.S("Ayar_Dil"), null, true));
        var dilListesi = new ComboBox { MinWidth = 320, HorizontalAlignment = HorizontalAlignment.Left };
        dilListesi.Items.Add(Dil.S("Ayar_DilOtomatik"));
        foreach (var dil in Dil.Diller) dilListesi.Items.Add(Dil.DilAdi(dil));
        // Item 0 of the list is "automatic", so the language at position i is item i + 1; e.g.
        // languages tr, en, es with en saved give i = 1 and SelectedIndex 2. A saved language not
        // in the list leaves the index at 0, which selects the first language.
        int dilSirasi = 0;
        for (int i = 0; i < Dil.Diller.Count; i++)
            if (Dil.Diller[i] == KullaniciTercihi.SeciliDil) dilSirasi = i;
        dilListesi.SelectedIndex = KullaniciTercihi.DilOtomatikMi ? 0 : dilSirasi + 1;
        dilBolumu.Children.Add(dilListesi);
        dilBolumu.Children.Add(Aciklama(Dil.S("Ayar_DilNotu")));
        dilBolumu.Children.Add(Tema.Metin(Dil.S("Ayar_CsvBolgesi"), null, true));
        // CsvBolgesi sırası: DilIleAyni, Tr, En, Es.
        var csvListesi = new ComboBox { MinWidth = 320, HorizontalAlignment = HorizontalAlignment.Left };
        foreach (var anahtar in new[] { "Ayar_CsvDilIleAyni", "Ayar_CsvTr", "Ayar_CsvEn", "Ayar_CsvEs" })
            csvListesi.Items.Add(Dil.S(anahtar));
        // This cast only works while the enum's values follow the item order given above.
        csvListesi.SelectedIndex = (int)KullaniciTercihi.Csv;
        dilBolumu.Children.Add(csvListesi);
        dilBolumu.Children.Add(Aciklama(Dil.S("Ayar_CsvBolgesiAciklama")));
        icerik.Children.Add(Bolum(dilBolumu));

        var varsayilanDugme = Tema.Dugme(Dil.S("Ayar_Varsayilanlar"));
        var iptalDugme = Tema.Dugme(Dil.S("Ortak_Iptal"));
        var kaydetDugme = Tema.Dugme(Dil.S("Ortak_Kaydet"), birincil: true);
        iptalDugme.IsCancel = true;
        // The handlers capture hedef, so replacing it here makes a later Save write the defaults;
        // the store is untouched until Save.
        varsayilanDugme.Click += (_, _) =>
        {
            if (!Mesaj.EvetHayir(Dil.S("Ayar_VarsayilanlarSoru"))) return;
            hedef = new SivaAyarlari();
            foreach (var kart in kartlar) kart.LoadValue(hedef);
        };
        iptalDugme.Click += (_, _) => pencere.Close();
        kaydetDugme.Click += (_, _) =>
        {
            // The first card that reports an error gets a warning and focus, and the handler
            // returns before the store is written; cards validated before it may already have
            // written into hedef.
            foreach (var kart in kartlar)
            {
                string hata = kart.ValidateAndSave(hedef);
                if (hata == null) continue;
                Mesaj.Uyari(hata);
                kart.FocusEditor();
                return;
            }
            // When the write fails, the language and CSV choices are not stored either and the
            // window stays open.
            if (!SettingsStore.Save(hedef))
            {
                Mesaj.Hata(Dil.S("Ayar_Kaydedilemedi"));
                return;
            }
            // SelectedIndex 0 (automatic) or -1 (nothing chosen) counts as automatic and keeps the
            // current language; item n maps back to language n - 1.
            bool otomatik = dilListesi.SelectedIndex <= 0;
            var secilenDil = otomatik ? KullaniciTercihi.SeciliDil : Dil.Diller[dilListesi.SelectedIndex - 1];
            // Math.Max turns -1 (no selection) into the first region.
            KullaniciTercihi.Kaydet(otomatik, secilenDil, (CsvBolgesi)Math.Max(0, csvListesi.SelectedIndex));
            // The CSV language is applied at once from the effective region, not only after a
            // restart.
            Dil.CsvDili = Dil.KodCoz(KullaniciTercihi.CsvAdi(KullaniciTercihi.EtkinCsv));
            Mesaj.Bilgi(Dil.S("Ayar_Kaydedildi"));
            pencere.Close();
        };

        pencere.Content = Tema.DugmeliGovde(icerik, varsayilanDugme, iptalDugme, kaydetDugme);
        pencere.ShowDialog();
    }

    /// <summary>Kartların okuyup geri çözdüğü sayı metni: binlik ayırıcı yok, dilin ondalık işareti.</summary>
    public static string Sayi(double deger)
        => deger.ToString("0.####", Dil.Bicim());

    /// <summary>Kartın altındaki soluk, küçük, satır kaydıran açıklama.</summary>
    public static TextBlock Aciklama(string metin)
    {
        var yazi = Tema.Metin(metin, Tema.Soluk);
        yazi.FontSize = 12;
        yazi.Margin = new Thickness(0, 3, 0, 0);
        return yazi;
    }

    /// <summary>
    /// Frames a whole section as a card, set 12 units below the one before it.
    /// </summary>
    private static Border Bolum(UIElement icerik)
    {
        var cerceve = Tema.KartCerceve(icerik);
        cerceve.Margin = new Thickness(0, 12, 0, 0);
        return cerceve;
    }
}
