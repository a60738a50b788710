/*
 * Builds and edits a DotNetBar ribbon by name. A tab is a RibbonPanel plus a RibbonTabItem, a
 * group is a RibbonBar docked inside the panel, and menu items live in the bar's Items.
 * GetMenuControl and GetMenuPanel find or create the tab and group, replace any same-named item
 * with a new one and relayout the ribbon; ClearMenu empties a group. FindMenuItem,
 * SetMenuItemEnabled and RemoveMenuItem search ButtonItems across all panels, and RemoveMenuItem
 * drops groups and tabs it leaves empty. All instances share the static ribbonControl1 that the
 * constructor assigns.
 */
using ICCapture.Net.Properties;
using PluginInterface;
using DevComponents.DotNetBar;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace ICCapture.Net
{
    public class RibbonMenuUtil
    {
        /// <summary>
        /// Static, so every RibbonMenuUtil works on the ribbon passed to the most recent
        /// constructor call.
        /// </summary>
        public static RibbonControl ribbonControl1;
        public RibbonMenuUtil(RibbonControl ribbonControl)
        {
            ribbonControl1 = ribbonControl;
        }
        //============================================================
        //TO:Find Ribbon tab panel  
        private RibbonPanel FindMenuPanel(string tabName)
        {
            // Matches by control Name, which GetRibbonTabPanel sets to the tab name; it returns
            // null when no such tab exists and creates nothing.
            return ribbonControl1.Controls.OfType<RibbonPanel>().
                FirstOrDefault(panel => panel.Name == tabName);
        }
        // TO: Add or Get RIbbonTab and RibbonPanel
        private RibbonPanel GetRibbonTabPanel(string name)
        {
            //IDshow Defined Tab 명에 Panel 쿼리
            RibbonPanel panel = ribbonControl1.Controls.OfType<RibbonPanel>().
                FirstOrDefault(ctrl => ctrl.Name == name);

            // A missing tab is created as a hidden, fill-docked panel plus a tab item tied to it.
            if (panel == null)
            {
                //Tab명에 해당하는 패널 없으면 새로 생성
                panel = new RibbonPanel
                {
                    //TO: Tab panel 속성 할당  
                    CanvasColor = Color.SteelBlue,
                    ColorSchemeStyle = eDotNetBarStyle.StyleManagerControlled,
                    Dock = System.Windows.Forms.DockStyle.Fill,
                    Location = new Point(0, 55),
                    Name = name,
                    Padding = new Padding(3, 0, 3, 2),
                    Size = new Size(1074, (int)(109 * DPI.ScalingFactor)),
                    Style = { CornerType = eCornerType.Square },
                    Visible = false
                };
                //TO: Tab panel을 Ribbon control에 추가
                ribbonControl1.Controls.Add(panel);

                //TO: Tab menu 생성
                RibbonTabItem tabItem = new RibbonTabItem();
                tabItem.Name = name;
                tabItem.Panel = panel;
                tabItem.Text = name;
                tabItem.Visible = true;
                // The panel keeps its tab item in Tag so that RemoveMenuItem can remove the tab
                // together with the panel.
                panel.Tag = tabItem;

                //TO: RibbonTab을 RibbonControl에 추가 (Controls.Add() 호출하면 하단 Controls.Insert()가 호출된다.) 
                ribbonControl1.Items.Insert(ribbonControl1.Items.Count - 2, tabItem);
                // The tab was inserted two positions before the end of Items (index 3 when there
                // are 5 items), and the ribbon is recalculated here so it shows.
                ribbonControl1.RecalcLayout();
                ribbonControl1.PerformLayout();
            }
            return panel;
        }


        private RibbonBar GetRibbonGroupBar(string tabName, string groupName)
        {
            RibbonPanel panel = GetRibbonTabPanel(tabName);
            // Finds or creates both the tab and the group.
            return GetRibbonGroupBar(panel, groupName);
        }

        private RibbonBar GetRibbonGroupBar(RibbonPanel panel, string name)
        {
            //TO: Panel에서 주어진 Group 쿼리 및 리턴
            RibbonBar ribbonBar = panel.Controls.OfType<RibbonBar>().
                FirstOrDefault(p => p.Name == name);

            // A missing group gets a new bar docked left in the panel, with its title hidden and a
            // height of 99 scaled by DPI.ScalingFactor.
            if (ribbonBar == null)
            {
                //TO: 주어진 group이 없으면 panel에 group ribbonbar를 생성
                ribbonBar = new RibbonBar
                {
                    //TO:Group Panel 속서 할당 
                    LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY",
                    //TO: 패널 크기 문제 해결. RibbonBar.Visible=false다.
                    AutoOverflowEnabled = true,
                    BackgroundMouseOverStyle =
                    {
                        CornerType = DevComponents.DotNetBar.eCornerType.Square
                    },
                    BackgroundStyle =
                    {
                        CornerType = DevComponents.DotNetBar.eCornerType.Square
                    },
                    ContainerControlProcessDialogKey = false,
                    Dock = System.Windows.Forms.DockStyle.Left,
                    DragDropSupport = true,
                    ItemSpacing = 5,
                    Location = new Point(3, 0),
                    Margin = new Padding(13),
                    Size = new Size(257, (int)(99 * DPI.ScalingFactor)),
                    Style = eDotNetBarStyle.StyleManagerControlled,
                    TitleStyle = { CornerType = DevComponents.DotNetBar.eCornerType.Square },
                    VerticalItemAlignment = eVerticalItemsAlignment.Middle,
                    Text = name,
                    Name = name,
                    CanCustomize = false,
                    TitleVisible = false,
                };
                panel.Controls.Add(ribbonBar);
            }
            return ribbonBar;
        }

        public T GetMenuControl<T>(string tabName, string groupName, string controlName) where T : BaseItem
        {
            // Ribbon layout stays suspended while the tab, group and item change, and resumes only
            // after the height is fixed.
            ribbonControl1.SuspendLayout();
            RibbonPanel rpanel = GetRibbonTabPanel(tabName);
            RibbonBar rbar = GetRibbonGroupBar(rpanel, groupName);

            // Control이 이미 있는지 찾는다.
            BaseItem rbarItem = rbar.Items.OfType<T>().FirstOrDefault(c => c.Name == controlName);

            // 이미 있는 Contol이면 삭제한다.
            if (rbarItem != null)
                rbar.Items.Remove(rbarItem);

            // Control을 생성한다.
            rbarItem = (T)Activator.CreateInstance(typeof(T), controlName);
            // T is built through a constructor taking the name string, as MenuAbsoluteSliderButton
            // has; a type without one fails in Activator.CreateInstance. Any earlier item of type
            // T with the same name was removed above, so repeated calls replace the item instead
            // of adding another.
            rbarItem.Enabled = true;
            // The three popup button types get the " <expand/>" suffix on Text; all other types
            // show the bare name.
            if (rbarItem is MenuListButton || rbarItem is MenuAbsoluteSliderButton || rbarItem is MenuSliderButton)
            {
                rbarItem.Name = controlName;
                rbarItem.Text = controlName + " <expand/>";
            }
            else
            {
                rbarItem.Name = controlName;
                rbarItem.Text = controlName;
            }

            rpanel.SuspendLayout();
            rbar.SuspendLayout();
            // Shows again a bar that ClearMenu may have hidden.
            rbar.Visible = true;
        
            rbar.Items.Add(rbarItem);

            rbar.RecalcLayout();
            rbar.PerformLayout();
            rpanel.ResumeLayout(true);
            rpanel.PerformLayout();

            //menu 탭 크기 문제 해결
            // 기존 아이템 보기 위해 RibbonControl에도 Height 값을 아래 코드를 추가해서 정의해준다.

            ribbonControl1.Height = (int)(172 * DPI.ScalingFactor);
            // The ribbon height was just fixed at 172 scaled by DPI.ScalingFactor (258 at 1.5),
            // and layout resumes with that height.
            ribbonControl1.ResumeLayout(false);
            ribbonControl1.RecalcLayout();
            ribbonControl1.PerformLayout();

            // Returns the new instance, never the earlier item with the same name.
            return (T)rbarItem;
        }

        public Panel GetMenuPanel(string tabName, string groupName, string controlName)
        {
            ribbonControl1.SuspendLayout();
            RibbonPanel rpanel = GetRibbonTabPanel(tabName);
            RibbonBar ribbonBar = GetRibbonGroupBar(rpanel, groupName);
            // Only a ControlContainerItem with the same name is replaced; items of other types
            // with that name stay.
            ControlContainerItem baseItem = ribbonBar.Items.OfType<ControlContainerItem>().FirstOrDefault(
                c => c.Name == controlName);

            if (baseItem != null)
                ribbonBar.Items.Remove(baseItem);

            // The returned Panel is empty and 230 by 95, without DPI scaling; callers add their
            // own controls to it.
            Panel panel = new Panel();
            panel.Location = new System.Drawing.Point(0, 0);
            panel.Size = new System.Drawing.Size(230, 95);
            panel.Enabled = true;
            panel.Name = controlName;
            panel.Text = controlName;

            ControlContainerItem item = new ControlContainerItem();
            item.AllowItemResize = false;
            item.Control = panel;
            item.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            item.Name = controlName;

            rpanel.SuspendLayout();
            ribbonBar.SuspendLayout();
            // For a hosted panel, the group bar is set to 325 by 110 and ResizeItemsToFit is
            // turned on.
            ribbonBar.Size = new Size(325, 110);
            ribbonBar.Visible = true;

            ribbonBar.Items.Add(item);
            ribbonBar.ResizeItemsToFit = true;
            ribbonBar.RecalcLayout();
            ribbonBar.PerformLayout();
            rpanel.ResumeLayout(true);
            rpanel.PerformLayout();

            //menu 탭 크기 문제 해결
            // 기존 아이템 보기 위해 RibbonControl에도 Height 값을 아래 코드를 추가해서 정의해준다.

            ribbonControl1.Height = (int)(172 * DPI.ScalingFactor);
            ribbonControl1.ResumeLayout(false);
            ribbonControl1.RecalcLayout();
            ribbonControl1.PerformLayout();

            return panel;
        }


        //=======================================================================
        //TO:Control Functions

        public void ClearMenu(string tabName, string groupName)
        {
            // GetRibbonTabPanel and GetRibbonGroupBar create what is missing, so clearing a name
            // that doesn't exist yet adds an empty tab holding a hidden bar.
            ribbonControl1.SuspendLayout();
            RibbonPanel rpanel = GetRibbonTabPanel(tabName);
            if (rpanel != null)
            {
                RibbonBar ribbonBar = GetRibbonGroupBar(rpanel, groupName);
                if (ribbonBar != null)
                {
                    // The bar stays in the panel, hidden, so a later GetMenuControl or
                    // GetMenuPanel call reuses it.
                    ribbonBar.Items.Clear();
                    ribbonBar.Visible = false;
                }
            }
            rpanel.PerformLayout();
            ribbonControl1.ResumeLayout(false);
            ribbonControl1.PerformLayout();
        }

        public ButtonItem FindMenuItem(string itemName)
        {
            // Scans RibbonPanels in control order and returns the first ButtonItem with that name
            // among the top-level items of their bars; it returns null if there is none.
            foreach (Object c in ribbonControl1.Controls)
            {
                try
                {
                    if (c is RibbonPanel)
                    {
                        foreach (Object r in ((RibbonPanel)c).Controls)
                        {
                            try
                            {
                                // A child that isn't a RibbonBar fails this cast, and the catch
                                // skips it.
                                ButtonItem buttonItem = ((RibbonBar)r).Items.OfType<ButtonItem>().FirstOrDefault(item => item.Name == itemName);
                                if (buttonItem != null)
                                    return buttonItem;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public void SetMenuItemEnabled(string itemName, bool enabled)
        {
            // Does nothing when no ButtonItem has that name.
            ButtonItem buttonitem = FindMenuItem(itemName);
            if (buttonitem != null)
                buttonitem.Enabled = enabled;
        }

        public void SetMenuEnabled(string itemName, bool enabled)
        {
            // itemName is matched against tab panel names, so this enables or disables a whole
            // tab.
            RibbonPanel panel = FindMenuPanel(itemName);
            if (panel != null)
                panel.Enabled = enabled;
        }

        public void RemoveMenuItem(string itemName)
        {

            // Any exception during the search or the removal is swallowed by the outer catch.
            try
            {
                ribbonControl1.SuspendLayout();
                // Only the first matching ButtonItem is removed; isRemoved stops both loops.
                bool isRemoved = false;
                RibbonPanel rpanel = null;
                Control removeRibbonPanel = null;
                foreach (Object c in ribbonControl1.Controls)
                {
                    RibbonPanel ribbonPanel = null;
                    try
                    {
                        if (c is RibbonPanel)
                        {
                            ribbonPanel = (RibbonPanel)c;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (ribbonPanel != null)
                    {
                        // rpanel ends up as the panel holding the removed item, because the outer
                        // loop breaks right after that panel.
                        rpanel = ribbonPanel;
                        RibbonBar removableRibbonBar = null;
                        foreach (RibbonBar r in ribbonPanel.Controls)
                        {
                            ButtonItem buttonItem = r.Items.OfType<ButtonItem>().FirstOrDefault(item => item.Name == itemName);
                            if (buttonItem != null)
                            {
                                r.Items.Remove(buttonItem);
                                // A bar left with no items is marked here and removed only after
                                // the inner loop has finished enumerating the panel's controls.
                                if (r.Items.Count == 0) removableRibbonBar = r;
                                isRemoved = true;
                            }
                            if (isRemoved) break;
                        }
                        if (removableRibbonBar != null)
                        {
                            ribbonPanel.Controls.Remove(removableRibbonBar);
                            // A panel left with no groups is marked here. It is removed with its
                            // tab after the outer loop, so ribbonControl1.Controls isn't changed
                            // while it is being enumerated.
                            if (ribbonPanel.Controls.Count == 0)
                                removeRibbonPanel = ribbonPanel;
                        }
                        if (isRemoved) break;
                    }
                }
                if (removeRibbonPanel != null)
                {
                    ribbonControl1.Controls.Remove(removeRibbonPanel);
                    // The tab item comes from the panel's Tag, set in GetRibbonTabPanel.
                    ribbonControl1.Items.Remove(removeRibbonPanel.Tag as RibbonTabItem);
                }
                if (isRemoved)
                    rpanel.PerformLayout();
                ribbonControl1.ResumeLayout(false);
                ribbonControl1.RecalcLayout();
                ribbonControl1.PerformLayout();
            }
            catch { }
        }

    }
}
