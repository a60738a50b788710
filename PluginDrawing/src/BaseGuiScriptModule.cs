/*
 * Defines a fallback set of script-facing GUI calls for windows, buttons, labels, text fields,
 * sliders and numeric up-down controls. Every method here does nothing and returns a neutral
 * value: 0 for handles and numbers, false for flags, and an empty string for text. All the calls
 * are virtual, so a subclass must override them to create or change real controls. The only
 * working step is UpdateScript, which puts window-style constants in front of the script text
 * before it is used.
 */
using System.Windows.Forms;
using NLua;

namespace PluginDrawing
{
    class BaseGuiScriptModule : BaseScriptModule
    {
        public override string UpdateScript(string script)
        {
            // These lines are Lua global assignments, so the script can combine style flags by
            // name. WINDOW_DEFAULT is 26, which is RESIZABLE 2 + MAXIMIZE 8 + MINIMIZE 16, without
            // TOOL 4.
            string header = "WINDOW_RESIZABLE=2\n" +
                            "WINDOW_TOOL=4\n" +
                            "WINDOW_MAXIMIZE=8\n" +
                            "WINDOW_MINIMIZE=16\n" +
                            "WINDOW_DEFAULT=26\n";

            // The header goes before the script, so the constants are already defined when the
            // script's first line runs, and a script can still reassign them.
            return header + script;
        }

        public override void OnLoad()
        {
        }

        public override void OnClose()
        {
        }

        /// <summary>
        /// The LuaFunction callback is ignored here, so no close handler is stored unless a
        /// subclass overrides this method.
        /// </summary>
        [ScriptApiFunction]
        public virtual void AddCloseEvent(int control, LuaFunction f)
        {
        }

        [ScriptApiFunction]
        public virtual int CreateWindow(string text, int x, int y, int width, int height, int group, int style)
        {
            // Returns 0 as the window handle, so a script that passes this handle to other gadget
            // calls gets the no-op defaults below.
            return 0;
        }

        [ScriptApiFunction]
        public virtual int AddMenuButton(string tab, string group, string name)
        {
            // Each creation call in this class returns handle 0, so two created controls cannot be
            // told apart until a subclass gives out real handles.
            return 0;
        }

        [ScriptApiFunction]
        public virtual int CreateButton(string text, int x, int y, int width, int height, int group, int style)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int CreateLabel(string text, int x, int y, int width, int height, int group)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int CreateTextField(string text, int x, int y, int width, int height, int group)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int CreateSlider(int x, int y, int width, int height, int group)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual void SetSliderValue(int gadget, int value)
        {
        }

        [ScriptApiFunction]
        public virtual void SetSliderRange(int gadget, int minimum, int maximum)
        {
        }

        [ScriptApiFunction]
        public virtual int SliderValue(int gadget)
        {
            // Returns 0 whatever was passed to SetSliderValue, because this class keeps no slider
            // state.
            return 0;
        }

        [ScriptApiFunction]
        public virtual int CreateNumericUpDown(int x, int y, int width, int height, int group)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual void SetNumericUpDownValue(int gadget, int value)
        {
        }

        [ScriptApiFunction]
        public virtual void SetNumericUpDownRange(int gadget, int minimum, int maximum)
        {
        }

        [ScriptApiFunction]
        public virtual int NumericUpDownValue(int gadget)
        {
            // As with SliderValue, no value is stored, so a set followed by a read still gives 0.
            return 0;
        }

        [ScriptApiFunction]
        public virtual void AddClickEvent(int control, LuaFunction f)
        {
        } 

        [ScriptApiFunction]
        public virtual void AddValueChanged(int control, LuaFunction f)
        {
        }

        [ScriptApiFunction]
        public virtual void FreeGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual void SetGadgetShape(int gadget, int x, int y, int width, int height)
        {
        }

        [ScriptApiFunction]
        public virtual void SetGadgetText(int gadget, string text)
        {
        }

        [ScriptApiFunction]
        public virtual string GadgetText(int gadget)
        {
            // Returns an empty string, not null, so script code that joins or measures the result
            // still works.
            return string.Empty;
        }

        [ScriptApiFunction]
        public virtual void ActivateGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual void HideGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual void ShowGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual void EnableGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual void DisableGadget(int gadget)
        {
        }

        [ScriptApiFunction]
        public virtual int GadgetX(int gadget)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int GadgetY(int gadget)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int GadgetWidth(int gadget)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual int GadgetHeight(int gadget)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual bool GadgetEnabled(int gadget)
        {
            // Reports false for enabled and visible state even after EnableGadget or ShowGadget,
            // since those calls do nothing here.
            return false;
        }

        [ScriptApiFunction]
        public virtual bool GadgetVisible(int gadget)
        {
            return false;
        }
   }
}
