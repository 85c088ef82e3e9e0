using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Estimating
{
    /// <summary>
    /// Lightweight, append-only diagnostics log written to one file per day
    /// under %LOCALAPPDATA%\TelbeMex\log.
    /// Every log write is wrapped so a logging failure (locked file, no disk
    /// space, unexpected path) never throws back into the caller.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Serialises folder creation and appends across threads.
        /// </summary>
        private static readonly object Kilit = new object();

        private static string _kok;

        /// <summary>Root folder for the log, e.g. %LOCALAPPDATA%\TelbeMex\log.</summary>
        public static string LogFolder
        {
            get
            {
                // The path is resolved once and cached. Assigning null makes the next read resolve
                // the default again.
                if (_kok != null) return _kok;
                string yerel = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Falls back to the temp folder when no local application data folder is
                // available.
                if (string.IsNullOrEmpty(yerel)) yerel = Path.GetTempPath();
                _kok = Path.Combine(yerel, "TelbeMex", "log");
                return _kok;
            }
            set { _kok = value; }
        }

        /// <summary>Every line passed to <see cref="Write"/> since the last header.</summary>
        public static List<string> Entries => _session;

        /// <summary>
        /// Not locked, so concurrent Write calls share this list without synchronisation.
        /// </summary>
        private static readonly List<string> _session = new List<string>();

        /// <summary>
        /// Evaluated on each write from local time, so a session that crosses midnight continues in
        /// the next day's file.
        /// </summary>
        public static string LogFilePath => Path.Combine(LogFolder, "telbemex-" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");

        /// <summary>Clears the entries and writes a header line for a new operation.</summary>
        public static void WriteHeader(string opAdi, string eklentiSurumu, string revitSurumu)
        {
            // Only Write adds to this list. Header and error lines go to the file only.
            _session.Clear();
            AppendLine("=== {0} | TelbeMex {1} | Revit {2} ===", opAdi, eklentiSurumu, revitSurumu);
        }

        /// <summary>Logs an informational line and records it in <see cref="Entries"/>.</summary>
        public static void Write(string format, params object[] args)
        {
            // With no arguments the text is used as-is, so braces in a plain message do not cause
            // a format error.
            string satir = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            _session.Add(satir);
            AppendLine(satir);
        }

        /// <summary>Records a caught exception with the name of the failing operation.</summary>
        public static void WriteError(string opAdi, Exception ex)
        {
            // Errors go to the file only and never appear in Entries.
            AppendLine("HATA [{0}]: {1}", opAdi, ex == null ? "(bilinmiyor)" : ex.ToString());
        }

        public static void AppendLine(string format, params object[] args)
        {
            // Formatting happens outside the try block, so a malformed format string with
            // arguments still throws to the caller.
            string satir = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            try
            {
                lock (Kilit)
                {
                    Directory.CreateDirectory(LogFolder);
                    // UTF-8 without a byte order mark, so repeated appends never insert marks in
                    // the middle of the file.
                    File.AppendAllText(LogFilePath, DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "  " + satir + Environment.NewLine, new UTF8Encoding(false));
                }
            }
            catch
            {
            }
        }
    }
}
