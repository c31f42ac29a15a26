/*
 * Holds the data for the home workspace. It keeps lists of vehicle, driver and card entries, where
 * each entry carries an identification, an integer state and a tooltip text, and it offers two
 * status icons for the view to bind.
 */
namespace TachiFox.GUI.ViewData.UserControlData {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Imaging;

    using TachiFoxLib;

    internal class HomeViewData : WorkspaceViewData {
        /// <summary>
        /// cardItems is optional; when it is omitted, CardItems stays null, so anything bound to it
        /// must cope with a missing list.
        /// </summary>
        public static HomeViewData Create(string displayName, List<VehicleDriverItem> vehicleItems, List<VehicleDriverItem> driverItems, List<VehicleDriverItem> cardItems = null) {
            return new HomeViewData {
                DisplayName = displayName,
                VehicleItems = vehicleItems,
                DriverItems = driverItems,
                CardItems = cardItems
            };
        }

        public List<VehicleDriverItem> VehicleItems {
            get;
            set;
        }


        public List<VehicleDriverItem> DriverItems {
            get;
            set;
        }

        public List<VehicleDriverItem> CardItems {
            get;
            set;
        }

        public BitmapImage ImageWarning {
            get {
                // Nothing is cached, so every read calls ToBitmapImage on the resource again and
                // returns that result.
                return Properties.Resources.Warning_icon.ToBitmapImage();
            }
        }

        public BitmapImage ImageOk {
            get {
                return Properties.Resources.Ok_icon.ToBitmapImage();
            }
        }
    }

    public class VehicleDriverItem {
        public string Identification {
            get;
            set;
        }

        public int State {
            get;
            set;
        }

        public string ToolTipInfo {
            get;
            set;
        }
    }
}
