/*
 * Shared look helpers for the app's WPF windows: a set of frozen brushes plus factory methods for
 * windows, headings, text, buttons, cards and a scrollable body with a button row. Every window
 * from Pencere gets the same background, font and text colour, starts centred on screen, and is
 * attached to an owner through OwnerWindowHelper. The licence, selection and result windows are
 * built from these factories, so a change to a brush or margin here shows up in all of them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using App.Progress;

namespace TelbeMex.UI;

/// <summary>
/// Uygulamanın ortak görünüm yardımcıları. Pencereler açık renkli;
/// sade ve okunaklı.
/// </summary>
internal static class Tema
{
    public static readonly Brush Zemin = new SolidColorBrush(Color.FromRgb(247, 247, 249));
    public static readonly Brush Kart = Brushes.White;
    public static readonly Brush Cizgi = new SolidColorBrush(Color.FromRgb(221, 221, 226));
    public static readonly Brush Yazi = new SolidColorBrush(Color.FromRgb(27, 27, 32));
    public static readonly Brush Soluk = new SolidColorBrush(Color.FromRgb(102, 102, 112));
    public static readonly Brush Vurgu = new SolidColorBrush(Color.FromRgb(14, 99, 176));
    public static readonly Brush Uyari = new SolidColorBrush(Color.FromRgb(165, 85, 0));
    public static readonly Brush Hata = new SolidColorBrush(Color.FromRgb(176, 27, 27));
    public static readonly Brush Basari = new SolidColorBrush(Color.FromRgb(27, 122, 60));

    /// <summary>
    /// Freezing makes the shared brushes read-only so they can be reused across windows and
    /// threads; Kart is Brushes.White, which is already frozen.
    /// </summary>
    static Tema()
    {
        Zemin.Freeze(); Cizgi.Freeze(); Yazi.Freeze(); Soluk.Freeze();
        Vurgu.Freeze(); Uyari.Freeze(); Hata.Freeze(); Basari.Freeze();
    }

    /// <summary>Standart pencere kabuğu.</summary>
    public static Window Pencere(string baslik, double genislik, double yukseklik)
    {
        // Callers that pass height 0 set SizeToContent.Height afterwards, as the licence and
        // selection windows do.
        var pencere = new Window
        {
            Title = baslik,
            Width = genislik,
            Height = yukseklik,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Background = Zemin,
            FontFamily = new FontFamily(YaziTipi),
            FontSize = 13,
            Foreground = Yazi,
            ShowInTaskbar = OwnerWindowHelper.GetOwner() == System.IntPtr.Zero,
            SnapsToDevicePixels = true
        };
        // The window shows in the taskbar only when OwnerWindowHelper.GetOwner returns
        // IntPtr.Zero; ApplyOwner is then applied to the new window in every case.
        OwnerWindowHelper.ApplyOwner(pencere);
        return pencere;
    }

    /// <summary>"Segoe UI" — her Windows sürümünde var (Windows 10 ve 11).</summary>
    public const string YaziTipi = "Segoe UI";

    public static TextBlock Baslik(string metin) => new()
    {
        Text = metin,
        FontSize = 17,
        FontWeight = FontWeights.SemiBold,
        Foreground = Yazi,
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(0, 0, 0, 8)
    };

    public static TextBlock Metin(string metin, Brush? renk = null, bool kalin = false) => new()
    {
        Text = metin,
        Foreground = renk ?? Yazi,
        FontWeight = kalin ? FontWeights.SemiBold : FontWeights.Normal,
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(0, 2, 0, 2)
    };

    /// <summary>
    /// Every button gets the same padding, a minimum width and a 6-unit left margin that spaces
    /// buttons in a row; birincil adds the accent background with white semibold text.
    /// </summary>
    public static Button Dugme(string metin, bool birincil = false)
    {
        var dugme = new Button
        {
            Content = metin,
            Padding = new Thickness(16, 6, 16, 6),
            MinWidth = 96,
            Margin = new Thickness(6, 0, 0, 0),
            Cursor = System.Windows.Input.Cursors.Hand
        };
        if (birincil)
        {
            dugme.Background = Vurgu;
            dugme.Foreground = Brushes.White;
            dugme.FontWeight = FontWeights.SemiBold;
            dugme.BorderBrush = Vurgu;
        }
        return dugme;
    }

    /// <summary>Açık kartlı kısım.</summary>
    public static Border KartCerceve(System.Windows.UIElement icerik) => new()
    {
        Background = Kart,
        BorderBrush = Cizgi,
        BorderThickness = new Thickness(1),
        CornerRadius = new CornerRadius(4),
        Padding = new Thickness(12),
        Child = icerik
    };

    /// <summary>Kayan içerik, altında sağa yaslı düğme satırı.</summary>
    public static DockPanel DugmeliGovde(System.Windows.UIElement icerik, params Button[] dugmeler)
    {
        // Buttons keep the order they are passed in, aligned right; for example, (kopyala, kapat)
        // puts close at the far right.
        var satir = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(20, 10, 20, 16)
        };
        foreach (var dugme in dugmeler) satir.Children.Add(dugme);
        var govde = new DockPanel();
        // The button row is docked at the bottom and added first, so the ScrollViewer added last
        // fills the remaining space and only the content scrolls.
        DockPanel.SetDock(satir, Dock.Bottom);
        govde.Children.Add(satir);
        govde.Children.Add(new ScrollViewer
        {
            Content = icerik,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        });
        return govde;
    }
}
