/*
 * Renders a ReportBuilder in a scrollable modal window: the title, plain lines, each table as a
 * bordered grid, highlighted lines and a warnings block, with copy and close buttons below.
 * Content is added in that order to one StackPanel. Tema.DugmeliGovde wraps that panel in a
 * ScrollViewer and docks the button row at the bottom. The copy button puts Report.ToText() on the
 * clipboard, so the copied text comes from the report object and not from the displayed controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Estimating;
using TelbeMex.Core.Yerellestirme;

namespace TelbeMex.UI;

/// <summary>
/// Sütunlu sonuç penceresi; sonuç metni panoya kopyalanabilir.
/// </summary>
public static partial class SonucPenceresi
{
    /// <summary>Raporun başlığı, satırları, tabloları, vurguları ve uyarıları; kopyala ve kapat.</summary>
    public static void Goster(ReportBuilder rapor)
    {
        var durum = new ResultWindowState { Report = rapor };
        durum.Window = Tema.Pencere("TelbeMex — " + rapor.Title, 760, 600);

        var icerik = new StackPanel { Margin = new Thickness(20) };
        icerik.Children.Add(Tema.Baslik(rapor.Title));
        foreach (string satir in rapor.Lines) icerik.Children.Add(Satir(satir));
        foreach (var tablo in rapor.Tables)
        {
            var baslik = Tema.Metin(tablo.Title, null, true);
            baslik.Margin = new Thickness(0, 12, 0, 4);
            icerik.Children.Add(baslik);
            var izgara = new Grid();
            // One auto-width column per header; headers sit in grid row 0, and data row r goes to
            // grid row r+1.
            for (int s = 0; s < tablo.Columns.Length; s++)
            {
                izgara.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            izgara.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int s = 0; s < tablo.Columns.Length; s++) izgara.Children.Add(Hucre(tablo.Columns[s], 0, s, true));
            for (int r = 0; r < tablo.Rows.Count; r++)
            {
                izgara.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                string[] hucreler = tablo.Rows[r];
                // Cells beyond the header count are dropped and short rows leave their trailing
                // cells empty; for example, a 4-cell row under 3 columns shows only its first 3
                // cells.
                for (int s = 0; s < hucreler.Length && s < tablo.Columns.Length; s++)
                {
                    izgara.Children.Add(Hucre(hucreler[s], r + 1, s));
                }
            }
            icerik.Children.Add(Tema.KartCerceve(izgara));
        }
        // An 8-unit spacer separates the highlights from the content above, added only when there
        // are highlights.
        if (rapor.Highlights.Count > 0) icerik.Children.Add(new Border { Height = 8 });
        foreach (string vurgu in rapor.Highlights) icerik.Children.Add(Satir(vurgu, Tema.Vurgu));
        if (rapor.Warnings.Count > 0)
        {
            var uyariBasligi = Tema.Metin(Dil.S("Ortak_Uyari"), Tema.Uyari, true);
            uyariBasligi.Margin = new Thickness(0, 12, 0, 2);
            icerik.Children.Add(uyariBasligi);
            // Each warning gets a bullet prefix and the warning colour under a single bold
            // heading.
            foreach (string uyari in rapor.Warnings) icerik.Children.Add(Satir("• " + uyari, Tema.Uyari));
        }

        var kopyala = Tema.Dugme(Dil.S("Ortak_PanoyaKopyala"));
        var kapat = Tema.Dugme(Dil.S("Ortak_Kapat"), birincil: true);
        kopyala.Click += durum.CopyToClipboard;
        kapat.Click += durum.OnCloseClicked;
        // Escape closes the window through the close button, even though the close button has the
        // primary style.
        kapat.IsCancel = true;
        durum.Window.Content = Tema.DugmeliGovde(icerik, kopyala, kapat);
        durum.Window.ShowDialog();
    }

    private static TextBlock Satir(string metin, Brush? renk = null) => new()
    {
        Text = metin,
        Foreground = renk ?? Tema.Yazi,
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(0, 2, 0, 2)
    };

    /// <summary>
    /// Header cells get dimmed semibold text and a 1-unit bottom border, while data cells have no
    /// visible border; a null text is shown as empty.
    /// </summary>
    private static UIElement Hucre(string metin, int satir, int sutun, bool basliktir = false)
    {
        var yazi = new TextBlock
        {
            Text = metin ?? "",
            Margin = new Thickness(9, 5, 9, 5),
            FontWeight = basliktir ? FontWeights.SemiBold : FontWeights.Normal,
            Foreground = basliktir ? Tema.Soluk : Tema.Yazi
        };
        var sinir = new Border
        {
            Child = yazi,
            BorderBrush = Tema.Cizgi,
            BorderThickness = new Thickness(0, 0, 0, basliktir ? 1 : 0)
        };
        Grid.SetRow(sinir, satir);
        Grid.SetColumn(sinir, sutun);
        return sinir;
    }

    private sealed partial class ResultWindowState
    {
        public Window Window;
        public ReportBuilder Report;

        internal void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure to build the text or to set the clipboard is shown, and the window
                // stays open.
                Clipboard.SetText(Report.ToText());
            }
            catch (System.Exception ex)
            {
                // The error message names the copy command and includes the exception message.
                Mesaj.Hata(Dil.F("Hata_KomutTamamlanamadi", Dil.S("Ortak_PanoyaKopyala"), ex.Message));
            }
        }

        internal void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}
