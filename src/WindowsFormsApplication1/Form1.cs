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
        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Builds C first, then both bound tables, which scan it. Every other control needs the
            // object created here.
            o = new OSEM();
            o.Calc_Cquamebex();
            o.Czero_L(richTextBox1);
            o.Czero_M(richTextBox1);
            pictureBox1.Image = o.Monitor_C(50,30);
            pictureBox1.Refresh();
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            ivalue = e.NewValue;
            // The scroll bars run 0..127, matching the pixel range.
            pictureBox1.Image = o.Monitor_C(ivalue,jvalue);
            pictureBox1.Refresh();
        }

        private void hScrollBar2_Scroll(object sender, ScrollEventArgs e)
        {
            jvalue = e.NewValue;
            pictureBox1.Image = o.Monitor_C(ivalue, jvalue);
            pictureBox1.Refresh();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new OpenFileDialog();
            dialog.ShowDialog();
            o.Getsinogram(dialog.FileName);
            pictureBox1.Image = o.DispSinogram();
            pictureBox1.Refresh();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            int k = int.Parse(textBox1.Text);
            // Must run before SkipSino, which reads the slice number stored here.
            pictureBox1.Image = o.SelectSliceDisp(k);
            pictureBox1.Refresh();
            o.SkipSino();
            o.BegineOSEM(richTextBox1);
            // A fresh bitmap clears the tiles of the previous slice.
            result = new Bitmap(1000, 1000);

        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Each click runs one iteration and adds one tile.
            o.CalcOSEM(richTextBox1, ref result);
            pictureBox1.Image = result;
            pictureBox1.Refresh();
        }
    }
}
