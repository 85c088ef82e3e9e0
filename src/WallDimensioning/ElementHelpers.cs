using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;
using DBArch = Autodesk.Revit.DB.Architecture;

namespace WallDimensioning;

/// <summary>
/// Revit API çağrılarının bakım kolaylığı için küçük, adı net, hatayı EZEN yardımcılar.
/// </summary>
public static class ElementHelpers
{
    #region eleman adi

    /// <summary>
    /// <para>Elementin adı. Tip veya görünüm özgü değil; saf element.Name.</para>
    /// </summary>
    /// <param name="e">Ad okunacak element.</param>
    public static string GetName(DB.Element e)
    {
        // Null, a missing name and a read exception all collapse to the empty string, so callers
        // never need a null check.
        if (e == null)
        {
            return "";
        }
        try
        {
            return e.Name ?? "";
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// <para>Elementin TİP adı.</para>
    /// </summary>
    /// <param name="d">Tip kimliğini çözmek için belge.</param>
    /// <param name="e">Tip adı okunacak element — d.GetElement(e.GetTypeId()).</param>
    public static string GetTypeName(DB.Document d, DB.Element e)
    {
        if (d == null || e == null)
        {
            return "";
        }
        try
        {
            // GetTypeId can give InvalidElementId, and then GetElement returns null; GetName maps
            // that to "".
            return ElementHelpers.GetName(d.GetElement(e.GetTypeId()));
        }
        catch
        {
            return "";
        }
    }
    #endregion

    #region elementid int64
    /// <summary>
    /// <para>ElementId'in 64-bit sayı karşılığı; id yoksa -1.</para>
    /// </summary>
    /// <param name="id">Sayıya çevrilecek ElementId.</param>
    public static long GetIdValue(DB.ElementId id)
    {
        // -1 stands for "no id" and must not be confused with a real id value.
        if (id == null)
        {
            return -1;
        }
        return id.Value;
    }

    /// <summary>
    /// <para>64-bit değeri geri ElementId'e çevirir.</para>
    /// </summary>
    /// <param name="id">64-bit ElementId değeri.</param>
    public static DB.ElementId ToElementId(long id)
    {
        return new DB.ElementId(id);
    }
    #endregion

    #region parametre ve elemanin
    /// <summary>
    /// <para>Parametreyi string olarak okur; bulunmazsa null.</para>
    /// </summary>
    /// <param name="element">Parametrenin okunduğu element — null ise her zaman null dönülür.</param>
    /// <param name="parameter">İstenen built-in parametre.</param>
    public static string GetParameterString(DB.Element element, DB.BuiltInParameter parameter)
    {
        try
        {
            if (element == null)
            {
                return null;
            }
            DB.Parameter p = element.get_Parameter(parameter);
            // A parameter that exists but has no value is treated the same as a missing one, so
            // null can mean either.
            if (p == null || !p.HasValue)
            {
                return null;
            }
            return p.AsString();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// <para>Parametreyi double olarak okur; bulunmazsa/okunamazsa 0.</para>
    /// </summary>
    /// <param name="element">Parametrenin okunduğu element — null ise 0 dönülür.</param>
    /// <param name="parameter">İstenen built-in parametre.</param>
    public static double GetParameterDouble(DB.Element element, DB.BuiltInParameter parameter)
    {
        try
        {
            if (element == null)
            {
                return 0;
            }
            DB.Parameter p = element.get_Parameter(parameter);
            // Absent, empty and unreadable all give 0, so a stored value of 0 cannot be told apart
            // from a failure.
            if (p == null || !p.HasValue)
            {
                return 0;
            }
            return p.AsDouble();
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// <para>Parametreyi ElementId olarak okur; bulunmazsa InvalidElementId.</para>
    /// </summary>
    /// <param name="element">Parametrenin okunduğu element — null ise InvalidElementId dönülür.</param>
    /// <param name="parameter">İstenen built-in parametre.</param>
    public static DB.ElementId GetParameterElementId(DB.Element element, DB.BuiltInParameter parameter)
    {
        try
        {
            if (element == null)
            {
                return DB.ElementId.InvalidElementId;
            }
            DB.Parameter p = element.get_Parameter(parameter);
            if (p == null || !p.HasValue)
            {
                return DB.ElementId.InvalidElementId;
            }
            return p.AsElementId();
        }
        catch
        {
            return DB.ElementId.InvalidElementId;
        }
    }

    /// <summary>
    /// <para>Elementin bir ElementId parametresinin gösterdiği elementin adı; bulunmazsa boş.</para>
    /// </summary>
    /// <param name="document">Gösterilen elementi çözmek için belge.</param>
    /// <param name="element">Adı okunacak element (ör. Room).</param>
    /// <param name="parameter">İçinde ElementId bulunan built-in parametre.</param>
    public static string GetParameterElementName(DB.Document document, DB.Element element, DB.BuiltInParameter parameter)
    {
        try
        {
            DB.ElementId id = ElementHelpers.GetParameterElementId(element, parameter);
            // InvalidElementId covers a missing parameter, an empty value and a read error, so all
            // three give "".
            if (id == DB.ElementId.InvalidElementId)
            {
                return "";
            }
            return ElementHelpers.GetName(document.GetElement(id));
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// <para>Birden fazla BuiltInParameter'i sırayla dener, ilk &gt;0 geleni döner.</para>
    /// </summary>
    /// <param name="element">Değerin aranacağı element — null ise 0 döner.</param>
    /// <param name="parameters">Sırayla denenecek built-in parametreler.</param>
    public static double GetPositiveDouble(DB.Element element, params DB.BuiltInParameter[] parameters)
    {
        if (element == null)
        {
            return 0;
        }
        // Order matters: the first parameter with a positive value wins, and later ones are not
        // read.
        foreach (var bip in parameters)
        {
            try
            {
                var p = element.get_Parameter(bip);
                // HasValue is not checked, because an empty parameter reads as 0 and simply falls
                // through to the next candidate.
                if (p != null && p.AsDouble() > 0)
                {
                    return p.AsDouble();
                }
            }
            catch
            {
                // Bu parametre okunamadı — sonrakine geç.
            }
        }
        // Returning 0 means no candidate had a positive value, which includes an empty parameter
        // list.
        return 0;
    }

    /// <summary>
    /// Elementin bir BuiltInParameter'ine double yazar.
    /// </summary>
    public static bool SetDoubleParameter(DB.Element element, DB.BuiltInParameter parameter, double value)
    {
        // Returns false for a null element, a missing or read-only parameter, or any exception;
        // otherwise Set decides the result.
        return ElementHelpers.SetParameter(element, parameter, p => p.Set(value));
    }

    /// <summary>
    /// Elementin bir BuiltInParameter'ine int yazar.
    /// </summary>
    public static bool SetIntParameter(DB.Element element, DB.BuiltInParameter parameter, int value)
    {
        return ElementHelpers.SetParameter(element, parameter, p => p.Set(value));
    }

    /// <summary>
    /// Elementin bir BuiltInParameter'ine string yazar.
    /// </summary>
    public static bool SetStringParameter(DB.Element element, DB.BuiltInParameter parameter, string value)
    {
        return ElementHelpers.SetParameter(element, parameter, p => p.Set(value));
    }

    /// <summary>
    /// Elementin bir BuiltInParameter'ine ElementId yazar.
    /// </summary>
    public static bool SetElementIdParameter(DB.Element element, DB.BuiltInParameter parameter, DB.ElementId value)
    {
        return ElementHelpers.SetParameter(element, parameter, p => p.Set(value));
    }

    /// <summary>
    /// Ortak yazma çekirdeği — bulunamaz/read-only ise false, aksi halde <paramref name="write"/> sonucu.
    /// </summary>
    private static bool SetParameter(DB.Element element, DB.BuiltInParameter parameter, Func<DB.Parameter, bool> write)
    {
        try
        {
            if (element == null)
            {
                return false;
            }
            DB.Parameter p = element.get_Parameter(parameter);
            // Read-only parameters are rejected before the write delegate runs, so Set is never
            // attempted on them.
            if (p == null || p.IsReadOnly)
            {
                return false;
            }
            // Exceptions from Set are swallowed below and reported as false, so a failed write
            // never reaches the caller as an exception.
            return write(p);
        }
        catch
        {
            return false;
        }
    }
    #endregion

    #region filtre
    /// <summary>
    /// <para>Belgedeki belirli bir kategorideki tüm element örnekleri (tip değil).</para>
    /// </summary>
    /// <param name="document">Toplayıcıyı çalıştıran belge.</param>
    /// <param name="category">Kategori filtresi.</param>
    public static System.Collections.Generic.IEnumerable<DB.Element> GetElementsByCategory(DB.Document document, DB.BuiltInCategory category)
    {
        // Only instances are returned, not element types. The collector is lazy, so each
        // enumeration runs the query again.
        return new DB.FilteredElementCollector(document)
            .OfCategory(category)
            .WhereElementIsNotElementType();
    }

    /// <summary>
    /// <para>Verilen görünümde görünen, belirli bir kategorideki element örnekleri (tip değil).</para>
    /// </summary>
    /// <param name="document">Toplayıcıyı çalıştıran belge.</param>
    /// <param name="viewId">Elementlerin görünür olduğu görünümün kimliği.</param>
    /// <param name="category">Kategori filtresi.</param>
    public static System.Collections.Generic.IEnumerable<DB.Element> GetElementsByCategoryInScope(DB.Document document, DB.ElementId viewId, DB.BuiltInCategory category)
    {
        // Scoping by view id limits the result to elements visible in that view of the given
        // document.
        return new DB.FilteredElementCollector(document, viewId)
            .OfCategory(category)
            .WhereElementIsNotElementType();
    }

    /// <summary>
    /// <para>Belgedeki belirli bir sınıftaki tüm elemanlar; tipler de dahil (ör. DimensionType).</para>
    /// </summary>
    /// <param name="document">Toplayıcıyı çalıştıran belge.</param>
    public static System.Collections.Generic.IEnumerable<T> GetElementsOfType<T>(DB.Document document) where T : DB.Element
    {
        return new DB.FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>();
    }

    /// <summary>
    /// <para>Verilen elemanları siler; silinebilenlerin sayısını döner. Toplu silme başarısız olursa
    /// tek tek dener.</para>
    /// </summary>
    /// <param name="document">Elemanların silindiği belge.</param>
    /// <param name="ids">Silinecek elemanların kimlikleri.</param>
    public static int DeleteElements(DB.Document document, System.Collections.Generic.ICollection<DB.ElementId> ids)
    {
        if (document == null || ids == null || ids.Count == 0)
        {
            return 0;
        }
        try
        {
            System.Collections.Generic.ICollection<DB.ElementId> silinen = document.Delete(ids);
            return ids.Count(silinen.Contains);
        }
        catch
        {
        }
        int sayi = 0;
        foreach (DB.ElementId id in ids)
        {
            try
            {
                document.Delete(id);
                sayi++;
            }
            catch
            {
                // Bu eleman silinemedi — sonrakine geç.
            }
        }
        return sayi;
    }
    #endregion

    #region kategoriid long(bigint)
    /// <summary>
    /// Elementin <c>Autodesk.Revit.DB.Category</c>'sinin <c>long</c> Id'si
    /// (<see cref="ElementHelpers.GetIdValue(DB.ElementId)"/> ile); kategori yoksa -1.
    /// </summary>
    public static long GetCategoryId(DB.Element e)
    {
        try
        {
            DB.Category c = e?.Category;
            // A null element or an element without a category both give -1, the same sentinel that
            // GetIdValue uses.
            return c == null ? -1 : ElementHelpers.GetIdValue(c.Id);
        }
        catch
        {
            return -1;
        }
    }
    #endregion
}
