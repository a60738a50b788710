/*
 * Defines the event argument types an image source raises, a binning/skipping descriptor with
 * value equality and localized text, localized display names for property and element IDs, and
 * base classes for the Property, PropertyElement and PropertyInterface contracts. A property holds
 * elements and an element holds interfaces, and each interface reaches its owning property through
 * Element.Property. A value change on an interface goes in stages: OnPropertyChange builds
 * cancellable update args and raises PropertyBeforeChange, then OnPropertyChanging and
 * OnPropertyChanged notify the owning property before any subscribers. Load turns a saved string
 * back into a value, using the interface ID to pick the concrete interface type.
 */
using FilterLibNet;
using System;
using System.Linq;
using BRARERIX.Image;
using Util;
using System.Drawing.Imaging;
using System.Collections.Generic;
using BRARERIX.Helper;
using System.Globalization;
using System.Runtime.InteropServices;
using BRARERIX.Imaging;

namespace ImageSource
{
    /// <summary>
    /// Only the descriptor is supplied at construction; Buffer starts null and BufferHandled starts
    /// false until a caller assigns them.
    /// </summary>
    public class ImageReadyEventArgs : EventArgs
    {
        FilterLibNet.Buffer _buffer = null;
        bool _bufferHandled = false;
        ImageDescriptor _imgDesc = null;
        ImageDescriptor Transformed { get; set; }

        public ImageReadyEventArgs(ImageDescriptor imgDesc)
        {
            _imgDesc = imgDesc;
        }

        public FilterLibNet.Buffer Buffer
        {
            get
            {
                return _buffer;
            }
            set
            {
                _buffer = value;
            }
        }

        public ImageDescriptor ImageDescriptor
        {
            get
            {
                return _imgDesc;
            }
            set
            {
                _imgDesc = value;
            }
        }

        public bool BufferHandled
        {
            get
            {
                return _bufferHandled;
            }
            set
            {
                _bufferHandled = value;
            }
        }
    }

    /// <summary>
    /// The source is fixed at construction, and DeviceName has an internal setter, so only code in
    /// this assembly can fill it in.
    /// </summary>
    public class DeviceLostEventArgs : EventArgs
    {
        private ImageSource _source;
        public string DeviceName { get; internal set; }
        public DeviceLostEventArgs(ImageSource source)
        {
            this._source = source;
        }

        public ImageSource ImageSource
        {
            get
            {
                return _source;
            }
        }
    }

    /// <summary>
    /// Derives from CancelEventArgs with Cancel initially false, so any handler that receives the
    /// instance can set Cancel; the three IDs name the property, element and interface, and Value
    /// stays null when no value is given.
    /// </summary>
    public class PropertyUpdateEventArgs : System.ComponentModel.CancelEventArgs
    {
        private PropertyID _propertyID;
        private PropertyElementID _elementID;
        private PropertyInterfaceID _interfaceID;
        private object _Value;

        public PropertyUpdateEventArgs(PropertyID propertyID, PropertyElementID elementID, PropertyInterfaceID interfaceID, object val = null)
            : base(false)
        {
            this._propertyID = propertyID;
            this._elementID = elementID;
            this._interfaceID = interfaceID;
            this._Value = val;
        }

        public PropertyID PropertyID
        {
            get { return _propertyID; }
        }

        public PropertyElementID ElementID
        {
            get { return _elementID; }
        }

        public PropertyInterfaceID InterfaceID
        {
            get { return _interfaceID; }
        }

        public object Value
        {
            get { return _Value; }
        }
    }

    public class DeviceListChangedEventArgs : EventArgs
    {
        public DeviceListChangedEventArgs()
        {
        }

        /// <summary>
        /// Names keeps the given array, while DeviceList is a separate List built from its entries,
        /// so adding to DeviceList leaves Names unchanged; the parameterless constructor leaves
        /// both null.
        /// </summary>
        public DeviceListChangedEventArgs(string[] names)
        {
            Names = names;
            DeviceList = new List<string>(names);
        }

        public List<string> DeviceList
        {
            get;
            set;
        }

        public string[] Names { get; private set; }
    }

    public class BinningSkippingDesc
    {
        public int Vertical { get; private set; }
        public int Horizontal { get; private set; }
        public bool IsBinning { get; private set; }

        public BinningSkippingDesc(int v, int h, bool isBinning)
        {
            Vertical = v;
            Horizontal = h;
            IsBinning = isBinning;
        }

        /// <summary>
        /// Equality compares the packed hash values, so two descriptors are equal when mode,
        /// vertical and horizontal factors pack to the same number.
        /// </summary>
        public override bool Equals(object obj)
        {
            var desc = obj as BinningSkippingDesc;
            return desc != null && GetHashCode() == desc.GetHashCode();
        }

        /// <summary>
        /// Packs the binning flag into bit 12, Vertical times 256 and Horizontal; e.g. binning 2x2
        /// gives 4096 + 512 + 2 = 4610, and skipping 2x2 gives 514.
        /// </summary>
        public override int GetHashCode()
        {
            return (IsBinning ? 1 << 12 : 0) + Vertical * 256 + Horizontal;
        }

        /// <summary>
        /// Looks up a localized "String_Binning" or "String_Skipping" and falls back to the plain
        /// English word when the lookup is empty, then appends the factors: H=2,V=1 gives "Binning
        /// 2x Horizontal", H=V=4 gives "Skipping 4x", and V=2,H=4 gives "Binning 2x Vertical 4x
        /// Horizontal".
        /// </summary>
        public override string ToString()
        {
            string fmt_str = IsBinning ? "Binning" : "Skipping";
            // Points the static LocalizationManager at this assembly's resources before every
            // lookup.
            LocalizationManager.Resource = Localization.ResourceManager;
            fmt_str = LocalizationManager.GetString("String_" + fmt_str);
            if (string.IsNullOrEmpty(fmt_str))
                fmt_str = IsBinning ? "Binning" : "Skipping";
            fmt_str += " ";
            if (Horizontal > 1 && Vertical == 1)
                fmt_str += Horizontal + "x Horizontal";
            else if (Vertical > 1 && Horizontal == 1)
                fmt_str += Vertical + "x Vertical";
            else if (Horizontal == Vertical)
                fmt_str += Vertical + "x";
            else
                fmt_str += Vertical + "x Vertical " + Horizontal + "x Horizontal";
            return fmt_str;
        }
    }

    public static class PropertyIDExtensions
    {
        /// <summary>
        /// Returns the localized "PropertyID_&lt;name&gt;" resource, or the plain enum name when no
        /// entry exists.
        /// </summary>
        public static string ToFriendlyString(this PropertyID id)
        {
            LocalizationManager.Resource = Localization.ResourceManager;
            var localized = LocalizationManager.GetString("PropertyID_" + id.ToString());
            if (!string.IsNullOrEmpty(localized))
                return localized;
            return id.ToString();
        }
    }

    public static class PropertyElementIDExtensions
    {
        public static string ToFriendlyString(this PropertyElementID id)
        {
            LocalizationManager.Resource = Localization.ResourceManager;
            // Hyphens and spaces become underscores to form the resource key, and unlike the
            // PropertyID version this returns an empty string, not the enum name, when no entry
            // exists.
            var name = id.ToString().Replace('-', '_');
            name = name.Replace(' ', '_');
            var localized = LocalizationManager.GetString("PropertyElementID_" + name);
            if (!string.IsNullOrEmpty(localized))
                return localized;
            return string.Empty;
        }
    }

    public class PropertyBase : Property, IDisposable
    {
        public PropertyID ID
        {
            get;
            protected set;
        }

        public IEnumerable<PropertyElement> Elements
        {
            get;
            protected set;
        }

        public Guid Guid
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            set;
        }
        public string Category
        {
            get;
            protected set;
        }
        /// <summary>
        /// Returns the first element with the given ID, or null when none matches; Elements must
        /// already be assigned, because the constructor does not set it and LINQ throws on a null
        /// source.
        /// </summary>
        public virtual PropertyElement FindElement(PropertyElementID id)
        {
            return Elements.FirstOrDefault(element => element.ID == id);
        }

        public virtual void Dispose()
        {
        }

        public virtual void PropertyChanging(PropertyInterface itf)
        {
        }

        public virtual void PropertyChanged(PropertyInterface itf)
        {
        }

        /// <summary>
        /// Name is derived once from the localized friendly string of the ID; category defaults to
        /// "Virtual".
        /// </summary>
        public PropertyBase(PropertyID id, Guid guid, string category = "Virtual")
        {
            Guid = guid;
            ID = id;
            Category = category;
            Name = ID.ToFriendlyString();
        }

        /// <summary>
        /// Copies the current elements into a new list, appends the given ones and replaces the
        /// sequence, so anything already enumerating the old sequence does not see the additions;
        /// Elements must not be null.
        /// </summary>
        public void AddElements(List<PropertyElement> elements)
        {
            var newElements = this.Elements.ToList();
            newElements.AddRange(elements.ToArray());
            this.Elements = newElements;
        }
    }

    public class PropertyElementBase : PropertyElement
    {

        public Property Property
        {
            get;
            protected set;
        }

        public PropertyElementID ID
        {
            get;
            protected set;
        }

        public IEnumerable<PropertyInterface> Interfaces
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            set;
        }

        public Guid Guid
        {
            get;
            protected set;
        }

        /// <summary>
        /// Interfaces and Name are not set here and stay null until a derived class assigns them.
        /// </summary>
        public PropertyElementBase(Property property, PropertyElementID id, Guid guid)
        {
            this.Property = property;
            this.Guid = guid;
            this.ID = id;
        }
    }

    public abstract class PropertyInterfaceBase : PropertyInterface
    {

        public virtual bool Available
        {
            get;
            protected set;
        }

        public virtual bool ReadOnly
        {
            get;
            protected set;
        }

        /// <summary>
        /// Event that is fired, when this interface is going to change it's value.
        /// </summary>
        public event EventHandler<PropertyUpdateEventArgs> PropertyBeforeChange;

        /// <summary>
        /// Event that is fired, when this interface is changing it's value.
        /// </summary>
        public event EventHandler<PropertyUpdateEventArgs> PropertyChanging;

        /// <summary>
        /// Event that is fired, when this interface changed it's value.
        /// </summary>
        public event EventHandler<PropertyUpdateEventArgs> PropertyChanged;

        public virtual void Update()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual bool Load(string value)
        {
            try
            {
                // Unavailable or read-only interfaces refuse to load and report false.
                if (!Available || ReadOnly)
                    return false;

                // The interface ID selects the concrete type to cast to; a failed cast or parse
                // lands in the catch and yields false, e.g. an AbsoluteValue interface given "0,5"
                // gets 0.5.
                switch (this.ID)
                {
                    case PropertyInterfaceID.AbsoluteValue:
                        ((AbsoluetValueInterface)this).Value = doubleFromString(value);
                        return true;

                    case PropertyInterfaceID.Range:
                        ((RangeInterface)this).Value = System.Convert.ToInt32(value);
                        return true;

                    case PropertyInterfaceID.Switch:
                        ((SwitchInterface)this).Switch = System.Convert.ToBoolean(value);
                        return true;

                    case PropertyInterfaceID.MapStrings:
                        ((ListValueInterface)this).Value = value;
                        return true;

                    default:
                        // Any other interface ID is not loadable from a string and falls through
                        // to return false.
                        break;
                }

            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Commas are turned into dots and the text is parsed as a float in the invariant culture,
        /// then widened to double, so "1,5" gives 1.5 at float precision.
        /// </summary>
        double doubleFromString(String val)
        {
            return float.Parse(val.Replace(",", "."), System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        public PropertyElement Element
        {
            get;
            protected set;
        }

        public PropertyInterfaceID ID
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            protected set;
        }

        public Guid Guid
        {
            get;
            protected set;
        }

        /// <summary>
        /// Name and Guid are not assigned here and keep their defaults until a derived class sets
        /// them.
        /// </summary>
        public PropertyInterfaceBase(PropertyElement element, PropertyInterfaceID id)
        {
            this.ID = id;
            this.Element = element;
        }

        /// <summary>
        /// Builds args carrying the proposed value and lets OnPropertyInvalid inspect them before
        /// PropertyBeforeChange subscribers run; the returned args carry any Cancel set by either.
        /// </summary>
        protected PropertyUpdateEventArgs OnPropertyChange(object value)
        {
            var e = new PropertyUpdateEventArgs(this.Element.Property.ID, this.Element.ID, this.ID, value);
            OnPropertyInvalid(e);

            if (this.PropertyBeforeChange != null)
                this.PropertyBeforeChange.Invoke(this, e);

            return e;
        }

        /// <summary>
        /// Same sequence as the overload above, but the args carry a null value.
        /// </summary>
        protected PropertyUpdateEventArgs OnPropertyChange()
        {
            var e = new PropertyUpdateEventArgs(this.Element.Property.ID, this.Element.ID, this.ID, null);
            OnPropertyInvalid(e);

            if (this.PropertyBeforeChange != null)
                this.PropertyBeforeChange.Invoke(this, e);

            return e;
        }

        /// <summary>
        /// The owning property's PropertyChanging hook runs before subscribers, which receive fresh
        /// args without a value.
        /// </summary>
        protected virtual void OnPropertyChanging()
        {
            this.Element.Property.PropertyChanging(this);

            if (this.PropertyChanging != null)
                this.PropertyChanging.Invoke(this, new PropertyUpdateEventArgs(this.Element.Property.ID, this.Element.ID, this.ID));
        }

        /// <summary>
        /// The owning property's PropertyChanged hook runs before subscribers, again with fresh
        /// args without a value.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            this.Element.Property.PropertyChanged(this);

            if (this.PropertyChanged != null)
                this.PropertyChanged.Invoke(this, new PropertyUpdateEventArgs(this.Element.Property.ID, this.Element.ID, this.ID));
        }

        /// <summary>
        /// Hook for derived classes to validate or cancel a pending change; the base version does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyInvalid(PropertyUpdateEventArgs e)
        {

        }
    }
}
