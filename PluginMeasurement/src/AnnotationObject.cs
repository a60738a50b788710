using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace PluginMeasurement
{
    /// <summary>
    /// A text note anchored at one point; its label shows the text typed in after it was placed.
    /// </summary>
    public class AnnotationObject : VerexListObject
    {
        public AnnotationObject(PointF p) : base("Annotation", p)
        { }
        public AnnotationObject() : base("Annotation")
        { }

        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// True while the text box of InitTextBox is open.
        /// </summary>
        public bool IsEdit { get; private set; }

        /// <summary>
        /// Opens a text box on the view at the anchor; Enter, Escape or leaving the box takes the
        /// text. An annotation left empty is removed.
        /// </summary>
        public void InitTextBox(Control parent)
        {
            IsEdit = true;
            PointF p = Measurement.MousePointFromDataPoint(_vertices[0]);
            var box = new TextBox();
            box.Location = new Point((int)p.X, (int)p.Y);
            box.Width = 200;
            box.Font = Annotation.Font;
            box.Text = Text;
            bool done = false;
            Action commit = () =>
            {
                if (done) return;
                done = true;
                Text = box.Text;
                IsEdit = false;
                // The box goes after its own event has run.
                MethodInvoker remove = () => { parent.Controls.Remove(box); box.Dispose(); };
                if (parent.IsHandleCreated)
                {
                    parent.BeginInvoke(remove);
                }
                else
                {
                    remove();
                }
                if (string.IsNullOrEmpty(Text))
                {
                    Measurement.RemoveObject(this);
                }
                else
                {
                    OnPropertyChanged("ValueChanged");
                    Measurement.SaveToStack(this);
                }
            };
            box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    commit();
                }
            };
            box.LostFocus += (s, e) => commit();
            parent.Controls.Add(box);
            box.BringToFront();
            box.Focus();
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Text", Text);
            base.WriteXml(writer);
        }

        public override void ReadXml(XmlReader reader)
        {
            Text = reader.ReadElementString();
            base.ReadXml(reader);
        }

        public override string ToString()
        {
            return Text ?? string.Empty;
        }
    }
}
