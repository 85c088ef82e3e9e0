/*
 * Thin wrappers over MessageBox that fix the caption to the product name and choose the icon and
 * buttons for each kind of notice; EvetHayir returns true only for Yes, so any other result counts
 * as No.
 */
using System.Windows;

namespace TelbeMex.UI;

/// <summary>
/// Ortak bildirim kutuları. Başlığı her zaman aynı ürün adıyla açılır.
/// </summary>
public static class Mesaj
{
    private const string UrunAdi = "TelbeMex";

    public static void Bilgi(string metin) =>
        MessageBox.Show(metin, UrunAdi, MessageBoxButton.OK, MessageBoxImage.Information);

    public static void Uyari(string metin) =>
        MessageBox.Show(metin, UrunAdi, MessageBoxButton.OK, MessageBoxImage.Warning);

    public static void Hata(string metin) =>
        MessageBox.Show(metin, UrunAdi, MessageBoxButton.OK, MessageBoxImage.Error);

    public static bool EvetHayir(string metin) =>
        MessageBox.Show(metin, UrunAdi, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
}
