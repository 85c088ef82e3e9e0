using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Statik durum (Dil, ayar önbelleği, lisans yöneticisi) paylaşıldığı için testler sırayla koşar.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace TelbeMex.Tests
{
    /// <summary>Testlerin yazdığı kullanıcı dosyaları (ayarlar, tercih, lisans, günlük) geçici bir klasöre gider.</summary>
    internal static class TestOrtami
    {
        public static readonly string Kok = Path.Combine(Path.GetTempPath(), "telbemex-test-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Hazirla()
        {
            Directory.CreateDirectory(Kok);
            // Mono ApplicationData / LocalApplicationData klasörlerini bu değişkenlerden okur.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Kok, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Kok, "data"));
            Estimating.Logger.LogFolder = Path.Combine(Kok, "log");
            App.Licensing.LicenseStorage.SetOverrideDirectory(Path.Combine(Kok, "lisans"));
            App.Licensing.TrialStore.SetBaseDirectory(Path.Combine(Kok, "deneme"));
        }

        public static string YeniKlasor()
        {
            string yol = Path.Combine(Kok, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(yol);
            return yol;
        }
    }
}
