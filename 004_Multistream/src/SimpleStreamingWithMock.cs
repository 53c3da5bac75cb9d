/*
 * Discovers acquisition devices, including ones on the mock transport layer, and picks the first
 * one whose access token contains "MockTL". It opens that device through GenTL and streams ten
 * waits from its first image stream. For each image that arrives with an Ok status, it reads
 * per-buffer metadata from the image's "VinBuffer" node map and prints it together with the image
 * size. The stream is started before the loop and aborted after it, still inside the device's
 * using block, so the abort runs before the device is disposed.
 */
using System;
using System.Linq;
using Stemmer.Cvb;
using Stemmer.Cvb.Driver;
using Stemmer.Cvb.GenApi;


namespace Multistream
{
    class SimpleStreamingWithMock
    {
        /// <summary>
        /// This sample shows a minimalistic API call squence for streaming using a
        /// device connected to a CoaXPress Emulator (CVMockTL.cti).        
        /// </summary>        
        static void Main(string[] args)
        {
            // The flags add mock transport layer devices to the discovery results. The list stays
            // alive until the end of this block, which covers the whole streaming run.
            using (DiscoveryInformationList deviceList = DeviceFactory.Discover(DiscoverFlags.IgnoreVins | DiscoverFlags.IncludeMockTL))
            {
                // Returning early on an empty list keeps First() from throwing on an empty
                // sequence.
                if (deviceList.Count < 1)
                {
                    Console.WriteLine("No devices found.");
                    return;
                }

                // First() only makes the variable definitely assigned. The loop replaces it, and
                // found alone decides whether the device is opened.
                DiscoveryInformation disco = deviceList.First();
                bool found = false;
                foreach (DiscoveryInformation di in deviceList)
                {
                    // The match is a case-sensitive substring test, and the break keeps the first
                    // matching entry.
                    if (!di.AccessToken.Contains("MockTL"))
                        continue;
                    disco = di;
                    found = true;
                    break;
                }

                if (!found)
                {
                    Console.WriteLine("Could not find CVMockTL.");
                    return;
                }

                // Open the device with AcquisitionStack.GenTL
                using (Device device = DeviceFactory.Open(disco,
                    AcquisitionStack.GenTL))
                {
                    // The cast assumes a GenICam device. Index 0 selects the device's first
                    // stream.
                    ImageStream stream = ((GenICamDevice)device).GetStream<ImageStream>(0);

                    // Wait only delivers images after the stream has been started.
                    stream.Start();

                    const int maxCount = 10;

                    // The loop counts waits rather than good images, because a non-Ok status still
                    // uses up an iteration through continue, so fewer than ten lines may print.
                    for (int i = 0; i < maxCount; ++i)
                    {
                        WaitStatus status;
                        // MultiPartImage requires multi-part payload enabled with
                        // PartSelect 0 (IsPartEnabled) and PartAssignment 0
                        // (PartAssignNextAvailable)
                        using (MultiPartImage image = stream.Wait(out status))
                        {
                            // Evaluate the wait status, it can be 'Ok', 'Timeout' or 'Error'.
                            if (status != WaitStatus.Ok)
                            {
                                Console.Write("An unexpected error occurred.");
                                continue;
                            }

                            using (NodeMapDictionary nodeMaps =
                                    NodeMapDictionary.FromImage(image))
                            {
                                // These nodes come from the buffer's own node map rather than the
                                // device's, so each value describes this particular image.
                                NodeMap nodeMap = nodeMaps["VinBuffer"];
                                IntegerNode timestamp =
                                    nodeMap["Timestamp"] as IntegerNode;
                                IntegerNode FrameID =
                                    nodeMap["FrameID"] as IntegerNode;
                                IntegerNode SizeFilled =
                                    nodeMap["SizeFilled"] as IntegerNode;
                                BooleanNode IsIncomplete =
                                    nodeMap["IsIncomplete"] as BooleanNode;
                                IntegerNode XPadding =
                                    nodeMap["XPadding"] as IntegerNode;
                                IntegerNode YPadding =
                                    nodeMap["YPadding"] as IntegerNode;

                                // The timestamp is printed in hex padded to at least eight digits,
                                // so 255 prints as 0x000000FF. Since i counts iterations, a failed
                                // wait leaves a gap in the image numbering.
                                Console.WriteLine(
                                    $"Image #{i}, " +
                                    $"Timestamp: 0x{timestamp.Value:X8}, " +
                                    $"FrameID: {FrameID.Value}, " +
                                    $"Width: {image.Size.Width}, " +
                                    $"Height: {image.Size.Height}, " +
                                    $"SizeFilled: {SizeFilled.Value}, " +
                                    $"IsIncomplete: {IsIncomplete.Value}, " +
                                    $"XPadding: {XPadding.Value}, " +
                                    $"YPadding: {YPadding.Value}");
                            }
                        }
                    }

                    // Abort and flush the streams to discard buffers and pending EventTokens
                    stream.TryAbort();
                }
            }
        }
    }
}
