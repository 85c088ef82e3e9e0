/*
 * Sets up the add-in's ribbon when the host application starts and keeps its button icons in step
 * with the UI theme. OnStartup loads the language preference before it reads the localized tab,
 * panel and item texts. It then adds one push button per RibbonBuilder item and records each
 * button with its icon name in a static list. TemaDegisti reuses that list to re-apply light or
 * dark icons, and OnShutdown unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using App.Progress;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing.Yerel;
using TelbeMex.UI.Kaynaklar;

namespace TelbeMex.Revit;

public partial class SivaUygulamasi : IExternalApplication
{
	public const string HedefRevitSurumu = "2027";

	/// <summary>
	/// Every button created in OnStartup, paired with its icon base name, so TemaDegisti can find
	/// them again without rebuilding the panel.
	/// </summary>
	private static readonly List<KeyValuePair<PushButton, string>> _ikonluButonlar = new List<KeyValuePair<PushButton, string>>();

	private const string PanelAyiraci = "";

	/// <summary>
	/// Dil tercihi, şerit sekmesi ve paneli, her komut için bir düğme (gelişmiş olanlar panelin
	/// açılır kısmında), tema değişince ikonların yenilenmesi.
	/// </summary>
	public Result OnStartup(UIControlledApplication app)
	{
		OwnerWindowHelper.SetOwner(app.MainWindowHandle);
		KullaniciTercihi.Yukle(app.ControlledApplication.Language.ToString());
		Dil.CsvDili = Dil.KodCoz(KullaniciTercihi.CsvAdi(KullaniciTercihi.EtkinCsv));

		app.CreateRibbonTab(WallDimensioning.RibbonBuilder.TabTitle);
		RibbonPanel panel = app.CreateRibbonPanel(WallDimensioning.RibbonBuilder.TabTitle, WallDimensioning.RibbonBuilder.PanelTitle);
		string derleme = typeof(SivaUygulamasi).Assembly.Location;
		bool koyu = UIThemeManager.CurrentTheme == UITheme.Dark;
		// Ensures AddSlideOut runs once; every button added after that call lands in the
		// slide-out.
		bool acilirEklendi = false;
		// Basic buttons first, in their order; the advanced ones follow in the panel's slide-out.
		foreach (var oge in System.Linq.Enumerable.OrderBy(WallDimensioning.RibbonBuilder.BuildRibbonItems, o => o.IsAdvanced))
		{
			// Sorting by a bool puts false before true, and OrderBy keeps list order: SivaUret,
			// SivaMetraj, Ayarlar and Lisans come first, then SivaDis, MetrajTablo and IcOlcu
			// after the slide-out.
			if (oge.IsAdvanced && !acilirEklendi)
			{
				panel.AddSlideOut();
				acilirEklendi = true;
			}
			// The command type name is resolved inside this add-in's own assembly, whose path is
			// derleme.
			var buton = (PushButton)panel.AddItem(new PushButtonData(oge.Name, oge.Text, derleme, oge.CommandType));
			buton.ToolTip = oge.Tooltip;
			buton.LongDescription = oge.Description;
			buton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, YardimAdresi()));
			IkonlariUygula(buton, oge.Name, koyu);
			_ikonluButonlar.Add(new KeyValuePair<PushButton, string>(buton, oge.Name));
		}
		app.ThemeChanged += TemaDegisti;
		return Result.Succeeded;
	}

	private static void TemaDegisti(object sender, ThemeChangedEventArgs e)
	{
		bool koyu = UIThemeManager.CurrentTheme == UITheme.Dark;
		foreach (var kv in _ikonluButonlar)
		{
			IkonlariUygula(kv.Key, kv.Value, koyu);
		}
	}

	private static ImageSource Ikon(string ad, double boyut = 0)
	{
		return Ikonlar.Ikon(ad, boyut);
	}


	public Result OnShutdown(UIControlledApplication app)
	{
		try
		{
			// Shutdown reports success even if unsubscribing throws.
			app.ThemeChanged -= TemaDegisti;
		}
		catch (Exception)
		{
		}
		return Result.Succeeded;
	}

	private static void IkonlariUygula(PushButton buton, string ad, bool koyu)
	{
		// The dark file is chosen only when the theme is dark and that image resolves. For
		// SivaUret in dark mode this is "SivaUret.dark.png", otherwise "SivaUret.png"; both sizes
		// use the same file.
		string uzanti = (koyu && Ikon(ad + ".dark.png") != null) ? ".dark.png" : ".png";
		buton.LargeImage = Ikon(ad + uzanti, 32.0);
		buton.Image = Ikon(ad + uzanti, 16.0);
	}

	/// <summary>
	/// Picks the contextual help address from the active language: Turkish, Spanish, or a default
	/// for all others.
	/// </summary>
	public static string YardimAdresi()
	{
		return Dil.Aktif switch
		{
			DilKodu.Tr => "https://helpcenter.example/tr/getting-started.html", 
			DilKodu.Es => "https://helpcenter.example/es/getting-started.html", 
			_ => "https://helpcenter.example/getting-started.html", 
		};
	}
}
