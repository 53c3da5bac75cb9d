// Stand-in for the acquisition SDK's GenApi side: the node maps that describe a frame's buffer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Stemmer.Cvb.GenApi
{
    public class NodeMapDictionary : ReadOnlyDictionary<string, NodeMap>, IDisposable
    {
        private NodeMapDictionary(IDictionary<string, NodeMap> maps)
            : base(maps)
        {
        }

        // The stand-in camera pads nothing and delivers whole frames.
        public static NodeMapDictionary FromImage(Image image)
        {
            return new NodeMapDictionary(new Dictionary<string, NodeMap>
            {
                ["VinBuffer"] = new NodeMap(new Dictionary<string, Node>
                {
                    ["Timestamp"] = new IntegerNode(image.RawTimestamp),
                    ["FrameID"] = new IntegerNode(image.FrameId),
                    ["SizeFilled"] = new IntegerNode(image.Data.Length),
                    ["IsIncomplete"] = new BooleanNode(false),
                    ["XPadding"] = new IntegerNode(0),
                    ["YPadding"] = new IntegerNode(0)
                })
            });
        }

        public static NodeMapDictionary FromComposite(Composite composite)
        {
            return FromImage(composite.Image);
        }

        /// <summary>
        /// This stub releases nothing here, unlike the library, whose node map dictionary frees its
        /// native node maps when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class NodeMap : ReadOnlyDictionary<string, Node>
    {
        internal NodeMap(IDictionary<string, Node> nodes)
            : base(nodes)
        {
        }
    }

    public abstract class Node
    {
    }

    public class IntegerNode : Node
    {
        internal IntegerNode(long value)
        {
            Value = value;
        }

        public long Value { get; }
    }

    public class BooleanNode : Node
    {
        internal BooleanNode(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
