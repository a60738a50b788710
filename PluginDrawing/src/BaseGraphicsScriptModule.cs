/*
 * Declares the drawing, input, measurement, external-value and coordinate functions that scripts
 * call. Each is public, virtual and marked [ScriptApiFunction], so BaseScriptModule's constructor
 * gathers it into Functions under its method name, and a derived module can override any body with
 * a live one. No setter here keeps its argument, and every getter returns a constant or its own
 * input.
 */
namespace PluginDrawing
{
    /// <summary>
    /// The drawing API with nothing to draw on: drawing calls do nothing, queries give neutral
    /// values (sizes as a 1024 x 1024 view, coordinates unchanged), so scripts can be compiled and
    /// tested without a live view.
    /// </summary>
    class BaseGraphicsScriptModule : BaseScriptModule
    {
        [ScriptApiFunction]
        public virtual void SetOverlayEnabled(bool enabled)
        {
        }

        /// <summary>
        /// The button number is ignored, and none of BaseScriptModule's static _MouseDown, _MouseX,
        /// _MouseY or _KeyStates fields are read here, so input always reads as idle: no button or
        /// key down, pointer at 0, 0.
        /// </summary>
        [ScriptApiFunction]
        public virtual bool MouseDown(int button)
        {
            return false;
        }

        [ScriptApiFunction]
        public virtual float MouseX()
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual float MouseY()
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual bool KeyDown(int key)
        {
            return false;
        }

        /// <summary>
        /// None of these drawing bodies call DebugRender, so outside OnRender they raise no error
        /// and do nothing.
        /// </summary>
        [ScriptApiFunction]
        public virtual void DrawRectangle(float x0, float y0, float w, float h)
        {
        }

        [ScriptApiFunction]
        public virtual void DrawFilledRectangle(float x0, float y0, float w, float h)
        {
        }

        [ScriptApiFunction]
        public virtual void DrawLine(float x0, float y0, float x1, float y1)
        {
        }

        [ScriptApiFunction]
        public virtual void DrawFilledCircle(float x0, float y0, float w, float h)
        {
        }

        [ScriptApiFunction]
        public virtual void DrawCircle(float x, float y, float w, float h)
        {
        }

        [ScriptApiFunction]
        public virtual void DrawText(string txt, float x, float y)
        {
        }

        /// <summary>
        /// Arguments are neither range-checked nor kept, so no query afterwards shows any effect of
        /// colour, alpha, scale, rotation, line width or font.
        /// </summary>
        [ScriptApiFunction]
        public virtual void SetColor(int red, int green, int blue)
        {
        }

        [ScriptApiFunction]
        public virtual void SetAlpha(float alpha)
        {
        }

        [ScriptApiFunction]
        public virtual void SetScale(float scale_x, float scale_y)
        {
        }

        [ScriptApiFunction]
        public virtual void SetRotation(float rotation)
        {
        }

        [ScriptApiFunction]
        public virtual void SetLineWidth(float width)
        {
        }

        [ScriptApiFunction]
        public virtual void SetFont(string name, float size)
        {
        }

        /// <summary>
        /// Text measures 0 by 0, so a label laid out at x + TextWidth(t) lands at x.
        /// </summary>
        [ScriptApiFunction]
        public virtual float TextWidth(string text)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual float TextHeight(string text)
        {
            return 0;
        }

        /// <summary>
        /// All four sizes are 1024, so a script centring on GraphicsWidth() / 2 gets 512, and one
        /// scaling data to the view gets a factor of 1.
        /// </summary>
        [ScriptApiFunction]
        public virtual int GraphicsWidth()
        {
            return 1024;
        }

        [ScriptApiFunction]
        public virtual int GraphicsHeight()
        {
            return 1024;
        }

        [ScriptApiFunction]
        public virtual int DataWidth()
        {
            return 1024;
        }

        [ScriptApiFunction]
        public virtual int DataHeight()
        {
            return 1024;
        }

        /// <summary>
        /// Any name, known or not, gives an empty string, 0 or false.
        /// </summary>
        [ScriptApiFunction]
        public virtual string GetExternalValueString(string name)
        {
            return string.Empty;
        }

        [ScriptApiFunction]
        public virtual float GetExternalValueNumber(string name)
        {
            return 0;
        }

        [ScriptApiFunction]
        public virtual bool GetExternalValueBoolean(string name)
        {
            return false;
        }

        /// <summary>
        /// Both directions return the input: RelativeFromAbsoluteX(300) and
        /// AbsoluteToRelativeX(300) are both 300.
        /// </summary>
        [ScriptApiFunction]
        public virtual float RelativeFromAbsoluteX(float value)
        {
            return value;
        }

        [ScriptApiFunction]
        public virtual float RelativeFromAbsoluteY(float value)
        {
            return value;
        }

        [ScriptApiFunction]
        public virtual float AbsoluteToRelativeX(float value)
        {
            return value;
        }

        [ScriptApiFunction]
        public virtual float AbsoluteToRelativeY(float value)
        {
            return value;
        }

        [ScriptApiFunction]
        public virtual void EnabledRelativeCoordinates()
        {
        }

        /// <summary>
        /// Stays false even after EnabledRelativeCoordinates, which stores nothing.
        /// </summary>
        [ScriptApiFunction]
        public virtual bool IsRelativeEnabled()
        {
            return false;
        }

        [ScriptApiFunction]
        public virtual void DisableRelativeCoordinates()
        {
        }
    }
}
