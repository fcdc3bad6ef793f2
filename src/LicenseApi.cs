/*
 * Gates program start behind an online license check. A key is read from a file in the program's
 * base folder and checked for shape. It is then posted with a hashed machine fingerprint to an
 * activation endpoint, and written back to that file when accepted. EnsureLicensed tries the saved
 * key first; if it is missing or rejected, it shows a modal dialog whose button runs the same
 * online check until a valid result arrives or the user cancels. LicenseStatus carries the
 * outcome, with expiry as Unix seconds. Network and file failures are caught, becoming Valid false
 * with text in Error or an empty saved key.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BrimeVio
{
    /// <summary>
    /// Result of one verification; a fresh instance is not valid, has no error and a zero expiry.
    /// </summary>
    public sealed class LicenseStatus
    {
        public bool Valid;
        public string Key;
        public string Error;
        public long ExpiresUnix;        // 0 = Lifetime
        public int Days;

        /// <summary>
        /// Chooses among four texts: no license; lifetime when ExpiresUnix is zero or negative;
        /// whole days rounded up when at least a day remains; otherwise hours and minutes clamped
        /// at zero. For example, 36 hours left shows 2 days, 90 minutes shows 01h 30m, and an
        /// expired time shows 00h 00m.
        /// </summary>
        public string SummaryText
        {
            get
            {
                if (!Valid) return "Brak aktywnej licencji";
                if (ExpiresUnix <= 0) return "Licencja: Lifetime ✓";
                // Unix seconds are counted from the UTC epoch, then converted to local time so the
                // subtraction against DateTime.Now compares like with like.
                DateTime exp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ExpiresUnix).ToLocalTime();
                TimeSpan rem = exp - DateTime.Now;
                if (rem.TotalDays >= 1) return string.Format("Aktywna · {0}d pozostało", (int)Math.Ceiling(rem.TotalDays));
                return string.Format("Aktywna · {0:00}h {1:00}m", Math.Max(0, (int)rem.TotalHours), Math.Max(0, rem.Minutes));
            }
        }
    }

    public static class MinerLicense
    {
        /// <summary>
        /// Resolved once during type initialization; every later call posts to the same address.
        /// </summary>
        static readonly string ACTIVATE_URL = MinerConfig.ServerUrl("https://licenses.example/v1/activate");

        static readonly string MinerKeyPath;
        static readonly string StudioKeyPath;

        static MinerLicense()
        {
            MinerKeyPath = Path.Combine(MinerConfig.BaseDir, "license.key");
            StudioKeyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "alrovex", "license.key");
            // ServicePointManager settings are process-wide, so this forces TLS 1.2 on every later
            // HttpWebRequest in the program; a failure here is ignored.
            try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; } catch { }
        }

        /// <summary>
        /// Hashes the machine GUID, machine name, processor count and OS version string, joined by
        /// '|', with SHA-256. It returns "v1-" plus 64 lowercase hex digits. If the registry read
        /// fails, the GUID part is empty and the id is built from the rest. A change to any part,
        /// such as a new OS version string, gives a different id.
        /// </summary>
        public static string GetDeviceId()
        {
            string machineGuid = "";
            try
            {
                // Opening the 64-bit view explicitly lets a 32-bit process read the real key
                // instead of the redirected WOW6432Node copy.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var k = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography"))
                    if (k != null) machineGuid = Convert.ToString(k.GetValue("MachineGuid")) ?? "";
            }
            catch { }
            string raw = (machineGuid + "|" + Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.VersionString).Trim();
            using (var sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                var sb = new StringBuilder();
                sb.Append("v1-");
                for (int i = 0; i < bytes.Length; i++) sb.Append(bytes[i].ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the stored key in upper case only if it passes IsValidKeyFormat; a missing file,
        /// read error or malformed content all yield an empty string.
        /// </summary>
        public static string LoadSavedKey()
        {
            try
            {
                if (File.Exists(MinerKeyPath))
                {
                    string k = File.ReadAllText(MinerKeyPath, Encoding.UTF8).Trim().ToUpperInvariant();
                    if (IsValidKeyFormat(k)) return k;
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Errors are swallowed, including a null key, whose Trim throws inside the try; a failed
        /// write only means the key must be entered again next start.
        /// </summary>
        public static void SaveKey(string key)
        {
            try
            {
                Directory.CreateDirectory(MinerConfig.BaseDir);
                File.WriteAllText(MinerKeyPath, key.Trim().ToUpperInvariant(), Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// Accepts "MZ-" followed by four dash-separated groups of eight hex digits, ignoring case
        /// and surrounding spaces: 3 + 32 + 3 dashes = 38 characters. The length check alone would
        /// allow misplaced dashes, so the split must also give exactly five parts.
        /// </summary>
        public static bool IsValidKeyFormat(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return false;
            string k = key.Trim().ToUpperInvariant();
            if (!k.StartsWith("MZ-") || k.Length != 38) return false;
            string[] parts = k.Split('-');
            if (parts.Length != 5) return false;
            for (int i = 1; i <= 4; i++)
            {
                if (parts[i].Length != 8) return false;
                foreach (char c in parts[i])
                    if (!((c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'))) return false;
            }
            return true;
        }

        public static LicenseStatus VerifyOnline(string key)
        {
            // Normalizing first means the same upper-case form is validated, sent, saved and
            // returned; a null key becomes empty and fails the format check without any network
            // call.
            var status = new LicenseStatus { Key = (key ?? "").Trim().ToUpperInvariant() };
            if (!IsValidKeyFormat(status.Key))
            {
                status.Error = "Nieprawidłowy format klucza (oczekiwano MZ-XXXXXXXX-XXXXXXXX-XXXXXXXX-XXXXXXXX).";
                return status;
            }
            try
            {
                string device = GetDeviceId();
                // After the format check the key holds only letters, hex digits and dashes, and
                // the device id only hex digits, letters and a dash, so plain concatenation needs
                // no JSON escaping.
                string json = "{\"key\":\"" + status.Key + "\",\"device\":\"" + device + "\",\"product\":\"miner\"}";
                byte[] payload = Encoding.UTF8.GetBytes(json);

                var req = (HttpWebRequest)WebRequest.Create(ACTIVATE_URL);
                req.Method = "POST";
                req.ContentType = "application/json";
                // The request is synchronous and, from the dialog, runs on the UI thread, so these
                // limits bound how long the window stays frozen.
                req.Timeout = 8000;
                req.ReadWriteTimeout = 8000;
                req.UserAgent = "BrimeVio/1.0";
                req.ContentLength = payload.Length;
                using (Stream rs = req.GetRequestStream())
                    rs.Write(payload, 0, payload.Length);

                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    // GetResponse throws WebException for 4xx and 5xx codes, so this branch only
                    // separates 200 from other non-error codes.
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        string expHdr = resp.Headers["X-License-Expires"] ?? "0";
                        string daysHdr = resp.Headers["X-License-Days"] ?? "0";
                        // A missing or unparsable header leaves 0, which SummaryText shows as a
                        // lifetime license.
                        long.TryParse(expHdr, out long expUnix);
                        int.TryParse(daysHdr, out int days);

                        status.Valid = true;
                        status.ExpiresUnix = expUnix;
                        status.Days = days;
                        // The key is saved only after the server accepts it, so a key typed in the
                        // dialog is reused on the next start.
                        SaveKey(status.Key);
                        return status;
                    }
                    status.Error = "Serwer licencji zwrócił kod: " + (int)resp.StatusCode;
                }
            }
            catch (WebException wex)
            {
                string msg = "Nie udało się połączyć z serwerem licencji.";
                try
                {
                    // HTTP error responses arrive attached to the exception. A non-empty body
                    // replaces the generic message, with surrounding quotes stripped so a JSON
                    // string reads as plain text. Timeouts and connection failures carry no
                    // response and keep the generic text.
                    var er = wex.Response as HttpWebResponse;
                    if (er != null)
                    {
                        using (var sr = new StreamReader(er.GetResponseStream(), Encoding.UTF8))
                        {
                            string body = sr.ReadToEnd().Trim();
                            if (!string.IsNullOrEmpty(body)) msg = body.Trim('"');
                        }
                    }
                }
                catch { }
                status.Error = msg;
            }
            catch (Exception ex)
            {
                status.Error = "Błąd weryfikacji: " + ex.Message;
            }
            return status;
        }

        /// <summary>Bramka startowa: używa zapisanego klucza lub pyta. Zwraca aktywny status albo pusty status (zamknij program).</summary>
        public static LicenseStatus EnsureLicensed(Form owner = null)
        {
            string saved = LoadSavedKey();
            if (!string.IsNullOrEmpty(saved))
            {
                // A saved key that fails online, including when offline, is not trusted; the
                // dialog opens prefilled with it.
                LicenseStatus s = VerifyOnline(saved);
                if (s.Valid) return s;
            }
            using (var dlg = new LicenseDialog(saved))
            {
                DialogResult r = dlg.ShowDialog(owner);
                // Both checks are needed because cancel or any other close leaves Result null.
                if (r == DialogResult.OK && dlg.Result != null && dlg.Result.Valid)
                    return dlg.Result;
            }
            return new LicenseStatus { Valid = false };
        }
    }

    /// <summary>Frameless premium activation dialog (Studio aesthetic).</summary>
    public sealed class LicenseDialog : Form
    {
        /// <summary>
        /// Assigned only by a successful activation in TryActivate.
        /// </summary>
        public LicenseStatus Result { get; private set; }
        readonly TextBox _keyBox;
        readonly Label _statusLbl;
        readonly StudioButton _actBtn;

        public LicenseDialog(string initialKey)
        {
            Text = "Aktywacja licencji · BrimeVio";
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(500, 270);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(12, 10, 24);
            ForeColor = MinerTheme.TextMain;
            Font = new Font("Segoe UI", 9.5f);
            DoubleBuffered = true;
            // The borderless window is clipped to a rounded rectangle of its initial size, so the
            // corners outside the radius are not shown.
            using (var r = MinerTheme.RoundedRect(new Rectangle(0, 0, Width, Height), 16))
                Region = new Region(r);

            Paint += delegate (object s, PaintEventArgs e)
            {
                MinerTheme.Quality(e.Graphics);
                // One pixel smaller than the client area so the outline's right and bottom edges
                // are drawn inside the window.
                var rect = new Rectangle(0, 0, Width - 1, Height - 1);
                using (var bg = new LinearGradientBrush(rect, Color.FromArgb(16, 13, 32), Color.FromArgb(8, 7, 16), 135f))
                    e.Graphics.FillRectangle(bg, rect);
                using (var path = MinerTheme.RoundedRect(rect, 16))
                using (var pen = new Pen(MinerTheme.Alpha(MinerTheme.Accent, 140), 1.4f))
                    e.Graphics.DrawPath(pen, path);
            };

            var title = new Label { Text = "🔒 Aktywacja BrimeVio", Font = new Font("Segoe UI", 13f, FontStyle.Bold), ForeColor = MinerTheme.TextMain, Location = new Point(24, 22), AutoSize = true, BackColor = Color.Transparent };
            var sub = new Label { Text = "Wpisz swój klucz licencji z panelu Alrovex (https://panel.example).", Font = new Font("Segoe UI", 8.8f), ForeColor = MinerTheme.TextSoft, Location = new Point(24, 54), AutoSize = true, BackColor = Color.Transparent };
            Controls.Add(title); Controls.Add(sub);

            // Prefilled with the saved key so a rejected stored key can be retried or corrected.
            _keyBox = new TextBox { Text = initialKey ?? "", BackColor = Color.FromArgb(18, 16, 36), ForeColor = MinerTheme.TextMain, BorderStyle = BorderStyle.FixedSingle, Font = new Font("Consolas", 11f, FontStyle.Bold), Location = new Point(24, 92), Width = 452 };
            Controls.Add(_keyBox);

            _statusLbl = new Label { Text = "Klucz przypisuje się automatycznie do tego komputera.", ForeColor = MinerTheme.TextMuted, Font = new Font("Segoe UI", 8.5f), Location = new Point(24, 132), Size = new Size(452, 42), BackColor = Color.Transparent };
            Controls.Add(_statusLbl);

            _actBtn = new StudioButton("Aktywuj i uruchom →", true, 200, 40) { Location = new Point(24, 198) };
            _actBtn.Click += delegate { TryActivate(); };
            Controls.Add(_actBtn);

            var cancel = new StudioButton("Anuluj", false, 100, 40) { CustomTone = MinerTheme.Danger, Location = new Point(376, 198) };
            cancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(cancel);
        }

        void TryActivate()
        {
            // Disabling the button blocks repeated clicks during the blocking call, and DoEvents
            // lets the new status text paint before the request starts.
            _actBtn.Enabled = false;
            _statusLbl.Text = "Łączenie z serwerem licencji Alrovex…";
            _statusLbl.ForeColor = MinerTheme.Cyan;
            Application.DoEvents();
            LicenseStatus s = MinerLicense.VerifyOnline(_keyBox.Text);
            // Re-enabled before the result is checked, so the user can retry after a failure.
            _actBtn.Enabled = true;
            if (s.Valid)
            {
                // Result is set before DialogResult so EnsureLicensed can read it once ShowDialog
                // returns.
                Result = s;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                _statusLbl.Text = "❌ " + s.Error;
                _statusLbl.ForeColor = MinerTheme.Danger;
            }
        }
    }
}
