/*
 * Builds and sizes the rows of a property panel. An AccordionControl holds named AccordionPages,
 * each page's content holds one two-column table, and every row pairs a PropertyLabel with a value
 * control made from a property interface. GetPage must run for a page before AddCtrlToTable, which
 * expects that table to be the content's first control. The Create*Ctrl methods store their
 * interface in Tag and set Enabled from whether it is available and not read-only. AddCtrlToTable
 * and UpdateTableLayout size each row from the measured label text and pass the resulting height
 * up to the page and the accordion.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using BRARERIX.Ui;
using BRARERIX.Ui.Controls;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ImageSource;

namespace PropertyDialogDesign
{
    public static class PropertyDialogViewBaseUtil
    {

        public static int MaxContentTextWidth { get; set; }
        public static int MaxCtrlWidth { get; set; }
        public static int MaxCtrlHeight { get; set; }


        static PropertyDialogViewBaseUtil()
        {
            // These are 96-DPI pixel sizes scaled by WinnFormsUtil.DpiScaling, so a scaling of 1.5
            // gives 225, 480 and 36. The setters are public. A later change to MaxContentTextWidth
            // affects measuring and new tables, but not columns that are already built.
            MaxContentTextWidth = (int)(150 * WinnFormsUtil.DpiScaling);
            MaxCtrlWidth = (int)(320 * WinnFormsUtil.DpiScaling);
            
            MaxCtrlHeight = (int)(24 * BRARERIX.Ui.WinnFormsUtil.DpiScaling);
        }

        /// <summary>
        /// measure specific label text widht
        /// </summary>
        /// <param name="lbl"></param>
        /// <returns></returns>
        public static SizeF MeasureString(Label lbl)
        {
            // Measures against a layout width of MaxContentTextWidth, so text wider than the label
            // column wraps and the result is the height of all its lines.
            using (Graphics g = lbl.CreateGraphics())
            {
                StringFormat fm = new StringFormat();
                fm.Alignment = StringAlignment.Near;
                fm.LineAlignment = StringAlignment.Near;
          
                return g.MeasureString(lbl.Text, lbl.Font, MaxContentTextWidth, StringFormat.GenericDefault);
            }
        }

        public static void UpdateTableLayout(AccordionPage page, System.Windows.Forms.Form ctx)
        {
            float numHt = WinnFormsUtil.DpiScaling;

            TableLayoutPanel table = null;

            // Only a page whose first content control is a TableLayoutPanel is laid out again. A
            // failed cast is swallowed and leaves table null, so the method then does nothing.
            if (page.Content != null && page.Content.Controls.Count > 0)
            {
                try
                {
                    table = (TableLayoutPanel)page.Content.Controls[0];
                } catch
                {

                }
              
                if (table != null)
                {                   
                    float totalWidth = 0;

                    for (int i = 0; i < table.RowCount; i++)
                    {
                        // Column 0 must hold a PropertyLabel. Its Visible2 flag, set by
                        // AddCtrlToTable, decides whether the row keeps a height.
                        var lbl = (PropertyLabel)table.GetControlFromPosition(0, i);
                        var ctrl = table.GetControlFromPosition(1,i);

                        if (lbl.Visible2)
                        {
                            Label _lbl = (Label)lbl;
                            // Moving the label onto ctx takes it out of the table while it is
                            // measured. That is why it is added back to column 0 of row i
                            // afterwards; without that step the row would lose its label.
                            _lbl.Parent = ctx;
                            var size = MeasureString(_lbl);



                            // space above label
                            float spaceUpdown = (Appearance_.Instance.TableRowHeight - _lbl.Height) / 2f;

                            
                            
                            // Row height is the scaled text height, plus the padding above and
                            // below, plus 4 scaled pixels. Example: TableRowHeight 24, label
                            // height 20 and measured height 15 at scaling 1 give 15 + 2 + 2 + 4 =
                            // 23.
                            float h = (float)size.Height * numHt + spaceUpdown * 2 + 4*numHt;

                       
                            

                            table.RowStyles[i].Height = h;

                            _lbl.Parent = null;
                            table.Controls.Add(_lbl, 0, i);

                        }
                        else
                        {
                            // A hidden row keeps its place but gets zero height, so it adds
                            // nothing to the total.
                            table.RowStyles[i].Height = 0;
                        }

                        // totalWidth accumulates row heights, and the sum becomes the table's new
                        // height.
                        totalWidth += table.RowStyles[i].Height;
                    }

                    Console.WriteLine(table.Controls.Count);
                    table.Size = new Size(table.Size.Width, (int)totalWidth);
                    // The page content height is the table plus its top and bottom spaces. The
                    // page and then its owner accordion are laid out again so the new height takes
                    // effect.
                    page.ContentHeight = table.Size.Height + Appearance_.Instance.TableTopSpace + Appearance_.Instance.TableBottomSpace;
                    page.UpdateLayout();
                    page.Owner.UpdateLayout();
                }
            }
        }
        /// <summary>
        /// Add accordion control
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static AccordionControl AddAccordionControl(Control parent)
        {
            // Setting Parent adds the new control to parent's Controls. It fills the parent and
            // scrolls when the pages outgrow it.
            return new AccordionControl { Dock = DockStyle.Fill, Parent = parent, AutoScroll = true, Visible = true };
        }


        /// <summary>
        /// Add or get accordion page
        /// </summary>
        /// <param name="accordionCtrl"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static AccordionPage GetPage(AccordionControl accordionCtrl, string name, bool expandable = true)
        {
            // Pages are matched by Name. The expandable flag only applies when a page is created
            // here; later calls for an existing name ignore it.
            var page = accordionCtrl.Pages.OfType<AccordionPage>().FirstOrDefault(p => p.Name == name);

            if (page == null)
            {
                page = new AccordionPage(showHeader: true, expandable: expandable);
                accordionCtrl.Pages.Add(page);
            }

            // The name and table are set up only while the content is empty. So repeated calls for
            // one page never add a second table, and AddCtrlToTable can rely on Controls[0] being
            // this table.
            if (page.Content.Controls.Count == 0)
            {
                page.Text = name;
                page.Name = name;

                var table = new CoTableLayoutPanel
                {
                    Parent = page.Content,
                    Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)),
                    BackColor = System.Drawing.SystemColors.ControlLightLight,
                    ColumnCount = 2,
                };


                // The label column is exactly as wide as the width MeasureString wraps at, so
                // measured text breaks where the column ends. The value column takes the rest.
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, MaxContentTextWidth));
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

                table.Location = new System.Drawing.Point(Appearance_.Instance.TableLeftSpace, Appearance_.Instance.TableTopSpace);
                table.Margin = new System.Windows.Forms.Padding(0);
                table.Name = "tableLayoutPanel1";
                // The table starts one row tall. The first AddCtrlToTable call replaces that
                // height with its own row's height.
                table.Size = new System.Drawing.Size(page.Content.Width- Appearance_.Instance.TableRightSpace, Appearance_.Instance.TableRowHeight);
                table.TabIndex = 0;

                // paint border
                table.CellPaint += (object s, TableLayoutCellPaintEventArgs e) =>
                {

                    // This runs for each cell at paint time, so table.RowCount and ColumnCount
                    // include rows added after the handler was attached.
                    if(Appearance_.Instance.TableBorderStyle != BorderStyle.None)
                    {
                        var grap = e.Graphics;
                        var rect = e.CellBounds;

                        using (var pen = new Pen(Appearance_.Instance.TableBorderColor, Appearance_.Instance.TableBorderWidth))
                        {
                            pen.Alignment = PenAlignment.Center;
                            pen.DashStyle = DashStyle.Solid;

                            // DrawRectangle covers Width + 1 by Height + 1 pixels. On the last row
                            // and column the outer edge would fall one pixel outside the table, so
                            // shrinking by one keeps it inside.
                            if (e.Row == table.RowCount-1)
                            {
                                    
                                rect.Height -= 1;

                            }

                            if(e.Column == table.ColumnCount - 1)
                            {
                              
                                rect.Width -= 1;
                            }

                            e.Graphics.DrawRectangle(pen, rect);
                        }
                    }

                };
            }


            return page;
        }



        public static void AddCtrlToTable(Form ctx, AccordionControl accordionCtrl, AccordionPage page, Control itfCtrl, string name, bool available, bool visible)
        {
            // Assumes GetPage has already created the table for this page; if the content is
            // empty, this index throws.
            var table = (TableLayoutPanel)page.Content.Controls[0];
            var label = new PropertyLabel();

            label.Enabled = itfCtrl.Enabled;
            label.BackColor = Color.Transparent;
            label.AutoSize = true;
            label.Dock = DockStyle.Fill;          
            label.Font = Appearance_.Instance.ContentTextFont;
            label.ImageAlign = ContentAlignment.MiddleLeft;
            label.Location = new System.Drawing.Point(4, 1);
            label.Name = "label1";
            label.Size = new System.Drawing.Size(146, Appearance_.Instance.TableRowHeight);
            label.TabIndex = 0;
            label.Text = name;
            label.TextAlign = ContentAlignment.MiddleRight;

            // Tag links the label to its value control. Clicking the label flips the control when
            // it is a SwitchControl and does nothing for any other control.
            label.Tag = itfCtrl;
            label.Enabled = itfCtrl.Enabled & available;
            label.Click += (object s, EventArgs e) =>
            {
             
                if (itfCtrl is SwitchControl ctrl)
                {

                    if(ctrl != null)
                    {
                        ctrl.Checked = !ctrl.Checked;
                    }
                    
                }

            };

            // An unavailable property disables both the label and the control, whatever Enabled
            // state the control came in with.
            itfCtrl.Enabled = itfCtrl.Enabled & available;
            float numHt = WinnFormsUtil.DpiScaling;
            


            // The label sits on ctx while it is measured, and adding it to the table below
            // reparents it.
            label.Parent = ctx;
            var size = MeasureString(label);



            // space above label
            float spaceUpdown = (Appearance_.Instance.TableRowHeight - label.Height) / 2f;

            // This is the same height formula as in UpdateTableLayout, so a later relayout
            // reproduces the height set here.
            float h = (float)size.Height * numHt + spaceUpdown * 2 + 4 * numHt;

            // RowCount is raised before the style is added, so the new row's index is RowCount -
            // 1, which is used for both cells below.
            table.RowCount += 1;

            // hide row 
            h = visible ? h : 0;

            table.RowStyles.Add(new RowStyle(SizeType.Absolute, h));

            float totalHeight = h;

            // The first row replaces the one-row starting height that GetPage set, and later rows
            // add to it. Example: rows of 23 and then 30 give table heights of 23 and 53.
            if (table.RowCount > 1)
            {
                totalHeight = table.Size.Height + h;
            }


            // The width is recomputed on every added row from the page width minus both side
            // spaces.
            table.Size = new Size(page.Content.Width - Appearance_.Instance.TableRightSpace- Appearance_.Instance.TableLeftSpace, (int)totalHeight);



            table.Controls.Add(label, 0, table.RowCount - 1);


            table.Controls.Add(itfCtrl, 1, table.RowCount - 1);

            // UpdateTableLayout reads Visible2 to decide a row's height, so it has to match
            // visible.
            label.Visible2 = visible;
            itfCtrl.Visible = visible;


            if (itfCtrl is MapStringView _mapsView)
            {
                // A MapStringView is given the row height, which is 0 for a hidden row.
                _mapsView.UpdateLayout((int)h);
            }
    


            page.ContentHeight = table.Size.Height + Appearance_.Instance.TableTopSpace + Appearance_.Instance.TableBottomSpace;
            page.UpdateLayout();

      
            accordionCtrl.UpdateLayout();



        }


   

        /// <summary>
        /// create control for adsolute value itf
        /// </summary>
        /// <param name="absItf"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static Control CreateAbsValueCtrl(AbsoluetValueInterface absItf, AccordionPage page)
        {
            AbsValueCtrl absValCtrl = null;

            // Exposure gets its own control subclass, and every other absolute value uses the
            // plain control.
            if(absItf.Element.Property.ID == PropertyID.Exposure)
            {
                absValCtrl = new AbsoluteValueControlExposureCtrl();
            }
            else
            {
                absValCtrl = new AbsValueCtrl();
            }
            
            absValCtrl.Dock = DockStyle.Fill;
            absValCtrl.Tag = absItf;
            absValCtrl.Unit = absItf.Unit.ToString();

            // Only Log maps to a logarithmic scale; any other dim function becomes linear.
            absValCtrl.DimFunction = absItf.DimFunction == AbsoluteValueDimFunction.Log ? AbsDimFunction.Logarithmic : AbsDimFunction.Linear;
            absValCtrl.Minimum = absItf.Minimum;
            absValCtrl.Maximum = absItf.Maximum;
            absValCtrl.Value = absItf.Value;

          

            absValCtrl.Enabled = absItf.Available && !absItf.ReadOnly;
            absValCtrl.MaximumSize = new Size(MaxCtrlWidth, MaxCtrlHeight);


            return absValCtrl;
        }

        /// <summary>
        /// create control for range itf
        /// </summary>
        /// <param name="rangeItf"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static Control CreateRangeCtrl(RangeInterface rangeItf, AccordionPage page)
        {
            RangeCtrl rangeCtrl = new RangeCtrl();
            rangeCtrl.Dock = DockStyle.Fill;
            // The range bounds and value are narrowed to float for the control.
            rangeCtrl.Minimum =(float) rangeItf.Minimum;
            rangeCtrl.Maximum = (float)rangeItf.Maximum;

            rangeCtrl.Tag = rangeItf;
            rangeCtrl.MaximumSize = new Size(MaxCtrlWidth, MaxCtrlHeight);

            // If reading Available, ReadOnly or Value throws, the control keeps its own Enabled
            // and Value. A failure on Available also skips the Value assignment.
            try
            {
                rangeCtrl.Enabled = rangeItf.Available && !rangeItf.ReadOnly; 
                rangeCtrl.Value = (float)rangeItf.Value; 
            }
            catch { }
            return rangeCtrl;
        }

        public static Control CreateMapStringsCtrl(ListValueInterface mapItf, AccordionPage page)
        {

            var mapStrCtrl = new MapCtrl();
            mapStrCtrl.Dock = DockStyle.Fill;
            // A Value that is not a string throws in the cast below. The exception is swallowed
            // and leaves the control's Value as it was.
            mapStrCtrl.Items = mapItf.Values;
            
            try
            {
                mapStrCtrl.Value = (string)mapItf.Value;
            }
            catch { }
            mapStrCtrl.Tag = mapItf;
            mapStrCtrl.Enabled = mapItf.Available && !mapItf.ReadOnly;
            // The height cap here is 150 rather than MaxCtrlHeight.
            mapStrCtrl.MaximumSize = new Size(MaxCtrlWidth, 150);
            return mapStrCtrl;


           
        }

        public static Control CreateSwitchCtrl(SwitchInterface switchItf, AccordionPage page)
        {

            var switchCtrl = new SwitchControl();

            switchCtrl.AutoSize = true;
            switchCtrl.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            switchCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            switchCtrl.Font = Appearance_.Instance.ContentTextFont;
            switchCtrl.Location = new System.Drawing.Point(157, 39);
            switchCtrl.Size = new System.Drawing.Size(223, 20);
            switchCtrl.TabIndex = 3;
            switchCtrl.UseVisualStyleBackColor = true;
            switchCtrl.Tag = switchItf;
            try
            {
                // Switch is unboxed to bool. If it is not a bool, or the read throws, the Enabled
                // assignment after it is skipped as well.
                switchCtrl.Checked = (bool)switchItf.Switch;
                switchCtrl.Enabled = switchItf.Available && !switchItf.ReadOnly; ;
               
            }
            catch { }


            return switchCtrl;
        }

        public static Control CreateButtonCtrl(PropertyInterface buttonItf, AccordionPage page)
        {
          // The button's text is always "Push", and the interface it acts on is reached through
          // Tag.
          return new ButtonControl
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                Font = Appearance_.Instance.ContentTextFont,
                Location = new System.Drawing.Point(154, 33),
                MaximumSize = new System.Drawing.Size(MaxCtrlWidth, MaxCtrlHeight),
                Size = new System.Drawing.Size(150, 24),
                TabIndex = 5,              
                Text = "Push",
                UseVisualStyleBackColor = true,
                Tag = buttonItf,
                Enabled = buttonItf.Available && !buttonItf.ReadOnly
            };
        }


    }
}
