/*
 * Builds and shows a modal licence window with a status card, an optional trial card, a key entry
 * box with hints, purchase and support lines, and a row of remove-device, close and activate
 * buttons. Goster creates the controls, keeps the ones the handlers need in a LicenseWindowState,
 * and wires the click handlers. Only then does it assign the content and call ShowDialog, which
 * blocks until the window closes. The status card starts with a "querying" text and is filled in
 * by Yenile when the window's Loaded event fires. Each action handler calls into LicenseManager,
 * reports the outcome in a message box, then calls Yenile so the status, details and remove-device
 * visibility match the new state.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using App.Licensing;
using App.Progress;
using Estimating;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing;
using TelbeMex.Licensing.Yerel;

namespace TelbeMex.UI;

/// <summary>
/// Lisans yönetim penceresi — durum, anahtar ile etkinleştirme,
/// cihaz çıkarma ve deneme başlatma.
/// </summary>
public static partial class LisansPenceresi
{
    public static void Goster()
    {
        // Each call creates its own state object, so every opening of the window gets fresh
        // handlers bound to its own controls and nothing is shared between openings.
        var durum = new LicenseWindowState();
        // Height 0 is passed because SizeToContent.Height, set next, makes the window size itself
        // to its content instead.
        durum.Window = Tema.Pencere("TelbeMex — " + Dil.S("Lisans_Baslik"), 560, 0);
        durum.Window.SizeToContent = SizeToContent.Height;
        durum.Window.ResizeMode = ResizeMode.NoResize;

        var kok = new StackPanel { Margin = new Thickness(20) };
        kok.Children.Add(Tema.Baslik(Dil.S("Lisans_PencereBasligi")));

        // Placeholder text until Yenile runs on Loaded; DetailText starts empty for the same
        // reason.
        durum.StatusText = Tema.Metin(Dil.S("Lisans_DurumSorgulaniyor"), Tema.Soluk);
        durum.DetailText = Tema.Metin("", Tema.Soluk);
        var durumPaneli = new StackPanel();
        durumPaneli.Children.Add(durum.StatusText);
        durumPaneli.Children.Add(durum.DetailText);
        kok.Children.Add(Tema.KartCerceve(durumPaneli));

        // Stays null unless a trial can be offered; later code checks for null before wiring its
        // Click handler.
        durum.TrialStartButton = null;
        // The trial card is built only when FeatureGate.DenemeVerildi returns true; otherwise the
        // window has no trial button.
        if (FeatureGate.DenemeVerildi())
        {
            var denemeSatiri = new StackPanel();
            denemeSatiri.Children.Add(new TextBlock
            {
                Text = Dil.S("Deneme_Baslik"),
                FontWeight = FontWeights.SemiBold
            });
            var aciklama = Tema.Metin(Dil.S("Deneme_Aciklama"), Tema.Soluk);
            aciklama.FontSize = 12;
            aciklama.Margin = new Thickness(0, 4, 0, 8);
            denemeSatiri.Children.Add(aciklama);

            durum.TrialStartButton = Tema.Dugme(Dil.F("Deneme_Baslat", new object[] { 0 }));
            durum.TrialStartButton.HorizontalAlignment = HorizontalAlignment.Left;
            denemeSatiri.Children.Add(durum.TrialStartButton);

            kok.Children.Add(Tema.KartCerceve(denemeSatiri));
        }

        // Anahtar ile etkinleştirme
        kok.Children.Add(new TextBlock
        {
            Text = Dil.S("Lisans_AnahtarEtiketi"),
            Margin = new Thickness(2, 18, 0, 4),
            FontWeight = FontWeights.SemiBold
        });
        durum.KeyTextBox = new TextBox
        {
            Padding = new Thickness(8, 6, 8, 6),
            FontFamily = new System.Windows.Media.FontFamily("Consolas"),
            BorderBrush = Tema.Cizgi
        };
        kok.Children.Add(durum.KeyTextBox);
        // The hint is formatted with LicenseClient.DefaultActivationLimit, so it shows that
        // constant rather than the limit of any particular key.
        var ipucu = Tema.Metin(Dil.F("Lisans_AnahtarYapistir", LicenseClient.DefaultActivationLimit), Tema.Soluk);
        ipucu.FontSize = 12;
        ipucu.Margin = new Thickness(2, 6, 0, 0);
        kok.Children.Add(ipucu);
        var gizlilik = Tema.Metin(Dil.S("Lisans_Gizlilik"), Tema.Soluk);
        gizlilik.FontSize = 12;
        gizlilik.Margin = new Thickness(2, 8, 0, 0);
        kok.Children.Add(gizlilik);

        var siparis = new Hyperlink(new Run(Dil.S("Lisans_SatinAl")))
        {
            NavigateUri = new Uri("https://shop.example/checkout/buy/PRODUCT_ID")
        };
        // A Hyperlink outside a navigation host does not open anything by itself, so the click
        // hands the absolute URI to TarayicidaAc.
        siparis.RequestNavigate += (_, e) => TarayicidaAc(e.Uri.AbsoluteUri);
        var siparisSatiri = new TextBlock
        {
            FontSize = 12,
            Foreground = Tema.Soluk,
            Margin = new Thickness(2, 10, 0, 0),
            TextWrapping = TextWrapping.Wrap
        };
        // The two trailing spaces separate the "no licence" text from the link run on the same
        // wrapped line.
        siparisSatiri.Inlines.Add(new Run(Dil.S("Lisans_LisansinizYok") + "  "));
        siparisSatiri.Inlines.Add(siparis);
        kok.Children.Add(siparisSatiri);

        var destekSatiri = Tema.Metin(Dil.F("Lisans_DestekSatiri", "support@vendor.example"), Tema.Soluk);
        destekSatiri.FontSize = 12;
        destekSatiri.Margin = new Thickness(2, 4, 0, 0);
        kok.Children.Add(destekSatiri);

        // Altta butonlar
        var altSatir = new StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 20, 0, 0)
        };
        // Buttons appear left to right as remove device, close, activate; only activate gets the
        // primary style.
        durum.RemoveDeviceButton = Tema.Dugme(Dil.S("Lisans_CihaziCikar"));
        var kapatDugme = Tema.Dugme(Dil.S("Ortak_Kapat"));
        durum.ActivateButton = Tema.Dugme(Dil.S("Lisans_Etkinlestir"), birincil: true);
        altSatir.Children.Add(durum.RemoveDeviceButton);
        altSatir.Children.Add(kapatDugme);
        altSatir.Children.Add(durum.ActivateButton);
        kok.Children.Add(altSatir);

        if (durum.TrialStartButton != null)
            durum.TrialStartButton.Click += durum.OnTrialStart;

        durum.ActivateButton.Click += durum.OnActivate;
        durum.RemoveDeviceButton.Click += durum.OnRemoveDevice;
        kapatDugme.Click += durum.OnCloseClicked;

        // Escape triggers the close button and Enter triggers activation, so pressing Enter in the
        // key box tries to activate the typed key.
        kapatDugme.IsCancel = true;
        durum.ActivateButton.IsDefault = true;
        durum.Window.Content = kok;
        // Yenile runs on Loaded, so the first status query happens once the window is up;
        // ShowDialog then blocks until the window closes.
        durum.Window.Loaded += durum.OnLoaded;
        durum.Window.ShowDialog();
    }

    /// <summary>
    /// Opens the address through the shell so the system's default handler opens it; any exception
    /// from Process.Start is only logged with its message, and the user sees nothing.
    /// </summary>
    private static void TarayicidaAc(string adres)
    {
        try
        {
            Process.Start(new ProcessStartInfo(adres) { UseShellExecute = true });
        }
        catch (Exception hata)
        {
            Logger.AppendLine("Bağlantı açılamadı: {0}", hata.Message);
        }
    }

    private sealed partial class LicenseWindowState
    {
        /// <summary>
        /// Control references filled in by Goster before any handler can run; TrialStartButton is
        /// the one that may stay null.
        /// </summary>
        public TextBlock StatusText;
        public TextBlock DetailText;
        public Button RemoveDeviceButton;
        public Button? TrialStartButton;
        public TextBox KeyTextBox;
        public Button ActivateButton;
        public Window Window;

        /// <summary>
        /// Shows an info message when LicenseManager.CheckTrialExpired returns true and a "trial
        /// already used" warning otherwise; the status is refreshed in both cases.
        /// </summary>
        internal void OnTrialStart(object sender, RoutedEventArgs e)
        {
            if (LicenseManager.CheckTrialExpired())
                Mesaj.Bilgi(Dil.F("Deneme_Basladi", new object[] { 0 }));
            else
                Mesaj.Uyari(Dil.S("Deneme_ZatenKullanildi"));
            Yenile();
        }

        internal void OnRemoveDevice(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user answers Yes to the confirmation.
            if (!Mesaj.EvetHayir(Dil.S("Lisans_CihazCikarSoru")))
                return;
            // After deactivation, Yenile hides this button again if LicenseStorage.Load no longer
            // finds stored licence data.
            LicenseManager.Deactivate();
            Mesaj.Bilgi(Dil.S("Lisans_CihazCikarildi"));
            Yenile();
        }

        internal void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }

        internal void OnActivate(object sender, RoutedEventArgs e)
        {
            // An empty key is told here and nothing is sent to the licence server.
            var anahtar = (KeyTextBox.Text ?? "").Trim();
            // Because the text is trimmed first, a key made only of whitespace counts as empty;
            // focus returns to the box so the user can type straight away.
            if (anahtar.Length == 0)
            {
                Mesaj.Uyari(Dil.S("Lisans_AnahtariGirin"));
                KeyTextBox.Focus();
                return;
            }
            // Only LicenseStatus.Gecerli gets the info icon; every other status, usable or not,
            // shows the result's message as a warning.
            var sonuc = LicenseManager.Activate(anahtar);
            if (sonuc.Status == LicenseStatus.Gecerli)
                Mesaj.Bilgi(sonuc.Message);
            else
                Mesaj.Uyari(sonuc.Message);
            Yenile();
        }

        /// <summary>Durum satırı (renkli) ve ayrıntılar; cihaz çıkarma yalnız kayıtlı lisans varken.</summary>
        internal void Yenile()
        {
            // Every status field is rebuilt from a fresh GetStatus result, so the method can run
            // on load and after any action without old text carrying over.
            var sonuc = LicenseManager.GetStatus();
            StatusText.Text = Dil.F("Lisans_Durum", DurumAdi(sonuc.Status));
            StatusText.FontWeight = FontWeights.SemiBold;
            // Green for Gecerli, amber for any other status the result marks IsUsable, red for the
            // rest.
            StatusText.Foreground = sonuc.Status == LicenseStatus.Gecerli ? Tema.Basari
                : sonuc.IsUsable ? Tema.Uyari : Tema.Hata;
            // The offline days left are part of the CevrimdisiPay message.
            var satirlar = new System.Collections.Generic.List<string>();
            // Detail lines are added only when present and joined with newlines, for example
            // message, masked key, expiry date and a counter such as 2 of 3 devices; with none of
            // them DetailText becomes empty.
            if (!string.IsNullOrEmpty(sonuc.Message)) satirlar.Add(sonuc.Message);
            if (!string.IsNullOrEmpty(sonuc.MaskedKey)) satirlar.Add(Dil.F("Lisans_AnahtarMaskeli", sonuc.MaskedKey));
            // ExpiresAt is converted to local time and shown as a short date in the culture
            // returned by Dil.Bicim.
            if (sonuc.ExpiresAt != null)
                satirlar.Add(Dil.F("Lisans_BitisTarihi", sonuc.ExpiresAt.Value.LocalDateTime.ToString("d", Dil.Bicim())));
            // A limit of 0 or less leaves out the device counter line.
            if (sonuc.ActivationLimit > 0)
                satirlar.Add(Dil.F("Lisans_CihazSayaci", sonuc.ActivationUsage, sonuc.ActivationLimit));
            DetailText.Text = string.Join("\n", satirlar);
            // Visibility follows stored licence data from LicenseStorage.Load, not the status, so
            // a stored licence can still be removed while its status is invalid.
            RemoveDeviceButton.Visibility = LicenseStorage.Load() != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Maps each status to its localized short name; any status not listed falls through to the
        /// generic invalid text.
        /// </summary>
        private static string DurumAdi(LicenseStatus durum)
        {
            switch (durum)
            {
                case LicenseStatus.Gecerli: return Dil.S("Lisans_Gecerli");
                case LicenseStatus.CevrimdisiPay: return Dil.S("Lisans_Durum_EtkinCevrimdisi");
                case LicenseStatus.Aktifsiz: return Dil.S("Lisans_Durum_Aktifsiz");
                case LicenseStatus.SuresiDoldu: return Dil.S("Lisans_Durum_SuresiDoldu");
                case LicenseStatus.CihazLimitiAsildi: return Dil.S("Lisans_Durum_CihazLimiti");
                case LicenseStatus.CevrimdisiPaySuresiDoldu: return Dil.S("Lisans_Durum_CevrimdisiDoldu");
                case LicenseStatus.SaatKurcalandi: return Dil.S("Lisans_SaatKurcalandiKisa");
                case LicenseStatus.BaskaCihaz: return Dil.S("Lisans_Durum_BaskaCihaz");
                case LicenseStatus.Deneme: return Dil.S("Deneme_Durum_Suruyor");
                case LicenseStatus.DenemeBitti: return Dil.S("Deneme_Durum_Bitti");
                default: return Dil.S("Lisans_Durum_Gecersiz");
            }
        }

        internal void OnLoaded(object sender, RoutedEventArgs e)
        {
            Yenile();
        }
    }
}
