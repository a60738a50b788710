/*
 * Wraps a ribbon LabelItem for plugins and keeps the ribbon laid out when its text changes.
 * Setting Text resizes the label, then suspends and relays out each RibbonBar in each RibbonPanel
 * of the shared ribbon control, so neighboring items move to fit the new width.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace ICCapture.Net
{
    /**
     * テキストの変更に対応するために拡張した
     */
    public class MenuLabel : LabelItem, PluginInterface.IMenuLabel, PluginInterface.IMenuBaseItem
    {
        public MenuLabel(string name)
        {
            this.Name = name;
            this.CanCustomize = false;
            this.AutoExpand = true;
        }

        public override string Text
        {
            get {
                return base.Text;
            }

            set {

                base.Text = value;
                // サイズ等の更新
                RecalcSize();
                Refresh();
                // With no shared ribbon control only the label itself is resized.
                var container = RibbonMenuUtil.ribbonControl1;

                if ( container != null ) {
                    container.SuspendLayout();

                    foreach ( Control c2 in container.Controls ) {
                        try {
                            if ( c2 is RibbonPanel ) {
                                RibbonPanel panel = (RibbonPanel)c2;
                                if ( panel != null ) {
                                    panel.SuspendLayout();
                                    foreach ( Control c3 in panel.Controls ) {
                                        try {
                                            // Controls that are not RibbonBar fail this cast and
                                            // are skipped by the empty catch.
                                            RibbonBar bar = (RibbonBar)c3;
                                            if ( bar != null ) {
                                                bar.SuspendLayout();
                                                bar.RecalcLayout();
                                                bar.ResumeLayout(false);
                                                bar.PerformLayout();
                                            }
                                        }
                                        catch { }
                                    }
                                    panel.ResumeLayout(true);
                                    panel.PerformLayout();
                                }
                            }
                        }
                        catch { }
                    }

                    // The container's layout is recalculated once, after every panel has been
                    // handled.
                    container.ResumeLayout(false);
                    container.RecalcLayout();
                    container.PerformLayout();
                }
            }
        }
    }
}
