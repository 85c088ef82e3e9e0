using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelbeMex.UI.Kaynaklar;

/// <summary>
/// Şerit ikonları: bu klasördeki PNG'ler "TelbeMex.UI.Kaynaklar.&lt;ad&gt;" adıyla gömülüdür.
/// </summary>
public static class Ikonlar
{
    private const string Onek = "TelbeMex.UI.Kaynaklar.";

    /// <summary>Gömülü PNG; boyut verilirse o genişliğe çözülür. Gömülü değilse null.</summary>
    public static ImageSource Ikon(string ad, double boyut = 0)
    {
        var akis = typeof(Ikonlar).Assembly.GetManifestResourceStream(Onek + ad);
        if (akis == null) return null;
        using (akis)
        {
            var resim = new BitmapImage();
            resim.BeginInit();
            resim.StreamSource = akis;
            // OnLoad reads the whole stream now, so it can be closed when this method returns.
            resim.CacheOption = BitmapCacheOption.OnLoad;
            if (boyut > 0) resim.DecodePixelWidth = (int)boyut;
            resim.EndInit();
            resim.Freeze();
            return resim;
        }
    }
}
