using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;
using DBArch = Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning;

/// <summary>
/// TelbeMex paylaşılan parametre yönetimi.
/// </summary>
public static class SharedParameters
{
    public const string FolderName = "TelbeMex";

    public enum ParameterKind { Alan, Length, Metin }

    /// <summary>
    /// (Ad, Tür, Grup) — projede bağlı olması gereken parametreler
    /// (bkz. <see cref="HasAllParameters"/>).
    /// </summary>
    public static readonly (string Ad, ParameterKind Type, string Group)[] ParameterSpecs = new[]
    {
        (TelbeMex.Core.Config.SivaKonfig.PARAM_NET_ALAN,    ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_SIVA_ALANI,  ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_NET_ALAN,    ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_SIVA_ALANI,  ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_SOVE_ALAN,   ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_SOVE_ALAN,   ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_SIVA_ALANI,  ParameterKind.Alan,    "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_POZ_ADI,     ParameterKind.Metin,  "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_POZ,         ParameterKind.Metin,  "SivaDuvarKesit"),
        (TelbeMex.Core.Config.SivaKonfig.PARAM_MAHAL,       ParameterKind.Metin,  "SivaDuvarKesit"),
    };

    public static readonly BuiltInCategory[] Categories =
    {
        BuiltInCategory.OST_Rooms,
        BuiltInCategory.OST_Walls,
        BuiltInCategory.OST_Floors,
    };

    public static string GetParameterFilePath()
    {
        string dizin = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            FolderName);
        System.IO.Directory.CreateDirectory(dizin);
        return System.IO.Path.Combine(dizin, "TelbeMex_Paylasilan_Parametreler.txt");
    }

    private static void EnsureParameterFile(string yol)
    {
        // Dosya yoksa VEYA boşsa yaz.
        if (System.IO.File.Exists(yol) && new System.IO.FileInfo(yol).Length > 0)
        {
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append("# This is a Revit shared parameter file.\n");
        sb.Append("# Do not edit manually.\n");
        sb.Append("*META\tVERSION\tMINVERSION\n");
        sb.Append("META\t2\t1\n");
        sb.Append("*GROUP\tID\tNAME\n");
        sb.Append("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE\n");

        // UTF-8, BOM'suz.
        System.IO.File.WriteAllText(yol, sb.ToString(), new System.Text.UTF8Encoding(false));
    }

    private static ForgeTypeId ToSpecType(ParameterKind tur)
    {
        switch (tur)
        {
            case ParameterKind.Alan:    return SpecTypeId.Area;
            case ParameterKind.Length:  return SpecTypeId.Length;
            default:                    return SpecTypeId.String.Text;
        }
    }

    /// <summary>
    /// Paylaşılan parametre dosyasında (<see cref="GetParameterFilePath"/>) <see cref="ParameterSpecs"/> grubunu ve
    /// parametrelerini oluşturur, her birini <see cref="Categories"/> kategorilerine instance parametresi olarak bağlar.
    /// Kullanıcının paylaşılan parametre dosyası ayarı sonra geri konur. Dosya açılamazsa hata atar.
    /// Dönüş: bağlanamayan parametrelerin uyarıları.
    /// </summary>
    public static List<string> BindParameters(DB.Document doc)
    {
        string yol = GetParameterFilePath();
        EnsureParameterFile(yol);
        var uyarilar = new List<string>();
        string oncekiDosya = doc.Application.SharedParametersFilename;
        try
        {
            doc.Application.SharedParametersFilename = yol;
            DefinitionFile dosya = doc.Application.OpenSharedParameterFile()
                ?? throw new InvalidOperationException(Dil.F("Sp_DosyaAcilamadi", yol));
            var kategoriler = new CategorySet();
            foreach (BuiltInCategory k in Categories)
            {
                kategoriler.Insert(Category.GetCategory(doc, k));
            }
            foreach (var s in ParameterSpecs)
            {
                try
                {
                    DefinitionGroup grup = dosya.Groups.get_Item(s.Group) ?? dosya.Groups.Create(s.Group);
                    Definition tanim = grup.Definitions.get_Item(s.Ad) ?? grup.Definitions.Create(new ExternalDefinitionCreationOptions(s.Ad, ToSpecType(s.Type)));
                    var baglama = new InstanceBinding(kategoriler);
                    // Önceden (veya listede daha önce) bağlanmış ad yeniden bağlanır.
                    if (!doc.ParameterBindings.Insert(tanim, baglama) && !doc.ParameterBindings.ReInsert(tanim, baglama))
                    {
                        uyarilar.Add(Dil.F("Sp_ParametreBaglanamadi", s.Ad));
                    }
                }
                catch (Exception ex)
                {
                    uyarilar.Add(Dil.F("Sp_ParametreBaglanamadiHata", s.Ad, ex.Message));
                }
            }
        }
        finally
        {
            doc.Application.SharedParametersFilename = oncekiDosya;
        }
        return uyarilar;
    }

    /// <summary>
    /// Parametreleri bulunan instance'lara yazar. Tanımlı olmayan/salt-okunur olanlar atlanır.
    /// Dönüş: başarıyla yazılan değer sayısı.
    /// </summary>
    public static int SetParameterValues(DB.Element eleman, System.Collections.Generic.IDictionary<string, object> degerler)
    {
        int yazilan = 0;
        foreach (var kv in degerler)
        {
            Parameter parametre;
            try { parametre = eleman.LookupParameter(kv.Key); } catch { continue; }
            if (parametre == null || parametre.IsReadOnly)
            {
                continue;
            }

            try
            {
                switch (kv.Value)
                {
                    case string sVal:
                        if (parametre.Set(sVal)) yazilan++;
                        break;
                    case double dVal:
                        if (parametre.Set(dVal)) yazilan++;
                        break;
                }
            }
            catch
            {
                // Tek parametre hatası diğerlerini engellemesin.
            }
        }
        return yazilan;
    }

    /// <summary>
    /// Projede bağlı parametre adlarını listeyle karşılaştırır — listedeki tüm adlar bağlıysa
    /// <c>true</c>.
    /// </summary>
    public static bool HasAllParameters(DB.Document doc)
    {
        // Bu projede bağlı parametre adları
        var mevcut = new HashSet<string>();
        var iter = doc.ParameterBindings.ForwardIterator();
        iter.Reset();
        while (iter.MoveNext())
        {
            try { mevcut.Add(iter.Key.Name); } catch { }
        }

        foreach (var s in ParameterSpecs)
        {
            if (!mevcut.Contains(s.Ad))
            {
                return false;
            }
        }
        return true;
    }

}
