/*
 * Builds properties for sources that have no device driver behind them. A VirtualProperty owns a
 * list of elements and each VirtualPropertyElement owns a list of interfaces; both lists are
 * handed to the base classes in the constructors and filled afterwards. The frame rate and video
 * format properties each add one element with ID Value. That element carries one read-only
 * MapStrings list interface whose only entry, default and current value are the same string, so
 * Reset puts back the construction value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageSource
{
    /// <summary>
    /// A property element whose interface list can be filled after it is constructed.
    /// </summary>
    public class VirtualPropertyElement : PropertyElementBase
    {
        
        public List<PropertyInterface> InterfaceList { get; private set; } = new List<PropertyInterface>();
         
        /// <summary>
        /// The base takes the ID before the Guid, the reverse of this constructor's parameter
        /// order.
        /// </summary>
        public VirtualPropertyElement(Property property, Guid guid, PropertyElementID id) : base(property,id, guid)
        {
            this.Name = id.ToFriendlyString();
            // The constructors below add interfaces to InterfaceList after this assignment.
            Interfaces = InterfaceList;
        }
    }

    /// <summary>
    /// Property base for sources without a driver; elements are added through ElementsList.
    /// </summary>
    public class VirtualProperty : PropertyBase
    {
        
        public List<PropertyElement> ElementsList { get; private set; } = new List<PropertyElement>();

        /// <summary>
        /// The element list is handed to the base as Elements, and both subclasses fill it after
        /// the base constructor has run.
        /// </summary>
        public VirtualProperty(PropertyID id, Guid guid) : base(id, guid, "Virtual")
        {
            this.Name = id.ToFriendlyString();
            Elements = ElementsList;
        }
    }

    /// <summary>
    /// Read-only single-value frame rate property.
    /// </summary>
    class VirtualFramerateProperty : VirtualProperty
    {
        /// <summary>
        /// Because the Guids are fixed, every frame rate property, from any video file, shares the
        /// same property and element identity.
        /// </summary>
        public VirtualFramerateProperty(float fps) : base(PropertyID.Framerate, Guid.Parse("{EEF737AF-D7ED-46E2-AD34-7790FB095458}"))
        {
            VirtualPropertyElement element = new VirtualPropertyElement(this, Guid.Parse("{27F458CC-15FD-4FD7-B968-9CABB71FC457}"), PropertyElementID.Value);

            element.InterfaceList.Add(new InternalListItf(element,fps));

            ElementsList.Add(element);
        }

        class InternalListItf : PropertyInterfaceBase, ListValueInterface
        {
            public InternalListItf(PropertyElement element,float fps) : base (element,PropertyInterfaceID.MapStrings)
            {
                Available = true;
                this.ReadOnly = true;
                // Name is taken from ID here, before the next line assigns ID again with the same
                // value the base was given.
                this.Name = this.ID.ToString();
                this.ID = PropertyInterfaceID.MapStrings;
                // This Guid identifies the frame rate list interface and is the same for every
                // instance.
                this.Guid = Guid.Parse("{2073909F-C0FC-4BAB-9724-078EFE771580}");

                // A comma decimal separator is replaced with a point, so 29,97 under a German
                // culture becomes "29.97".
                Value = fps.ToString().Replace(",",".");
                // Values has exactly one entry, so the list offers no choice other than the
                // current rate.
                Values = new string[] { fps.ToString().Replace(",", ".") }.ToList();
                Default = Value;
                Element = element;

            }

            public string Value { get; set; }

            public string Default { get; private set; }

            public IEnumerable<string> Values { get; private set; }

            /// <summary>
            /// Restores the value fixed at construction.
            /// </summary>
            public override void Reset()
            {
                Value = Default;
            }
        }
    }

    /// <summary>
    /// Read-only property listing one format, e.g. "Y16 (640x480)".
    /// </summary>
    class VirtualVideoformatProperty : VirtualProperty, VideoFormatProperty
    {
        /// <summary>
        /// These three Guids are static, so every video format property shares them.
        /// </summary>
        private static Guid VideoFormatItemGuid = Guid.Parse("{4E61329E-0D6B-4CB6-9FB4-4D5C6DFFA593}");
        private static Guid VideoFormatElementGuid = Guid.Parse("{AA746763-3EAC-44E9-A4C2-3AB514400170}");
        private static Guid VideoFormatItfGuid = Guid.Parse("{E69469C8-C17E-4B0C-BB4D-0C427927AB7E}");

        /// <summary>
        /// Holds the single VideoFormat that the list interface builds; it is the same object, not
        /// a copy.
        /// </summary>
        public IEnumerable<VideoFormat> Formats { get; set; }

        public VirtualVideoformatProperty(string fmt, int width, int height) : base(PropertyID.VideoFormat, VideoFormatItemGuid)
        {
            VirtualPropertyElement element = new VirtualPropertyElement(this, VideoFormatElementGuid, PropertyElementID.Value);
            InternalListItf itf = new InternalListItf(element,fmt,width,height);
            element.InterfaceList.Add(itf);
            Formats = new List<VideoFormat> { itf.VideoFormat };

            ElementsList.Add(element);
        }

        class InternalListItf : PropertyInterfaceBase, ListValueInterface
        {
            public InternalListItf(PropertyElement element,string pixelformat,int width,int height) : base (element, PropertyInterfaceID.MapStrings)
            {
                Available = true;
                this.ReadOnly = true;
                this.Name = this.ID.ToString();
                this.ID = PropertyInterfaceID.MapStrings;
                this.Guid = VideoFormatItfGuid;
                // For example "RGB32" with 1920 and 1080 gives "RGB32 (1920x1080)", which also
                // becomes the Name of the VideoFormat.
                Value = $"{pixelformat} ({width}x{height})";
                Values = new string[] { Value  }.ToList();
                Default = Value;

                // Binning, skipping and FmtDesc are left at their defaults, 0 and null.
                VideoFormat = new VideoFormat();
                // BitsPerPixel is 8 whichever pixel format string was passed in.
                VideoFormat.BitsPerPixel = 8;
                VideoFormat.Width = width;
                VideoFormat.Height = height;
                VideoFormat.Name = Value;
                VideoFormat.PixelFormat = pixelformat;
            }

            public VideoFormat VideoFormat { get; private set; }

            public string Value { get; set; }

            public string Default { get; private set; }

            public IEnumerable<string> Values { get; private set; }

            /// <summary>
            /// Sets Value back to the single format string built in the constructor.
            /// </summary>
            public override void Reset()
            {
                Value = Default;
            }
        }
    }
}
