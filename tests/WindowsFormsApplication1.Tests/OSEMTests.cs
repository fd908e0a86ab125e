using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// Builds C and the bound tables once, as 寄与率 does, for every test of the run.
    /// </summary>
    public class OSEMFixture : IDisposable
    {
        internal OSEM o = new OSEM();
        internal string log;
        internal string phantom = Path.GetTempFileName();

        public OSEMFixture()
        {
            RichTextBox text = new RichTextBox();
            o.Calc_C();
            o.Czero_L(text);
            o.Czero_M(text);
            log = text.Text;
            // Slice 40 holds two discs (image x, image row, radius, activity); the rest is empty.
            float[,] discs = { { -5, 3, 3, 1 }, { 6, -4, 2, 2 } };
            OSEMTests.WriteSinogram(phantom, 87, (slice, angle, bin) =>
            {
                double theta = Math.PI * (angle / 128.0 - 0.5), s = (bin + 0.5) * 15 / 128 - 15, v = 0;
                for (int n = 0; slice == 40 && n < 2; n++)
                {
                    double d = s - (discs[n, 0] * Math.Cos(theta) + discs[n, 1] * Math.Sin(theta));
                    if (Math.Abs(d) < discs[n, 2])
                        v += 2 * Math.Sqrt(discs[n, 2] * discs[n, 2] - d * d) * discs[n, 3];
                }
                return (float)v;
            });
        }

        public void Dispose()
        {
            File.Delete(phantom);
        }
    }

    public class OSEMTests : IClassFixture<OSEMFixture>
    {
        OSEMFixture f;

        public OSEMTests(OSEMFixture fixture)
        {
            f = fixture;
        }

        internal static void WriteSinogram(string path, int slices, Func<int, int, int, float> value)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                // A header of huge floats shows up at once if it is read as data.
                for (int i = 0; i < 24; i++)
                    writer.Write((byte)0x7F);
                for (int slice = 0; slice < slices; slice++)
                    for (int angle = 0; angle < 128; angle++)
                        for (int bin = 0; bin < 256; bin++)
                            writer.Write(value(slice, angle, bin));
            }
        }

        // The bin that the centre of pixel (x, y) falls in at angle a, as C's geometry places it.
        static int ProjectedBin(int x, int y, int a)
        {
            double theta = Math.PI * (a / 64.0 - 0.5), w = 30.0 / 128;
            double d = (w * (x + 0.5) - 15) * Math.Cos(theta) + (w * (y + 0.5) - 15) * Math.Sin(theta);
            return (int)Math.Floor((d + 15) / w);
        }

        // Runs one of Form1's event handlers, as its control does.
        static void Press(Form form, string handler)
        {
            EventArgs args = handler.EndsWith("_Scroll") ? new ScrollEventArgs(ScrollEventType.SmallIncrement, 1) : EventArgs.Empty;
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, args });
        }

        // A Form1 whose 寄与率 has built the fixture's object.
        Form1 FormAfterContribution()
        {
            Form1 form = new Form1();
            typeof(Form1).GetField("o", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, f.o);
            return form;
        }

        // While it runs, each file dialog that opens is cancelled and kept in Tag.
        static Timer CancelDialogs()
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                    if (form.Modal)
                    {
                        timer.Tag = form;
                        form.DialogResult = DialogResult.Cancel;
                        break;
                    }
            };
            timer.Start();
            return timer;
        }

        static int BrightestBin(Bitmap map, int a)
        {
            int best = 0;
            for (int bin = 1; bin < 128; bin++)
                if (map.GetPixel(15 + 12 * a, 4 * bin + 2).R > map.GetPixel(15 + 12 * a, 4 * best + 2).R)
                    best = bin;
            return best;
        }

        [Fact]
        public void StartOpensForm1()
        {
            Form shown = null;
            Exception error = null;
            EventHandler close = null;
            close = (s, e) =>
            {
                Application.Idle -= close;
                shown = Application.OpenForms[0];
                // Before 寄与率 the other controls do nothing.
                shown.Controls["textBox1"].Text = "40";
                try
                {
                    foreach (string handler in new[] { "hScrollBar1_Scroll", "hScrollBar2_Scroll", "button2_Click", "button3_Click", "button4_Click" })
                        Press(shown, handler);
                }
                catch (Exception x)
                {
                    error = x;
                }
                shown.Close();
            };
            Application.Idle += close;
            Timer dialogs = CancelDialogs();
            using (dialogs)
                typeof(OSEM).Assembly.EntryPoint.Invoke(null, null);
            Assert.IsType<Form1>(shown);
            Assert.Null(error);
            Assert.Null(dialogs.Tag);
        }

        [Fact]
        public void ContributionMapShowsEachAngleAtTheProjectedBin()
        {
            Assert.Contains("Calc Czero_L j=127", f.log);
            Assert.Contains("Calc Czero_M yj=63", f.log);
            Bitmap map = f.o.Monitor_C(50, 30);
            for (int a = 0; a < 64; a++)
                Assert.Equal(ProjectedBin(50, 30, a), BrightestBin(map, a));
            // Each cell is 10 x 4 at 12-pixel steps: the gaps and the strip past the last column
            // stay undrawn.
            for (int row = 0; row < 512; row++)
            {
                Assert.Equal(255, map.GetPixel(10, row).A);
                Assert.Equal(255, map.GetPixel(19, row).A);
                Assert.Equal(0, map.GetPixel(20, row).A);
                Assert.Equal(0, map.GetPixel(21, row).A);
                for (int x = 776; x < 788; x++)
                    Assert.Equal(0, map.GetPixel(x, row).A);
            }
        }

        [Fact]
        public void ScrollBarsChooseXThenY()
        {
            // At angle 0 a pixel projects by its row, at angle 32 by its column.
            Bitmap map = f.o.Monitor_C(100, 20);
            Assert.Equal(ProjectedBin(100, 20, 0), BrightestBin(map, 0));
            Assert.Equal(100, BrightestBin(map, 32));
        }

        [Fact]
        public void SinogramIsReadAndEachSliceDrawnAtItsTile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Slice n holds n+1 in its first 64 angles and 128 bins, 0 elsewhere; 87 is the
                // largest value the run reads (the phantom stays below it).
                WriteSinogram(path, 87, (slice, angle, bin) => angle < 64 && bin < 128 ? slice + 1 : 0);
                f.o.Getsinogram(path);
                Bitmap bmp = f.o.DispSinogram();
                for (int slice = 0; slice < 87; slice++)
                {
                    int a = 258 * (slice % 8), b = 130 * (slice / 8);
                    Assert.Equal((int)((slice + 1) * 255.0 / 87), bmp.GetPixel(a + 127, b + 63).R);
                    Assert.Equal(0, bmp.GetPixel(a + 128, b + 63).R);
                    Assert.Equal(0, bmp.GetPixel(a + 127, b + 64).R);
                }
                // A cancelled dialog reads nothing.
                Form1 form = FormAfterContribution();
                using (CancelDialogs())
                    Press(form, "button2_Click");
                Assert.Null(((PictureBox)form.Controls["pictureBox1"]).Image);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ShortSinogramFileFails()
        {
            string path = Path.GetTempFileName();
            try
            {
                WriteSinogram(path, 86, (slice, angle, bin) => 0);
                Assert.Throws<EndOfStreamException>(() => f.o.Getsinogram(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void OSEMReconstructsTheDiscsOfTheSelectedSlice()
        {
            RichTextBox text = new RichTextBox();
            f.o.Getsinogram(f.phantom);
            Bitmap slice = f.o.SelectSliceDisp(40);
            // At angle 64 the smaller disc, at image x = 6, lies in raw bin 179.
            Assert.True(slice.GetPixel(100 + 179, 100 + 64).R > 0);
            Assert.Equal(0, slice.GetPixel(100 + 5, 100 + 64).R);
            f.o.SkipSino();
            f.o.BegineOSEM(text);
            Bitmap result = new Bitmap(1000, 1000);
            for (int i = 0; i < 5; i++)
                f.o.CalcOSEM(text, ref result);
            Assert.StartsWith("\n Disp_M  k = 0\n total = 16384\n Iteration = 0\n subset = 0\n subset = 1", text.Text);
            Assert.Contains("\n Iteration = 4\n subset = 0\n subset = 1", text.Text);
            // Tile 4 shows the image after four iterations, turned: pixel (x, y) stands at
            // (y, 127 - x). Disc 2 (pixel 89, 46) has twice the activity of disc 1 (pixel 42, 76).
            int a = 10 + 128 * 4, b = 10;
            Assert.True(result.GetPixel(a + 46, b + 127 - 89).R > 200);
            Assert.InRange(result.GetPixel(a + 76, b + 127 - 42).R, 60, 200);
            for (int x = 0; x < 128; x++)
                for (int y = 0; y < 128; y++)
                    if (Math.Sqrt((x - 89) * (x - 89) + (y - 46) * (y - 46)) > 12 && Math.Sqrt((x - 42) * (x - 42) + (y - 76) * (y - 76)) > 16)
                        Assert.True(result.GetPixel(a + y, b + 127 - x).R < 30);
        }

        [Fact]
        public void SliceButtonTakesASliceOfAReadSinogramAndOSEMStopsAtFiftyIterations()
        {
            Form1 form = FormAfterContribution();
            PictureBox box = (PictureBox)form.Controls["pictureBox1"];
            f.o.Getsinogram(f.phantom);
            // OSEM before a slice, and a slice before this form has read a sinogram, do nothing.
            Press(form, "button4_Click");
            form.Controls["textBox1"].Text = "40";
            Press(form, "button3_Click");
            Assert.Null(box.Image);
            typeof(Form1).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
            foreach (string text in new[] { "", "forty", "87", "-1" })
            {
                form.Controls["textBox1"].Text = text;
                Press(form, "button3_Click");
                Assert.Null(box.Image);
            }
            form.Controls["textBox1"].Text = "40";
            Press(form, "button3_Click");
            // Fifty tiles fill M's slots and the bitmap; the 51st click changes nothing.
            for (int i = 0; i < 51; i++)
                Press(form, "button4_Click");
            Bitmap result = (Bitmap)box.Image;
            Assert.Contains("\n Iteration = 49\n", form.Controls["richTextBox1"].Text);
            Assert.DoesNotContain("Iteration = 50", form.Controls["richTextBox1"].Text);
            // The last tile, at y = 1180, still shows disc 2.
            Assert.True(result.GetPixel(10 + 128 * 4 + 46, 10 + 130 * 9 + 127 - 89).R > 100);
        }

        [Fact]
        public void EmptySliceGivesADarkImage()
        {
            RichTextBox text = new RichTextBox();
            f.o.Getsinogram(f.phantom);
            f.o.SelectSliceDisp(0);
            f.o.SkipSino();
            f.o.BegineOSEM(text);
            Bitmap result = new Bitmap(1000, 1000);
            f.o.CalcOSEM(text, ref result);
            f.o.CalcOSEM(text, ref result);
            Assert.Contains("\n Disp_M  k = 1\n total = 0", text.Text);
            for (int y = 10; y < 138; y++)
                for (int x = 138; x < 266; x++)
                    Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), result.GetPixel(x, y).ToArgb());
        }
    }
}
