/*
 * Contract for one device property: its identity and category, elements looked up by element id,
 * and notices that one of its interfaces is changing or changed.
 */
using System;
using System.Collections.Generic;

namespace ImageSource
{
    public interface Property : IDisposable
    {
        string Name { get; }
        string Category { get; }
        PropertyID ID { get; }

        Guid Guid { get; }

        IEnumerable<PropertyElement> Elements { get; }

        PropertyElement FindElement(PropertyElementID id);

        void PropertyChanging(PropertyInterface itf);

        void PropertyChanged(PropertyInterface itf);
    }
}
