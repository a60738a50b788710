/*
 * Puts a numeric range editor inside a toolbar drop-down. The button's popup holds an item
 * container wrapping a control host, and the host carries the nested SliderCtrl, which pairs a
 * track bar and a number box with an Auto check box. The button's Minimum, Maximum, Value, HasAuto
 * and AutoValue pass straight through to that nested control. Its ValueChanged and AutoChanged are
 * re-raised with the button as sender. A user edit in either inner control is copied to the other
 * under a shared skip flag and raises ValueChanged, while writes to Value do not.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace ICCapture.Net
{
    /// <summary>
    /// Drop-down button whose popup hosts a track bar and number box, with an optional Auto check
    /// box.
    /// </summary>
    public class MenuSliderButton : MenuButton, IMenuSliderButton, IMenuSwitchInterface
    {
        /// <summary>
        /// Created in the constructor and used by every pass-through member, so it is set for the
        /// button's whole life.
        /// </summary>
        private SliderCtrl _sliderItem;
        public event EventHandler ValueChanged;

        protected void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised when the Auto check state really changes, whether from a click or from an
        /// AutoValue write.
        /// </summary>
        public event EventHandler AutoChanged;

        protected void OnAutoChanged()
        {
            if (AutoChanged != null)
            {
                AutoChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Track bar and number box kept in step; Auto disables both.
        /// </summary>
        public class SliderCtrl : UserControl
        {
            private CheckBox chkAuto;
            private System.Windows.Forms.TrackBar trackBar1;
            private System.Windows.Forms.NumericUpDown numericUpDown1;
            private System.Windows.Forms.Label label1;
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
                this.trackBar1.TabIndex = 1;
                this.trackBar1.TickStyle = TickStyle.None;
                this.trackBar1.Value = 5;
                // 
                // numericUpDown1
                // 
                this.numericUpDown1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.numericUpDown1.Location = new System.Drawing.Point(170, 3);
                this.numericUpDown1.Name = "numericUpDown1";
                this.numericUpDown1.Size = new System.Drawing.Size(57, 22);
                this.numericUpDown1.TabIndex = 2;
                // 
                // label1
                // 
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(-2, 5);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(35, 13);
                this.label1.TabIndex = 3;
                this.label1.Text = " ";
                chkAuto = new CheckBox();
                chkAuto.Location = new System.Drawing.Point(235, 5);
                chkAuto.Text = "Auto";
                chkAuto.AutoSize = true;

                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(label1);
                this.Controls.Add(numericUpDown1);
                this.Controls.Add(trackBar1);
                this.Controls.Add(chkAuto);
                this.Name = "RangeControl";
                this.Size = new System.Drawing.Size(285, 29);
                BackColor = SystemColors.ControlLightLight;
                ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

            }

            /// <summary>
            /// Width without the Auto check box, used when HasAuto is false.
            /// </summary>
            public Size NormalSize
            {
                get
                {
                    // Sizes scale with DPI; at factor 1.5, 250 by 29 becomes 375 by 43.
                    return new Size((int)(250 * DPI.ScalingFactor), (int)(29 * DPI.ScalingFactor));
                }
            }

            public Size ExtendedSize
            {
                get
                {
                    // At factor 1 with a 50 pixel check box this gives 300 by 29.
                    return new Size((int)(250 * DPI.ScalingFactor +chkAuto.Width* DPI.ScalingFactor), (int)(29 * DPI.ScalingFactor));
                }
            }

            public event EventHandler ValueChanged;

            protected void OnValueChanged()
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }

            public event EventHandler AutoChanged;

            protected void OnAutoChanged()
            {
                if (AutoChanged != null)
                {
                    AutoChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Fields start at 0 to 100000 while the controls start at plus or minus ten million
            /// until Minimum and Maximum are set.
            /// </summary>
            private int _max = 100000;
            /// <summary>
            /// Starts at 0, so the value handlers clamp to 0 through 100000 until Minimum and
            /// Maximum are assigned.
            /// </summary>
            private int _min;
            /// <summary>
            /// Starts true to match the visible check box, so the first HasAuto = false really
            /// hides it and resizes.
            /// </summary>
            private bool _hasAuto = true;

            public SliderCtrl()
            {
                InitializeComponent();
                trackBar1.Minimum = -10000000;
                trackBar1.Maximum = 10000000;
                // With the controls this wide but the fields at 0 to 100000, a number typed before
                // the bounds are set is clamped when copied, e.g. -5 puts 0 in the track bar.
                numericUpDown1.Minimum = Convert.ToDecimal(-10000000);
                numericUpDown1.Maximum = Convert.ToDecimal(10000000);
                // Handlers are attached last, so the setup above raises no events.
                trackBar1.ValueChanged += trackBar1_ValueChanged;
                numericUpDown1.ValueChanged += numericUpDown1_ValueChanged;
                chkAuto.CheckedChanged += chkAuto_CheckedChanged;
            }

            private void chkAuto_CheckedChanged(object sender, EventArgs e)
            {
                // Writing AutoValue here sets Checked to the value it already has, so no second
                // CheckedChanged fires, but it updates the enabled state of both controls.
                AutoValue = chkAuto.Checked;
                OnAutoChanged();
            }

            /// <summary>
            /// Guards against each control's handler re-entering the other's when it copies its
            /// value across.
            /// </summary>
            bool skip;
            private void numericUpDown1_ValueChanged(object sender, EventArgs e)
            {
                if (!skip)
                {
                    skip = true;
                    // Clamps to Minimum and Maximum, so out-of-range input cannot throw in the
                    // track bar.
                    trackBar1.Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(numericUpDown1.Value)));
                    // Raised after the track bar already holds the copied value, so handlers
                    // reading Value see the new number.
                    OnValueChanged();
                }
                // Reset runs after both the outer and the nested call, so the guard holds for one
                // hop only.
                skip = false;

            }

            private void trackBar1_ValueChanged(object sender, EventArgs e)
            {
                if (!skip)
                {
                    skip = true;
                    // Mirror of the number box handler, e.g. dragging to 40 with range 0 to 100
                    // puts 40 in the box and raises ValueChanged once, since the nested box
                    // handler only resets skip.
                    numericUpDown1.Value = Convert.ToDecimal(Math.Max(Minimum, Math.Min(Maximum, trackBar1.Value)));
                    OnValueChanged();
                }
                skip = false;
            }

            public int Minimum
            {
                get
                {
                    return _min;
                }
                set
                {
                    // Raising Minimum above the current Maximum makes the controls throw; set the
                    // new bound before the one it would cross.
                    _min = value;
                    // The field is stored before the controls, so any value handler that a
                    // control's bound change triggers already clamps against the new bound.
                    numericUpDown1.Minimum = Convert.ToDecimal(value);
                    trackBar1.Minimum = value;
                }
            }

            public int Maximum
            {
                get
                {
                    return _max;
                }
                set
                {
                    // Same order as Minimum: field first, then number box, then track bar.
                    _max = value;
                    numericUpDown1.Maximum = Convert.ToDecimal(value);
                    trackBar1.Maximum = value;
                }
            }

            public int Value
            {
                get
                {
                    // The track bar is the source of truth, since both copy paths and the Value
                    // setter end with it holding the clamped number.
                    return trackBar1.Value;
                }
                set
                {
                    // Skip is set again before the second write because the first change resets it
                    // to false.
                    skip = true;
                    // Clamps against the field bounds, e.g. 150 with range 0 to 100 stores 100 in
                    // both controls.
                    trackBar1.Value = Math.Min(Maximum, Math.Max(Minimum, value));
                    skip = true;
                    // Programmatic Value changes raise no ValueChanged.
                    numericUpDown1.Value = Convert.ToDecimal(trackBar1.Value);
                    skip = false;

                }
            }

            public bool HasAuto
            {
                get
                {
                    return _hasAuto;
                }
                set
                {
                    // Only a real change resizes, so repeat writes leave a size set by layout
                    // untouched.
                    if (value != _hasAuto)
                    {
                        _hasAuto = value;
                        chkAuto.Enabled = _hasAuto;
                        chkAuto.Visible = _hasAuto;
                        // Widens the control by the check box width when Auto is shown.
                        Size =  _hasAuto ? ExtendedSize : NormalSize;
                    }
                }
            }

            public bool AutoValue
            {
                get
                {
                    return chkAuto.Checked;
                }
                // A change of Checked here fires the check box handler, so AutoValue writes do
                // raise AutoChanged, unlike Value writes.
                set
                {
                    // While Auto is on the user cannot edit the value.
                    trackBar1.Enabled = !value;
                    numericUpDown1.Enabled = !value;
                    chkAuto.Checked = value;
                }
            }
        }
        public MenuSliderButton(string name)
            : base(name)
        {
            ItemContainer container = new ItemContainer();
            ControlContainerItem sliderContainer = new ControlContainerItem();
            // Each button owns its own slider control, which lives inside the popup rather than on
            // the button face.
            _sliderItem = new SliderCtrl();
            // Auto is hidden by default; since it was true, this also shrinks the control to
            // NormalSize.
            _sliderItem.HasAuto = false;
            // Re-raised with the button as sender, so listeners never see the nested control.
            _sliderItem.ValueChanged += (s, e) =>
            {
                OnValueChanged();
            };
            _sliderItem.AutoChanged += (s, e) =>
            {
                OnAutoChanged();
            };

            container.BackgroundStyle.CornerType = eCornerType.Square;
            container.SubItems.AddRange(new BaseItem[]{
            sliderContainer});
            container.TitleStyle.CornerType = eCornerType.Square;
            sliderContainer.AllowItemResize = true;
            sliderContainer.MenuVisibility = eMenuVisibility.VisibleAlways;
            // The nesting is button, item container, control host, then slider control.
            sliderContainer.Control = _sliderItem;
            PopupOpen += (s, e) =>
            {
                // Focus on open lets the keyboard work on the slider at once.
                _sliderItem.Focus();
            };
            AutoExpandOnClick = true;
            CanCustomize = false;
            ButtonStyle = eButtonStyle.ImageAndText;
            ButtonImagePosition = PluginInterface.ImagePosition.Left;
            RibbonWordWrap = false;
            ShowSubItems = false;
            SubItemsExpandWidth = 14;
            // The container is the button's only sub item, so the popup shows just the slider row.
            this.SubItems.AddRange(new BaseItem[] { container });
        }

        /// <summary>
        /// Order matters: bounds are set first so the value is clamped to the new range.
        /// </summary>
        public void UpdateRangeProperty(int minimum,int maximum, int value)
        {
            _sliderItem.Minimum = minimum;
            _sliderItem.Maximum = maximum;
            // The Value write itself notifies no listeners.
            _sliderItem.Value = value;
        }
        /// <summary>
        /// Bounds and value live only in the nested control; the button keeps no copy.
        /// </summary>
        public int Minimum
        {
            get
            {
                return _sliderItem.Minimum;
            }
            set
            {
                _sliderItem.Minimum = value;
            }
        }

        public int Maximum
        {
            get
            {
                return _sliderItem.Maximum;
            }
            set
            {
                _sliderItem.Maximum = value;
            }
        }

        public int Value
        {
            get
            {
                return _sliderItem.Value;
            }
            set
            {
                // Goes through the nested clamp, so writing 500 with Maximum 100 reads back 100.
                _sliderItem.Value = value;
                // Writing Value raises no ValueChanged here.
                _sliderItem.Text = value.ToString();
            }
        }
        /// <summary>
        /// Toggling this resizes the nested control between NormalSize and ExtendedSize.
        /// </summary>
        public bool HasAuto
        {
            get
            {
                return _sliderItem.HasAuto;
            }
            set
            {
                _sliderItem.HasAuto = value;
            }
        }
        public bool AutoValue
        {
            get
            {
                return _sliderItem.AutoValue;
            }
            set
            {
                _sliderItem.AutoValue = value;
            }
        }

        /// <summary>
        /// The explicit IMenuButton members route Click and Image to the button itself, not to the
        /// popup content.
        /// </summary>
        event EventHandler IMenuButton.Click
        {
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
                Image = value;
            }
        }
    }
   
}
