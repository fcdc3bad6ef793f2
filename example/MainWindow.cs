using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BrimeVio.Example
{
    /// <summary>Main window opened behind the licence gate: licence summary, hotbar, stepper and update check.</summary>
    public sealed class MainWindow : Form
    {
        readonly Label _statusLbl;
        readonly Label _notesLbl;
        readonly StudioButton _updateBtn;

        public MainWindow(LicenseStatus status)
        {
            Text = "BrimeVio";
            BackColor = Color.FromArgb(12, 10, 24);
            ForeColor = MinerTheme.TextMain;
            Font = new Font("Segoe UI", 9.5f);
            ClientSize = new Size(730, 250);
            StartPosition = FormStartPosition.CenterScreen;

            Controls.Add(new Label { Text = status.SummaryText, Location = new Point(16, 14), AutoSize = true });
            Controls.Add(new Label { Text = "Wersja " + MinerUpdater.CURRENT_VERSION, ForeColor = MinerTheme.TextSoft, Location = new Point(16, 38), AutoSize = true });

            for (int slot = 27; slot <= 35; slot++)
            {
                var chip = new SlotChip(slot, 0) { Location = new Point(16 + (slot - 27) * 78, 70), IsPickaxe = slot == 27, IsFood = slot == 35 };
                Controls.Add(chip);
            }

            Controls.Add(new StudioStepper(5, 0, 64) { Location = new Point(16, 132) });

            _updateBtn = new StudioButton("Sprawdź aktualizacje", true, 200, 36) { Location = new Point(16, 176) };
            _updateBtn.Click += delegate { CheckForUpdate(); };
            Controls.Add(_updateBtn);

            _statusLbl = new Label { ForeColor = MinerTheme.TextMuted, Location = new Point(232, 186), AutoSize = true };
            Controls.Add(_statusLbl);
            _notesLbl = new Label { ForeColor = MinerTheme.TextSoft, Location = new Point(16, 222), AutoSize = true };
            Controls.Add(_notesLbl);
        }

        void SetStatus(string text)
        {
            BeginInvoke((Action)(() => _statusLbl.Text = text));
        }

        void CheckForUpdate()
        {
            _updateBtn.Enabled = false;
            _statusLbl.Text = "Sprawdzanie aktualizacji…";
            ThreadPool.QueueUserWorkItem(_ =>
            {
                MinerUpdateInfo info = MinerUpdater.CheckNow();
                BeginInvoke((Action)(() =>
                {
                    _updateBtn.Enabled = true;
                    if (info == null) { _statusLbl.Text = "Nie udało się sprawdzić aktualizacji."; return; }
                    if (!info.UpdateAvailable) { _statusLbl.Text = "Masz najnowszą wersję."; return; }
                    _notesLbl.Text = "Nowa wersja " + info.Version + ": " + info.Notes;
                    MinerUpdater.DownloadAndRun(this, info.DownloadUrl, SetStatus);
                }));
            });
        }
    }
}
