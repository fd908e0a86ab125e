using System;
using System.Drawing;
using System.Windows.Forms;


namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        OSEM o;
        Bitmap result;
        int ivalue=0;
        int jvalue=0;
        // Set once a sinogram of the current object is read; the slice button needs one.
        bool loaded=false;
        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Builds C first, then both bound tables, which scan it. Every other control needs the
            // object created here.
            o = new OSEM();
            loaded = false;
            o.Calc_C();
            o.Czero_L(richTextBox1);
            o.Czero_M(richTextBox1);
            pictureBox1.Image = o.Monitor_C(50,30);
            pictureBox1.Refresh();
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            ivalue = e.NewValue;
            // The scroll bars run 0..127, matching the pixel range.
            if (o == null)
                return;
            pictureBox1.Image = o.Monitor_C(ivalue,jvalue);
            pictureBox1.Refresh();
        }

        private void hScrollBar2_Scroll(object sender, ScrollEventArgs e)
        {
            jvalue = e.NewValue;
            if (o == null)
                return;
            pictureBox1.Image = o.Monitor_C(ivalue, jvalue);
            pictureBox1.Refresh();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (o == null)
                return;
            using (System.Windows.Forms.OpenFileDialog dialog = new OpenFileDialog())
            {
                // A cancelled dialog keeps the sinogram that was read before.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                o.Getsinogram(dialog.FileName);
            }
            loaded = true;
            pictureBox1.Image = o.DispSinogram();
            pictureBox1.Refresh();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            int k;
            // Anything but a slice number 0..86 of a read sinogram is ignored.
            if (!loaded || !int.TryParse(textBox1.Text, out k) || k < 0 || k > 86)
                return;
            // Must run before SkipSino, which reads the slice number stored here.
            pictureBox1.Image = o.SelectSliceDisp(k);
            pictureBox1.Refresh();
            o.SkipSino();
            o.BegineOSEM(richTextBox1);
            // A fresh bitmap clears the tiles of the previous slice. It holds the 50 tiles that M
            // has slots for, five a row, the last ending at y = 1307.
            result = new Bitmap(1000, 1310);

        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Each click runs one iteration and adds one tile, once a slice is chosen.
            if (result == null)
                return;
            o.CalcOSEM(richTextBox1, ref result);
            pictureBox1.Image = result;
            pictureBox1.Refresh();
        }
    }
}
