namespace GraphicsGui
{
    /// <summary>
    /// A container of gadgets. Each panel adds itself to MyGui, which draws panels by Layer.
    /// </summary>
    public class MyPanel : MyGadget
    {
        public MyPanel()
            : base(string.Empty)
        {
            MyGui.AddGadget(this);
        }

        public int Layer { get; set; }
    }
}
