/*
 * Runs each sample program's entry point inside the test process against the stub SDK and checks
 * what it prints or saves. Every test gets a new temporary folder as its working folder: the
 * constructor switches to it and Dispose switches back and deletes it. Install puts an "install"
 * folder there holding empty transport-layer files, and stub discovery lists those files. Run
 * points SDK_INSTALL_PATH at that folder and captures the console while the program runs. Regexes
 * then pull numbers out of the captured text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

// The programs share the process's console, environment and working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and sees no
        /// files left by another test.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Kept so that Dispose can leave the temporary folder as the working folder before
        /// deleting it.
        /// </summary>
        readonly string workingFolder = Directory.GetCurrentDirectory();

        public ProgramTests()
        {
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(workingFolder);
            Directory.Delete(folder, true);
        }

        // Runs the program's entry point with the install folder at installPath and returns what it printed.
        static string Run(string program, string installPath)
        {
            // The stub's SystemInfo.InstallPath reads this variable. A relative path such as
            // "install" is resolved against the temporary working folder.
            Environment.SetEnvironmentVariable("SDK_INSTALL_PATH", installPath);
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main takes a string[], so the empty array is wrapped as the single argument. An
                // exception thrown by the program arrives wrapped in a TargetInvocationException,
                // and the finally block restores the console even then.
                Assembly.Load(program).EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // An install folder holding these transport layers.
        static string Install(params string[] transportLayers)
        {
            Directory.CreateDirectory("install");
            foreach (string name in transportLayers)
                File.WriteAllBytes(Path.Combine("install", name), new byte[0]);
            return "install";
        }

        // The images are numbered 0 to 9 and their second value rises strictly.
        static void AssertTenImagesRising(MatchCollection images)
        {
            // Group 1 must read exactly 0 to 9 in order, so a missing, extra or repeated image
            // fails the test.
            Assert.Equal(Enumerable.Range(0, 10), images.Select(m => int.Parse(m.Groups[1].Value)));
            var values = images.Select(m => long.Parse(m.Groups[2].Value)).ToList();
            // The sorted list equals the distinct list only if the values already rise strictly:
            // for [5, 3] the sorted list is [3, 5] and the distinct list is [5, 3]; for [4, 4] the
            // sorted list is [4, 4] and the distinct list is [4].
            Assert.Equal(values.Order(), values.Distinct());
        }

        [Fact]
        public void SimpleStreamingGen2PrintsTenImagesWithRisingTimestamps()
        {
            var images = Regex.Matches(Run("SimpleStreamingGen2", Install("Camera.cti")), @"Acquired image: (\d+) \| Timestamp: (\d+)");

            AssertTenImagesRising(images);
        }

        [Fact]
        public void MultipartPrintsTenCompositesWithTheirParts()
        {
            // The stub's Composite yields exactly one part, a MultiPartImage, so each composite
            // line must be followed directly by one part line.
            var composites = Regex.Matches(Run("Multipart", Install("Camera.cti")), @"Acquired composite: (\d+) with purpose: Image\nPart of composite is of type Stemmer.Cvb.MultiPartImage\n");

            Assert.Equal(Enumerable.Range(0, 10), composites.Select(m => int.Parse(m.Groups[1].Value)));
        }

        [Fact]
        public void MultistreamPrintsTenImagesOfTheMockDevice()
        {
            // 307200 is 640 × 480 × one plane, which is the Data.Length that the stub reports as
            // SizeFilled.
            var images = Regex.Matches(Run("Multistream", Install("Camera.cti", "CVMockTL.cti")), @"Image #(\d+), .*FrameID: (\d+), Width: 640, Height: 480, SizeFilled: 307200,");

            AssertTenImagesRising(images);
        }

        [Theory]
        [InlineData(new string[0], "No devices found.")]
        [InlineData(new[] { "Camera.cti" }, "Could not find CVMockTL.")]
        public void MultistreamSaysWhenTheMockIsMissing(string[] transportLayers, string message)
        {
            // Trim drops the trailing newline, so the whole output must be this single message.
            Assert.Equal(message, Run("Multistream", Install(transportLayers)).Trim());
        }

        [Fact]
        public void PixelFormatConversionDemosaicsTheTutorialImage()
        {
            // Two cells of G B over R G.
            Directory.CreateDirectory(Path.Combine("install", "Tutorial"));
            // Row 0 reads 10 20 100 200 and row 1 reads 30 50 60 120. The first cell gives R 30, G
            // (10+50)/2 = 30 and B 20. The second cell gives R 60, G (100+120)/2 = 110 and B 200.
            byte[] bayer = { 10, 20, 100, 200, 30, 50, 60, 120 };
            using (var file = Image.LoadPixelData<L8>(bayer, 4, 2))
                file.SaveAsBmp(Path.Combine("install", "Tutorial", "FruitBowlBayer.bmp"));

            Run("PixelFormatConversion", "install");

            Assert.True(File.Exists("FruitBowlBayerGB8.bmp"));
            using (var rgb = Image.Load<Rgb24>("FruitBowlRGB8.bmp"))
            {
                Assert.Equal(new Rgb24(30, 30, 20), rgb[1, 1]);
                Assert.Equal(new Rgb24(60, 110, 200), rgb[2, 0]);
            }
        }
    }
}
