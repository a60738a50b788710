using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PluginMeasurement;
using UnitsNet.Units;
using Xunit;

namespace PluginMeasurement.Tests
{
    public class MeasurementTests
    {
        /// <summary>
        /// A view showing the data unzoomed at the window's top left.
        /// </summary>
        private class View : IViewTransform
        {
            public PointF DataPointFromWindowPoint(PointF p) { return p; }
            public PointF RenderPointFromDataPoint(PointF p) { return p; }
            public PointF MousePointFromDataPoint(PointF p) { return p; }
            public Rectangle ViewRectangle() { return new Rectangle(Point.Empty, DataSize); }
            public Size DataSize { get { return new Size(640, 480); } }
        }

        public MeasurementTests()
        {
            Measurement.ClearAll();
            Measurement.Init(new View(), 300);
            var config = Measurement.Config.SelectedConfiguration;
            config.SelectedZoomFactor = config.ZoomValues[0];
            config.Unit = LengthUnit.Millimeter;
            config.DotsPerUnit = 10f;
        }

        private static List<PointF> Points(params float[] xy)
        {
            return Enumerable.Range(0, xy.Length / 2).Select(i => new PointF(xy[2 * i], xy[2 * i + 1])).ToList();
        }

        [Fact]
        public void LineLengthIsInCalibratedUnits()
        {
            // Calibrated as the plugin does it: a 200 pixel reference line entered as 4 mm.
            var calib = Measurement.CreateCalibObject(new PointF(100, 100), new PointF(300, 100));
            Measurement.Config.SelectedConfiguration.DotsPerUnit = calib.Length / 4f;
            Measurement.RemoveObject(calib);

            var line = (ILengthMeasurand)new LineTool().CreateObject(Points(0, 0, 30, 40));
            Assert.Equal(1f, line.Length);
            Assert.Equal("Length: 1 mm", line.ToString());
        }

        [Fact]
        public void ZoomFactorScalesTheCalibration()
        {
            var config = Measurement.Config.SelectedConfiguration;
            config.ZoomValues.Add(new Configuration.ConfigValues() { Name = "2x", Factor = 2f });
            var line = (ILengthMeasurand)new LineTool().CreateObject(Points(0, 0, 0, 100));
            config.SelectedZoomFactor = config.ZoomValues[1];
            Assert.Equal(20f, config.DotsPerUnit);
            Assert.Equal(5f, line.Length);
        }

        [Fact]
        public void PolygonAreaIsInCalibratedUnits()
        {
            var polygon = new PolygonTool().CreateObject(Points(10, 10, 30, 10, 30, 30, 10, 30));
            Assert.Equal(4f, ((IAreaMeasurand)polygon).Area);
            Assert.Equal(8f, ((IPerimeterMeasurand)polygon).Perimeter);
        }

        [Fact]
        public void UndoAndRedoAnAddedObject()
        {
            Assert.False(Measurement.UndoEnabled);
            new LineTool().CreateObject(Points(0, 0, 50, 0));
            Assert.True(Measurement.UndoEnabled);

            Measurement.Undo();
            Assert.Empty(Measurement.Objects);
            Assert.True(Measurement.RedoEnabled);

            Measurement.Redo();
            var line = Assert.IsType<LineObject>(Assert.Single(Measurement.Objects));
            Assert.Equal(5f, line.Length);
            Assert.False(Measurement.RedoEnabled);
        }

        [Fact]
        public void ObjectsAreSavedAndLoadedBack()
        {
            new LineTool().CreateObject(Points(0, 0, 50, 0));
            new PolygonTool().CreateObject(Points(10, 10, 30, 10, 30, 30));
            new AngleTool().CreateObject(Points(100, 0, 0, 0, 0, 100));
            string file = Path.GetTempFileName();
            try
            {
                Measurement.SaveObjects(file);
                Measurement.ClearAll();
                Measurement.LoadObjects(file);
            }
            finally
            {
                File.Delete(file);
            }
            var objs = Measurement.Objects;
            Assert.Equal(new[] { "LineObject", "PolygonObject", "AngularObject" }, objs.Select(o => o.GetType().Name));
            Assert.Equal(5f, ((LineObject)objs[0]).Length);
            Assert.Equal(2f, ((PolygonObject)objs[1]).Area);
            Assert.Equal(90f, ((AngularObject)objs[2]).Angle);
        }

        [Fact]
        public void ConfigurationIsSavedAndLoadedBack()
        {
            string file = Path.GetTempFileName();
            try
            {
                Measurement.SaveConfiguration(file);
                Measurement.Config.SelectedConfiguration.DotsPerUnit = 1f;
                Measurement.LoadConfiguration(file);
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal(LengthUnit.Millimeter, Measurement.Config.SelectedConfiguration.Unit);
            Assert.Equal(10f, Measurement.Dpi);
        }

        [Fact]
        public void CsvTableHoldsTheObjectsValues()
        {
            new LineTool().CreateObject(Points(0, 0, 50, 0));
            new CircleTool().CreateObject(Points(0, 0, 20, 0));
            using (var view = new DataView())
            {
                view.UpdateData();
                var grid = view.DataGrid;
                var headers = grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Select(c => c.HeaderText).ToList();
                Assert.Equal("Length [mm]", headers[2]);
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("Line", grid.Rows[0].Cells[1].Value);
                Assert.Equal(5f, grid.Rows[0].Cells[2].Value);
                Assert.Null(grid.Rows[0].Cells[4].Value);
                Assert.Equal("Circle", grid.Rows[1].Cells[1].Value);
                Assert.Equal(2f, grid.Rows[1].Cells[headers.IndexOf("Diameter [mm]")].Value);
            }
        }
    }
}
