using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("007_PluginDrawing.Tests")]
