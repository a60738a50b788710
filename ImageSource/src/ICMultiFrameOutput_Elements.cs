/*
 * Adds two switches, Auto and Stacking, to the multi-frame output property. Their values live only
 * in memory and are never written to the device. Init first builds each element around an empty
 * interface list. It then creates each switch with that element as its parent and adds it to the
 * list the element already holds. Last, it attaches both elements to the property. Each switch
 * reads the property's Value switch on every availability check, so both appear and disappear with
 * the multi-frame output mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRARERIX.Imaging;
using CameraInfo;

namespace ImageSource
{
    /// <summary>
    /// Adds the Auto and Stacking elements to the multi-frame output property; they exist only in
    /// this program and keep their values in memory, not on the device.
    /// </summary>
    public static class ICMultiFrameOutput_Elements
    {
        /// <summary>
        /// Element GUIDs; the interface GUIDs below are separate values.
        /// </summary>
        private static Guid ICMultiFrameOutputAutoElement = Guid.Parse("{ec1b57e6-2592-4a35-85d8-f6932b4eac6f}");
        private static Guid ICMultiFrameOutputStackingElement = Guid.Parse("{eaa69b63-1876-4408-80d9-e69407a9df07}");

        private static Guid ICMultiFrameOutputAutoInterface = new Guid("2bdba8e8-b58a-48d1-b25f-106b2d9b0bf9");
        private static Guid ICMultiFrameOutputStackingInterface = new Guid("4416774f-343a-4024-9929-7fb30a5e0ea7");

        /// <summary>
        /// The property must be an ICProperty, or the "as" cast yields null and AddElements throws.
        /// It must also already have a Value element with a Switch interface, because both switch
        /// constructors look it up.
        /// </summary>
        public static void Init(Property multiFrameOutputPtroperty)
        {
            // This list goes into the element while still empty and is filled below. The element
            // keeps this same list object, so the later Add shows up in it.
            List<PropertyInterface> ICMultiFrameOutputAutoInterfaces = new List<PropertyInterface>();
            ICPropertyElement autoElement = new ICPropertyElement(multiFrameOutputPtroperty, PropertyElementID.Auto, ICMultiFrameOutputAutoInterfaces, ICMultiFrameOutputAutoElement);

            List<PropertyInterface> ICMultiFrameOutputStackingInterfaces = new List<PropertyInterface>();
            // The stacking element is given its own element GUID; the interface below uses
            // the interface GUID.
            ICPropertyElement stackingElement = new ICPropertyElement(multiFrameOutputPtroperty, PropertyElementID.Stacking, ICMultiFrameOutputStackingInterfaces, ICMultiFrameOutputStackingElement);

            // The switches need their element as parent, so they can only be created after the
            // elements exist.
            ICMultiFrameOutputAutoInterfaces.Add(new ICMultiFrameOutputAutoItf(multiFrameOutputPtroperty, autoElement, ICMultiFrameOutputAutoInterface));
            ICMultiFrameOutputStackingInterfaces.Add(new ICMultiFrameOutputStackingItf(multiFrameOutputPtroperty, stackingElement, ICMultiFrameOutputStackingInterface));

            (multiFrameOutputPtroperty as ICProperty).AddElements(new List<PropertyElement>() { autoElement, stackingElement });
        }
        /// <summary>
        /// Software-only switch; it is offered only while the multi-frame output mode switch is on.
        /// </summary>
        class ICMultiFrameOutputAutoItf : ICPropertyInterface, SwitchInterface
        {
            private ICImageSource _source;
            /// <summary>
            /// Both fields start false, and nothing shown assigns _default, so Default is false.
            /// </summary>
            private bool _value;
            private bool _default;
            private SwitchInterface _multiFrameOutputModeSwitch;

            public ICMultiFrameOutputAutoItf(Property multiFrameOutputPtroperty, ICPropertyElement element, Guid guid) : base(element, PropertyInterfaceID.Switch)
            {
                Guid = guid;
                // Setting the name here renames the element built in Init.
                element.Name = "Auto";

                _source = (element.Property as ICProperty).Source as ICImageSource;
                // Requires the property to already have a Value element with a Switch interface,
                // otherwise First throws.
                _multiFrameOutputModeSwitch = multiFrameOutputPtroperty.Elements.First(e => e.ID == PropertyElementID.Value).Interfaces.First(i => i.ID == PropertyInterfaceID.Switch) as SwitchInterface;
                // Update is empty, so this call leaves the in-memory value untouched.
                Update();
            }

            /// <summary>
            /// Read live on every call with no caching; while the mode switch is off, this element
            /// is unavailable.
            /// </summary>
            public override bool Available { get { return _multiFrameOutputModeSwitch.Switch; } }
            public override bool ReadOnly { get { return false; } }
            public bool Switch
            {
                get { return _value; }
                set
                {
                    // Listeners may cancel the change, in which case the value stays as it was.
                    if (OnPropertyChange().Cancel)
                    {
                        return;
                    }
                    // Unlike CustomSwitchInterface, this setter does not skip an unchanged value,
                    // so assigning the current value still raises both change events.
                    _value = value;
                    OnPropertyChanged();
                }
            }
            public bool Default { get { return _default; } }

            public override void Update(){ }
            /// <summary>
            /// Goes through the setter, so listeners can cancel a reset; with Default false, an
            /// uncancelled reset turns the switch off.
            /// </summary>
            public override void Reset() { Switch = Default; }
        }

        /// <summary>
        /// Same in-memory switch as the Auto element, for stacking.
        /// </summary>
        class ICMultiFrameOutputStackingItf : ICPropertyInterface, SwitchInterface
        {
            private ICImageSource _source;
            private bool _value;
            private bool _default;
            private SwitchInterface _multiFrameOutputModeSwitch;

            public ICMultiFrameOutputStackingItf(Property multiFrameOutputPtroperty, ICPropertyElement element, Guid guid) : base(element, PropertyInterfaceID.Switch)
            {
                Guid = guid;
                element.Name = "Stacking";

                _source = (element.Property as ICProperty).Source as ICImageSource;
                // Same lookup as Auto; First throws InvalidOperationException when the Value
                // element or its Switch interface is absent.
                _multiFrameOutputModeSwitch = multiFrameOutputPtroperty.Elements.First(e => e.ID == PropertyElementID.Value).Interfaces.First(i => i.ID == PropertyInterfaceID.Switch) as SwitchInterface;
                Update();
            }

            /// <summary>
            /// Follows the same mode switch as Auto, so both elements are available together.
            /// </summary>
            public override bool Available { get { return _multiFrameOutputModeSwitch.Switch; } }
            public override bool ReadOnly { get { return false; } }
            public bool Switch
            {
                get { return _value; }
                set
                {
                    if (OnPropertyChange().Cancel)
                    {
                        return;
                    }
                    _value = value;
                    OnPropertyChanged();
                }
            }
            public bool Default { get { return _default; } }

            public override void Update() { }
            public override void Reset() { Switch = Default; }
        }
    }
}
