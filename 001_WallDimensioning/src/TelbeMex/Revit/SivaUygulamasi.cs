using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing.Yerel;
using TelbeMex.UI.Kaynaklar;

namespace TelbeMex.Revit;

public partial class SivaUygulamasi : IExternalApplication
{
	public const string HedefRevitSurumu = "2027";

	private static readonly List<KeyValuePair<PushButton, string>> _ikonluButonlar = new List<KeyValuePair<PushButton, string>>();

	private const string PanelAyiraci = "";


	/// <summary>
	/// Unsubscribes from theme changes on shutdown; a failure here is swallowed so shutdown always
	/// reports success.
	/// </summary>
	public Result OnShutdown(UIControlledApplication app)
	{
		try
		{
			app.ThemeChanged -= TemaDegisti;
		}
		catch (Exception)
		{
		}
		return Result.Succeeded;
	}

	private static void IkonlariUygula(PushButton buton, string ad, bool koyu)
	{
		// Falls back to the light icon when no dark variant exists, so a missing ".dark.png" never
		// leaves the button without an image.
		string text = (koyu && Ikon(ad + ".dark.png") != null) ? ".dark.png" : ".png";
		buton.LargeImage = (ImageSource)Ikon(ad + text, 32.0);
		buton.Image = (ImageSource)Ikon(ad + text, 16.0);
	}

	/// <summary>
	/// Unlisted languages fall through to the default help page.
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
