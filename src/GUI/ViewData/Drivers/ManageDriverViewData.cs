/*
 * Backs the driver selection dialog. It wraps a checkbox list of driver items and exposes the
 * checked ones through SelectedItems. It ends with DialogResult Yes on Save or No on Cancel, then
 * closes. CanSave refreshes SelectedItems each time it is read, and Cancel relies on that snapshot
 * to decide whether to ask for confirmation.
 */
using System.Linq;
using System.Data.OleDb;
using System.Windows.Controls;
using System.Collections.Generic;
using Microsoft.Win32;

using TachiFox.GUI.View.Drivers;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib.Models;
using TachiFoxLib.Models.SQL;
using WPFControls;
using System.Windows;
using NLog;


namespace TachiFox.GUI.ViewData.Drivers
{
    internal sealed class ManageDriverViewData : BaseManageViewData
    {
        private RelayCommand _editCommand;

        // logging
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Properties  

        /// <summary>
        /// Reading this getter has a side effect: when the hosted context is a driver checkbox
        /// list, it copies the current selection into SelectedItems. Any other context type, or
        /// none, gives false and leaves SelectedItems unchanged.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (UserControlDataContext is CheckBoxListData<CbxDriverListItem>)
                {
                    var ctx = UserControlDataContext as CheckBoxListData<CbxDriverListItem>;
                    SelectedItems = ctx.SelectedItems.ToList();
                    return ctx.SelectedItems.Count > 0;
                }
                return false;
            }
        }
          
        public List<CbxDriverListItem> SelectedItems { get; set; }

        #endregion

        #region Methods
             
        internal static ManageDriverViewData Create(string title, string topText, object userControlDataContext, string bottomText)
        {
            return new ManageDriverViewData
            {
                Title = title,
                TextTop = topText,
                UserControlDataContext = userControlDataContext,
                TextBottom = bottomText
            };
        }
        #endregion


        #region Handlers

         public override void Save()
        {
            DialogResult = WPFMessageBoxResult.Yes;
            Close();
        }

        public override void Cancel()
        {                       
            // SelectedItems is only as fresh as the last CanSave read; with nothing selected, the
            // dialog closes at once without the Yes/No question.
            if (SelectedItems != null && SelectedItems.Count > 0)   // not for none data.
            {
                WPFMessageBoxResult result = WPFMessageBox.Show(Title, TachiFox.Properties.Resources.MsgCancel, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                if (result == WPFMessageBoxResult.Yes)
                {
                    logger.Trace("Manual initiated abortion.");
                    // No tells the caller to discard the selection.
                    DialogResult = WPFMessageBoxResult.No;
                    Close();
                }
            }
            else
            {
                DialogResult = WPFMessageBoxResult.No;
                Close();
            }
        }

        #endregion
    }
}
