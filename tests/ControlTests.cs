using System;
using System.Windows.Forms;
using Xunit;

namespace BrimeVio.Tests
{
    public class ControlTests
    {
        [Fact]
        public void SlotChipLeftClickCyclesModeOnlyOnFreeSlots()
        {
            var chip = new SlotChip(27, 0);
            int changes = 0;
            chip.ModeChanged += delegate { changes++; };
            foreach (byte expected in new byte[] { 1, 2, 0 })
            {
                TestEnv.Fire(chip, "OnMouseClick", TestEnv.Mouse(MouseButtons.Left, 5));
                Assert.Equal(expected, chip.Mode);
            }
            Assert.Equal(3, changes);

            TestEnv.Fire(chip, "OnMouseClick", TestEnv.Mouse(MouseButtons.Right, 5));
            chip.BeforeLeftClick = c => true;
            TestEnv.Fire(chip, "OnMouseClick", TestEnv.Mouse(MouseButtons.Left, 5));
            chip.BeforeLeftClick = c => false;
            chip.IsPickaxe = true;
            TestEnv.Fire(chip, "OnMouseClick", TestEnv.Mouse(MouseButtons.Left, 5));
            chip.IsPickaxe = false;
            chip.IsFood = true;
            TestEnv.Fire(chip, "OnMouseClick", TestEnv.Mouse(MouseButtons.Left, 5));
            Assert.Equal(0, chip.Mode);
            Assert.Equal(3, changes);
        }

        [Fact]
        public void StepperZonesWheelAndClamping()
        {
            var stepper = new StudioStepper(5, 0, 7, 104, 2);
            int changes = 0;
            stepper.ValueChanged += delegate { changes++; };

            TestEnv.Fire(stepper, "OnMouseDown", TestEnv.Mouse(MouseButtons.Left, 10));
            Assert.Equal(3, stepper.Value);
            TestEnv.Fire(stepper, "OnMouseDown", TestEnv.Mouse(MouseButtons.Left, 95));
            Assert.Equal(5, stepper.Value);
            TestEnv.Fire(stepper, "OnMouseDown", TestEnv.Mouse(MouseButtons.Left, 52));
            TestEnv.Fire(stepper, "OnMouseDown", TestEnv.Mouse(MouseButtons.Right, 95));
            Assert.Equal(5, stepper.Value);

            TestEnv.Fire(stepper, "OnMouseWheel", TestEnv.Mouse(MouseButtons.None, 52, 120));
            Assert.Equal(7, stepper.Value);
            TestEnv.Fire(stepper, "OnMouseWheel", TestEnv.Mouse(MouseButtons.None, 52, 120));
            Assert.Equal(7, stepper.Value);
            TestEnv.Fire(stepper, "OnMouseWheel", TestEnv.Mouse(MouseButtons.None, 52, -120));
            Assert.Equal(5, stepper.Value);

            stepper.Value = -3;
            Assert.Equal(0, stepper.Value);
            stepper.Value = 0;
            Assert.Equal(5, changes);
        }

        [Fact]
        public void PaintingRunsInEveryState()
        {
            foreach (var chip in new[] { new SlotChip(27, 0), new SlotChip(3, 0), new SlotChip(28, 1), new SlotChip(29, 2), new SlotChip(30, 0) { IsPickaxe = true }, new SlotChip(31, 0) { IsFood = true } })
            {
                TestEnv.Paint(chip);
                TestEnv.Fire(chip, "OnMouseEnter", EventArgs.Empty);
                TestEnv.Paint(chip);
            }

            var stepper = new StudioStepper(1, 0, 9, 104, 1, " s");
            foreach (int x in new[] { 50, 10, 95 })
            {
                TestEnv.Fire(stepper, "OnMouseMove", TestEnv.Mouse(MouseButtons.None, x));
                TestEnv.Paint(stepper);
            }

            foreach (var button in new[] { new StudioButton("Aktywuj", true, 120, 40), new StudioButton("Anuluj", false, 100, 40) { CustomTone = MinerTheme.Danger } })
            {
                TestEnv.Paint(button);
                TestEnv.Fire(button, "OnMouseEnter", EventArgs.Empty);
                TestEnv.Paint(button);
                button.Enabled = false;
                TestEnv.Paint(button);
            }

            using (var dlg = new LicenseDialog("MZ-1234"))
                TestEnv.Paint(dlg);
        }
    }
}
