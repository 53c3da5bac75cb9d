/*
 * Loads a bitmap, copies it into a BayerGB8 image and saves it, then converts that image to RGB8
 * and saves the result. Main drives the steps in order: the converter is built from the format
 * GetImage returns, and GetAnotherRepresentation sizes its output from the source image and the
 * converter's destination format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Stemmer.Cvb;

namespace PixelFormatConversion
{
    class PixelFormatConversion
    {
        static (Image image, PfncFormat pixelFormat) GetImage(string fileName)
        {
            PfncFormat bayerGB8 = PfncFormat.BayerGB8;
            var imageFromFile = Image.FromFile(fileName);
            // The new image keeps the file's size but takes the Bayer format, and the tuple
            // carries that format so the caller can build a matching converter.
            var img = (image: Image.FromPixelFormat(imageFromFile.Size, bayerGB8), pixelFormat: bayerGB8);
            imageFromFile.CopyTo(img.image);
            return img;
        }

        static Image GetAnotherRepresentation(Image srcImage, PixelFormatConverter converter)
        {
            // The destination matches the source size and the converter's output format, so
            // Execute has a buffer of the right layout.
            var dstImage = Image.FromPixelFormat(srcImage.Size, converter.DestinationFormat);
            converter.Execute(srcImage, dstImage);
            return dstImage;
        }

        static string ToString(PfncFormat pixelFormat)
        {
            return PfncFormatValue.ToString(pixelFormat);
        }

        static void Save(Image image, string path)
        {
            image.Save(path);
            Console.WriteLine($"  Saved as: {path}");
        }

        static void Main(string[] args)
        {
            Console.WriteLine("As a source, a Bayer pattern image is given.");
            var img = GetImage(Path.Combine(Utilities.SystemInfo.InstallPath, "Tutorial", "FruitBowlBayer.bmp"));
            // The name embeds the format's text form, and the relative path is resolved against
            // the working directory.
            Save(img.image, $"FruitBowl{ToString(img.pixelFormat)}.bmp");

            Console.WriteLine($"As the destination, an RGB format is given.");
            Console.WriteLine($"Create a pixel format converter.");
            PixelFormatConverter cvt = PixelFormatConverter.Create(img.pixelFormat, PfncFormat.RGB8);

            Console.WriteLine($"Convert the source to another.");
            Image otherImage = GetAnotherRepresentation(img.image, cvt);

            Console.WriteLine($"Saving the converted image as a file.");
            Save(otherImage, $"FruitBowl{ToString(PfncFormat.RGB8)}.bmp");
        }
    }
}
