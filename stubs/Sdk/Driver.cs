// Stand-in for the acquisition SDK's driver side: discovery, devices and streams of a stand-in camera.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Stemmer.Cvb.Driver
{
    [Flags]
    public enum DiscoverFlags
    {
        IgnoreVins = 1,
        IncludeMockTL = 2
    }

    public enum AcquisitionStack
    {
        Vin,
        GenTL
    }

    public enum WaitStatus
    {
        Ok,
        Timeout,
        Error
    }

    public class DiscoveryInformation
    {
        internal DiscoveryInformation(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }

    public class DiscoveryInformationList : ReadOnlyCollection<DiscoveryInformation>, IDisposable
    {
        internal DiscoveryInformationList(IList<DiscoveryInformation> list)
            : base(list)
        {
        }

        public void Dispose()
        {
        }
    }

    public static class DeviceFactory
    {
        // Each transport layer (*.cti) in the install folder has one stand-in camera; there are no Vin drivers.
        public static DiscoveryInformationList Discover(DiscoverFlags flags)
        {
            return new DiscoveryInformationList(Directory.GetFiles(Utilities.SystemInfo.InstallPath, "*.cti")
                .Where(path => flags.HasFlag(DiscoverFlags.IncludeMockTL) || Path.GetFileName(path) != "CVMockTL.cti")
                .Order()
                .Select(path => new DiscoveryInformation(path))
                .ToList());
        }

        public static Device Open(DiscoveryInformation info, AcquisitionStack stack)
        {
            return new GenICamDevice();
        }
    }

    public abstract class Device : IDisposable
    {
        public Stream Stream { get; } = new Stream();

        public void Dispose()
        {
        }
    }

    public class GenICamDevice : Device
    {
        public T GetStream<T>(int index) where T : StreamBase, new()
        {
            return new T();
        }
    }

    // A started stream delivers the stand-in camera's next frame: blank, 640x480, one plane.
    public abstract class StreamBase
    {
        private Stopwatch clock;
        private long frameId;

        public void Start()
        {
            clock = Stopwatch.StartNew();
        }

        public void Abort()
        {
            clock = null;
        }

        /// <summary>
        /// This stub always reports success, whereas the library's TryAbort returns false when the
        /// abort fails.
        /// </summary>
        public bool TryAbort()
        {
            Abort();
            return true;
        }

        protected MultiPartImage NextFrame(out WaitStatus status)
        {
            if (clock == null)
            {
                status = WaitStatus.Timeout;
                return null;
            }
            status = WaitStatus.Ok;
            return new MultiPartImage(new Size(640, 480)) { RawTimestamp = clock.ElapsedTicks, FrameId = frameId++ };
        }
    }

    public class Stream : StreamBase
    {
        public Image Wait(out WaitStatus status)
        {
            return NextFrame(out status);
        }
    }

    public class ImageStream : StreamBase
    {
        public MultiPartImage Wait(out WaitStatus status)
        {
            return NextFrame(out status);
        }
    }

    public class CompositeStream : StreamBase
    {
        public Composite Wait(out WaitStatus status)
        {
            var frame = NextFrame(out status);
            return frame == null ? null : new Composite(frame);
        }
    }
}
