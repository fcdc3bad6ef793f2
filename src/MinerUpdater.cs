/*
 * Checks a remote JSON release descriptor for a newer version and, on request, downloads an
 * installer and starts it. CheckNow tries two endpoints in order and reads the version, download
 * link and notes from the first 200 response with a plain string scan, then compares versions with
 * IsNewerVersion. DownloadAndRun streams the chosen installer to a temp file on a pool thread,
 * launches it, and closes the owning form or exits the process. On any failure it reports status
 * and opens a download page in the shell instead.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace BrimeVio {
public static class MinerUpdater {
  public const string CURRENT_VERSION = "1.2.0";

  private static readonly string RELEASE_API_URL =
    MinerConfig.ServerUrl("https://licenses.example/v1/miner-release");
  private static readonly string VERSION_JSON_URL =
    MinerConfig.ServerUrl("https://downloads.example/assets/miner-version.json");
  private static readonly string DEFAULT_DOWNLOAD_URL =
    MinerConfig.ServerUrl("https://downloads.example/assets/BrimeVio-Setup.exe");

  /// <summary>
  /// Sets TLS 1.2 once, before any request is made; a failure here is swallowed so the type still
  /// loads.
  /// </summary>
  static MinerUpdater() {
    try {
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    } catch { }
  }

  /// <summary>
  /// Compares dot-separated parts numerically and pads the shorter version with zeros, so "1.2"
  /// equals "1.2.0" and "1.10" beats "1.9". The first differing part decides, and equal versions
  /// give false.
  /// </summary>
  public static bool IsNewerVersion(string remote, string current) {
    if (string.IsNullOrWhiteSpace(remote)) return false;
    var remoteParts = remote.Trim().Split('.');
    var currentParts = current.Trim().Split('.');
    int max = Math.Max(remoteParts.Length, currentParts.Length);
    for (int i = 0; i < max; i++) {
      int remoteNum = i < remoteParts.Length ? ParseNum(remoteParts[i]) : 0;
      int currentNum = i < currentParts.Length ? ParseNum(currentParts[i]) : 0;
      if (remoteNum != currentNum) return remoteNum > currentNum;
    }
    return false;
  }

  /// <summary>
  /// Keeps only ASCII digits, so "0-beta3" becomes 3; an empty result, or one too large for int,
  /// gives 0.
  /// </summary>
  private static int ParseNum(string s) {
    var sb = new StringBuilder();
    foreach (var ch in s) {
      if (ch >= '0' && ch <= '9') sb.Append(ch);
    }
    int v;
    if (!int.TryParse(sb.ToString(), out v)) return 0;
    return v;
  }

  /// <summary>
  /// Matches only a key followed directly by a string value with no whitespace after the colon, and
  /// returns the text up to the next quote. An escaped quote cuts the value short and escapes are
  /// not decoded. A missing key or an empty value returns the fallback.
  /// </summary>
  private static string ExtractJsonStr(string json, string key, string fallback) {
    var marker = "\"" + key + "\":\"";
    var i = json.IndexOf(marker, StringComparison.Ordinal);
    if (i < 0) return fallback;
    var start = i + marker.Length;
    var end = json.IndexOf('"', start);
    if (end <= start) return fallback;
    return json.Substring(start, end - start);
  }

  public static MinerUpdateInfo CheckNow() {
    // The second endpoint is tried only when the first throws, times out or answers with a non-200
    // status.
    var urls = new[] { RELEASE_API_URL, VERSION_JSON_URL };
    foreach (var baseUrl in urls) {
      try {
        // The timestamp query makes each request URL distinct, so cached responses are not reused.
        var fetchUrl = baseUrl + "?t=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var req = (HttpWebRequest)WebRequest.Create(fetchUrl);
        req.Timeout = 5000;
        req.ReadWriteTimeout = 5000;
        req.UserAgent = "BrimeVio/" + CURRENT_VERSION;
        using (var resp = (HttpWebResponse)req.GetResponse()) {
          if (resp.StatusCode != HttpStatusCode.OK) continue;
          using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) {
            var json = sr.ReadToEnd();
            // A missing version falls back to CURRENT_VERSION, which makes UpdateAvailable false.
            var remote = ExtractJsonStr(json, "version", CURRENT_VERSION);
            var download = ExtractJsonStr(json, "downloadUrl", DEFAULT_DOWNLOAD_URL);
            var notes = ExtractJsonStr(json, "notes", "Nowa wersja BrimeVio jest dostępna.");
            return new MinerUpdateInfo {
              Version = remote,
              DownloadUrl = download,
              Notes = notes,
              UpdateAvailable = IsNewerVersion(remote, CURRENT_VERSION)
            };
          }
        }
      } catch { continue; }
    }
    // Null means neither endpoint gave a usable answer, which is distinct from a result with
    // UpdateAvailable false.
    return null;
  }

  public static void DownloadAndRun(Form owner, string url, Action<string> onStatus) {
    Uri uri;
    // The URL is used only when its scheme, host and port match the default download URL. Anything
    // else, including a string that does not parse, uses the default.
    var target = Uri.TryCreate(url, UriKind.Absolute, out uri)
      && uri.GetLeftPart(UriPartial.Authority) == new Uri(DEFAULT_DOWNLOAD_URL).GetLeftPart(UriPartial.Authority)
      ? url : DEFAULT_DOWNLOAD_URL;
    // onStatus runs on the pool thread, so a caller that updates controls from it must marshal the
    // call itself.
    ThreadPool.QueueUserWorkItem(_ => {
      try {
        var bustUrl = target + (target.Contains("?") ? "&" : "?") + "t=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        if (onStatus != null) onStatus("Pobieranie nowej wersji BrimeVio…");
        // The millisecond timestamp gives each download its own file name.
        var tempPath = Path.Combine(Path.GetTempPath(),
          "BrimeVio-Setup-" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ".exe");
        var req = (HttpWebRequest)WebRequest.Create(bustUrl);
        req.Timeout = 15000;
        req.ReadWriteTimeout = 30000;
        req.UserAgent = "BrimeVio/" + CURRENT_VERSION;
        using (var resp = (HttpWebResponse)req.GetResponse()) {
          using (var input = resp.GetResponseStream())
          using (var output = File.Create(tempPath)) {
            var buffer = new byte[16384];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, read);
          }
        }
        if (onStatus != null) onStatus("Uruchamianie instalatora aktualizacji…");
        Process.Start(new ProcessStartInfo(tempPath) { UseShellExecute = true });
        // The short pause gives the installer time to start before this process closes.
        Thread.Sleep(500);
        // The form is closed through BeginInvoke because this code runs off the UI thread; without
        // a live handle the process exits directly.
        if (owner != null && owner.IsHandleCreated && !owner.IsDisposed) {
          owner.BeginInvoke((Action)(() => owner.Close()));
        } else {
          Environment.Exit(0);
        }
      } catch (Exception ex) {
        if (onStatus != null) onStatus("Błąd pobierania: " + ex.Message + " — otwieram stronę…");
        try { Process.Start(new ProcessStartInfo(MinerConfig.ServerUrl("https://downloads.example/#pobierz")) { UseShellExecute = true }); } catch { }
      }
    });
  }
}

}
