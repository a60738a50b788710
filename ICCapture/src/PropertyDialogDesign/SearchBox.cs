/*
 * Shows a search field as a panel wrapping a borderless text box, which displays a gray "Search"
 * placeholder while it is empty and unfocused. Focus clears the placeholder, and losing focus with
 * no text restores it; waterMarkActive tracks which state applies. The panel's own TextChanged
 * event relays the inner box's changes. Three small argument classes carry data for property, load
 * and search events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PropertyDialogDesign
{
    public class SearchBox : System.Windows.Forms.Panel
    {
        private TextBox textBox1 = new TextBox();
        private bool waterMarkActive = true;
        /// <summary>
        /// Hides Control.TextChanged. It is raised with the inner text box as sender, and it also
        /// fires when focus swaps the placeholder for an empty string and back again.
        /// </summary>
        public event EventHandler TextChanged;
        public SearchBox()
        {



            this.Size = new Size(120, 20);



            textBox1.Parent = this;
            
            textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // The inner box is two pixels larger than the panel and offset by -1, so it overhangs
            // each edge by one pixel.
            textBox1.Location = new System.Drawing.Point(-1, -1);
            textBox1.Name = "textBox1";
            textBox1.Size = new System.Drawing.Size(122, 22);
            textBox1.TabIndex = 11;
            textBox1.AutoSize = true;

            textBox1.Text = "Search";

            textBox1.TextChanged += new EventHandler(textBox1_TextChanged);
            textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;

            waterMarkActive = true;
            textBox1.ForeColor = Color.Gray;
            textBox1.Text = "Search";

                

            // Event handler for when the control gets focus
            textBox1.GotFocus += (source, e) =>
            {
                if (waterMarkActive)
                {
                    waterMarkActive = false;
                    textBox1.Text = "";
                    textBox1.ForeColor = Color.Black;
                }
            };

            // Event handler for when the control loses focus
            textBox1.LostFocus += (source, e) =>
            {
                if (!waterMarkActive && string.IsNullOrEmpty(textBox1.Text))
                {
                    waterMarkActive = true;
                    textBox1.Text = "Search";
                    textBox1.ForeColor = Color.Gray;
                }

            };



        }


        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if(TextChanged != null)
            {
                TextChanged(sender, e);
            }
          
        }

        /// <summary>
        /// While the placeholder shows, Text returns "Search". Setting Text leaves waterMarkActive
        /// and the gray color alone, so a value set while the placeholder shows is still cleared on
        /// the next focus.
        /// </summary>
        public override string Text
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }
        }
    }


    public class PropertyChangedEventArgs : EventArgs
    {
        public ImageSource.PropertyInterface Interface { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }

        public PropertyChangedEventArgs() { }
    }

    public class LoadEventArgs
    {
        public List<ImageSource.Property> Items { get; set; }
        public List<ImageSource.PropertyElementID> Elements { get; set; }
    }

    public class SearchEventArgs
    {

        public string Text { get; set; }
    }
}
