/*
 * Tests xpTools by encoding small bitmaps into xpImage buffers with Encode, then checking the
 * decoded bitmap, the saved file format and the failure cases. Each test writes only into its own
 * temp folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using XPression;
using Xunit;

public class XpToolsTests
{
    /// <summary>
    /// Alpha 128 lets the alpha path show that partial transparency survives.
    /// </summary>
    static readonly Color Half = Color.FromArgb(128, 255, 0, 0);
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh empty folder.
    /// </summary>
    readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    static xpImage Encode(ImageFormat Format, PixelFormat Pixels = PixelFormat.Format32bppArgb)
    {
        Bitmap Bmp = new Bitmap(3, 2, Pixels);
        // Only pixel (1,0) is set; 24bpp holds no alpha, so it gets opaque red.
        Bmp.SetPixel(1, 0, Pixels == PixelFormat.Format32bppArgb ? Half : Color.Red);
        MemoryStream Stream = new MemoryStream();
        Bmp.Save(Stream, Format);
        return new xpImage(Stream.ToArray());
    }

    [Fact]
    public void DecodesEncodedFile()
    {
        Bitmap Bmp = xpTools.xpImageToBitmap(Encode(ImageFormat.Png, PixelFormat.Format24bppRgb));
        Assert.Equal(new Size(3, 2), Bmp.Size);
        Assert.Equal(Color.Red.ToArgb(), Bmp.GetPixel(1, 0).ToArgb());
    }

    [Fact]
    public void AlphaPathFlipsUprightAndKeepsAlpha()
    {
        Bitmap Bmp = xpTools.xpImageToBitmap(Encode(ImageFormat.Bmp), true);
        Assert.Equal(new Size(3, 2), Bmp.Size);
        // BMP stores rows bottom-up, so finding Half in the top row means the rows came back
        // upright.
        Assert.Equal(Half.ToArgb(), Bmp.GetPixel(1, 0).ToArgb());
        Assert.Equal(0, Bmp.GetPixel(1, 1).A);
    }

    [Fact]
    public void SavesAskedTypeElseBmp()
    {
        // The last case expects any other type value to fall back to BMP.
        Tuple<IMAGE_TYPE, ImageFormat>[] Cases = { Tuple.Create(IMAGE_TYPE.IT_PNG, ImageFormat.Png), Tuple.Create(IMAGE_TYPE.IT_JPG, ImageFormat.Jpeg), Tuple.Create((IMAGE_TYPE)7, ImageFormat.Bmp) };
        foreach (Tuple<IMAGE_TYPE, ImageFormat> Case in Cases)
        {
            // The name has no extension, so RawFormat must read the format from the file content.
            string FileName = Path.Combine(Folder, Case.Item1.ToString());
            Assert.True(xpTools.xpImageToFile(Encode(ImageFormat.Png), Case.Item1, FileName));
            using (Image Saved = Image.FromFile(FileName))
            {
                Assert.Equal(Case.Item2.Guid, Saved.RawFormat.Guid);
            }
        }
    }

    [Fact]
    public void FailsOnNoImageOrMissingFolder()
    {
        xpImage NoImage = new xpImage(new byte[] { 1, 2, 3 });
        string FileName = Path.Combine(Folder, "out.png");
        Assert.Null(xpTools.xpImageToBitmap(NoImage));
        Assert.False(xpTools.xpImageToFile(NoImage, IMAGE_TYPE.IT_PNG, FileName));
        Assert.False(File.Exists(FileName));
        // A missing parent folder must give false, not an exception.
        Assert.False(xpTools.xpImageToFile(Encode(ImageFormat.Png), IMAGE_TYPE.IT_PNG, Path.Combine(Folder, "none", "out.png")));
    }
}
