using System;
using System.Collections.Generic;

namespace ImageSource
{
  public enum PropertyInterfaceID
  {
    AbsoluteValue,
    Range,
    MapStrings,
    Button,
    Switch
  }

  /// <summary>
  /// Base contract for one camera feature; ID tells which derived interface, such as range or
  /// switch, the instance implements.
  /// </summary>
  public interface PropertyInterface
  {
    /// <summary>
    /// Three notifications bracket a change: before, during, and after the value is applied.
    /// </summary>
    event EventHandler<PropertyUpdateEventArgs> PropertyBeforeChange;
    event EventHandler<PropertyUpdateEventArgs> PropertyChanging;
    event EventHandler<PropertyUpdateEventArgs> PropertyChanged;

    PropertyElement Element { get; }

    PropertyInterfaceID ID { get; }

    Guid Guid { get; }

    string Name { get; }

    bool Available { get; }
    bool ReadOnly { get; }

    void Reset();
    void Update();
    /// <summary>
    /// Returns whether the text was accepted as a value.
    /// </summary>
    bool Load( string value );
  }

  /// <summary>
  /// Derived interface for properties with range, e.g.: 
  /// Focus, Linear, 1250, 1000, 2500, 10, 1000
  /// </summary>
  public interface RangeInterface : PropertyInterface
  {
    /// <summary>
    /// Expected to lie between Minimum and Maximum.
    /// </summary>
    int Value { get; set; }
    int Minimum { get; }
    int Maximum { get; }
    int Default { get; }
  }

  /// <summary>
  /// Derived interface for properties with On/Off switches, e.g.:
  /// Focus,Auto,0,0
  /// </summary>
  public interface SwitchInterface : PropertyInterface
  {
    bool Switch { get; set; }
    bool Default { get; }
  }


  /// <summary>
  /// Implemented by the class implementing the device, when the device implements
  /// the Video format property. Contains a list of Video formats.
  /// </summary>
  public interface VideoFormatProperty
  {
     /// <summary>
     /// Settable, so the list of formats can be replaced as a whole.
     /// </summary>
     System.Collections.Generic.IEnumerable<VideoFormat> Formats { get; set; }
  }
}
