using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quicker.ScreenSelectLib;
using Xunit;

namespace Quicker.Tests.ScreenSelect
{
    /// <summary>
    /// Drives the real selector overlay under Xvfb with xdotool. A target form of a known colour
    /// stands at (100,100) 200x150 with a panel at (150,130) 60x40; xlogo is started for the window
    /// job. Every wait is bounded: an overlay still open after 15 s is closed.
    /// </summary>
    public class ScreenSelectorTests : IDisposable
    {
        /// <summary>
        /// Distinct from the panel's blue, so pixel checks can tell the target from the panel.
        /// </summary>
        static readonly Color TargetColor = Color.FromArgb(200, 30, 60);
        readonly Form _target;
        readonly Panel _panel;

        public ScreenSelectorTests()
        {
            _target = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 200, 150), BackColor = TargetColor, ShowInTaskbar = false };
            // Relative to the borderless form at (100,100), so on screen the panel spans (150,130)
            // to (210,170).
            _panel = new Panel { Bounds = new Rectangle(50, 30, 60, 40), BackColor = Color.Blue };
            _target.Controls.Add(_panel);
            _target.Show();
            // Lets the form be mapped and painted before any overlay captures the screen.
            Pump(600);
        }

        public void Dispose() => _target.Dispose();

        static void Pump(int ms)
        {
            // Keeps this thread's message loop running while waiting.
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms; Thread.Sleep(20))
                Application.DoEvents();
        }

        static void Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit(10000);
        }

        static SelectorForm OpenSelector()
        {
            // OpenForms is read from the driver thread and may change during enumeration. A failed
            // read counts as no overlay yet.
            try { return Application.OpenForms.OfType<SelectorForm>().FirstOrDefault(f => f.Visible); }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>Runs select on this thread while another thread waits for the overlay and sends the input.</summary>
        static ScreenSelectResult Drive(Func<ScreenSelectResult> select, string input, Action whileOpen = null)
        {
            // Select runs the overlay on the calling thread, so input has to come from a second
            // thread.
            var driver = new Thread(() =>
            {
                var sw = Stopwatch.StartNew();
                SelectorForm form;
                while ((form = OpenSelector()) == null && sw.ElapsedMilliseconds < 10000)
                    Thread.Sleep(50);
                if (form == null)
                    return;
                // Gives the overlay time to become ready before input arrives.
                Thread.Sleep(400);
                whileOpen?.Invoke();
                Xdotool(input);
                while (!form.IsDisposed && sw.ElapsedMilliseconds < 15000)
                    Thread.Sleep(50);
                // The form belongs to the test thread, so it is closed through BeginInvoke.
                if (!form.IsDisposed)
                    form.BeginInvoke(new Action(form.Close));
            }) { IsBackground = true };
            driver.Start();
            var result = select();
            // Bounded above the driver's own 15 s limit.
            driver.Join(20000);
            return result;
        }

        [Fact]
        public void PointIsPickedByLeftClickWithItsColour()
        {
            // (120,110) lies on the target but outside the panel.
            var r = Drive(() => ScreenSelector.Select(ScreenSelectType.Point), "mousemove 120 110 sleep 0.3 click 1");
            Assert.Equal((true, new Point(120, 110), TargetColor), (r.IsSuccess, r.MouseDownPoint, r.PointColor));
        }

        [Fact]
        public void ColourIsPickedByEnterFromTheScreenUnderTheCursor()
        {
            // (170,150) lies inside the panel, so the colour read is blue.
            var r = Drive(() => ScreenSelector.Select(ScreenSelectType.Color), "mousemove 170 150 sleep 0.3 key Return");
            Assert.True(r.IsSuccess);
            Assert.Equal(Color.Blue.ToArgb(), r.PointColor.ToArgb());
        }

        [Fact]
        public void WindowOfAnXClientIsPickedWithAndWithoutItsBorder()
        {
            // A 5-pixel border at (500,300) puts the 200x150 client at (505,305). With the border
            // the window spans 210x160 from (500,300).
            using (var xlogo = Process.Start(new ProcessStartInfo("xlogo", "-bw 5 -geometry 200x150+500+300") { UseShellExecute = false }))
            {
                try
                {
                    // --sync blocks until the xlogo window is visible.
                    Xdotool("search --sync --onlyvisible --class xlogo");
                    const string hover = "mousemove 600 380 sleep 0.4 mousemove 601 381 sleep 0.4 click 1";
                    var inner = Drive(() => ScreenSelector.Select(ScreenSelectType.Window), hover);
                    // A window pick reports no control handle.
                    Assert.Equal((true, new Rectangle(505, 305, 200, 150), (nint)0), (inner.IsSuccess, inner.Rectangle, inner.ControlHandle));
                    Assert.NotEqual((nint)0, inner.WindowHandle);
                    var outer = Drive(() => ScreenSelector.Select(ScreenSelectType.Window, true, new SelectOptions { IncludeWindowInvisibleBorder = true }), hover);
                    Assert.Equal((inner.WindowHandle, new Rectangle(500, 300, 210, 160), new Size(210, 160)), (outer.WindowHandle, outer.Rectangle, outer.Image.Size));
                }
                finally
                {
                    // In finally, so xlogo does not outlive a failed assertion.
                    xlogo.Kill();
                }
            }
        }

        [Fact]
        public void ControlUnderTheCursorIsPickedWithItsWindow()
        {
            var r = Drive(() => ScreenSelector.Select(ScreenSelectType.Control), "mousemove 170 150 sleep 0.4 mousemove 171 151 sleep 0.4 click 1");
            Assert.Equal((true, (nint)_panel.Handle, new Rectangle(150, 130, 60, 40)), (r.IsSuccess, r.ControlHandle, r.Rectangle));
            Assert.NotEqual((nint)0, r.WindowHandle);
            Assert.NotEqual(r.ControlHandle, r.WindowHandle);
        }

        [Fact]
        public void RectangleIsDraggedAndItsImageCropped()
        {
            // The drag runs from bottom-right to top-left. The rectangle is normalised to 260-120
            // by 220-120, giving 140x100. MouseDownPoint and MouseUpPoint keep the raw points.
            var r = Drive(() => ScreenSelector.Select(ScreenSelectType.Rectangle, true),
                "mousemove 260 220 sleep 0.2 mousedown 1 sleep 0.2 mousemove 200 180 sleep 0.2 mousemove 120 120 sleep 0.3 mouseup 1");
            Assert.Equal((true, new Rectangle(120, 120, 140, 100), new Point(260, 220), new Point(120, 120)), (r.IsSuccess, r.Rectangle, r.MouseDownPoint, r.MouseUpPoint));
            // Image pixel (5,5) is screen (125,125), on the target. Pixel (50,30) is screen
            // (170,150), in the panel.
            Assert.Equal((new Size(140, 100), TargetColor.ToArgb(), Color.Blue.ToArgb()), (r.Image.Size, r.Image.GetPixel(5, 5).ToArgb(), r.Image.GetPixel(50, 30).ToArgb()));
        }

        [Fact]
        public void EscapeFailsAndASecondCallWhileOpenIsRefused()
        {
            ScreenSelectResult second = null;
            // While the first overlay is open, a second Select is refused with a message rather
            // than queued.
            var r = Drive(() => ScreenSelector.Select(ScreenSelectType.Rectangle), "mousemove 400 400 sleep 0.2 key Escape",
                () => second = ScreenSelector.Select(ScreenSelectType.Point));
            Assert.False(r.IsSuccess);
            Assert.Equal((false, "ScreenSelector is working."), (second.IsSuccess, second.ErrorMessage));
            // Color with the flag set throws. Under the same flag, Rectangle and Window return an
            // image.
            Assert.Throws<NotSupportedException>(() => ScreenSelector.Select(ScreenSelectType.Color, true));
        }
    }
}
