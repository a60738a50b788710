using System;
using System.Drawing;
using System.ComponentModel;
using GraphicsGui;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Rendering;

namespace PluginMeasurement
{
	/// <summary>
	/// Base class for measurement objects
	/// </summary>
	public abstract class BaseMeasurementObject : IMeasurementObject, INotifyPropertyChanged, IXmlSerializable
	{
		/// <summary>
		/// Begin id number
		/// </summary>
		static private int _idCnt;

		/// <summary>
		/// The name of the object
		/// </summary>
		private String _name;

		/// <summary>
		/// A panel for all annotations. This panel controls the visibility of the annotations and must
		/// be added to the top level panel in the viewer.
		/// </summary>
		protected static MyPanel _annotationPanel;
		
		/// <summary>
		/// Update all locations if move all or rotate was invoked
		/// </summary>
		protected const int MOVE_ALL = 999;

		/// <summary>
		/// True if dispose was invoked
		/// </summary>
		private bool disposed = false;

		public abstract void DrawEdges( Rendering.IRenderer renderer );
		
	    /// <summary>
		/// Get the next id number
		/// </summary>
		private static int GetID()
		{
			// Ids start at 0 and are never reused. The increment is not atomic, so objects created
			// on several threads at once may get the same id.
			return _idCnt++;
		}

		public abstract void UpdateAnnotationLocation( );
		
		/// <summary>
		/// The unique id of the object
		/// </summary>
		public int ID { get; private set; }

		/// <summary>
		/// The name
		/// </summary>
		public String Name 
		{ 
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				// Raised with the name "ValueChanged" and not "Name". Listeners key on this single
				// name for every change.
				OnPropertyChanged( "ValueChanged" );
			}
		}

		/// <summary>
		/// True is non destructive.
		/// </summary>
		public bool NonDestructive { get; set; }

		public PointF Offset { get; set; }

		public System.Drawing.Color AnnotationBorder { get; set; }

		/// <summary>
		/// The graphical annotation of the measurement object
		/// </summary>
		public MyGadget Annotation { get; protected set; }
		
		/// <summary>
		/// The annotation location in data coordinates
		/// </summary>
		public System.Drawing.Point AnnotationDataPoint { get; private set; }
		
		/// <summary>
		/// The line width of the measurement object
		/// </summary>
		public float LineWidth { get; set; }

		/// <summary>
		/// The line color of the measurement object
		/// </summary>
		public Color LineColor { get; set; }

		/// <summary>
		/// The color of a gripping edge (normal state)
		/// </summary>
		public Color EdgeColor { get; set; }

		/// <summary>
		/// The color of a gripping edge if the mouse is over
		/// </summary>
		public Color EdgeOverColor { get; set; }

		/// <summary>
		/// The size of a gripping edge
		/// </summary>
		public float EdgeSize { get; set; }

		/// <summary>
		/// Occurs when a property has changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected System.Drawing.Point _relativeAnnotationLocation = System.Drawing.Point.Empty;

		public BaseMeasurementObject( string name )
		{
			Create( name );
			// The parameterless constructor does not raise this, so handlers learn of named
			// construction only; no handler can be attached yet anyway.
			OnPropertyChanged( "ValueChanged" );
		}
		
		/// <summary>
		/// Set default color, size, width and the like.
		/// </summary>
		public BaseMeasurementObject( )
		{
			Create( String.Empty );
		}

		/// <summary>
		/// Create a measurement object with a name
		/// </summary>
		private void Create( string name )
		{
			ID = GetID();
			Name = name;
			ResetColor();
			// CreateAnnotation is virtual and runs from the base constructor, so an override runs
			// before the derived constructor body and must not rely on derived fields.
			CreateAnnotation();
		}

		/// <summary>
		/// Reset the color to the current settings.
		/// </summary>
		public void ResetColor( )
		{
			LineColor = Measurement.Appearance.LineColor;
			EdgeColor = Measurement.Appearance.EdgeColor;
			EdgeOverColor = Measurement.Appearance.EdgeOverColor;
			EdgeSize = Measurement.Appearance.EdgeSize;
			LineWidth = Measurement.Appearance.LineWidth;
		}
		
		/// <summary>
		/// A panel for annotation holding 
		/// </summary>
		protected static MyPanel AnnotationPanel 
		{
			get 
			{
				if( _annotationPanel == null ) 
				{
					_annotationPanel = new MyPanel();
					_annotationPanel.Location = new Point( 0, 0 );
					// The shared panel is created lazily at a fixed 2500×2500, so labels beyond
					// that area are clipped. It is static, so all measurement objects share one
					// layer.
					_annotationPanel.Size = new Size( 2500, 2500 );
					_annotationPanel.Name = "MeasurementLayer";
					_annotationPanel.Layer = 1000;
				}
				
				return _annotationPanel;
			}
		}
		
		protected virtual void CreateAnnotation()
		{
			MyLabel label = new MyLabel( ToString() );
			label.Padding = new Padding( 5 );
			label.Font = Measurement.Appearance.AnnotationFont;
			label.BackColor = Measurement.Appearance.AnnotationBackColor;
			label.Color = Measurement.Appearance.AnnotationTextColor;
			label.BorderEnabled = Measurement.Appearance.AnnotationBorderEnabled;
			AnnotationBorder = Measurement.Appearance.AnnotationBorderColor;
			label.BorderColor = Measurement.Appearance.AnnotationBorderColor;
			label.AutoSize = true;
			label.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			label.Alpha = 1;
			label.Dragable = true;
			label.DataSource = this;
			label.Parent = AnnotationPanel;
			label.Visible = false;
			// The label raises events back into this object, so it keeps it alive; Dispose
			// releases the label.
			label.MouseDoubleClick += delegate(object s, MouseEventArgs e) { OnAnnotationDoubleClick(); };
			label.Move += delegate(object s, EventArgs e ) { FixAnnotationLocation(); };
			label.Moved += new System.EventHandler(this.Annotation_LocationChanged);
			label.MouseUp += new MouseEventHandler(label_MouseUp);
			
			Annotation = label;
		}
		
		public event EventHandler AnnotationDoubleClick;
		
		protected void OnAnnotationDoubleClick()
		{
			if( AnnotationDoubleClick != null )
				AnnotationDoubleClick( Annotation, EventArgs.Empty );
		}
		
		/// <summary>
		/// Fixes the location in win coordinates
		/// </summary>
		protected virtual void Annotation_LocationChanged(object sender, EventArgs e)
		{
			FixAnnotationLocation();
		}
				
		public virtual void ReadXml( XmlReader reader )
		{
			throw new NotImplementedException();
		}
		
		public virtual void WriteXml(XmlWriter writer)
		{
			throw new NotImplementedException();
		}
		
		public virtual XmlSchema GetSchema()
		{
			throw new NotImplementedException();
		}
		
		public virtual void RenderEdge( Rendering.IRenderer renderer, PointF p )
		{
			renderer.DrawOval( p.X - 5, p.Y - 5, 10, 10 );
		}
		
		public virtual void StoreRelativeLocation( Size s )
		{
			throw new NotImplementedException();
		}
		
		public virtual void RestoreFromRelativeLocation( Size s )
		{
			throw new NotImplementedException();
		}
		
		public virtual void RotateRight( )
		{
			throw new NotImplementedException();
		}
		
		public virtual void RotateLeft( )
		{
			throw new NotImplementedException();
		}
		
		public virtual void FlipVertical( )
		{
			throw new NotImplementedException();
		}

		public virtual void FlipHorizontal( )
		{
			throw new NotImplementedException();
		}

		public virtual bool checkMouseOver( float x, float y, bool linePick )
		{
			throw new NotImplementedException();
		}

		public virtual void Update( PointF p, System.Drawing.Point pickOffset )
		{
			OnPropertyChanged( "ValueChanged" );
		}

		public virtual void Move( float dx, float dy )
		{
			OnPropertyChanged( "ValueChanged" );
		}

		public virtual void RenderOverlay( Rendering.IRenderer renderer )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Notify the PropertyChanged event
		/// </summary>
		protected void OnPropertyChanged( PropertyChangedEventArgs e )
		{
			if( PropertyChanged != null )
				PropertyChanged( this, e );
		}

		/// <summary>
		/// Notify the PropertyChanged event
		/// </summary>
		protected void OnPropertyChanged( string propertyName )
		{
			OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
		}

		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( disposed )
				return;

			if( disposing )
			{
				if( Annotation != null )
				{
					Annotation.Dispose();
					Annotation = null;
				}
			}

			disposed = true;
		}

		/// <summary>
		/// Get the current line color
		/// </summary>
		protected Color CurrentLineColor
		{
			get
			{
				// Selected objects always draw red, whatever LineColor says.
				if( Measurement.SelectedObjects.Contains( this ) )
					return Color.Red;

				return LineColor;
			}
		}
		
		private volatile bool locationChanged;
		
		public virtual void FixAnnotationLocation()
		{
			// Records the unclamped position in data coordinates before the label is pushed back
			// inside the view, so AnnotationDataPoint keeps the point the label was dragged to,
			// even if it lies partly outside the visible area.
			AnnotationDataPoint = Measurement.DataPointFromWindowPoint( new PointF( Annotation.Location.X, Annotation.Location.Y ) ).Round();
			
			// Fix inside view
			Rectangle view = Measurement.ViewRectangle();
			Point location = new Point( Annotation.Location.X, Annotation.Location.Y );
			
			// Left and top take priority over right and bottom: a label wider or taller than the
			// view is pinned to the left or top edge instead of the far edge.
			if( location.X < view.Left )
				location.X = view.Left;
			else if( location.X + Annotation.ClientRectangle.Width > view.Right )
				location.X = view.Right - Annotation.ClientRectangle.Width;

			if( location.Y < view.Top )
				location.Y = view.Top;
			else if( location.Y + Annotation.ClientRectangle.Height > view.Bottom )
				location.Y = view.Bottom - Annotation.ClientRectangle.Height;
			
			// Setting Location can raise the label's Move event again, which calls this method
			// again; the second pass finds the location already inside the view, so nothing
			// changes.
			Annotation.Location = location;
			
			// Only marks that a move happened; the undo entry is written once on mouse up, not on
			// every Move event during a drag.
			locationChanged = true;
		}

		private void label_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the flag before saving means a click without a drag after a completed move
			// adds no second undo entry.
			if( locationChanged )
			{
				locationChanged = false;
				Measurement.SaveToStack( null );
			}
		}
		
		/// <summary>
		/// Clamps a data point by converting it to window coordinates, clamping there and
		/// converting back, so the result lies inside the visible view in data coordinates.
		/// </summary>
		protected PointF FixLocation( PointF location )
		{
			Rectangle view = Measurement.ViewRectangle();
			PointF win = Measurement.MousePointFromDataPoint( new PointF( location.X, location.Y ) );
			
			// The right edge allows one pixel past view.Right and is set to view.Right, while the
			// bottom is set to view.Bottom - 1; the two edges are not clamped the same way.
			if( win.X < view.Left )
				win.X = view.Left;
			else if( win.X - 1 > view.Right )
				win.X = view.Right;

			if( win.Y < view.Top )
				win.Y = view.Top;
			else if( win.Y  - 1 > view.Bottom )
				win.Y = view.Bottom - 1;
			
			return Measurement.DataPointFromWindowPoint( new PointF( win.X, win.Y ) );
		}

		/// <summary>
		/// Tests whether segments a-b and c-d cross. r is the position along a-b and s the position
		/// along c-d, both as fractions. Example: a=(0,0), b=(2,0), c=(1,-1), d=(1,1) gives
		/// denominator 4, r = 0.5, s = 0.5, so true.
		/// </summary>
		public static bool linesIntersect( PointF a, PointF b, PointF c, PointF d )
		{
			// From Hollasch, theformula is
			//            (Ay-Cy)(Dx-Cx)-(Ax-Cx)(Dy-Cy)
			//        r = -----------------------------  (eqn 1)
			//            (Bx-Ax)(Dy-Cy)-(By-Ay)(Dx-Cx)
			// s = (Ay-Cy)(Bx-Ax)-(Ax-Cx)(By-Ay)
			// -----------------------------  (eqn 2)
			// (Bx-Ax)(Dy-Cy)-(By-Ay)(Dx-Cx)
			float denominator = ( b.X - a.X ) * ( d.Y - c.Y ) - ( b.Y - a.Y ) * ( d.X - c.X );
			float numerator = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
			float numerator2 = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);

			// Detect parallel or coincident lines
			if( denominator == 0f )
				return false;

			float r = numerator / denominator;
			float sNumer = numerator2;
			float s = sNumer / denominator;

			// The segments intersect only if r and s are between 0 and 1
			return ( r > 0f && r < 1f ) && ( s > 0f && s < 1f );
		}
		
		public static bool linesIntersect( PointF a, PointF b, PointF c, PointF d, ref PointF p )
		{
			// From Hollasch, theformula is
			//            (Ay-Cy)(Dx-Cx)-(Ax-Cx)(Dy-Cy)
			//        r = -----------------------------  (eqn 1)
			//            (Bx-Ax)(Dy-Cy)-(By-Ay)(Dx-Cx)
			// s = (Ay-Cy)(Bx-Ax)-(Ax-Cx)(By-Ay)
			// -----------------------------  (eqn 2)
			// (Bx-Ax)(Dy-Cy)-(By-Ay)(Dx-Cx)
			float denominator = ( b.X - a.X ) * ( d.Y - c.Y ) - ( b.Y - a.Y ) * ( d.X - c.X );
			float numerator = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
			float numerator2 = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);

			// Detect parallel or coincident lines
			if( denominator == 0f )
				return false;

			float r = numerator / denominator;
			float sNumer = numerator2;
			float s = sNumer / denominator;

			// p is written before the range test, so it holds the crossing point of the infinite
			// lines even when the result is false. It is left unchanged only for parallel lines.
			p.X = a.X + r * ( b.X - a.X );
			p.Y = a.Y + r * ( b.Y - a.Y );

			// The segments intersect only if r and s are between 0 and 1
			return ( r > 0f && r < 1f ) && ( s > 0f && s < 1f );
		}

		/// <summary>
		/// A hit test: true if segment p-p1 crosses a 20-unit horizontal or vertical cross centred
		/// on (x, y). Because the bounds are exclusive, a segment ending exactly on the cross's
		/// arms may not register.
		/// </summary>
		public static bool PointOnLine( PointF p, PointF p1, float x, float y )
		{
            return 
                linesIntersect( p, p1, new PointF( x - 10, y ), new PointF( x + 10, y ) ) ||
                linesIntersect( p, p1, new PointF( x, y + 10 ), new PointF( x, y - 10 ) );
		}
		
		/// <summary>
		/// Expects "x/y", e.g. "12/34" becomes (12, 34). Missing '/' throws
		/// IndexOutOfRangeException, and non-numeric text throws FormatException.
		/// </summary>
		protected static System.Drawing.Point PointFromString( String str )
		{
			String [] split = str.Split( new [] { '/' } );
            return new System.Drawing.Point( Convert.ToInt32( split[0] ), Convert.ToInt32( split[1] ) );
		}

		protected static System.Drawing.PointF PointFFromString( String str )
		{
			String [] split = str.Split( new [] { '/' } );
            // Convert.ToSingle uses the current culture, so the decimal separator inside each part
            // depends on the locale.
            return new System.Drawing.PointF( Convert.ToSingle( split[ 0 ] ), Convert.ToSingle( split[ 1 ] ) );
		}
		
		/// <summary>
		/// Maps a point for a 90° rotation to the right, e.g. with DataSize.Width 100, (10, 20)
		/// becomes (80, 10). It uses the size before rotation, so it must be applied before
		/// DataSize is swapped, if it is swapped at all.
		/// </summary>
		protected static PointF RotateRight( PointF p )
		{
			return new PointF( Measurement.DataSize.Width - p.Y, p.X ); 
		}
		
		/// <summary>
		/// With DataSize.Height 50, (10, 20) becomes (20, 40).
		/// </summary>
		protected static PointF RotateLeft( PointF p )
		{
			return new PointF( p.Y, Measurement.DataSize.Height - p.X ); 
		}
		
		protected static PointF FlipVertical( PointF p )
		{
			return new PointF( p.X, Measurement.DataSize.Height - p.Y ); 
		}
		
		protected static PointF FlipHorizontal( PointF p )
		{
			return new PointF( Measurement.DataSize.Width - p.X, p.Y ); 
		}
	}
}
