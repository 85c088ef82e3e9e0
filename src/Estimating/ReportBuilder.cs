/*
 * Collects report content in memory and renders it as plain text. ReportBuilder gathers free
 * lines, highlights, warnings and ReportTable instances through chaining Add methods. AddTable
 * returns the new table rather than the builder, so rows are added to the table directly. Each
 * text Add method passes its template through Bicimle, which formats with the invariant culture
 * only when arguments are supplied. ToText writes everything in a fixed order (title with
 * underline, lines, tables, highlights, warnings), whatever order the parts were added in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Estimating
{
    public sealed class ReportTable
    {
        private string _title = "";
        private string[] _columns = new string[0];
        /// <summary>
        /// Nothing ties a row's length to Columns; ToText joins whatever cells each row holds.
        /// </summary>
        private readonly List<string[]> _rows = new List<string[]>();

        public string Title { get => _title; set => _title = value; }

        public string[] Columns { get => _columns; set => _columns = value; }

        public List<string[]> Rows { get => _rows; }

        /// <summary>
        /// Returns the same table so calls chain, e.g. AddTable("Cost", "Item", "Qty").AddRow("a",
        /// "1").AddRow("b", "2").
        /// </summary>
        public ReportTable AddRow(params string[] hucreler)
        {
            Rows.Add(hucreler);
            return this;
        }
    }
}

namespace Estimating
{
    public sealed class ReportBuilder
    {
        private string _title = "";
        private readonly List<string> _lines = new List<string>();
        private readonly List<string> _highlights = new List<string>();
        private readonly List<ReportTable> _tables = new List<ReportTable>();
        private readonly List<string> _warnings = new List<string>();

        public string Title { get => _title; set => _title = value; }

        public List<string> Lines { get => _lines; }

        public List<string> Highlights { get => _highlights; }

        public List<ReportTable> Tables { get => _tables; }

        public List<string> Warnings { get => _warnings; }

        public ReportBuilder AddLine(string metin, params object[] args)
        {
            Lines.Add(Bicimle(metin, args));
            return this;
        }

        public ReportBuilder AddHighlight(string metin, params object[] args)
        {
            Highlights.Add(Bicimle(metin, args));
            return this;
        }

        public ReportBuilder AddWarning(string metin, params object[] args)
        {
            Warnings.Add(Bicimle(metin, args));
            return this;
        }

        /// <summary>
        /// The table is registered before it is returned, so rows added to it later still appear in
        /// ToText.
        /// </summary>
        public ReportTable AddTable(string baslik, params string[] sutunlar)
        {
            var tablo = new ReportTable();
            tablo.Title = baslik;
            tablo.Columns = sutunlar;
            Tables.Add(tablo);
            return tablo;
        }

        /// <summary>
        /// With no arguments the template is returned untouched, so literal braces such as "{x}"
        /// survive. A template that string.Format rejects with arguments also comes back
        /// unformatted instead of throwing. A null template with no arguments becomes an empty
        /// string.
        /// </summary>
        private static string Bicimle(string metin, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return metin ?? "";
            }
            try
            {
                return string.Format(CultureInfo.InvariantCulture, metin, args);
            }
            catch (FormatException)
            {
                return metin ?? "";
            }
        }

        public string ToText()
        {
            var sb = new StringBuilder();
            // The underline is at least four characters: a title of "Cost" or "" gives "====", and
            // a 10-character title gives ten.
            sb.AppendLine(Title).AppendLine(new string('=', Math.Max(4, Title.Length)));
            foreach (string satir in Lines)
            {
                sb.Append("- ").AppendLine(satir);
            }
            foreach (var tablo in Tables)
            {
                // Each table is preceded by a blank line, then its title, a header row and its
                // data rows, all cells joined with " | ".
                sb.AppendLine().AppendLine(tablo.Title);
                sb.AppendLine(string.Join(" | ", tablo.Columns));
                foreach (string[] row in tablo.Rows)
                {
                    sb.AppendLine(string.Join(" | ", row));
                }
            }
            // The highlight and warning sections, with their blank separator lines, are written
            // only when they have entries; the warning header is the literal UYARILAR.
            if (Highlights.Count > 0)
            {
                sb.AppendLine();
                foreach (string vurgu in Highlights)
                {
                    sb.Append("> ").AppendLine(vurgu);
                }
            }
            if (Warnings.Count > 0)
            {
                sb.AppendLine().AppendLine("UYARILAR");
                foreach (string uyari in Warnings)
                {
                    sb.Append("- ").AppendLine(uyari);
                }
            }
            return sb.ToString();
        }
    }
}
