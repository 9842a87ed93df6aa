/*
 * Loads the file in the first argument, prints its decoded bitmap size, then saves it to the
 * second argument's path as the type named in the third.
 */
using System;
using System.IO;
using XPression;

namespace Example
{
    public class Program
    {
        public static void Main(string[] Args)
        {
            // The host's part: hand the image over as a buffer.
            xpImage Image = new xpImage(File.ReadAllBytes(Args[0]));
            // Enum.Parse is case-sensitive and throws on a name the enum lacks.
            IMAGE_TYPE ImageType = (IMAGE_TYPE)Enum.Parse(typeof(IMAGE_TYPE), Args[2]);
            bool Alpha = Args.Length > 3 && Args[3] == "alpha";

            System.Drawing.Bitmap Bmp = xpTools.xpImageToBitmap(Image, Alpha);
            Console.WriteLine(Bmp == null ? "no bitmap" : "bitmap " + Bmp.Width + "x" + Bmp.Height);
            Console.WriteLine(xpTools.xpImageToFile(Image, ImageType, Args[1], Alpha) ? "saved" : "not saved");
        }
    }
}
