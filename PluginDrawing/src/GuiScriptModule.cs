/*
 * Exposes WinForms gadgets to Lua scripts through integer handles. The create calls and
 * AddMenuButton build a wrapper, register it in _controls through AddControl and return its hash
 * code as the handle; the remaining script calls look that handle up again through GetControl.
 * Event registration calls attach WinForms handlers that pass the Lua function to
 * LuaScriptManager.AddEvent instead of calling it in place. Setters post their work to the
 * control's UI thread with BeginInvoke and act only on controls whose window handle has been
 * created. Getters read the gadget directly and fall back to 0, false or an empty string for
 * unknown handles, and OnClose frees whatever is still in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PluginInterface;
using System.Drawing;
using NLua;
using System.Collections;

namespace PluginDrawing
{
    /// <summary>
    /// Gadgets exposed to scripts as integer handles. Each handle is the object's GetHashCode,
    /// stored in _controls.
    /// </summary>
    class GuiScriptModule : BaseGuiScriptModule
    {
        /// <summary>
        /// Maps handle to wrapper object. Keys are boxed ints, so Contains(hash) in GetControl
        /// matches the int that AddControl returned. The table is shared by every script call and
        /// by the FormClosing handlers from AddCloseEvent, which remove entries from it.
        /// </summary>
        Hashtable _controls = new Hashtable();

        /// <summary>
        /// Runs when the module closes and releases the gadgets still registered, through
        /// FreeControls.
        /// </summary>
        public override void OnClose()
        {
            FreeControls();
        }

        /// <summary>
        /// An unknown handle, including the 0 that the base stubs return, gives null. The create
        /// calls then pass a null parent.
        /// </summary>
        object GetControl(int hash)
        {
            if(_controls.Contains(hash))
                return _controls[hash];
            return null;
        }

        public int AddControl(object obj)
        {
            // The handle is the object's hash code. If two objects share a hash code, the newer
            // one replaces the older in the table.
            int hash = obj.GetHashCode();
            // The indexer assignment adds a new entry or overwrites an existing one, where
            // Hashtable.Add would throw on a key that is already present.
            _controls[hash] = obj;
            return hash;
        }

        public void FreeControls()
        {
            // This loop removes entries from _controls while iterating its Keys.
            foreach(var key in _controls.Keys)
            {
                var gadget = _controls[key] as IGadget;
                _controls.Remove(gadget);
                gadget.Free();
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a Window gadget.")]
        public override int CreateWindow(string text, int x, int y, int width, int height, int group, int style)
        {
            // group is the handle of an earlier gadget, used as the parent. An unknown handle, or
            // an entry that is not an IGadget, becomes a null parent through the as cast. The
            // returned handle is what the script passes to every later call on this window.
            return AddControl(new MyForm(text, x, y, width, height, GetControl(group) as IGadget, style));
        }

        [ScriptApiFunction]
        public override int AddMenuButton(string tab, string group, string name)
        {
            // Menu buttons go into the same table so that AddClickEvent can find them by handle;
            // no parent lookup happens here.
            return AddControl(new MyMenuButton(tab, group, name));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a Button gadget.")]
        public override int CreateButton(string text, int x, int y, int width, int height, int group, int style)
        {
            // The parent is resolved from group exactly as in CreateWindow, and style is passed
            // through to the button wrapper.
            return AddControl(new MyButton(text, x, y, width, height, GetControl(group) as IGadget, style));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Adds an click  event handler function to the specified gadget")]
        public override void AddClickEvent(int control, LuaFunction f)
        {
            // An unknown handle gives null, which fails both type checks below, so the call then
            // does nothing.
            var obj = GetControl(control);
            // MyMenuButton is checked first because the click is attached to its inner _button and
            // not to an IGadget Ctrl.
            if(obj is MyMenuButton)
            {
                var mb = (MyMenuButton)obj;
                // The lambda captures f. Each call adds one more handler, so registering the same
                // function twice queues it twice per click.
                mb._button.Click += (s, e) => LuaScriptManager.AddEvent(f);
            }
            else if(GetControl(control) is IGadget)
            {
                var gadget = (IGadget)GetControl(control);
                gadget.Ctrl.Click += (s, e) => LuaScriptManager.AddEvent(f);
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Adds an click  event handler function to the specified gadget")]
        public override void AddCloseEvent(int control, LuaFunction f)
        {
            var obj = GetControl(control);
            // Only window gadgets get a close handler; a handle for any other gadget type is
            // ignored.
            if(obj is MyForm)
            {
                Form form = (Form)((MyForm)obj).Ctrl;
                // When the window closes, every gadget whose top-level ancestor is this form is
                // freed before the script handler is queued.
                form.FormClosing += (s, e) => 
                    {
                        // The keys are copied into a list first because entries are removed inside
                        // the loop, and removing from a Hashtable while enumerating its live Keys
                        // collection makes the enumerator throw.
                        foreach(var key in _controls.Keys.Cast<object>().ToList())
                        {
                            var ctrl = (_controls[key] as IGadget).Ctrl;
                            if(ctrl != null)
                            {
                                var c = ctrl;
                                Control n = null;
                                // This walk climbs to the topmost parent. n stays null for a
                                // control with no parent, so top-level forms never match.
                                while(c.Parent != null)
                                {
                                    n = c.Parent;
                                    c = n;
                                }
                                
                                // For example, with a button inside a panel inside this form, the
                                // walk goes button, panel, form and leaves n equal to form, so the
                                // button is freed. A control in a different window ends on that
                                // other form and is kept.
                                if(n == form)
                                {
                                    var gadget = _controls[key] as IGadget;
                                    // The entry is removed before Free, so the table no longer
                                    // holds a handle to a gadget that has been freed.
                                    _controls.Remove(key);
                                    gadget.Free();
                                }
                            }
                        }
                        // The Lua function is queued through LuaScriptManager rather than called
                        // directly from the UI event.
                        LuaScriptManager.AddEvent(f);
                    };
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Adds an 'value changed'  event handler function to the specified gadget. Value Changed events are supported by Slider and 
                                NumericUpDown gadgets.")]
        public override void AddValueChanged(int control, LuaFunction f)
        {
            // The type checks are tried in order: TrackBar, then NumericUpDown, then TextBox.
            // GadgetAction<T> returns false when the type does not match, which moves on to the
            // next branch.
            if(!this.GadgetAction<TrackBar>(control, g => 
                                {
                                    // This lambda runs later, on the UI thread, through
                                    // BeginInvoke, so the ValueChanged handler is attached only
                                    // once that queued call executes. If the control is not yet
                                    // created, all three GadgetAction calls return false and no
                                    // handler is attached at all.
                                    var slider = (TrackBar)g.Ctrl;
                                    // g.Value is updated before the event is queued, so the script
                                    // sees the new value when its handler runs.
                                    slider.ValueChanged += (s, e) => { g.Value = Convert.ToInt32(slider.Value); LuaScriptManager.AddEvent(f); };
                                }))

            if(!this.GadgetAction<NumericUpDown>(control, g => 
                                    {
                                        var updown = (NumericUpDown)g.Ctrl;
                                        // NumericUpDown.Value is a decimal, and Convert.ToInt32
                                        // rounds it to an int before it is stored in g.Value, with
                                        // halves going to the even neighbour, so 2.5 becomes 2.
                                        updown.ValueChanged += (s, e) => { g.Value = Convert.ToInt32(updown.Value); LuaScriptManager.AddEvent(f); };
                                    }))
            {
                // TextBox gadgets report changes through TextChanged, and g.Value is not updated
                // here; the handler only queues f.
                this.GadgetAction<TextBox>(control, g => 
                                        {
                                            var txt = (TextBox)g.Ctrl;
                                            txt.TextChanged += (s, e) => { LuaScriptManager.AddEvent(f); };
                                        });
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a Label gadget. A Label gadget is used to place static text or frames in a gui user interface.")]
        public override int CreateLabel(string text, int x, int y, int width, int height, int group)
        {
            // Labels take no style argument; otherwise the parent is resolved from group in the
            // same way as for the other create calls.
            return AddControl(new MyLabel(text, x, y, width, height, GetControl(group) as IGadget));
        }


        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a TextField gadget. A TextField is a single line text entry gadget.")]
        public override int CreateTextField(string text, int x, int y, int width, int height, int group)
        {
            // Same pattern as CreateLabel: the group handle is resolved to a parent wrapper and
            // the new gadget's hash is returned.
            return AddControl(new MyTextBox(text, x, y, width, height, GetControl(group) as IGadget));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a Slider gadget.")]
        public override int CreateSlider(int x, int y, int width, int height, int group)
        {
            // A slider is created with no text or style; its range and position are set afterwards
            // through SetSliderRange and SetSliderValue.
            return AddControl(new MySlider(x, y, width, height, GetControl(group) as IGadget));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Create a NumericUpDown gadget.")]
        public override int CreateNumericUpDown(int x, int y, int width, int height, int group)
        {
            // A NumericUpDown is created the same way as a slider, and its bounds come later from
            // SetNumericUpDownRange.
            return AddControl(new MyNumericUpDown(x, y, width, height, GetControl(group) as IGadget));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set the position of a Slider gadget.")]
        public override void SetSliderValue(int gadget, int value)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                var slider = g.Ctrl as TrackBar;
                // This requires a created handle, because BeginInvoke needs one. The value is
                // clamped to the current range on the UI thread; for example, 150 with a range of
                // 0..100 becomes 100.
                if(slider != null && slider.Created)
                {
                    g.Ctrl.BeginInvoke(new MethodInvoker(() => {g.Value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));}));
                }
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set the range of a Slider gadget.")]
        public override void SetSliderRange(int gadget, int minimum, int maximum)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                var slider = g.Ctrl as TrackBar;
                if(slider != null && slider.Created)
                {
                    // Unlike SetNumericUpDownRange, this makes no minimum < maximum check. Both
                    // bounds go to the TrackBar exactly as given, Minimum first, in one posted
                    // call.
                    slider.BeginInvoke(new MethodInvoker(() => 
                                    {
                                        slider.Minimum = minimum;
                                        slider.Maximum = maximum;
                                    }));
                }
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get the position of a Slider gadget.")]
        public override int SliderValue(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                var slider = g.Ctrl as TrackBar;
                if(slider != null && slider.Created)
                {
                    // The TrackBar is read directly on the calling thread rather than through
                    // BeginInvoke. An unknown, uncreated or non-slider gadget returns 0, the same
                    // as a real position of 0.
                    return slider.Value;
                }
            }
            return 0;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set the position of a NumericUpDown gadget.")]
        public override void SetNumericUpDownValue(int gadget, int value)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                var tb = g.Ctrl as NumericUpDown;
                if(tb != null && tb.Created)
                {
                    // The int is widened to decimal so it can be compared with the NumericUpDown
                    // bounds, then converted back. For example, value 7 with a range of 10..20
                    // stores 10.
                    tb.BeginInvoke(new MethodInvoker(() => {g.Value = Convert.ToInt32(Math.Max(tb.Minimum, Math.Min(tb.Maximum, (decimal)value)));}));
                }
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set the minimum and maximum value of a NumericUpDown gadget.")]
        public override void SetNumericUpDownRange(int gadget, int minimum, int maximum)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                // A range is applied only when minimum < maximum; equal or reversed bounds are
                // ignored.
                if(minimum < maximum)
                {
                    var ud = g.Ctrl as NumericUpDown;
                    if(ud != null && ud.Created)
                    {
                        // Both bounds are set in one posted call, Minimum before Maximum, so the
                        // UI thread never runs between the two assignments.
                        ud.BeginInvoke(new MethodInvoker(() => 
                                        {
                                            ud.Minimum = minimum;
                                            ud.Maximum = maximum;
                                        }));
                    }
                }
            }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get the current value of a NumericUpDown gadget.")]
        public override int NumericUpDownValue(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                // This reads the cached g.Value, not the control, so it returns the last value
                // stored there without a UI-thread call.
                return g.Value;
            }
            return 0;
        }

        /// <summary>
        /// The action is posted to the control's UI thread only if the gadget exists, has a created
        /// control of type T, and so on. The return value tells the caller whether anything was
        /// queued.
        /// </summary>
        bool GadgetAction<T>(int gadget, Action<IGadget> method) where T : Control
        {
            var g = GetControl(gadget) as IGadget;
            // All four conditions are checked on the calling thread. The is test uses Ctrl's
            // runtime type, so a subclass of T also matches.
            if(g != null && g.Ctrl != null && g.Ctrl.Created && g.Ctrl is T)
            {
                // BeginInvoke returns at once, so true means the action was queued, not that it
                // has run yet.
                g.Ctrl.BeginInvoke(new MethodInvoker(() => {method.Invoke(g);}));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This queues the action on the gadget's UI thread. Calls on unknown or not-yet-created
        /// gadgets are dropped silently.
        /// </summary>
        void GadgetAction(int gadget, Action<IGadget> method)
        {
            var g = GetControl(gadget) as IGadget;
            // The conditions are the same as in the generic overload but without a type check, so
            // any created control accepts the action.
            if(g != null && g.Ctrl != null && g.Ctrl.Created)
            {
                g.Ctrl.BeginInvoke(new MethodInvoker(() => {method.Invoke(g);}));
           }
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Remove a gadget and free its resources. ")]
        public override void FreeGadget(int gadget)
        {
            // The free runs asynchronously on the UI thread and does not remove the handle from
            // _controls.
            GadgetAction(gadget, g => g.Free());
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set a gadget's size and position (in pixels) relative to its parent's client-area. ")]
        public override void SetGadgetShape(int gadget, int x, int y, int width, int height)
        {
            // Location and Size are applied together in one posted call, with position first and
            // then dimensions.
            GadgetAction(gadget, 
                g => 
                {
                    g.Location = new Point(x, y);
                    g.Size = new Size(width, height);
                });
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Sets a gadget's text. For the Label, Button, and TextField gadgets, the content sof the gadget are replaced with the new text. 
                                For a Window gadget, SetGadgetText changes the title.")]
        public override void SetGadgetText(int gadget, string text)
        {
            GadgetAction(gadget, 
                g => 
                {
                    g.Text = text;
                });
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Gets a gadget's text.")]
        public override string GadgetText(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                // Text is read directly on the caller's thread, while SetGadgetText posts its
                // change to the UI thread, so text set just before this call may not be visible
                // here yet.
                return g.Text;
            }
            return string.Empty;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Request focus for a gadget.")]
        public override void ActivateGadget(int gadget)
        {
            // Focus is requested asynchronously, like the other setters. Nothing happens for a
            // gadget whose control has not been created yet.
            GadgetAction(gadget, g => g.Focus());
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Hide a gadget from view. See Also: ShowGadget and GadgetHidden.")]
        public override void HideGadget(int gadget)
        {
            // Visibility changes are posted, so GadgetVisible can still report the old state until
            // the UI thread has run this action.
            GadgetAction(gadget, g => g.Visible = false);
        }
        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Make a gadget visible.")]
        public override void ShowGadget(int gadget)
        {
            // This mirrors HideGadget, with the same asynchronous timing relative to
            // GadgetVisible.
            GadgetAction(gadget, g => g.Visible = true);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Enable a gadget, allowing user interaction.")]
        public override void EnableGadget(int gadget)
        {
            // Posted like the visibility setters, so GadgetEnabled may lag behind this call until
            // the UI thread processes it.
            GadgetAction(gadget, g => g.Enabled = true);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Disable a gadget, blocking user interaction.")]
        public override void DisableGadget(int gadget)
        {
            // This mirrors EnableGadget and has the same asynchronous timing.
            GadgetAction(gadget, g => g.Enabled = false);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Returns the horizontal position (in pixels) of a gadget relative to its parent.")]
        public override int GadgetX(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                // Position and size getters return 0 for unknown handles, so a gadget at the
                // origin cannot be told apart from a missing one by GadgetX or GadgetY alone.
                return g.Location.X;
            }
            return 0;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Returns the vertical position (in pixels) of a gadget relative to its parent.")]
        public override int GadgetY(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                return g.Location.Y;
            }
            return 0;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Returns The current width (in pixels) of a gadget.")]
        public override int GadgetWidth(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                // The width is read from the wrapper's Size on the caller's thread, without any
                // UI-thread call.
                return g.Size.Width;
            }
            return 0;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Returns The current height (in pixels) of a gadget.")]
        public override int GadgetHeight(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            if(g != null)
            {
                return g.Size.Height;
            }
            return 0;
        }

        [ScriptApiFunction]
        public override bool GadgetEnabled(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            // The short-circuit && stops a null gadget from being dereferenced, so an unknown
            // handle reports false.
            return g != null && g.Enabled;
        }

        [ScriptApiFunction]
        public override bool GadgetVisible(int gadget)
        {
            var g = GetControl(gadget) as IGadget;
            // Same pattern as GadgetEnabled: an unknown handle reports false rather than throwing.
            return g != null && g.Visible;
        }
    }
}
