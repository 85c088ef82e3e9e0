/*
 * Describes the add-in's ribbon commands as data. RibbonItem stores resource keys rather than
 * texts, so its Text, Tooltip and Description look the strings up through Dil.S on every read and
 * follow whatever language is active at that moment. BuildRibbonItems builds a fresh list of seven
 * fixed items on each access, and the startup code turns each item into a button.
 */
using System.Collections.Generic;

namespace WallDimensioning;

/// <summary>
/// Name serves both as the push button's internal name and as the base name of its icon files.
/// </summary>
public sealed class RibbonItem
{
	public string Name { get; set; } = "";


	/// <summary>
	/// Full type name of the command class, which the button's PushButtonData resolves in the
	/// add-in assembly.
	/// </summary>
	public string CommandType { get; set; } = "";


	public string TextKey { get; set; } = "";


	public string TooltipKey { get; set; } = "";


	public string DescriptionKey { get; set; } = "";


	/// <summary>
	/// True places the button in the panel's slide-out instead of the visible row.
	/// </summary>
	public bool IsAdvanced { get; set; }


	/// <summary>
	/// Not cached, so a language change is reflected on the next read.
	/// </summary>
	public string Text => TelbeMex.Core.Yerellestirme.Dil.S(TextKey);

	/// <summary>
	/// The localized tooltip text for TooltipKey.
	/// </summary>
	public string Tooltip => TelbeMex.Core.Yerellestirme.Dil.S(TooltipKey);

	public string Description => TelbeMex.Core.Yerellestirme.Dil.S(DescriptionKey);
}
public static class RibbonBuilder
{
	/// <summary>
	/// Tab and panel titles are localized as well; the startup code reads TabTitle for both the tab
	/// and its panel.
	/// </summary>
	public static string TabTitle => TelbeMex.Core.Yerellestirme.Dil.S("Serit_Sekme");

	public static string PanelTitle => TelbeMex.Core.Yerellestirme.Dil.S("Serit_Panel");

	/// <summary>
	/// Returns a new list each time, so callers may change it freely. Its order is the button order
	/// within the basic group and within the advanced group.
	/// </summary>
	public static IReadOnlyList<RibbonItem> BuildRibbonItems
	{
		get
		{
			List<RibbonItem> list = new List<RibbonItem>();
			list.Add(new RibbonItem
			{
				Name = "SivaUret",
				CommandType = "TelbeMex.Revit.Komutlar.SivaUretKomutu",
				TextKey = "Serit_SivaUret_Metin",
				TooltipKey = "Serit_SivaUret_Ipucu",
				DescriptionKey = "Serit_SivaUret_Aciklama"
			});
			list.Add(new RibbonItem
			{
				Name = "SivaDis",
				CommandType = "TelbeMex.Revit.Komutlar.DisSivaKomutu",
				TextKey = "Serit_DisSiva_Metin",
				TooltipKey = "Serit_DisSiva_Ipucu",
				DescriptionKey = "Serit_DisSiva_Aciklama",
				IsAdvanced = true
			});
			list.Add(new RibbonItem
			{
				Name = "SivaMetraj",
				CommandType = "TelbeMex.Revit.Komutlar.SivaMetrajKomutu",
				TextKey = "Serit_SivaMetraj_Metin",
				TooltipKey = "Serit_SivaMetraj_Ipucu",
				DescriptionKey = "Serit_SivaMetraj_Aciklama"
			});
			list.Add(new RibbonItem
			{
				Name = "MetrajTablo",
				CommandType = "TelbeMex.Revit.Komutlar.MetrajTabloKomutu",
				TextKey = "Serit_MetrajTablo_Metin",
				TooltipKey = "Serit_MetrajTablo_Ipucu",
				DescriptionKey = "Serit_MetrajTablo_Aciklama",
				IsAdvanced = true
			});
			list.Add(new RibbonItem
			{
				Name = "IcOlcu",
				CommandType = "TelbeMex.Revit.Komutlar.OlcuAtKomutu",
				TextKey = "Serit_OlcuAt_Metin",
				TooltipKey = "Serit_OlcuAt_Ipucu",
				DescriptionKey = "Serit_OlcuAt_Aciklama",
				IsAdvanced = true
			});
			list.Add(new RibbonItem
			{
				Name = "Ayarlar",
				CommandType = "TelbeMex.Revit.Komutlar.AyarlarKomutu",
				TextKey = "Serit_Ayarlar_Metin",
				TooltipKey = "Serit_Ayarlar_Ipucu",
				DescriptionKey = "Serit_Ayarlar_Aciklama"
			});
			list.Add(new RibbonItem
			{
				Name = "Lisans",
				CommandType = "TelbeMex.Revit.Komutlar.LisansKomutu",
				TextKey = "Serit_Lisans_Metin",
				TooltipKey = "Serit_Lisans_Ipucu",
				DescriptionKey = "Serit_Lisans_Aciklama"
			});
			return list;
		}
	}
}
