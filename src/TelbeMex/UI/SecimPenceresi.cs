/*
 * Shows a modal list window and returns the index the user picks, or null on cancel. The result is
 * held in a local variable that the button and double-click handlers set before closing the
 * window, and it is returned once ShowDialog comes back.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.UI;

/// <summary>
/// Tek-seçim penceresi.
/// </summary>
public static class SecimPenceresi
{
    /// <summary>Seçilen öğenin indisi; iptal edilirse null.</summary>
    public static int? Goster(string mesaj, IList<string> secenekler, int varsayilan = 0)
    {
        // A null or empty list returns null at once without showing anything, the same result as
        // cancel.
        if (secenekler == null || secenekler.Count == 0) return null;

        Window pencere = Tema.Pencere(Dil.S("Ortak_UrunAdi"), 470, 0);
        pencere.SizeToContent = SizeToContent.Height;
        pencere.ResizeMode = ResizeMode.NoResize;

        var panel = new StackPanel { Margin = new Thickness(18) };
        panel.Children.Add(Tema.Baslik(mesaj));

        var liste = new ListBox
        {
            Margin = new Thickness(0, 4, 0, 12),
            MaxHeight = 320,
            BorderBrush = Tema.Cizgi,
            Background = Tema.Kart
        };
        foreach (string secenek in secenekler)
            liste.Items.Add(new ListBoxItem { Content = secenek, Padding = new Thickness(8, 6, 8, 6) });
        // An out-of-range default falls back to the first item; for example, varsayilan 5 with 3
        // options selects index 0.
        liste.SelectedIndex = varsayilan >= 0 && varsayilan < secenekler.Count ? varsayilan : 0;
        panel.Children.Add(liste);

        int? sonuc = null;
        var satir = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        var iptal = Tema.Dugme(Dil.S("Ortak_Iptal"));
        var tamam = Tema.Dugme(Dil.S("Ortak_Tamam"), birincil: true);
        iptal.Click += (_, _) => { sonuc = null; pencere.Close(); };
        tamam.Click += (_, _) =>
        {
            sonuc = liste.SelectedIndex >= 0 ? liste.SelectedIndex : (int?)null;
            pencere.Close();
        };
        // A double-click confirms like OK, but only when an item is selected.
        liste.MouseDoubleClick += (_, _) =>
        {
            if (liste.SelectedIndex >= 0) { sonuc = liste.SelectedIndex; pencere.Close(); }
        };
        satir.Children.Add(iptal);
        satir.Children.Add(tamam);
        panel.Children.Add(satir);

        pencere.Content = panel;
        tamam.IsDefault = true;
        iptal.IsCancel = true;
        // Focus moves to the list on load, so the arrow keys change the selection straight away
        // and Enter triggers OK.
        pencere.Loaded += (_, _) => liste.Focus();
        pencere.ShowDialog();
        return sonuc;
    }
}
