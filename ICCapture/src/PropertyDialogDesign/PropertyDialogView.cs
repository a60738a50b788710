/*
 * Defines the contract between a property dialog window and its controller. The window raises
 * events for loading, value changes, update and default clicks, description updates and search
 * text. The controller fills the window with categories, pages and typed controls.
 */
using System;
using System.Collections.Generic;

namespace PropertyDialogDesign
{
    internal interface PropertyDialogView
    {
        event EventHandler<LoadEventArgs> LoadItems;

        event EventHandler<PropertyChangedEventArgs> PropertyValueChanged;

        event EventHandler UpdateClicked;

        event EventHandler SetDefaultValuesClicked;

        event EventHandler<PropertyChangedEventArgs> DescriptionUpdate;

        event EventHandler<SearchEventArgs> SearchTextChanged;

        void Reset();

        void Show(System.Windows.Forms.IWin32Window owner);

        string SelectedCategory { get; set; }

        IEnumerable<BRARERIX.Ui.Controls.PropertyElementRow> AllElements { get; }

        void UpdateTableLayout(BRARERIX.Ui.AccordionPage page);

        void Updatelayout(List<PropertyCategory> Categories);

        /// <summary>
        /// Paired with EndUpdate, while BeginPageUpdate pairs with EndPageUpdate.
        /// </summary>
        void BeginUpdate();

        void EndUpdate();

        void BeginPageUpdate();

        void EndPageUpdate();

        void RemoveCategory(string name);

        /// <summary>
        /// Each Add method places one control under a category and page, bound to one property
        /// interface, with separate flags for availability and visibility.
        /// </summary>
        void AddAbsValueCtrl(string category, string page, string name, ImageSource.AbsoluetValueInterface itf, bool available, bool visible);

        void AddRangeCtrl(string category, string page, string name, ImageSource.RangeInterface itf, bool available, bool visible);

        void AddSwitchCtrl(string category, string page, string name, ImageSource.SwitchInterface itf, bool available, bool visible);

        void AddMapStringCtrl(string category, string page, string name, ImageSource.ListValueInterface itf, bool available, bool visible);

        void AddButtonCtrl(string category, string page, string name, ImageSource.ButtonInterface itf, bool available, bool visible);
    }
}
