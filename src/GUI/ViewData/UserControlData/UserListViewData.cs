/*
 * Backs the user list: EditCommand passes the clicked list item to EditItem, which raises
 * BtnEditItemClicked with that item as sender so the hosting code can open an editor for it.
 */
using System;
using System.Windows.Input;
using TachiFox.GUI.ViewData.List;
using TachiFox.Properties;
using TachiFoxLib.Models;
using TachiFox.Properties.Resx.TFPro;
using System.Windows.Media.Imaging;
using TachiFoxLib;

namespace TachiFox.GUI.ViewData.UserControlData
{
    class UserListViewData : BaseManageViewData
    {
        public delegate void BtnEditItemClickedHandler(object sender, EventArgs args);

        public event BtnEditItemClickedHandler BtnEditItemClicked;

        private RelayCommand _editCommand;

        public CbxListItem SelectedItem;

        public BitmapImage ImageWarning
        {
            // Converts the embedded resource on every read.
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.Warning_icon); }
        }

        public BitmapImage ImageMagGlass
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.magnifyGlass); }
        }

        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    // Created once; a parameter that is not a CbxListItem becomes null and is
                    // ignored by EditItem.
                    _editCommand = new RelayCommand(param => EditItem(param as CbxListItem));
                }

                return _editCommand;
            }
        }

        public void EditItem(CbxListItem listItem)
        {
            if(listItem == null) return;
            // Copied to a local before the null check, so a handler removed in between does not
            // lead to a null call.
            BtnEditItemClickedHandler handler = BtnEditItemClicked;
            EventArgs args = new EventArgs();
            if (handler != null)
            {
                handler(listItem , args);
            }
        }

        internal static UserListViewData Create(string windowTitle, object userControlDataContext)
        {
            return new UserListViewData()
                       {
                           DisplayName = windowTitle,
                           UserControlDataContext = userControlDataContext,
                       };
        }
    }
}
