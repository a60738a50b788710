using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BRARERIX.Ui;

namespace ICCapture.Net
{
    [System.ComponentModel.DesignerCategory("code")]
    [System.ComponentModel.ToolboxItem(true)]
    public class MenuPropertyPageButton : MenuButton, IMenuBaseItem
    {
        /// <summary>
        /// _panel is the control shown in the popup; _container is the child that callers fill
        /// through PanelContainer.
        /// </summary>
        private Panel _panel;
        private Panel _container;

        private BRARERIX.Ui.ParameterContainer paramContainer;

        public event EventHandler ValueChanged;
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        public event EventHandler UpdateItems;
        protected void OnUpdateItems()
        {
            if (UpdateItems != null)
                UpdateItems(this, EventArgs.Empty);
        }

        public event EventHandler AutoChanged;
        protected void OnAutoChanged()
        {
            if (AutoChanged != null)
                AutoChanged(this, EventArgs.Empty);
        }


        public MenuPropertyPageButton(string name)
            : base(name)
        {
            ItemContainer container = new ItemContainer();
            ControlContainerItem item = new ControlContainerItem();

            _panel = new Panel();
            _panel.BackColor = SystemColors.ControlLightLight;

            _container = new Panel();
            _container.BackColor = SystemColors.ControlLightLight;
            // At this point the panel still has its default size; both sizes are set again further
            // down.
            _container.Parent = _panel;
            _container.Location = new System.Drawing.Point(0, 0);
            _container.Size = new System.Drawing.Size(_panel.Size.Width, _panel.Size.Height);
            // No right anchor, so widening the popup panel does not widen the container; Resize
            // sets both explicitly.
            _container.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));

            container.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            container.SubItems.AddRange(new BaseItem[] { item });
            container.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            item.AllowItemResize = true;
            item.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            item.Control = _panel;

            _panel.Size = new Size(600, 300);
            _container.Size = _panel.Size;

            // UpdateItems is raised before focusing so that subscribers can rebuild the page
            // content each time the popup opens.
            this.PopupOpen += (s, e) =>
            {
                OnUpdateItems();
                _panel.Focus(); 
            };
            this.AutoExpandOnClick = true;
            this.CanCustomize = false;
            this.ButtonStyle = eButtonStyle.ImageAndText;
            this.ButtonImagePosition = ImagePosition.Top;
            this.RibbonWordWrap = false;
            this.ShowSubItems = false;
            this.SubItemsExpandWidth = 14;
            this.SubItems.AddRange(new[] { container });
        }

        public Control PanelContainer
        {
            get { return _container; }
        }

        public void Resize(Size s)
        {
            _panel.Size = s;
            _container.Size = s;
        }

        /// <summary>
        /// Only the localization resource is assigned; the view, property list and ignore list are
        /// not used here.
        /// </summary>
        public void Update(IMainView view, List<ImageSource.Property> properties, List<ImageSource.PropertyElementID> ignore = null)
        {
            Util.LocalizationManager.Resource = Localization.ResourceManager;
        }
     }
}
