namespace Rendering {
	using System;
	using System.Collections.Generic;
	using PointF = System.Drawing.PointF;

	public static class RendererExtensions {
		public static void DrawPolygon(this IRenderer renderer, List<PointF> points) {
			renderer.DrawPolygon(points.ToArray());
		}

		/// <summary>
		/// Draws the circle whose diameter runs from p1 to p2.
		/// </summary>
		public static void DrawCircle(this IRenderer renderer, PointF p1, PointF p2) {
			float dx = p2.X - p1.X, dy = p2.Y - p1.Y;
			float d = (float)Math.Sqrt(dx * dx + dy * dy);
			renderer.DrawOval((p1.X + p2.X - d) / 2, (p1.Y + p2.Y - d) / 2, d, d);
		}
	}
}
