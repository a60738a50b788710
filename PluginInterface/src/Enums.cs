namespace PluginInterface
{
    /// <summary>
    /// Where a menu button shows its image.
    /// </summary>
    public enum ImagePosition
    {
        Top,
        Bottom,
        Left,
        Right,
    }

    /// <summary>
    /// The measurement tools.
    /// </summary>
    public enum ToolType
    {
        Select,
        Line,
        Multiline,
        Polygon,
        Circle,
        Angle,
        Hardness,
        Arrow,
        Annotation,
        Eraser,
        ToolEraser = Eraser,
        CalibTool,
    }
}
