/*
 * Turns an xpImage's byte buffer into a System.Drawing bitmap and saves it to disk in a chosen
 * format. xpImageToFile calls xpImageToBitmap and picks an ImageFormat from IMAGE_TYPE, and both
 * report failure as null or false instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;

namespace XPression
{
    public enum IMAGE_TYPE
    {
        IT_BMP = 0,
        /// <summary>
        /// Implicit values follow on, so IT_JPG is 1 and IT_PNG is 2.
        /// </summary>
        IT_JPG,
        IT_PNG,
    }

    public class xpTools
    {
        public static System.Drawing.Bitmap xpImageToBitmap(xpImage Image, bool Alpha = false)
        {
            System.Drawing.Bitmap Bmp = null;
            byte[] buf;
            GCHandle gch = new GCHandle();
            IntPtr start;

            // Any exception below leaves Bmp null, and that null is what the caller receives.
            try
            {
                // Copies the first Size bytes of Adapter into a managed array, and both branches
                // read only from this copy.
                buf = new byte[((IxpImage)Image).Size];
                Array.Copy(((IxpImage)Image).Adapter, buf, ((IxpImage)Image).Size);
                if (Alpha == true)
                {
                    // Pinning keeps buf at a fixed address while Raw reads pixels directly through
                    // start.
                    gch = GCHandle.Alloc(buf, GCHandleType.Pinned);
                    // Pixel data starts 0x36 (54) bytes in, so the width and height are read at
                    // bytes 18 and 22 of the buffer.
                    start = gch.AddrOfPinnedObject() + 0x36;
                    int wd = Marshal.ReadInt32(start, -36);
                    int ht = Marshal.ReadInt32(start, -32);
                    // The stride is 4 bytes per 32bpp pixel, so a width of 100 gives 400 bytes per
                    // row.
                    System.Drawing.Bitmap Raw = new System.Drawing.Bitmap(wd, ht, 4 * wd, System.Drawing.Imaging.PixelFormat.Format32bppArgb, start);
                    // Rotating by 180 degrees and then flipping X turns the image upside down.
                    Raw.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                    // Copying into a new bitmap before Raw is disposed lets the result outlive
                    // buf, which is unpinned in finally.
                    Bmp = new System.Drawing.Bitmap(Raw);
                    Raw.Dispose();
                }
                else 
                {
                    MemoryStream ImageStream = new MemoryStream();
                    ImageStream.Write(buf, 0, ((IxpImage)Image).Size);
                    ImageStream.Position = 0;
                    Bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(ImageStream);
                }
            }
            catch
            {
            }
            finally
            {
                if (gch.IsAllocated)
                {
                    gch.Free();
                }
            }

            return Bmp;
        }

        public static bool xpImageToFile(xpImage Image, IMAGE_TYPE ImageType, string FileName, bool Alpha = false)
        {
            System.Drawing.Bitmap Bmp = null;
            ImageFormat Format = ImageFormat.Bmp;
            bool result = false;

            try
            {
                Bmp = xpImageToBitmap(Image, Alpha);

                if (Bmp != null)
                {
                    switch (ImageType)
                    {
                        case IMAGE_TYPE.IT_PNG:
                            Format = ImageFormat.Png;
                            break;
                        case IMAGE_TYPE.IT_JPG:
                            Format = ImageFormat.Jpeg;
                            break;
                        case IMAGE_TYPE.IT_BMP:
                        // Any value outside the enum also saves as BMP.
                        default:
                            Format = ImageFormat.Bmp;
                            break;
                    }
                    Bmp.Save(FileName, Format);
                    // This is reached only if Save returned without throwing.
                    result = true;
                }
            }
            catch 
            {
            }
            finally
            {
                if (Bmp != null)
                {
                    Bmp.Dispose();
                }
            }

            return result;
        }
    }
}
