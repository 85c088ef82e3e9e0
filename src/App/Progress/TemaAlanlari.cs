/*
 * Builds one WPF setting card per setting descriptor, picking the card kind from the setting's
 * type, and holds a native owner window handle for module windows. Create sets the descriptor and
 * then calls BuildEditor, which builds the controls and fills them from a SivaAyarlari instance
 * through SettingCatalog. GetView then returns the root panel to the caller. On save,
 * ValidateAndSave writes the edited value back and returns null on success or a localized message
 * naming the setting on failure. Every card except the dictionary card loads through LoadValue at
 * build time; the dictionary card fills its text boxes directly from the dictionary it reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.UI;

namespace App.Progress
{
    /// <summary>SivaAyarlari sınıfındaki ayarlar için tek, veri-güdümlü ayar kartı.</summary>
    internal abstract class SettingEditor
    {
        /// <summary>
        /// Set once by Create before BuildEditor runs, so GetBinding returns null on a card that
        /// was not made through Create.
        /// </summary>
        private SettingDescriptor _ayar;
        private UIElement _kok;

        public abstract void LoadValue(SivaAyarlari ayarlar);
        /// <summary>
        /// Returns null when the value was accepted or nothing needed saving, otherwise a localized
        /// message for the user.
        /// </summary>
        public abstract string ValidateAndSave(SivaAyarlari ayarlar);
        protected abstract void BuildEditor(SivaAyarlari ayarlar);

        public SettingDescriptor GetBinding()
                => _ayar;

        private void SetBinding(SettingDescriptor ayar)
        {
            _ayar = ayar;
        }

        public UIElement GetView()
                => _kok;

        protected void SetView(UIElement kok)
        {
            _kok = kok;
        }

        /// <summary>
        /// No-op by default; only the number and text cards override FocusEditor, and only the text
        /// card overrides SetText.
        /// </summary>
        public virtual void FocusEditor() { }
        public virtual void SetText(string metin) { }

        protected string GetLabel()
                => Dil.S(GetBinding().LabelKey);

        /// <summary>
        /// The binding must be set before BuildEditor, because every BuildEditor reads the label,
        /// description and key from GetBinding. Decimal and integer settings share the number card,
        /// and any type not listed falls through to the plain text card.
        /// </summary>
        public static SettingEditor Create(SettingDescriptor ayar, SivaAyarlari ayarlar)
        {
            SettingEditor kart;
            switch (ayar.SettingType)
            {
                case AyarTipi.Ondalik:
                case AyarTipi.TamSayi:
                    kart = new NumberSettingEditor(); break;
                case AyarTipi.Mantik:
                    kart = new BoolSettingEditor(); break;
                case AyarTipi.Secenek:
                    kart = new EnumSettingEditor(); break;
                case AyarTipi.Tablo:
                    kart = new DictionarySettingEditor(); break;
                case AyarTipi.Sira:
                    kart = new FlagsSettingEditor(); break;
                default:
                    kart = new TextSettingEditor(); break;
            }
            kart.SetBinding(ayar);
            kart.BuildEditor(ayarlar);
            return kart;
        }

        protected StackPanel CreateRow()
                => new StackPanel { Margin = new Thickness(0, 0, 0, 4) };

        /// <summary>
        /// Returns false with deger = 0 for null or blank input. Spaces are removed, and the
        /// rightmost '.' or ',' is taken as the decimal point while all earlier separators are
        /// dropped. For example, "1.234,5" has its last separator at index 5, giving "1234" + "." +
        /// "5" = 1234.5, and "1,5" becomes 1.5. A single separator is always read as decimal, so
        /// "1.234" parses as 1.234.
        /// </summary>
        protected static bool Sayi(string metin, out double deger)
        {
            deger = 0;
            if (string.IsNullOrWhiteSpace(metin)) return false;
            var temiz = metin.Trim().Replace(" ", "");
            // Hem 1.5 hem 1,5 biçimini kabul et; binlik ayracı varsa en sağdakini ondalık say.
            int son = Math.Max(temiz.LastIndexOf('.'), temiz.LastIndexOf(','));
            if (son >= 0) temiz = temiz.Substring(0, son).Replace(".", "").Replace(",", "") + "." + temiz.Substring(son + 1);
            return double.TryParse(temiz, NumberStyles.Float, CultureInfo.InvariantCulture, out deger);
        }
    }

    /// <summary>Sayısal alan (int veya double).</summary>
    internal sealed class NumberSettingEditor : SettingEditor
    {
        private TextBox _metin;

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            var kok = CreateRow();
            kok.Children.Add(Tema.Metin(GetLabel(), null, true));
            var satir = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            _metin = new TextBox { Width = 110, Padding = new Thickness(6, 4, 6, 4) };
            satir.Children.Add(_metin);
            var birim = Tema.Metin(GetBinding().Unit, Tema.Soluk, false);
            birim.Margin = new Thickness(8, 6, 0, 0);
            satir.Children.Add(birim);
            // Shows the allowed range next to the unit, for example "(0 – 100)", formatted the
            // same way as the value itself.
            var aralik = Tema.Metin("(" + AyarlarPenceresi.Sayi(GetBinding().Minimum) + " – " + AyarlarPenceresi.Sayi(GetBinding().Maximum) + ")", Tema.Soluk, false);
            aralik.Margin = new Thickness(10, 6, 0, 0);
            aralik.FontSize = 12;
            satir.Children.Add(aralik);
            kok.Children.Add(satir);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            SetView(kok);
            LoadValue(ayarlar);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            object deger = SettingCatalog.ReadValue(ayarlar, GetBinding());
            // Converts with the invariant culture, so integer and decimal stored values display
            // through the same number formatting.
            _metin.Text = AyarlarPenceresi.Sayi(Convert.ToDouble(deger, CultureInfo.InvariantCulture));
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            double sayi;
            // Checks run in order: parse, then range, then write. A failed write reports the same
            // not-a-number message as a failed parse.
            if (!Sayi(_metin.Text, out sayi)) return Dil.F("Ayar_SayiDegil", GetLabel());
            // The range check runs on the parsed double before anything is written, so an
            // out-of-range value leaves the setting unchanged.
            if (!SettingCatalog.IsInRange(GetBinding(), sayi))
                return Dil.F("Ayar_AralikDisi", GetLabel(), AyarlarPenceresi.Sayi(GetBinding().Minimum), AyarlarPenceresi.Sayi(GetBinding().Maximum), GetBinding().Unit ?? "");
            if (!SettingCatalog.WriteValue(ayarlar, GetBinding(), sayi)) return Dil.F("Ayar_SayiDegil", GetLabel());
            return null;
        }

        public override void FocusEditor() { _metin.Focus(); _metin.SelectAll(); }
    }

    /// <summary>Yazı alanı.</summary>
    internal sealed class TextSettingEditor : SettingEditor
    {
        private TextBox _metin;

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            var kok = CreateRow();
            kok.Children.Add(Tema.Metin(GetLabel(), null, true));
            _metin = new TextBox
            {
                Margin = new Thickness(0, 4, 0, 0),
                Padding = new Thickness(6, 4, 6, 4),
                MaxWidth = 420,
                HorizontalAlignment = HorizontalAlignment.Left,
                MinWidth = 320
            };
            kok.Children.Add(_metin);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            SetView(kok);
            LoadValue(ayarlar);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            // A null or non-string stored value shows as an empty box.
            _metin.Text = SettingCatalog.ReadValue(ayarlar, GetBinding()) as string ?? "";
        }

        public override void SetText(string metin)
        {
            _metin.Text = metin ?? "";
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            // Surrounding whitespace is trimmed before saving, so text made only of spaces is
            // rejected as empty.
            var metin = (_metin.Text ?? "").Trim();
            if (metin.Length == 0) return Dil.F("Ayar_BosBirakilamaz", GetLabel());
            if (!SettingCatalog.WriteValue(ayarlar, GetBinding(), metin)) return Dil.F("Ayar_BosBirakilamaz", GetLabel());
            return null;
        }

        public override void FocusEditor() { _metin.Focus(); _metin.SelectAll(); }
    }

    /// <summary>Tek onay kutusu.</summary>
    internal sealed class BoolSettingEditor : SettingEditor
    {
        private CheckBox _kutu;

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            var kok = CreateRow();
            _kutu = new CheckBox
            {
                Content = GetLabel(),
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 4, 0, 0)
            };
            kok.Children.Add(_kutu);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            SetView(kok);
            LoadValue(ayarlar);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            // Converts the stored object with Convert.ToBoolean before setting the check box.
            _kutu.IsChecked = Convert.ToBoolean(SettingCatalog.ReadValue(ayarlar, GetBinding()));
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            // The result of WriteValue is ignored, and an indeterminate check box (null) is saved
            // as false.
            SettingCatalog.WriteValue(ayarlar, GetBinding(), _kutu.IsChecked == true);
            return null;
        }
    }

    /// <summary>Seçenekli liste (enum).</summary>
    internal sealed class EnumSettingEditor : SettingEditor
    {
        private ComboBox _liste;
        private Array _degerler;

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            // The enum type comes from the reflected property. Combo box items are added in
            // Enum.GetValues order, so an item's index is also its position in _degerler.
            Type tur = SettingCatalog.FindProperty(GetBinding()).PropertyType;
            _degerler = Enum.GetValues(tur);

            var kok = CreateRow();
            kok.Children.Add(Tema.Metin(GetLabel(), null, true));
            _liste = new ComboBox
            {
                Margin = new Thickness(0, 4, 0, 0),
                MaxWidth = 520,
                HorizontalAlignment = HorizontalAlignment.Left,
                MinWidth = 380
            };
            foreach (var deger in _degerler) _liste.Items.Add(Dil.S(SettingCatalog.BuildOptionKey(GetBinding(), deger)));
            kok.Children.Add(_liste);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            SetView(kok);
            LoadValue(ayarlar);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            var deger = SettingCatalog.ReadValue(ayarlar, GetBinding());
            for (int i = 0; i < _degerler.Length; i++)
            {
                // Boxed enum values are compared with Equals. If the stored value matches no item,
                // the first option is selected.
                if (Equals(_degerler.GetValue(i), deger)) { _liste.SelectedIndex = i; return; }
            }
            _liste.SelectedIndex = 0;
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            int i = _liste.SelectedIndex;
            // With no selection, nothing is written and no error is returned.
            if (i < 0 || i >= _degerler.Length) return null;
            // Writes through the reflected property instead of WriteValue.
            SettingCatalog.FindProperty(GetBinding()).SetValue(ayarlar, _degerler.GetValue(i));
            return null;
        }
    }

    /// <summary>Birden çok seçenek (bayrak dizisi) — liste sıralaması değişebilir.</summary>
    internal sealed class FlagsSettingEditor : SettingEditor
    {
        private ListBox _liste;
        private Array _secenekler;
        /// <summary>
        /// Holds the option values in the same order as the list items; Tasi and LoadValue keep
        /// both sequences in step by index.
        /// </summary>
        private List<object> _sira = new List<object>();

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            // The property is an array of an enum, so options come from the array's element type.
            Type tur = SettingCatalog.FindProperty(GetBinding()).PropertyType.GetElementType();
            _secenekler = Enum.GetValues(tur);

            var kok = CreateRow();
            kok.Children.Add(Tema.Metin(GetLabel(), null, true));
            var satir = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            _liste = new ListBox
            {
                Width = 430,
                Height = 132,
                BorderBrush = Tema.Cizgi,
                Background = Tema.Kart
            };
            satir.Children.Add(_liste);
            var oklar = new StackPanel { Margin = new Thickness(8, 0, 0, 0) };
            var yukari = Tema.Dugme(Dil.S("Ayar_Yukari"), false);
            var asagi = Tema.Dugme(Dil.S("Ayar_Asagi"), false);
            yukari.Margin = new Thickness(0, 0, 0, 6);
            asagi.Margin = new Thickness(0);
            yukari.Click += YukariTiklandi;
            asagi.Click += AsagiTiklandi;
            oklar.Children.Add(yukari);
            oklar.Children.Add(asagi);
            satir.Children.Add(oklar);
            kok.Children.Add(satir);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S("Ayar_BboxUyari")));
            SetView(kok);
            LoadValue(ayarlar);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            // Options in the stored array come first, in their stored order, and each stored entry
            // is added even if it repeats. Enum values not yet seen are then appended in enum
            // order. For example, stored [C, A] with enum A, B, C lists C, A, B.
            _liste.Items.Clear();
            var secili = SettingCatalog.ReadValue(ayarlar, GetBinding()) as Array;
            var gorulen = new List<object>();
            if (secili != null)
            {
                foreach (var deger in secili)
                {
                    _liste.Items.Add(Etiket(deger));
                    gorulen.Add(deger);
                }
            }
            foreach (var deger in _secenekler)
            {
                if (gorulen.Contains(deger)) continue;
                _liste.Items.Add(Etiket(deger));
                gorulen.Add(deger);
            }
            _sira = gorulen;
            // Selecting the first row lets the up and down buttons work right away.
            if (_liste.Items.Count > 0) _liste.SelectedIndex = 0;
        }

        private string Etiket(object deger)
                => Dil.S(SettingCatalog.BuildOptionKey(GetBinding(), deger));

        /// <summary>
        /// Swaps the selected row with its neighbour in both _sira and the list items. With no
        /// selection, or when moving the first row up or the last row down, the method returns
        /// without changes.
        /// </summary>
        private void Tasi(int yon)
        {
            int i = _liste.SelectedIndex;
            int j = i + yon;
            if (i < 0 || j < 0 || j >= _sira.Count) return;
            var gecici = _sira[i];
            _sira[i] = _sira[j];
            _sira[j] = gecici;
            var metin = _liste.Items[i];
            _liste.Items[i] = _liste.Items[j];
            _liste.Items[j] = metin;
            _liste.SelectedIndex = j;
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            Type tur = SettingCatalog.FindProperty(GetBinding()).PropertyType.GetElementType();
            // Creates an array of the exact element type, because PropertyInfo.SetValue would
            // reject an object[] for a typed enum array property. After LoadValue, the saved array
            // holds every enum value in the user's chosen order.
            var yeni = Array.CreateInstance(tur, _sira.Count);
            for (int i = 0; i < _sira.Count; i++) yeni.SetValue(_sira[i], i);
            SettingCatalog.FindProperty(GetBinding()).SetValue(ayarlar, yeni);
            return null;
        }

        private void YukariTiklandi(object sender, RoutedEventArgs e)
                => Tasi(-1);

        private void AsagiTiklandi(object sender, RoutedEventArgs e)
                => Tasi(1);
    }

    /// <summary>Anahtar→yazı eşleme sözlüğü (poz tipi → şablon). Tüm anahtarlar gösterilir.</summary>
    internal sealed class DictionarySettingEditor : SettingEditor
    {
        /// <summary>
        /// Key and text box pairs in the dictionary's order at build time; the set of keys is fixed
        /// once BuildEditor has run.
        /// </summary>
        private readonly List<KeyValuePair<string, TextBox>> _alanlar = new List<KeyValuePair<string, TextBox>>();

        protected override void BuildEditor(SivaAyarlari ayarlar)
        {
            // A null or non-dictionary value leaves only the header row, and _alanlar stays empty.
            var sozluk = SettingCatalog.ReadValue(ayarlar, GetBinding()) as Dictionary<string, string>;

            var kok = CreateRow();
            kok.Children.Add(Tema.Metin(GetLabel(), null, true));

            var tablo = new Grid { Margin = new Thickness(0, 6, 0, 0) };
            tablo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(210) });
            tablo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            tablo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Hucrele(tablo, 0, 0, Tema.Metin(Dil.S("Ayar_PozTipSutunu"), Tema.Soluk, true));
            // Picks the second column's header from the descriptor key, and VarsayilanDeger uses
            // the same key test to choose a default.
            Hucrele(tablo, 0, 1, Tema.Metin(GetBinding().Key == "PozNolari"
                ? Dil.S("Ayar_PozNoSutunu")
                : Dil.S("Ayar_PozAdSutunu"), Tema.Soluk, true));
            int satir = 1;
            foreach (KeyValuePair<string, string> kv in sozluk ?? new Dictionary<string, string>())
            {
                tablo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Hucrele(tablo, satir, 0, Tema.Metin(kv.Key, null, false));
                var metin = new TextBox
                {
                    Text = kv.Value ?? "",
                    Margin = new Thickness(0, 2, 0, 2),
                    Padding = new Thickness(6, 3, 6, 3),
                    ToolTip = Dil.F("Ayar_PozVarsayilan", VarsayilanDeger(kv.Key))
                };
                Hucrele(tablo, satir, 1, metin);
                _alanlar.Add(new KeyValuePair<string, TextBox>(kv.Key, metin));
                satir++;
            }
            kok.Children.Add(tablo);
            kok.Children.Add(AyarlarPenceresi.Aciklama(Dil.S(GetBinding().DescriptionKey)));
            SetView(kok);
        }

        private string VarsayilanDeger(string anahtar)
        {
            // A new instance on each call supplies the constructor defaults, which are unaffected
            // by the user's current edits.
            var varsayilan = new SivaAyarlari();
            return GetBinding().Key == "PozNolari" ? varsayilan.ResolvePozNo(anahtar) : varsayilan.GetPozName(anahtar, "");
        }

        private static void Hucrele(Grid tablo, int satir, int sutun, UIElement oge)
        {
            Grid.SetRow(oge, satir);
            Grid.SetColumn(oge, sutun);
            // Replaces any margin the element already had, so every cell gets the same spacing.
            if (oge is FrameworkElement fe) fe.Margin = new Thickness(0, 2, 8, 2);
            tablo.Children.Add(oge);
        }

        public override void LoadValue(SivaAyarlari ayarlar)
        {
            var sozluk = SettingCatalog.ReadValue(ayarlar, GetBinding()) as Dictionary<string, string>;
            foreach (KeyValuePair<string, TextBox> kv in _alanlar)
                kv.Value.Text = sozluk != null && sozluk.TryGetValue(kv.Key, out var deger) ? deger ?? "" : "";
        }

        public override string ValidateAndSave(SivaAyarlari ayarlar)
        {
            // Edits are written into the dictionary returned by ReadValue, with values trimmed. Empty
            // text is stored as an empty string, not rejected.
            var sozluk = SettingCatalog.ReadValue(ayarlar, GetBinding()) as Dictionary<string, string>;
            // A missing dictionary saves nothing and reports no error. Keys in the dictionary with
            // no text box are left unchanged.
            if (sozluk == null) return null;
            foreach (KeyValuePair<string, TextBox> kv in _alanlar) sozluk[kv.Key] = (kv.Value.Text ?? "").Trim();
            return null;
        }
    }

    /// <summary>
    /// Modül pencerelerini ana pencereye sahiplendirme noktası.
    /// HWND tipi nint (pointer-size) seçildi.
    /// </summary>
    public static class OwnerWindowHelper
    {
        /// <summary>
        /// Zero means no owner has been set, and ApplyOwner treats it that way.
        /// </summary>
        private static nint _sahip = IntPtr.Zero;

        public static nint GetOwner()
                => _sahip;

        public static void SetOwner(nint sahip)
        {
            _sahip = sahip;
        }

        /// <summary>Sahip tanımlıysa pencereyi ona bağlar ve merkezleme kuralını buna çevirir.</summary>
        public static void ApplyOwner(Window pencere)
        {
            // Does nothing for a null window or when no owner is set.
            if (pencere == null || GetOwner() == IntPtr.Zero) return;
            try
            {
                // The helper object is kept only to set the native owner handle. CenterOwner then
                // centres the window over that owner when it is first shown.
                new WindowInteropHelper(pencere) { Owner = GetOwner() };
                pencere.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                // Geçersiz sahip numarası modülün kendi penceresini bozmaz.
            }
        }
    }
}
