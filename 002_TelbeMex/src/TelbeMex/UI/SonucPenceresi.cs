using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelbeMex.UI;

/// <summary>
/// Sütunlu sonuç penceresi; sonuç metni panoya kopyalanabilir.
/// </summary>
public static partial class SonucPenceresi
{
    /// <summary>
    /// Text uses the normal colour unless a brush is given, and long text wraps.
    /// </summary>
    private static TextBlock Satir(string metin, Brush? renk = null) => new()
    {
        Text = metin,
        Foreground = renk ?? Tema.Yazi,
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(0, 2, 0, 2)
    };

    /// <summary>
    /// A header cell gets a bottom border line and muted semi-bold text. The caller must have
    /// defined the given row and column on the Grid.
    /// </summary>
    private static UIElement Hucre(string metin, int satir, int sutun, bool basliktir = false)
    {
        var tb = new TextBlock
        {
            Text = metin ?? "",
            Margin = new Thickness(9, 5, 9, 5),
            FontWeight = basliktir ? FontWeights.SemiBold : FontWeights.Normal,
            Foreground = basliktir ? Tema.Soluk : Tema.Yazi
        };
        var sinir = new Border
        {
            Child = tb,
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

        internal void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from building the text or setting the clipboard is caught and
                // ignored, and the window stays open.
                Clipboard.SetText(Report.ToText());
            }
            catch
            {
            }
        }

        internal void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}
