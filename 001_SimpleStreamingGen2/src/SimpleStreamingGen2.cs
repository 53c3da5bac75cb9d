using System;
using Stemmer.Cvb.Driver;
using Stemmer.Cvb;

// Encompassing namespace
namespace SimpleStreamingGen2
{
    /// <summary>
    /// Discovery skips VIN entries, then opens the first device found; an empty list fails at index
    /// 0.
    /// </summary>
    class SimpleStreamingGen2
    {
        static void Main(string[] args)
        {
            // We discover the cameras and use the first one found
            using (DiscoveryInformationList discoveryInfoList = DeviceFactory.Discover(DiscoverFlags.IgnoreVins))
            {
                // We open the device based on the discovery information
                using (Device device = DeviceFactory.Open(discoveryInfoList[0], AcquisitionStack.Vin)) // Gen2 Api uses the Vin acquisition stack
                {
                    //Use grab loop
                    Stream stream = device.Stream;
                    stream.Start(); // Start acquisition
                    // Ten waits are made, numbered 0 to 9; a failed one gives no image.
                    for (int i = 0; i < 10; i++)
                    {
                        // Wait blocks until the next image arrives or the wait fails.
                        using (var img = stream.Wait(out var statuscode))
                        {
                            if (statuscode != WaitStatus.Ok)
                            {
                                Console.WriteLine($"Wait for image {i} failed: {statuscode}");
                                continue;
                            }
                            Console.WriteLine($"Acquired image: {i} | Timestamp: {img.RawTimestamp}"); // Raw grab timestamp is shown for demonstration purposes only
                        }
                    }

                    // Abort ends the acquisition started above before the device is disposed.
                    stream.Abort(); // Stop acquisition
                }
            }
        }
    }
}
