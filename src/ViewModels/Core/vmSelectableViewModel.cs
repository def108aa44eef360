/*
 * A view model for one selectable list entry with a key, display text, description and database
 * key. It can be filled from a reader row, as SqlListReader does. It raises OnSelectionChanged so
 * listeners can react when the entry's selection is set.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Core
{
    public class vmSelectableViewModel : vmBase
    {

        #region delegates

        public delegate void OnSelectionChangedHandler(object sender);

        #endregion
        #region variablen

        private bool isSelected = false;
        private string key = null;
        private string content = null;
        private string description = null;
        private object dbKey = null;

        #endregion
        #region ereignisse

        public event OnSelectionChangedHandler OnSelectionChanged;

        #endregion
        #region eigenschaften

        public bool IsSelected
        {
            get { return this.isSelected; }
            // The event fires on every assignment, even when the value did not change, because
            // SetProperty's result is not checked. It fires after PropertyChanged.
            set { SetProperty(ref this.isSelected, value); if (OnSelectionChanged != null) OnSelectionChanged(this); }
        }

        public string Key
        {
            get { return this.key; }
            set { SetProperty(ref this.key, value); }
        }

        public string Content
        {
            get { return this.content; }
            set { SetProperty(ref this.content, value); }
        }

        public string Description
        {
            get { return this.description; }
            set { SetProperty(ref this.description, value); }
        }

        public object DBKey
        {
            get { return this.dbKey; }
            set { SetProperty(ref this.dbKey, value); }
        }

        #endregion
        #region konstruktoren

        public vmSelectableViewModel()
        {

        }

        /// <summary>
        /// Only columns present in the row are read, so a query may return any subset of Key,
        /// Content, Description and IsSelected.
        /// </summary>
        public vmSelectableViewModel(IGenericReader _Reader)
        {
            if (_Reader.Contains("Key")) Key = _Reader.GetValue("Key").ToString();
            if (_Reader.Contains("Content")) Content = _Reader.GetValue("Content").ToString();
            if (_Reader.Contains("Description")) Description = _Reader.GetValue("Description").ToString();
            // Any non-blank value sets IsSelected to true.
            if (_Reader.Contains("IsSelected")) IsSelected = !string.IsNullOrWhiteSpace(_Reader.GetValue("IsSelected").ToString()) && _Reader.GetValue("IsSelected").ToString() != "" ? true : false;
        }

        #endregion
        #region methoden

        public override string ToString()
        {
            // Returns the raw key, so controls that show the item without a template display Key,
            // not Content.
            return key;
        }

        #endregion
    }
}
