/*
 * Activates, validates and deactivates a license key for this device by posting form fields to a
 * license web API, and keeps the outcome as a LicenseState in LicenseStorage. Activate sends the
 * key with the app folder name as the instance name, checks the product id, and saves new state
 * bound to the device fingerprint. Validate loads that state and rejects a different fingerprint.
 * It then either maps the server reply onto a LicenseStatus or, when the post fails, allows a
 * seven-day offline grace period counted from the last successful validation, unless the clock was
 * rolled back. Deactivate deletes the stored state whether or not the server call succeeds, and
 * LicenseResult carries status, message and masked key back to callers.
 */
using System;
using Estimating;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing;

namespace App.Licensing
{
    /// <summary>
    /// All three operations go through PostAsync and share the base URL, HTTP client and target
    /// product id fixed in the constructor.
    /// </summary>
    public sealed class LicenseClient : ILicenseClient
    {
        /// <summary>
        /// Action names such as "activate" are appended straight to this base, so it and any custom
        /// apiBase must end with a slash.
        /// </summary>
        public const string DefaultBaseUrl = "https://api.lemonsqueezy.com/v1/licenses/";
        /// <summary>
        /// Serves as the fallback device limit when an activation reply has no activation_limit,
        /// and is the number formatted into the device-limit message whatever limit the server
        /// reports.
        /// </summary>
        public const int DefaultActivationLimit = 2;

        private readonly HttpClient http;
        private readonly string apiBase;
        /// <summary>
        /// Zero or negative turns the product check in ProductMatches off, so licenses for any
        /// product are accepted.
        /// </summary>
        private readonly int hedefUrunKimligi;

        /// <param name="hedefUrunKimligi">LS panelindeki "Product ID" — farklı ürüne ait lisans kabul edilmez.</param>
        public LicenseClient(HttpClient http = null, string apiBase = null, int hedefUrunKimligi = 0)
        {
            // A null or empty apiBase falls back to DefaultBaseUrl.
            this.apiBase = string.IsNullOrEmpty(apiBase) ? DefaultBaseUrl : apiBase;
            this.hedefUrunKimligi = hedefUrunKimligi;
            // Only a client created here gets the 20-second timeout; a passed-in client keeps its
            // own timeout but still gets the Accept header added to its defaults.
            this.http = http ?? new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            // A failure while adding the header is swallowed so construction itself does not
            // throw.
            try
            {
                if (!this.http.DefaultRequestHeaders.Contains("Accept"))
                    this.http.DefaultRequestHeaders.Add("Accept", "application/json");
            }
            catch { }
        }

        /// <summary>
        /// Measured from LastValidatedAt; while a validation is less than this old, an unreachable
        /// server still yields CevrimdisiPay.
        /// </summary>
        public static readonly TimeSpan OfflineGracePeriod = TimeSpan.FromDays(7);

        // ---------- Public API ----------

        /// <summary>Lemon Squeezy'da yeni instance aç + lisansı cihaza bağla.</summary>
        public async Task<LicenseResult> Activate(string lisansAnahtari)
        {
            // A blank key returns Aktifsiz before any network call.
            if (string.IsNullOrWhiteSpace(lisansAnahtari))
                return LicenseResult.Create(LicenseStatus.Aktifsiz, Dil.S("Lisans_AnahtarBos"));
            // The trimmed key is both sent and saved, so the stored key matches the one the server
            // accepted.
            lisansAnahtari = lisansAnahtari.Trim();

            var (resp, err) = await PostAsync("activate", new Dictionary<string, string>
            {
                ["license_key"] = lisansAnahtari,
                ["instance_name"] = DeviceFingerprint.GetAppFolderName()
            }).ConfigureAwait(false);

            // During activation, any transport or parse failure is reported as Gecersiz; the
            // offline grace period applies only to Validate.
            if (err != null)
                return LicenseResult.Create(LicenseStatus.Gecersiz, Dil.S("Lisans_SunucuyaUlasilamadi"));

            // A reply without an "activated" value counts as not activated.
            bool activated = Json.GetBool(resp, "activated") ?? false;
            if (!activated)
            {
                var error = Json.GetString(resp, "error", "") ?? "";
                var st = TalepSonucuStatusTercume(error, resp);
                return LicenseResult.Create(st, GetStatusMessage(st, error));
            }

            // Checked only after the server reports activation; a product mismatch returns without
            // saving any local state.
            if (!ProductMatches(resp))
                return LicenseResult.Create(LicenseStatus.Gecersiz, Dil.S("Lisans_BaskaUrun"));

            var simdi = DateTimeOffset.UtcNow;
            var lisans = new LicenseState();
            lisans.SetLicenseKey(lisansAnahtari);
            lisans.SetInstanceId(Json.GetString(resp, "instance.id", "") ?? "");
            // The stored fingerprint lets Validate detect the state being used on another machine.
            lisans.SetDeviceFingerprint(DeviceFingerprint.ComputeFingerprint());
            // Both times start at now, which begins the offline window and sets the reference
            // point for the clock-rollback check.
            lisans.SetLastValidatedAt(simdi);
            lisans.SetLastSeenAt(simdi);
            lisans.SetExpiresAt(TryParseDate(Json.GetString(resp, "license_key.expires_at", null)));
            // Counts come back as doubles and are truncated by the int cast; a missing usage
            // becomes 0 and a missing limit becomes DefaultActivationLimit.
            lisans.SetDeviceCount((int)(Json.GetDouble(resp, "license_key.activation_usage") ?? 0));
            lisans.SetDeviceLimit((int)(Json.GetDouble(resp, "license_key.activation_limit") ?? DefaultActivationLimit));
            lisans.SetIsValid(true);
            LicenseStorage.Save(lisans);
            Logger.AppendLine("Lisans aktive edildi. Cihaz {0}/{1}.", lisans.GetDeviceCount(), lisans.GetDeviceLimit());
            return new LicenseResult
            {
                Status = LicenseStatus.Gecerli,
                Message = Dil.S("Lisans_Etkinlestirildi"),
                MaskedKey = MaskKey(lisansAnahtari),
                ExpiresAt = lisans.GetExpiresAt(),
                ActivationUsage = lisans.GetDeviceCount(),
                ActivationLimit = lisans.GetDeviceLimit(),
                InstanceId = lisans.GetInstanceId()
            };
        }

        /// <summary>Periyodik doğrulama.</summary>
        public async Task<LicenseResult> Validate()
        {
            // With no saved state or key, Validate answers Aktifsiz without calling the server.
            var anlik = LicenseStorage.Load();
            if (anlik == null || string.IsNullOrEmpty(anlik.GetLicenseKey()))
                return LicenseResult.Create(LicenseStatus.Aktifsiz, Dil.S("Lisans_Aktifsiz"));

            // An empty stored fingerprint skips this check; otherwise it must match the current
            // one exactly, by ordinal comparison.
            if (!string.IsNullOrEmpty(anlik.GetDeviceFingerprint()) &&
                !string.Equals(anlik.GetDeviceFingerprint(), DeviceFingerprint.ComputeFingerprint(), StringComparison.Ordinal))
            {
                // Başka cihaza taşınmış.
                return LicenseResult.Create(LicenseStatus.BaskaCihaz, Dil.S("Lisans_BaskaCihaz"));
            }

            var simdi = DateTimeOffset.UtcNow;
            // Computed before the network call but used only if the call fails.
            bool saatKurcalandiMi = LicenseTimeRules.IsClockRolledBack(anlik, simdi);

            var (resp, err) = await PostAsync("validate", new Dictionary<string, string>
            {
                ["license_key"] = anlik.GetLicenseKey(),
                ["instance_id"] = anlik.GetInstanceId() ?? ""
            }).ConfigureAwait(false);

            if (err != null)
            {
                // Çevrimdışı: saat kurcalamayı fark et.
                Logger.AppendLine("Lisans doğrulaması çevrimdışı: {0}", err);
                if (saatKurcalandiMi)
                    return LicenseResult.Create(LicenseStatus.SaatKurcalandi, Dil.S("Lisans_SaatKurcalandi"));
                // Grace requires the last saved state to be valid and to have a validation time;
                // otherwise the offline path ends as Gecersiz.
                if (anlik.GetIsValid() && anlik.GetLastValidatedAt() != null)
                {
                    var gecti = simdi - anlik.GetLastValidatedAt().Value;
                    // Example: last validated 8 days ago gives 8 > 7, so the grace has run out and
                    // nothing is saved.
                    if (gecti > OfflineGracePeriod)
                        return LicenseResult.Create(LicenseStatus.CevrimdisiPaySuresiDoldu,
                            string.Format(CultureInfo.InvariantCulture,
                                Dil.S("Lisans_CevrimdisiDoldu"), (int)OfflineGracePeriod.TotalDays));
                    // Only last-seen is updated and saved here; LastValidatedAt stays put, so
                    // repeated offline checks do not extend the window.
                    LicenseTimeRules.UpdateLastSeen(anlik, simdi);
                    LicenseStorage.Save(anlik);
                    // Example: 2.5 days elapsed leaves 4.5, which rounds up to 5; at exactly 7
                    // days elapsed the check above passes and kalan is 0.
                    var kalan = Math.Max(0, (int)Math.Ceiling((OfflineGracePeriod - gecti).TotalDays));
                    return new LicenseResult
                    {
                        Status = LicenseStatus.CevrimdisiPay,
                        Message = string.Format(CultureInfo.InvariantCulture,
                            Dil.S("Lisans_CevrimdisiKalan"), kalan),
                        MaskedKey = MaskKey(anlik.GetLicenseKey()),
                        ExpiresAt = anlik.GetExpiresAt(),
                        ActivationUsage = anlik.GetDeviceCount(),
                        ActivationLimit = anlik.GetDeviceLimit(),
                        RemainingOfflineDays = kalan,
                        InstanceId = anlik.GetInstanceId()
                    };
                }
                return LicenseResult.Create(LicenseStatus.Gecersiz, Dil.S("Lisans_CevrimdisiKayitYok"));
            }

            // The server answered, and a missing "valid" counts as false.
            bool valid = Json.GetBool(resp, "valid") ?? false;
            var durum = Json.GetString(resp, "license_key.status", "") ?? "";
            var expiresAt = TryParseDate(Json.GetString(resp, "license_key.expires_at", null));
            // These updates happen before the validity decision, so every branch below saves them.
            LicenseTimeRules.UpdateLastSeen(anlik, simdi);
            anlik.SetExpiresAt(expiresAt);
            // A missing usage or limit keeps the stored value.
            anlik.SetDeviceCount((int)(Json.GetDouble(resp, "license_key.activation_usage") ?? (double)anlik.GetDeviceCount()));
            anlik.SetDeviceLimit((int)(Json.GetDouble(resp, "license_key.activation_limit") ?? (double)anlik.GetDeviceLimit()));

            if (!valid)
            {
                // Saving IsValid false also means a later offline check falls through to Gecersiz
                // instead of granting grace.
                anlik.SetIsValid(false);
                LicenseStorage.Save(anlik);
                var st = TalepSonucuStatusTercume(durum, expiresAt, simdi);
                return LicenseResult.Create(st, GetStatusMessage(st, Json.GetString(resp, "error", "") ?? ""));
            }

            // Süresi geçmişse status=active olsa da geçersiz.
            if (expiresAt != null && expiresAt.Value < simdi)
            {
                anlik.SetIsValid(false);
                LicenseStorage.Save(anlik);
                return LicenseResult.Create(LicenseStatus.SuresiDoldu, Dil.S("Lisans_SuresiDoldu"));
            }

            // Only a fully valid, unexpired reply moves LastValidatedAt forward, which restarts
            // the offline window.
            anlik.SetLastValidatedAt(simdi);
            anlik.SetIsValid(true);
            LicenseStorage.Save(anlik);
            return new LicenseResult
            {
                Status = LicenseStatus.Gecerli,
                Message = Dil.S("Lisans_Gecerli"),
                MaskedKey = MaskKey(anlik.GetLicenseKey()),
                ExpiresAt = anlik.GetExpiresAt(),
                ActivationUsage = anlik.GetDeviceCount(),
                ActivationLimit = anlik.GetDeviceLimit(),
                InstanceId = anlik.GetInstanceId()
            };
        }

        /// <summary>Lisansı bu cihazdan düşür (Lemon Squeezy deactivate).</summary>
        public async Task Deactivate()
        {
            var anlik = LicenseStorage.Load();
            // With no key there is nothing to deactivate remotely, but any leftover state is still
            // deleted.
            if (anlik == null || string.IsNullOrEmpty(anlik.GetLicenseKey()))
            {
                LicenseStorage.Delete();
                return;
            }
            try
            {
                // The reply is ignored, so a server-side rejection does not stop the local delete
                // in finally.
                await PostAsync("deactivate", new Dictionary<string, string>
                {
                    ["license_key"] = anlik.GetLicenseKey(),
                    ["instance_id"] = anlik.GetInstanceId() ?? ""
                }).ConfigureAwait(false);
            }
            catch (Exception ex) { Logger.WriteError("", ex); }
            finally { LicenseStorage.Delete(); }
        }

        /// <summary>
        /// Builds at most one entry from the stored state without contacting the server, and
        /// returns an already completed task.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LicenseInfo>> GetLicenses()
        {
            var anahtarlar = new System.Collections.Generic.List<LicenseInfo>();
            var anlik = LicenseStorage.Load();
            if (anlik != null && !string.IsNullOrEmpty(anlik.GetInstanceId()))
            {
                var bilgi = new LicenseInfo();
                // The fields are filled crosswise: the stored instance id goes into the key slot,
                // the app folder name into the instance id, and LastValidatedAt into ExpiresAt.
                bilgi.SetLicenseKey(anlik.GetInstanceId());
                bilgi.SetInstanceId(DeviceFingerprint.GetAppFolderName());
                bilgi.SetExpiresAt(anlik.GetLastValidatedAt());
                bilgi.SetIsActive(true);
                anahtarlar.Add(bilgi);
            }
            return System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IReadOnlyList<LicenseInfo>>(anahtarlar);
        }

        // ---------- İç HTTP ----------

        private async Task<(object resp, string err)> PostAsync(string action, Dictionary<string, string> fields)
        {
            try
            {
                // Fields are sent form-urlencoded to apiBase plus the action name.
                using (var content = new FormUrlEncodedContent(fields))
                using (var msg = await http.PostAsync(apiBase + action, content).ConfigureAwait(false))
                {
                    // The HTTP status is not checked; an error reply with a JSON body still comes
                    // back as data with err null, and callers detect rejection through "activated"
                    // or "valid".
                    var body = await msg.Content.ReadAsStringAsync().ConfigureAwait(false);
                    object data;
                    try { data = Json.Parse(body); }
                    catch (Exception ex)
                    {
                        // An unparsable body is logged with its status code and reported as an err
                        // message.
                        Logger.WriteError("Lisans yanıtı çözülemedi (" + ((int)msg.StatusCode) + ")", ex);
                        return (null, Dil.S("Lisans_YanitOkunamadi"));
                    }
                    return (data, null);
                }
            }
            catch (Exception ex) { Logger.WriteError("", ex); return (null, ex.Message); }
        }

        private bool ProductMatches(object resp)
        {
            if (hedefUrunKimligi <= 0) return true;
            var urunKimligi = Json.GetDouble(resp, "meta.product_id");
            // The product id from meta is truncated to int before the comparison, and a missing id
            // fails the match.
            return urunKimligi != null && (int)urunKimligi.Value == hedefUrunKimligi;
        }

        /// <summary>
        /// Used for activation failures: it classifies the server's error text by case-insensitive
        /// substring matching, and a limit match wins over an "expired" match.
        /// </summary>
        private static LicenseStatus TalepSonucuStatusTercume(string hataMesaji, object resp)
        {
            // LS'nin İngilizce hata mesajlarını yakala ve sınıflandır.
            var low = (hataMesaji ?? "").ToLowerInvariant();
            if (low.Contains("activation limit") || low.Contains("has reached the activation limit"))
                return LicenseStatus.CihazLimitiAsildi;
            if (low.Contains("expired"))
                return LicenseStatus.SuresiDoldu;
            // When the text matches neither case, the license status inside the reply decides
            // between SuresiDoldu and Gecersiz.
            var lisansDurumu = (Json.GetString(resp, "license_key.status", "") ?? "").ToLowerInvariant();
            if (lisansDurumu == "expired") return LicenseStatus.SuresiDoldu;
            return LicenseStatus.Gecersiz;
        }

        /// <summary>
        /// Used for validation failures: it classifies by the license status string, with the
        /// expiry date as a tie-breaker.
        /// </summary>
        private static LicenseStatus TalepSonucuStatusTercume(string durum, DateTimeOffset? expiresAt, DateTimeOffset simdi)
        {
            switch ((durum ?? "").ToLowerInvariant())
            {
                case "expired": return LicenseStatus.SuresiDoldu;
                case "disabled":
                case "inactive": return LicenseStatus.Gecersiz;
                default:
                    // An unknown status such as "active" together with a past expiry still yields
                    // SuresiDoldu.
                    if (expiresAt != null && expiresAt.Value < simdi)
                        return LicenseStatus.SuresiDoldu;
                    return LicenseStatus.Gecersiz;
            }
        }

        public static string GetStatusMessage(LicenseStatus st, string hataMesaji)
        {
            switch (st)
            {
                case LicenseStatus.CihazLimitiAsildi:
                    // The limit shown is always DefaultActivationLimit, not the limit the server
                    // returned.
                    return string.Format(CultureInfo.InvariantCulture,
                        Dil.S("Lisans_CihazLimiti"), DefaultActivationLimit);
                case LicenseStatus.SuresiDoldu: return Dil.S("Lisans_SuresiDoldu");
                case LicenseStatus.BaskaCihaz: return Dil.S("Lisans_BaskaCihazKisa");
                case LicenseStatus.SaatKurcalandi: return Dil.S("Lisans_SaatKurcalandiKisa");
                case LicenseStatus.Aktifsiz: return Dil.S("Lisans_AktifsizKisa");
                // The error text only chooses between two fixed messages; it is never shown
                // itself.
                default:
                    return string.IsNullOrEmpty(hataMesaji)
                        ? Dil.S("Lisans_AnahtarGecersiz")
                        : Dil.S("Lisans_AnahtarKabulEdilmedi");
            }
        }

        /// <summary>
        /// Example: a 12-character key keeps its first and last 4 characters with 4 bullets
        /// between; 8 or fewer characters are fully bulleted; 9 to 11 characters still get 4
        /// bullets, so the masked length can exceed the key's.
        /// </summary>
        public static string MaskKey(string anahtar)
        {
            if (string.IsNullOrEmpty(anahtar)) return "";
            if (anahtar.Length <= 8) return new string('•', anahtar.Length);
            return anahtar.Substring(0, 4) + new string('•', Math.Max(4, anahtar.Length - 8)) +
                   anahtar.Substring(anahtar.Length - 4);
        }

        /// <summary>
        /// AssumeUniversal reads strings without an offset as UTC, and AdjustToUniversal returns
        /// offset zero; unparsable input gives null, which Validate stores and treats as no expiry.
        /// </summary>
        private static DateTimeOffset? TryParseDate(string iso)
        {
            if (string.IsNullOrEmpty(iso)) return null;
            if (DateTimeOffset.TryParse(iso, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d))
            {
                return d;
            }
            return null;
        }
    }

    /// <summary>Lemon Squeezy lisans-API sonucu.</summary>
    public sealed class LicenseResult
    {
        public LicenseStatus Status { get; set; }
        public string Message { get; set; } = "";
        public string MaskedKey { get; set; } = "";
        /// <summary>Lisans anahtarı meta'daki 'expires_at'.</summary>
        public DateTimeOffset? ExpiresAt { get; set; }
        public int ActivationUsage { get; set; }
        public int ActivationLimit { get; set; }
        /// <summary>
        /// Filled only in the offline grace result.
        /// </summary>
        public int RemainingOfflineDays { get; set; }
        public int MaxActivations { get; set; }
        public string InstanceId { get; set; } = "";

        /// <summary>
        /// Every field other than status and message keeps its default value.
        /// </summary>
        public static LicenseResult Create(LicenseStatus st, string label)
            => new LicenseResult { Status = st, Message = label };

        /// <summary>
        /// Every other status, including SuresiDoldu and CevrimdisiPaySuresiDoldu, counts as not
        /// usable.
        /// </summary>
        public bool IsUsable => Status == LicenseStatus.Gecerli ||
                                Status == LicenseStatus.CevrimdisiPay ||
                                Status == LicenseStatus.Deneme;
    }
}
