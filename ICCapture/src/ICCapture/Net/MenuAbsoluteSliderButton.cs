/*
 * Wraps a WinForms slider editor in a DotNetBar menu button, so a ribbon item can pop up a track
 * bar paired with a numeric box and an optional Auto check box. The nested SliderCtrl keeps the
 * track bar and the numeric box in step. It stores values on the track bar as integers scaled by
 * factor, and it raises ValueChanged and AutoChanged. The outer button relays both events with
 * itself as sender. It also forwards Minimum, Maximum, Value, HasAuto and AutoValue to the slider.
 * Inside SliderCtrl, the skip flag suppresses the echo when code in one control's handler or
 * setter updates the other control.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ICCapture.Net
{
    [System.ComponentModel.DesignerCategory("code")]
    [System.ComponentModel.ToolboxItem(true)]

    public class MenuAbsoluteSliderButton : MenuButton, IMenuAbsSliderButton
    {
        /// <summary>
        /// The one slider editor, created in the constructor; every value property of the button
        /// reads and writes through it.
        /// </summary>
        private SliderCtrl _sliderItem;

        public event EventHandler ValueChanged;
        /// <summary>
        /// Raised from the slider's own ValueChanged, so subscribers get this button as sender
        /// rather than the inner SliderCtrl.
        /// </summary>
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        public event EventHandler AutoChanged;
        /// <summary>
        /// Relays the slider's AutoChanged, which fires when the Auto check box changes state,
        /// including when AutoValue is set from code.
        /// </summary>
        protected void OnAutoChanged()
        {
            if (AutoChanged != null)
                AutoChanged(this, EventArgs.Empty);
        }

        public MenuAbsoluteSliderButton(string name)
            : base(name)
        {
            // The slider is hosted by a ControlContainerItem inside an ItemContainer, and that
            // container is added as the button's only sub item so the slider shows in the button's
            // popup.
            ItemContainer container = new ItemContainer();
            ControlContainerItem item = new ControlContainerItem();

            _sliderItem = new SliderCtrl();
            // SliderCtrl starts with _hasAuto true, so setting false here hides the Auto box and
            // shrinks the control to NormalSize.
            _sliderItem.HasAuto = false;
            _sliderItem.ValueChanged += (s, e) => { OnValueChanged(); };
            _sliderItem.AutoChanged += (s, e) => { OnAutoChanged(); };

            // 
            // sliderButton
            // 
            container.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            container.SubItems.AddRange(new BaseItem[] { item });
            container.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            item.AllowItemResize = true;
            item.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            item.Control = _sliderItem;

            // AutoExpandOnClick makes a click open the popup, and focusing the slider on open puts
            // keyboard focus inside it.
            this.PopupOpen += (s, e) => { _sliderItem.Focus(); };
            this.AutoExpandOnClick = true;
            this.CanCustomize = false;
            this.ButtonStyle = eButtonStyle.ImageAndText;
            this.ButtonImagePosition = PluginInterface.ImagePosition.Top;
            this.RibbonWordWrap = false;
            this.ShowSubItems = false;
            this.SubItemsExpandWidth = 14;
            this.SubItems.AddRange(new[] { container });
        }

        /// <summary>
        /// The range is set before the value because the Value setter clamps against the current
        /// Minimum and Maximum. For example, with the default range of -100 to 100, setting value
        /// 300 before maximum 500 would leave the track bar clamped at 100.
        /// </summary>
        public void UpdateRangeProperty(int minimum, int maximum, int value)
        {
            _sliderItem.Minimum = minimum;
            _sliderItem.Maximum = maximum;
            _sliderItem.Value = value;
        }

        public double Minimum
        {
            get { return _sliderItem.Minimum; }
            set { _sliderItem.Minimum = value; }
        }

        public double Maximum
        {
            get { return _sliderItem.Maximum; }
            set { _sliderItem.Maximum = value; }
        }

        public double Value
        {
            get { return _sliderItem.Value; }
            // Also sets the slider's Text to the value's string form. The getter reads back from
            // the track bar, so it can differ from what was set after rounding and clamping.
            set { _sliderItem.Value = value; _sliderItem.Text = value.ToString(); }
        }

        public bool HasAuto
        {
            get { return _sliderItem.HasAuto; }
            set { _sliderItem.HasAuto = value; }
        }

        public bool AutoValue
        {
            get { return _sliderItem.AutoValue; }
            set { _sliderItem.AutoValue = value; }
        }





        #region interface wrapper
        // wrap IMenuButton

        event EventHandler IMenuButton.Click
        {
            // The explicit IMenuButton.Click forwards subscriptions to the inherited Click event,
            // and IMenuButton.Image below does the same for the inherited Image.
            add
            {
                base.Click += value;
            }

            remove
            {
                base.Click -= value;
            }
        }
        Image IMenuButton.Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }
        #endregion interface wrapper

        // Nested
        public class SliderCtrl : UserControl
        {
            private CheckBox chkAuto;
            private TrackBar trackBar1;
            private NumericUpDown numericUpDown1;
            private Label label1;
            /// <summary>
            /// Set before code writes to one control, so that control's ValueChanged handler does
            /// not write back; each handler clears it again after running.
            /// </summary>
            private bool skip = false;
            /// <summary>
            /// Scale between slider values and integer track bar positions: 1.5 is stored as
            /// 150000, a resolution of 0.00001.
            /// </summary>
            private const int factor = 100000;

            private void InitializeComponent()
            {
                this.trackBar1 = new System.Windows.Forms.TrackBar();
                this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
                this.label1 = new System.Windows.Forms.Label();
                ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
                this.SuspendLayout();
                // 
                // trackBar1
                // 
                this.trackBar1.Location = new System.Drawing.Point(0, 3);
                this.trackBar1.Name = "trackBar1";
                this.trackBar1.Size = new System.Drawing.Size(165, 45);
                this.trackBar1.TabIndex = 3;
                this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
                this.trackBar1.Value = 5;
                // 
                // numericUpDown1
                // 
                this.numericUpDown1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this.numericUpDown1.DecimalPlaces = 4;
                this.numericUpDown1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.numericUpDown1.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
                this.numericUpDown1.Location = new System.Drawing.Point(170, 3);
                this.numericUpDown1.Name = "numericUpDown1";
                this.numericUpDown1.Size = new System.Drawing.Size(64, 22);
                this.numericUpDown1.TabIndex = 4;
                this.numericUpDown1.ThousandsSeparator = true;
                this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
                //  
                // label1 
                //  
                this.label1.AutoSize = true; 
                this.label1.Location = new System.Drawing.Point(-35, 5);
                this.label1.Name = "label1"; 
                this.label1.Size = new System.Drawing.Size(35, 13); 
                this.label1.TabIndex = 3; 
                this.label1.Text = " "; 
                // 
                // chkAuto
                // 
                this.chkAuto = new CheckBox();
                this.chkAuto.Location = new Point(240, 5);
                this.chkAuto.Text = "Auto";
                this.chkAuto.AutoSize = true;
                // 
                // RangeControl 
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); 
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; 
                this.Controls.Add(this.label1);
                this.Controls.Add(this.numericUpDown1);
                this.Controls.Add(this.trackBar1);
                this.Controls.Add(this.chkAuto);
                this.Name = "RangeControl";
                this.Size = new System.Drawing.Size(300, 29);
                this.BackColor = System.Drawing.SystemColors.ControlLightLight;
                ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }


            public Size NormalSize
            {
                // Both sizes are scaled by DPI.ScalingFactor; at a factor of 1.5, NormalSize is
                // 360 by 43.
                get { return new Size((int)(240 * DPI.ScalingFactor), (int)(29 * DPI.ScalingFactor)); }
            }
            public Size ExtendedSize
            {
                // Adds room for the Auto check box, which HasAuto shows when true.
                get { return new Size((int)(250 * DPI.ScalingFactor + chkAuto.Width * DPI.ScalingFactor), (int)(29 * DPI.ScalingFactor)); }
            }

            public event EventHandler ValueChanged;
            protected void OnValueChanged()
            {
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }

            public event EventHandler AutoChanged;
            protected void OnAutoChanged()
            {
                if (AutoChanged != null)
                    AutoChanged(this, EventArgs.Empty);
            }

            public SliderCtrl()
            {
                InitializeComponent();
                // The track bar range is ±10,000,000 positions, which is -100 to 100 in slider
                // units. The numeric box gets ±10,000,000 unscaled, so Minimum and Maximum, which
                // read the track bar, report -100 and 100 until they are set.
                trackBar1.Minimum = -10000000;
                trackBar1.Maximum = 10000000;
                trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
                numericUpDown1.Minimum = Convert.ToDecimal(-10000000);
                numericUpDown1.Maximum = Convert.ToDecimal(10000000);
                // The handler is already attached in InitializeComponent; detaching before
                // attaching keeps a single numericUpDown1_ValueChanged run per numeric change.
                numericUpDown1.ValueChanged -= new System.EventHandler(this.numericUpDown1_ValueChanged);
                numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
                chkAuto.CheckedChanged += new System.EventHandler(this.chkAuto_CheckedChanged);
            }

            private bool _hasAuto = true;
            private void chkAuto_CheckedChanged(object sender, EventArgs e)
            {
                // Applies the checked state, which disables the value controls when checked, and
                // then raises AutoChanged. Setting chkAuto.Checked again inside AutoValue raises
                // no second event because the state is unchanged.
                AutoValue = chkAuto.Checked;
                OnAutoChanged();
            }

            private void numericUpDown1_ValueChanged(object sender, EventArgs e)
            {
                // Acts only on changes not made by this class's own setters.
                if (!skip)
                {
                    try
                    {
                        // user changed the numeric up/down which will trigger a matching track bar change
                        double value = (double)numericUpDown1.Value; // do not round!
                        // Converts the numeric value to track bar units and clamps it to the track
                        // bar range. Assigning the track bar runs trackBar1_ValueChanged with skip
                        // still false, and that handler writes the value back to the numeric box.
                        // NumericUpDown raises ValueChanged only on an actual change, so an equal
                        // value ends the exchange.
                        trackBar1.Value = Math.Min((int)(Maximum * factor), Math.Max((int)(Minimum * factor), (int)(value * factor)));
                        OnValueChanged();
                    }
                    catch 
                    {
                    }
                }
                // Cleared whether or not the change was skipped, so the flag covers a single
                // event.
                skip = false;
            }

            public double Value
            {
                // Track bar position divided by factor and rounded to six places; 150000 reads
                // back as 1.5.
                get { return Math.Round((double)trackBar1.Value / factor, 6); }
                set
                {
                    // Suppresses both handlers while this setter updates them.
                    skip = true;

                    double newValue = Math.Round(value, 6);
                    trackBar1.Value = Math.Min((int)(Maximum * factor), Math.Max((int)(Minimum * factor), (int)(newValue * factor)));

                    // Set again because trackBar1_ValueChanged clears skip whenever the track bar
                    // value actually changed.
                    skip = true;
                    // Clamped to the numeric box's own range so the assignment stays inside it;
                    // the track bar was clamped separately against Minimum and Maximum.
                    numericUpDown1.Value = Math.Min(numericUpDown1.Maximum, Math.Max(numericUpDown1.Minimum, Convert.ToDecimal(newValue)));
                    skip = false;
                }
            }

            private void trackBar1_ValueChanged(object sender, EventArgs e)
            {
                //  user changed the track bar which will trigger a matching numeric up/down change
                if (!skip)
                {
                    // Value already comes rounded from the track bar; it is clamped to
                    // Minimum..Maximum and converted to decimal. An exception, such as a value
                    // outside the numeric box's range, is swallowed, and ValueChanged is then not
                    // raised.
                    double value = Math.Round(Value, 6);
                    double current;
                    try
                    {
                        current = Math.Min(Maximum, Math.Max(Minimum, value));
                        numericUpDown1.Value = Convert.ToDecimal(current);
                        OnValueChanged();
                    }
                    catch 
                    {
                    }
                }
                skip = false;
            }

            public double Minimum
            {
                get { return (double)trackBar1.Minimum / factor; }
                // The value is rounded to six places and copied to the numeric box as a decimal.
                // It goes to the track bar scaled by factor and clamped to the int range: 2.5
                // gives position 250000, while 50000 would give 5e9, which is cut to int.MaxValue.
                set { double newValue = Math.Round(value, 6); numericUpDown1.Minimum = Convert.ToDecimal(newValue); trackBar1.Minimum = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, newValue * factor)); }
            }

            public double Maximum
            {
                get { return (double)trackBar1.Maximum / factor; }
                // Same conversion as Minimum, applied to the upper bound.
                set { double newValue = Math.Round(value, 6); numericUpDown1.Maximum = Convert.ToDecimal(newValue); trackBar1.Maximum = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, newValue * factor)); }
            }

            public bool HasAuto
            {
                get { return _hasAuto; }
                set
                {
                    // Acts only on a change, so repeated sets don't resize the control.
                    if (value != _hasAuto) // if not in sync
                    {
                        _hasAuto = value; // set the new value
                        chkAuto.Enabled = _hasAuto;
                        chkAuto.Visible = _hasAuto;
                        // ExtendedSize makes room for the check box; NormalSize leaves it out.
                        this.Size = _hasAuto ? ExtendedSize : NormalSize;
                    }
                }
            }

            public bool AutoValue
            {
                get { return chkAuto.Checked; }
                set
                {
                    // Auto mode disables manual entry on both value controls.
                    trackBar1.Enabled = !value;
                    numericUpDown1.Enabled = !value;
                    chkAuto.Checked = value;
                }
            }
        }
    }
}
