/*
 * Opens the first discovered device through the GenTL stack and takes ten composites from its
 * first composite stream, printing each composite's purpose and the runtime type of every part.
 * Failed waits are reported and skipped, and using blocks dispose the list, device and each
 * composite.
 */
using System;
using Stemmer.Cvb;
using Stemmer.Cvb.Driver;
using Stemmer.Cvb.GenApi;

namespace Multipart
{
    class Multipart
    {
        static void Main(string[] args)
        {
            using (DiscoveryInformationList discoveryInformationList = DeviceFactory.Discover(DiscoverFlags.IgnoreVins))
            {
                // Open the first available device and use it.
                using (Device device = DeviceFactory.Open(discoveryInformationList[0], AcquisitionStack.GenTL))
                {
                    // Obtain the CompositeStream, and start acquisition.
                    CompositeStream stream = ((GenICamDevice)device).GetStream<CompositeStream>(0);
                    stream.Start();

                    for (Int32 i = 0; i < 10; i++)
                    {
                        WaitStatus waitStatus;
                        using (Composite composite = stream.Wait(out waitStatus))
                        {
                            // A failed wait still uses up one of the ten iterations, because the
                            // loop counter advances on continue.
                            if (waitStatus != WaitStatus.Ok)
                            {
                                Console.WriteLine($"Wait for composite {i} failed: {waitStatus}");
                                continue;
                            }
                            // The node-map dictionary built from the composite is disposed when
                            // this block ends, before the composite itself.
                            using (NodeMapDictionary.FromComposite(composite))
                            {
                                Console.WriteLine($"Acquired composite: {i} with purpose: {composite.Purpose}");

                                foreach (INativeHandle part in composite)
                                    Console.WriteLine($"Part of composite is of type {part.GetType()}");
                            }
                        }
                        Console.WriteLine();
                    }

                    // Acquisition is stopped here, before the device is disposed.
                    stream.Abort();
                }
            }
        }
    }
}
