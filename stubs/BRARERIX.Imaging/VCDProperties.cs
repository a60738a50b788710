// Stand-in for the camera SDK's VCD property tree: items (features) made of elements (value, auto,
// one push, ...), each reached through interfaces (absolute value, range, map strings, switch,
// button). An element holds one value; its interfaces are views of that value, so a write through
// one is seen by the others and by the simulated camera that reads the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRARERIX.Imaging
{
    public enum AbsDimFunction
    {
        Linear,
        Log
    }

    public class VCDPropertyItems : IEnumerable<VCDPropertyItem>
    {
        internal readonly List<VCDPropertyItem> Items = new List<VCDPropertyItem>();

        public VCDCategoryMap CategoryMap { get; } = new VCDCategoryMap();

        public IEnumerator<VCDPropertyItem> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }

        public VCDPropertyItem FindItem(Guid itemID)
        {
            return Items.FirstOrDefault(i => i.ItemGUID == itemID);
        }

        /// <summary>Finds an interface by the ids of its item, element and interface; null if the device lacks it.</summary>
        public VCDPropertyInterface FindInterface(string itemID, string elementID, string interfaceID)
        {
            var item = FindItem(new Guid(itemID));
            var element = item?.Elements.FirstOrDefault(e => e.ElementGUID == new Guid(elementID));
            return element?.FindInterface(new Guid(interfaceID));
        }
    }

    public class VCDCategoryMap
    {
        /// <summary>Category name to the items it holds.</summary>
        public Dictionary<string, List<Guid>> ItemIDs { get; } = new Dictionary<string, List<Guid>>();
    }

    public class VCDPropertyItem
    {
        internal VCDPropertyItem(Guid guid, string name)
        {
            ItemGUID = guid;
            Name = name;
        }

        public Guid ItemGUID { get; }
        public string ItemID { get { return ItemGUID.ToString("B"); } }
        public string Name { get; }
        public List<VCDPropertyElement> Elements { get; } = new List<VCDPropertyElement>();
    }

    public class VCDPropertyElement
    {
        internal VCDPropertyElement(VCDPropertyItem item, Guid guid, double min, double max, double def)
        {
            Item = item;
            ElementGUID = guid;
            Min = min;
            Max = max;
            Default = def;
            _value = def;
        }

        public VCDPropertyItem Item { get; }
        public Guid ElementGUID { get; }
        internal readonly List<VCDPropertyInterface> Interfaces = new List<VCDPropertyInterface>();

        public string[] InterfaceIDs { get { return Interfaces.Select(i => i.InterfaceGUID.ToString("B")).ToArray(); } }

        public VCDPropertyInterface FindInterface(Guid interfaceID)
        {
            return Interfaces.FirstOrDefault(i => i.InterfaceGUID == interfaceID);
        }

        // the value behind the interfaces
        private double _value;
        internal readonly object Lock = new object();
        internal double Min, Max, Default;
        internal double RangeStep = 1.0;          // one step of the range interface in value units
        internal string[] Strings;                 // map strings: value is the index
        internal string Unit = string.Empty;
        internal AbsDimFunction DimFunction = AbsDimFunction.Linear;
        internal Action Pushed;                    // button
        internal Func<bool> IsAvailable = () => true;
        internal bool IsReadOnly;

        internal double Value
        {
            get { lock (Lock) return _value; }
            set
            {
                if (IsReadOnly)
                    throw new InvalidOperationException("The property is read-only.");
                lock (Lock) _value = Math.Max(Min, Math.Min(Max, value));
            }
        }
    }

    public abstract class VCDPropertyInterface
    {
        internal VCDPropertyElement Element;

        internal VCDPropertyInterface(VCDPropertyElement element, Guid interfaceGuid)
        {
            Element = element;
            InterfaceGUID = interfaceGuid;
            element.Interfaces.Add(this);
        }

        public Guid InterfaceGUID { get; }
        public bool Available { get { return Element.IsAvailable(); } }
        public bool ReadOnly { get { return Element.IsReadOnly; } }

        /// <summary>The values are read from the device on every access, so there is nothing to refresh.</summary>
        public void Update()
        {
        }
    }

    public class VCDAbsoluteValueProperty : VCDPropertyInterface
    {
        internal VCDAbsoluteValueProperty(VCDPropertyElement e) : base(e, VCDGUIDs.VCDInterface_AbsoluteValue) { }

        public double Value { get { return Element.Value; } set { Element.Value = value; } }
        public double RangeMin { get { return Element.Min; } }
        public double RangeMax { get { return Element.Max; } }
        public double Default { get { return Element.Default; } }
        public string DimType { get { return Element.Unit; } }
        public AbsDimFunction DimFunction { get { return Element.DimFunction; } }
    }

    public class VCDRangeProperty : VCDPropertyInterface
    {
        internal VCDRangeProperty(VCDPropertyElement e, Guid g) : base(e, g) { }
        internal VCDRangeProperty(VCDPropertyElement e) : base(e, VCDGUIDs.VCDInterface_Range) { }

        int ToInt(double v) { return (int)Math.Round(v / Element.RangeStep); }

        public int Value { get { return ToInt(Element.Value); } set { Element.Value = value * Element.RangeStep; } }
        public int RangeMin { get { return ToInt(Element.Min); } }
        public int RangeMax { get { return ToInt(Element.Max); } }
        public int Default { get { return ToInt(Element.Default); } }
    }

    public class VCDMapStringsProperty : VCDRangeProperty
    {
        internal VCDMapStringsProperty(VCDPropertyElement e) : base(e, VCDGUIDs.VCDInterface_MapStrings) { }

        public string[] Strings { get { return Element.Strings.ToArray(); } }

        public string String
        {
            get { return Element.Strings[Value]; }
            set
            {
                int index = Array.IndexOf(Element.Strings, value);
                if (index < 0)
                    throw new ArgumentException("The value is not one of the property's strings.");
                Value = index;
            }
        }
    }

    public class VCDSwitchProperty : VCDPropertyInterface
    {
        internal VCDSwitchProperty(VCDPropertyElement e) : base(e, VCDGUIDs.VCDInterface_Switch) { }

        public bool Switch { get { return Element.Value != 0; } set { Element.Value = value ? 1 : 0; } }
    }

    public class VCDButtonProperty : VCDPropertyInterface
    {
        internal VCDButtonProperty(VCDPropertyElement e) : base(e, VCDGUIDs.VCDInterface_Button) { }

        public void Push()
        {
            Element.Pushed?.Invoke();
        }
    }
}
