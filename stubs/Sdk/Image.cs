// Stand-in for the acquisition SDK's image side: images, composites, pixel formats, their conversion and the install folder.
using System;
using System.Collections;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.PixelFormats;
using ImageFile = SixLabors.ImageSharp.Image;

namespace Stemmer.Cvb
{
    public readonly record struct Size(int Width, int Height);

    public enum PfncFormat
    {
        Mono8,
        BayerGB8,
        RGB8
    }

    public static class PfncFormatValue
    {
        public static string ToString(PfncFormat format)
        {
            return format.ToString();
        }
    }

    public interface INativeHandle
    {
    }

    public class Image : INativeHandle, IDisposable
    {
        internal Image(Size size, int planes)
        {
            Size = size;
            Planes = planes;
            Data = new byte[size.Width * size.Height * planes];
        }

        public Size Size { get; }

        internal int Planes { get; }

        // Row by row, the planes of each pixel side by side.
        internal byte[] Data { get; }

        public long RawTimestamp { get; internal set; }

        internal long FrameId { get; set; }

        // Reads any BMP as one 8-bit plane (Mono8).
        public static Image FromFile(string fileName)
        {
            // Here a color file loses its channels, unlike the library, which loads a 24-bit BMP
            // as three planes.
            using (var file = ImageFile.Load<L8>(fileName))
            {
                var image = new Image(new Size(file.Width, file.Height), 1);
                file.CopyPixelDataTo(image.Data);
                return image;
            }
        }

        public static Image FromPixelFormat(Size size, PfncFormat format)
        {
            return new Image(size, format == PfncFormat.RGB8 ? 3 : 1);
        }

        public void CopyTo(Image destination)
        {
            Data.CopyTo(destination.Data, 0);
        }

        public void Save(string fileName)
        {
            using (var file = Planes == 1
                ? (ImageFile)ImageFile.LoadPixelData<L8>(Data, Size.Width, Size.Height)
                : ImageFile.LoadPixelData<Rgb24>(Data, Size.Width, Size.Height))
            {
                file.SaveAsBmp(fileName, new BmpEncoder { BitsPerPixel = Planes == 1 ? BmpBitsPerPixel.Pixel8 : BmpBitsPerPixel.Pixel24 });
            }
        }

        public void Dispose()
        {
        }
    }

    public class MultiPartImage : Image
    {
        internal MultiPartImage(Size size)
            : base(size, 1)
        {
        }
    }

    public enum CompositePurpose
    {
        Image
    }

    // The stand-in camera's composite: its frame as one image part.
    public class Composite : IEnumerable<INativeHandle>, IDisposable
    {
        internal Composite(Image image)
        {
            Image = image;
        }

        internal Image Image { get; }

        public CompositePurpose Purpose => CompositePurpose.Image;

        public IEnumerator<INativeHandle> GetEnumerator()
        {
            yield return Image;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class PixelFormatConverter
    {
        private PixelFormatConverter(PfncFormat destinationFormat)
        {
            DestinationFormat = destinationFormat;
        }

        public PfncFormat DestinationFormat { get; }

        public static PixelFormatConverter Create(PfncFormat source, PfncFormat destination)
        {
            // This stub converts only this one pair of formats, whereas the library's converter
            // also handles other pairs.
            if (source != PfncFormat.BayerGB8 || destination != PfncFormat.RGB8)
                throw new NotSupportedException($"Cannot convert {source} to {destination}.");
            return new PixelFormatConverter(destination);
        }

        // Each 2x2 cell (G B over R G) gives its four pixels its R, the mean of its two G and its B.
        public void Execute(Image source, Image destination)
        {
            int width = source.Size.Width;
            byte[] bayer = source.Data;
            // With an odd width or height, the last column or row is left unwritten in the
            // destination, whereas the library converts every pixel.
            for (int y = 0; y + 1 < source.Size.Height; y += 2)
            {
                for (int x = 0; x + 1 < width; x += 2)
                {
                    int top = y * width + x, bottom = top + width;
                    byte[] rgb = { bayer[bottom], (byte)((bayer[top] + bayer[bottom + 1]) / 2), bayer[top + 1] };
                    foreach (int pixel in new[] { top, top + 1, bottom, bottom + 1 })
                        rgb.CopyTo(destination.Data, pixel * 3);
                }
            }
        }
    }

    public static class Utilities
    {
        public static class SystemInfo
        {
            public static string InstallPath => Environment.GetEnvironmentVariable("SDK_INSTALL_PATH") ?? ".";
        }
    }
}
