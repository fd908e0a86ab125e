/*
 * Gives per-pixel access to a Bitmap through direct memory while it is locked. BeginAccess locks
 * the whole image as 24-bit RGB for reading and writing, GetPixel and SetPixel then address three
 * bytes per pixel in B, G, R order, and EndAccess unlocks it so the changes reach the Bitmap;
 * GetPixel falls back to Bitmap.GetPixel when nothing is locked.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace BitmapPlus
{
    public class BitmapPlus
    {
        private Bitmap _bmp = null;
        /// <summary>
        /// Non-null only between BeginAccess and EndAccess; GetPixel picks its path by testing it.
        /// </summary>
        private BitmapData _img = null;

        public BitmapPlus(Bitmap original)
        {
            _bmp = original;
        }

        public void BeginAccess() {
            _img = _bmp.LockBits(
                        // ロックする領域（画像全体）
                        new Rectangle(0, 0, _bmp.Width, _bmp.Height),
                        // ロックの種類（書き込み用）
                        ImageLockMode.ReadWrite,
                        //ピクセルフォーマット(Alphaなしの24ビット)
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb
                        );
        }

        public void EndAccess()
        {
            if (_img != null)
            {
                _bmp.UnlockBits(_img);
                _img = null;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (_img == null)
            {
                return _bmp.GetPixel(x, y);
            }
            else
            {
                unsafe
                {
                    // 画像データの先頭ポインタを取得
                    byte* pointer = (byte*)_img.Scan0;

                    // (x, y)のポインタを取得
                    // ※Formatがわかっているので、BitsPerPixel=24決め打ち。
                    int point = x * 3 + _img.Stride * y;

                    // (x, y)の色を取得
                    byte b = pointer[point];
                    // The byte offset is x*3 + Stride*y, and Stride includes row padding, so for x
                    // = 2, y = 1 it is 6 + Stride rather than 6 + 3*width.
                    byte g = pointer[point + 1];
                    byte r = pointer[point + 2];

                    // 取得した色をColorに渡す（Alphaは、決め打ち）
                    return Color.FromArgb(r, g, b);
                }
            }
        }

        public void SetPixel(int x, int y, Color col)
        {
            // Unlike GetPixel there is no fallback here: BeginAccess must have run first, since
            // _img is dereferenced directly.
            unsafe {
                // 画像データの先頭ポインタを取得
                byte *pointer = (byte*)_img.Scan0;

                // (x, y)のポインタを取得
                // ※Formatがわかっているので、BitsPerPixel=24決め打ち。
                int point = x * 3 + _img.Stride * y;

                // (x, y)の色を設定(Alphaは無効)
                pointer[point    ] = col.B;
                pointer[point + 1] = col.G;
                pointer[point + 2] = col.R;
            }
        }
    }
}
