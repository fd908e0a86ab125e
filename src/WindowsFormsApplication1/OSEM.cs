/*
 * Reconstructs one slice of a sinogram file into a 128×128 image by ordered-subset expectation
 * maximization, and renders the intermediate data as bitmaps. Calc_C fills the system matrix C
 * with blob weights, and Czero_L and Czero_M then scan C for the nonzero ranges so later loops
 * skip zeros. Getsinogram reads the file into y, SelectSliceDisp picks a slice, SkipSino reduces
 * it into Yi, and BegineOSEM seeds M with ones. Each CalcOSEM call draws the current estimate as a
 * tile and runs one iteration over two subsets of angles, so the calls depend on this order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;


namespace WindowsFormsApplication1
{
    class OSEM
    {
        /// <summary>
        /// Image width and height (NX, NY), radial bins (NR) and angles (NA); several index
        /// expressions use NX, NY and NR interchangeably, so changing one alone misaligns the
        /// arrays.
        /// </summary>
        const int NX = 128, NY = 128, NR = 128, NA = 64;
        /// <summary>
        /// Set by SelectSliceDisp and read by SkipSino, so SelectSliceDisp has to run first.
        /// </summary>
        int slicenumber;
        /// <summary>
        /// Peak of the whole sinogram file, set by Getsinogram; DispSinogram and SelectSliceDisp
        /// divide by it to map values to 0..255 gray.
        /// </summary>
        float max = 0;
        /// <summary>
        /// Banks of M read (s1) and written (s2) by the current subset; after CalcOSEM returns s2
        /// is 0, which Disp uses to find the finished estimate.
        /// </summary>
        int s1 = 0, s2 = 0;
        /// <summary>
        /// Iteration count, reset by BegineOSEM; it is the slot of M that the next CalcOSEM reads
        /// and that Disp shows.
        /// </summary>
        int k = 0;
        /// <summary>
        /// Estimates laid out as [x + y*NX + slot*NX*NY + bank*NX*NY*50]: two banks of 50 slots
        /// each.
        /// </summary>
        float[] M;
        /// <summary>
        /// System matrix [x + y*NX + bin*NX*NY + angle*NX*NY*NR]: the weight of pixel (x, y) in a
        /// radial bin at an angle; 64×128×128×128 floats, about 537 MB.
        /// </summary>
        float[] C;
        /// <summary>
        /// For each pixel and angle, the first (lower half) and last (upper half) bin with positive
        /// weight, indexed [y + x*NY + angle*NX*NY].
        /// </summary>
        short[] CZL;
        /// <summary>
        /// For each angle, bin and row y, the first (lower half) and last (upper half) column x
        /// with positive weight, indexed [angle + bin*NA + y*NA*NX].
        /// </summary>
        short[] CZM;
        /// <summary>
        /// y is the raw file data, Yi the reduced slice as [bin + angle*NR], FP the forward
        /// projection in the same layout, and SC and S_YC_CM per-pixel sums for the update.
        /// </summary>
        float[] y, Yi, S_YC_CM, SC, FP;

        /// <summary>
        /// Allocates every array but y and Yi, which Getsinogram and SkipSino create; all start at
        /// zero.
        /// </summary>
        public OSEM()
        {
            M = new float[2 * 50 * NX * NY];
            C = new float[NA * NR * NX * NY];
            CZL = new short[2 * NA * NX * NY];
            CZM = new short[2 * NA * NR * NY];
            S_YC_CM = new float[NX * NY];
            SC = new float[NX * NY];
            FP = new float[NA * NR];
        }
        //CZLとCZMの作成
        public void Czero_L(RichTextBox text)
        {
            int i, jj, ll;
            for (int j = 0; j < NY; j++)
            {
                text.Text = text.Text + "\n Calc Czero_L j=" + j.ToString();
                // Pumps the message loop after each row's progress line so the window keeps
                // repainting during the long scan.
                Application.DoEvents();
                for (i = 0; i < NX; i++)
                {
                    for (jj = 0; jj < NA; jj++)
                    {

                        // A pixel and angle with no positive weight keep both bounds at 0 from
                        // allocation, so CalcOSEM's loops over them visit only bin 0, whose weight
                        // is 0.
                        for (ll = 0; ll < NR; ll++)
                        {
                            if (C[i + j * NX + ll * NX * NY + jj * NX * NY * NR] > 0)
                            {
                                CZL[j + i * NY + jj * NX * NY] = (short)ll;
                                break;
                            }
                        }
                        for (ll = NR - 1; ll >= 0; ll--)
                        {
                            if (C[i + j * NX + ll * NX * NY + jj * NX * NY * NR] > 0)
                            {
                                CZL[j + i * NY + jj * NX * NY + NX * NY * NA] = (short)ll;
                                break;
                            }
                        }
                    }
                }
            }
        }
        public void Czero_M(RichTextBox text)
        {
            int i, jj, ll;
            for (int j = 0; j < NA; j++)
            {
                text.Text = text.Text + "\n Calc Czero_M yj=" + j.ToString();
                Application.DoEvents();
                for (ll = 0; ll < NR; ll++)
                {
                    for (jj = 0; jj < NY; jj++)
                    {
                        for (i = 0; i < NX; i++)
                        {
                            // The same two-ended search along x within row jj, giving the forward
                            // projection its column range per bin.
                            if (C[i + jj * NX + ll * NX * NY + j * NX * NY * NR] > 0)
                            {
                                CZM[j + ll * NA + jj * NA * NX] = (short)i;
                                break;
                            }
                        }
                        for (i = NX - 1; i >= 0; i--)
                        {
                            if (C[i + jj * NX + ll * NX * NY + j * NX * NY * NR] > 0)
                            {
                                CZM[j + ll * NA + jj * NA * NX + NX * NA * NY] = (short)i;
                                break;
                            }
                        }
                    }
                }
            }
        }
        //寄与率計算
        public void Calc_C()
        {
            // Blob profile sampled at 201 distances 0, Ba/100, ..., 2*Ba; dx below turns a
            // distance back into its index.
            float[] line = new float[200 + 1];
            float Rf = 15;
            int no_bin = 200, ug, u;
            // Rf is half the field width, so Ba = 2*15/128 = 0.234375 is one pixel, and bins have
            // the same width Bd.
            float Ba = 2 * Rf / NX, Bb = 2 * Rf / NY, Bd = Ba;
            float dx;
            int yg_start, yg_finish;
            double yg_1, yg_2, yg, y, theta, costheta, sintheta, distance;
            double delta_y;
            //blob関数のテーブル計算
            for (int i = 0; i <= no_bin; i++)
            {
                line[i] = blob(2, 10.4f, Ba * i / 100f, 2 * Ba);
            }
            dx = Ba / 100;
            for (int ja = 0; ja < NA; ja++)
            {															/* (iii) (iv) */
                // Angles start at -π/2 and step by π/64, stopping one step short of π/2.
                y = 3.14159265358979 * (ja / (double)NA - 0.5);
                costheta = Math.Cos(y);
                sintheta = Math.Sin(y);
                for (int i1 = 0; i1 < NY; i1++)
                { 							/* (ii) i1:z軸   */
                    for (int i2 = 0; i2 < NX; i2++)
                    {						/* (ii) i2:x軸 */
                        //(vii)まっすぐ引いた線上(u)の観測点の座標を求める
                        yg_1 = Ba * (i2 + 0.5) - Rf;
                        yg_2 = Bb * (i1 + 0.5) - Rf;
                        theta = Math.Atan2(yg_2, yg_1);
                        if (theta < 0)
                            theta += 2.0 * Math.PI;
                        // r·cos(theta − y) equals yg_1·cos y + yg_2·sin y, the pixel centre
                        // projected onto the detector direction.
                        distance = Math.Sqrt(yg_1 * yg_1 + yg_2 * yg_2) * Math.Cos(theta - y);

                        // Only bins within 2*Ba, the blob radius, of that projection can get
                        // weight, clamped to the bin range. Example: pixel (64, 64) at angle index
                        // 32 (y = 0) has yg_1 = 0.1171875, giving bins 62 through 66; bin 64 has
                        // the same centre, so delta_y is 0 and the weight is line[0] = 1, while
                        // bin 62 lies 0.46875 = 2*Ba away, at the blob's edge where the weight is
                        // 0.
                        yg_start = (int)Math.Floor((distance + Rf - 2 * Ba) / Bd);	/* g''方向観測点を計算する必要がある最初 */
                        yg_finish = (int)Math.Floor((distance + Rf + 2 * Ba) / Bd) + 1;	/* g''方向観測点を計算する必要がある最後 */
                        if (yg_start < 0)
                            yg_start = 0;
                        if (yg_finish > NY)
                            yg_finish = NY;
                        for (ug = yg_start; ug < yg_finish; ug++)
                        {
                            yg = (ug + 0.5) * Bd - Rf;
                            delta_y = Math.Abs(yg_1 * costheta + yg_2 * sintheta - yg);
                            // Deltas beyond 2*Ba give u above 200 and leave C at 0.
                            u = (int)Math.Floor(delta_y / dx);
                            //(vii)の終了
                            if (u >= 0 && u <= no_bin)
                                C[i2 + i1 * NX + ug * NX * NY + ja * NX * NY * NR] = line[u];
                        }										/* (vi) g''方向観測点ループ終了 */
                    }											/* (ii) i2ループ終了 */
                }												/* (ii) i1ループ終了 */
            }													/* (iii) j ループ終了 */
        }

        /// <summary>
        /// Kaiser–Bessel blob b^(m/2)·I_m(alpha·√b)/I_m(alpha) with b = 1 − (r/a)²: 1 at r = 0 and
        /// 0 at r = a. m/2 is integer division, which for m = 2 gives 1.
        /// </summary>
        private float blob(int m, float alpha, float r, float a)
        {
            float b = (float)(1.0 - System.Math.Pow((r / a), 2.0));
            return (float)(System.Math.Pow(b, m / 2) * mbessel1((float)(alpha * System.Math.Sqrt(b)), m) / mbessel1(alpha, m));
        }
        //第一種変形ベッセル関数
        private float mbessel1(float x, int n)
        {
            // Modified Bessel function I_n(x) = (x/2)^n · Σ (x²/4)^m / (m!(n+m)!); term starts at
            // 1/n! and each step multiplies by (x/2)²/(m(n+m)).
            float kotae = (float)Math.Pow(x / 2.0, n);
            int m = 0;
            float sum = 0;
            float term = 1;
            for (int i = 0; i < n; i++)
            {
                term *= i + 1;
            }
            term = 1 / term;
            // term is a float, whose smallest positive value is far above 1e-50, so the loop in
            // effect runs until term underflows to 0; for x = 0 that is one pass, and the result
            // is 0.
            while (term > 1e-50)
            {
                sum += term;
                m++;
                term = (float)(term * Math.Pow(x / 2.0, 2.0) / (m * (n + m)));
            }
            kotae *= sum;
            return kotae;
        }
        //モノクロ画像の表示
        public Bitmap Monitor_C(int iinput, int jinput)
        {
            // Shows C for pixel (iinput, jinput) as a grid, one 10-pixel-wide column per angle and
            // one 4-pixel-high row per bin, so 64 angles end at x = 776 and 128 bins fill the
            // 512-pixel height.
            int i, j, jj, ll;
            int tate, tate1, yoko, yoko1;
            float max = 0, min2 = 0, amari;
            int jyo;
            float[] pp = new float[NA * NX];

            Bitmap bmp = new Bitmap(788, 512);
            Graphics g = Graphics.FromImage(bmp);
            i = iinput;
            j = jinput;
            max = min2 = 0;
            for (jj = 0; jj < NY; jj++)
            {
                for (ll = 0; ll < NA; ll++)
                {
                    // pp keeps the pixel's weights as [bin + angle*NX]; this local max is the
                    // pixel's own peak and scales its gray levels.
                    amari = (pp[jj + ll * NX] = C[i + j * NX + jj * NX * NY + ll * NX * NY * NR]);
                    if (amari >= max)
                        max = amari;
                    if (amari < min2)
                        min2 = amari;
                }
            }
            for (ll = 0; ll < NA; ll++)
            {
                for (jj = 0; jj < NX; jj++)
                {

                    yoko = 10 + ll * 12;
                    yoko1 = yoko + 10;
                    tate = jj * 4;
                    tate1 = tate + 4;
                    jyo = 0;
                    // A pixel with no weight at all leaves max at 0 and every cell black.
                    if (max != 0)
                        jyo = (int)(pp[jj + ll * NX] * 255 / max);
                    Color col = Color.Black;
                    // Levels above 255 are marked red and negative ones blue; levels in 0..255
                    // become gray.
                    if (jyo > 255) { col = Color.Red; }
                    if (jyo < 0) { col = Color.Blue; }

                    if (jyo < 256 && jyo>=0 ) col = Color.FromArgb( jyo ,jyo  ,jyo );
                    System.Drawing.SolidBrush brush1;
                    brush1 = new System.Drawing.SolidBrush(col);
                    g.FillRectangle(brush1, yoko, tate, yoko1 - yoko, tate1 - tate);
                    brush1.Dispose();


                }
            }
            g.Dispose();
            return bmp;
        }
        //サイノグラムデータ取得
        public void Getsinogram(string path)
        {
            // 87 slices of 128 rows by 256 columns, stored [column + row*256 + slice*256*128].
            y= new float[87 * 128 * 256];
            // Each sinogram is scaled to its own peak.
            max = 0;
            int i, j;
            BinaryReader reader = new BinaryReader(new FileStream(path, System.IO.FileMode.Open));
            try
            {
                // Skips a 24-byte header; the rest is read as little-endian floats, so a file
                // under 24 + 87·128·256·4 = 11,403,288 bytes makes ReadSingle throw
                // EndOfStreamException with y and max partly filled.
                reader.BaseStream.Position = 24;
                for (j = 0; j < 87; j++)
                {
                    for (i = 0; i < 128; i++)
                    {
                        for (int k = 0; k < 256; k++)
                        {
                            y[k + i * 256 + j * 256 * 128] = reader.ReadSingle();
                            if (max < y[k + i * 256 + j * 256 * 128])
                                max = y[k + i * 256 + j * 256 * 128];
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }

        }
        public Bitmap DispSinogram()
        {
            // Eight 256×128 tiles per row at 258 and 130 pixel pitch fit 2064 pixels; eleven rows
            // end at y = 1427.
            Bitmap bmp = new Bitmap(258 * 8, 2000);
            BitmapPlus.BitmapPlus ImageData = new BitmapPlus.BitmapPlus(bmp);
            ImageData.BeginAccess();

            for (int slice = 0; slice < 87; slice++)
            {
                // Example: slice 86 is column 86 mod 8 = 6 and row 86/8 = 10, so its tile starts
                // at (1548, 1300).
                int a = 258 * (slice - 8 * (int)(slice / 8.0));
                int b = 130 * (int)(slice / 8.0);

                for (int j = 0; j < 128; j++)
                {
                    for (int i = 0; i < 256; i++)
                    {
                        float m = y[i+j * 256 +slice * 256 * 128];
                        int c = (int)(m * 255.0 / max);
                        if (c > 255) c = 255;
                        if (c < 0) c = 0;
                        Color col = Color.FromArgb(c, c, c);
                        ImageData.SetPixel(i + a, j + b, col);
                    }
                }
            }
            ImageData.EndAccess();

            return bmp;
        }
        public Bitmap SelectSliceDisp(int slice)
        {
            Bitmap bmp = new Bitmap(1000, 1000);
            BitmapPlus.BitmapPlus ImageData = new BitmapPlus.BitmapPlus(bmp);
            // Records the slice for SkipSino before drawing it at (100, 100).
            slicenumber = slice;
            ImageData.BeginAccess();


            for (int j = 0; j < 128; j++)
            {
                for (int i = 0; i < 256; i++)
                {
                    float m = y[i + j * 256 + slice * 256 * 128];
                    int c = (int)(m * 255.0 / max);
                    if (c > 255) c = 255;
                    if (c < 0) c = 0;
                    Color col = Color.FromArgb(c, c, c);
                    ImageData.SetPixel(i + 100, j + 100, col);
                }
            }
            ImageData.EndAccess();

            return bmp;
        }
        public void SkipSino()
        {
            Yi = new float[NA * NX];
            for (int i = 0; i < NX; i++)
            {
                for (int j = 0; j < NA; j++)
                {
                    // Reduces the 128×256 slice to 64 angles by 128 bins by adding adjacent column
                    // pairs and taking only even rows. Example: Yi[5 + 3*128] is row 6, columns 10
                    // and 11 added.
                    Yi[i + j * NR] = y[2 * i + j * 2 * 256 + slicenumber * 256 * 128] + y[2 * i + 1 + j * 2 * 256 + slicenumber * 256 * 128];
                }
            }
        }
        public void BegineOSEM(RichTextBox text)
        {
            for (int j = 0; j < NY; j++)
            {
                for (int i = 0; i < NX; i++)
                {
                    // Slot 0 of both banks starts as a uniform 1; later slots are written by
                    // CalcOSEM before they are read.
                    M[i + j * NX] = M[i + j * NX + NX * NY * 50] = 1;
                }
            }
            text.Text = "";
            k = 0;
        }
        public void CalcOSEM(RichTextBox text, ref Bitmap result)
        {
            // Subset 0 uses even angles 0, 2, ..., 62 and subset 1 the odd ones.
            int d = 2;
            int sub = 0;

            // M has 50 iteration slots; once they are used, further calls change nothing.
            if (k == 50)
                return;
            // Draws the estimate left by the previous call (bank 0, slot k) before updating, so
            // the first tile shows the uniform start.
            Disp(ref result, text);
            text.Text = text.Text + "\n Iteration = " + k.ToString();

            for (int subset = 0; subset < d; subset++)
            {
                text.Text = text.Text + "\n subset = " + subset.ToString();
                // Subset 0 reads bank 0 and writes bank 1, subset 1 reads bank 1 and writes bank
                // 0, both in slot k.
                s1 = sub - 2 * (int)(sub / 2.0);
                s2 = 1 - s1;
                sub += 1;
                for (int j = 0; j < NY; j++)
                {
                    for (int i = 0; i < NX; i++)
                    {
                        S_YC_CM[i + j * NX] = SC[i + j * NX] = 0;
                    }
                }
                for (int j = 0; j < NA; j++)
                {
                    for (int i = 0; i < NR; i++)
                    {
                        FP[i + j * NR] = 0;
                    }
                }
                int i2;
                for (int j = 0; j < NY; j++)
                {
                    for (int i = 0; i < NX; i++)
                    {
                        for (int yg = subset; yg < NA; yg += d)
                        {
                            // SC is each pixel's sensitivity to this subset, its weights summed
                            // over the subset's angles. Loop i and j stand for y and x of C here,
                            // and CZL is stored y-first, so both name the same pixel because NX
                            // equals NY.
                            for (i2 = CZL[i + j * NX + yg * NX * NY]; i2 <= CZL[i + j * NX + yg * NX * NY + NX * NY * NA]; i2++)
                            {
                                SC[j + i * NX] += C[j + i * NX + i2 * NX * NY + yg * NX * NY * NR];
                            }
                        }
                    }
                }
                // Pumps the message loop between passes so the form stays responsive.
                Application.DoEvents();
                for (int yg = subset; yg < NA; yg += d)
                {
                    for (int ll = 0; ll < NR; ll++)
                    {
                        for (int jj = 0; jj < NY; jj++)
                        {
                            for (int ii = CZM[yg + ll * NA + jj * NA * NX]; ii <= CZM[yg + ll * NA + jj * NA * NX + NX * NA * NY]; ii++)
                            {
                                // Forward projection of the current estimate: for each subset
                                // angle and bin, the weighted sum of M over the columns CZM gives
                                // per row.
                                FP[ll + yg * NR] += C[ii + jj * NX + ll * NX * NY + yg * NX * NY * NR] * M[ii + jj * NX + k * NX * NY + s1 * NX * NY * 50];
                            }
                        }
                    }
                }
                Application.DoEvents();
                for (int j = 0; j < NY; j++)
                {
                    for (int i = 0; i < NX; i++)
                    {
                        for (int yg = subset; yg < NA; yg += d)
                        {
                            for (int i1 = CZL[i + j * NX + yg * NX * NY]; i1 <= CZL[i + j * NX + yg * NX * NY + NX * NY * NA]; i1++)
                            {
                                // Back-projects the ratio Yi/FP with the same weights; bins whose
                                // FP is 0 are skipped.
                                if (FP[i1 + yg * NR] > 0) S_YC_CM[j + i * NX] += Yi[i1 + yg * NR] * C[j + i * NX + i1 * NX * NY + yg * NX * NY * NR] / FP[i1 + yg * NR];
                            }
                        }
                    }
                }
                for (int j = 0; j < NY; j++)
                {
                    for (int i = 0; i < NX; i++)
                    {
                        if (SC[i + j * NX] > 0) {

                          // Multiplicative EM update: new = old × back-projected ratio /
                          // sensitivity; a pixel with no sensitivity in this subset becomes 0.
                          M[i + j * NX + k * NX * NY + s2 * NX * NY * 50] = M[i + j * NX + k * NX * NY + s1 * NX * NY * 50] * S_YC_CM[i + j * NX] / SC[i + j * NX];
                        }
                        else
                            M[i + j * NX + k * NX * NY+ s2 * NX * NY * 50] = 0;
                    }
                }
                
            }
            for (int j = 0; j < NY; j++)
            {
                for (int i = 0; i < NX; i++)
                {
                    // Copies subset 1's result (bank 0, slot k) into slot k + 1, where the next
                    // call and its Disp start; the first call reads slot 0 and leaves its result
                    // in slot 1.
                    M[i + j * NX + (k + 1) * NX * NY + s2 * NX * NY * 50] = M[i + j * NX + k * NX * NY + s2 * NX * NY * 50];
                }
            }
            k++;
        }
        //モノクロ画像表示
        public void Disp(ref Bitmap bmp, RichTextBox text)
        {
            // This local max is the tile's own peak, separate from the sinogram's field max.
            float max = 0;
            float total = 0;
            BitmapPlus.BitmapPlus ImageData = new BitmapPlus.BitmapPlus(bmp);
            ImageData.BeginAccess();
            for (int j = 0; j < NY; j++)
            {
                for (int i = 0; i < NX; i++)
                {
                    float m = M[i + j * NX + k * NX * NY + s2 * NX * NY * 50];
                    if (m > max)
                        max = m;
                }
            }
            for (int j = 0; j < NY; j++)
            {
                for (int i = 0; i < NX; i++)
                {
                    total += M[i + j * NX + k * NX * NY + s2 * NX * NY * 50];
                }
            }
            text.Text = text.Text + "\n Disp_M  k = " + k.ToString()+"\n total = "+total.ToString();
            for (int j = 0; j < NY; j++)
            {
                for (int i = 0; i < NX; i++)
                {
                    // Tiles sit 128 pixels apart, five per row, rows 130 apart. Example: k = 7
                    // starts at (266, 140), k = 49 at (522, 1180).
                    int a = 10 + 128 * (k - 5 * (int)(k / 5.0));
                    int b = 10 + 130 * (int)(k/5.0);
                    // Display pixel (i, j) takes M's column 127 − j in row i, so the tile is the
                    // estimate turned a quarter turn.
                    int c = (int)(M[(NX-1)-j + i * NX + k * NX * NY + s2 * NX * NY * 50] * 255 / max);
                    if (c > 255) c = 255;
                    if (c < 0) c = 0;
                    Color col = Color.FromArgb(c, c, c);
                    ImageData.SetPixel(i + a, j + b, col);

                }
            }
            // Unlocking writes the tile into the caller's bitmap.
            ImageData.EndAccess();
        }
    }
}
