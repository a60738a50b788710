using System;
using System.Drawing;
using System.IO;
using System.Linq;
using PluginDrawing;
using Xunit;

/// <summary>
/// The plugin as the host loads it, with its scripts in ProgramPath/Drawing. PluginPath and the
/// script list are static, so the tests share one folder and run one after another.
/// </summary>
public class ScriptTests
{
    static readonly TestHost Host = new TestHost { ProgramPath = Path.Combine(Path.GetTempPath(), "PluginDrawingTests", Guid.NewGuid().ToString("N")) };

    static ScriptItem NewScript(string name, string source, bool enabled)
    {
        var item = LuaScriptManager.CreateScript(name);
        item.Source = source;
        File.WriteAllText(Path.Combine(global::PluginDrawing.PluginDrawing.PluginPath, name), source);
        item.Enabled = enabled;
        LuaScriptManager.Update(item);
        return item;
    }

    [Fact]
    public void ScriptDrawsRectangleOntoSnapshot()
    {
        var plugin = new global::PluginDrawing.PluginDrawing(Host);
        plugin.OnLoad();
        NewScript("rect.lua", "function OnRender()\n SetColor(255, 0, 0)\n DrawRectangle(10, 10, 20, 20)\nend", true);

        using (var bmp = new Bitmap(64, 64))
        {
            plugin.RenderOverlay(bmp);
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 20).ToArgb());
            Assert.Equal(0, bmp.GetPixel(20, 20).ToArgb());
        }
        Assert.Equal(string.Empty, LuaScriptManager.RuntimeError);
        plugin.OnClose();
    }

    [Fact]
    public void ScriptListKeepsOrderAndEnabledState()
    {
        var plugin = new global::PluginDrawing.PluginDrawing(Host);
        plugin.OnLoad();
        NewScript("a.lua", "", true);
        NewScript("b.lua", "", false);
        var c = NewScript("c.lua", "", true);
        LuaScriptManager.MoveUp(c);
        plugin.OnClose();

        new global::PluginDrawing.PluginDrawing(Host).OnLoad();
        var loaded = LuaScriptManager.Items.Where(i => i.FileName.Length == 5).Select(i => i.FileName + ":" + i.Enabled);
        Assert.Equal(new[] { "a.lua:True", "c.lua:True", "b.lua:False" }, loaded);
    }

    [Fact]
    public void ScriptWithSyntaxErrorIsDisabledWithItsMessage()
    {
        var plugin = new global::PluginDrawing.PluginDrawing(Host);
        var item = NewScript("bad.lua", "function OnRender(\n DrawLine(0, 0, 1, 1)\nend", true);
        Assert.False(item.Enabled);
        Assert.Contains("bad.lua", item.Error);
    }
}
