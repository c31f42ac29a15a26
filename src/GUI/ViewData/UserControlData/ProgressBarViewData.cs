/*
 * Carries the state of a progress display. Width and Height are plain values, while progress,
 * visibility and status text raise a change notification only when their value actually changes.
 */
using System.Windows;

namespace TachiFox.GUI.ViewData.UserControlData {
    public class ProgressBarViewData : BaseViewData {
        private int _currentProgress;

        /// <summary>
        /// Width and Height raise no change notification, unlike the three properties below, so a
        /// binding is not told when they are set later.
        /// </summary>
        public double Width {
            get;
            set;
        }

        public double Height {
            get;
            set;
        }

        public int CurrentProgress {
            get {
                return _currentProgress;
            }
            set {

                // Setting the same number again raises no notification, so repeated reports of one
                // value don't reach the bindings.
                if (_currentProgress != value) {
                    _currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }
            }
        }

        /// <summary>
        /// Starts Hidden, so the progress display is not shown until a caller sets it to Visible.
        /// </summary>
        private Visibility _progressVisibility = Visibility.Hidden;

        public Visibility ProgressVisibility {
            get {
                return _progressVisibility;
            }
            set {
                if (_progressVisibility != value) {
                    _progressVisibility = value;
                    OnPropertyChanged("ProgressVisibility");
                }
            }
        }

        private string _statusText;

        public string StatusText {
            get {
                return _statusText;
            }
            set {
                if (_statusText != value) {
                    _statusText = value;
                    OnPropertyChanged("StatusText");
                }
            }
        }
    }
}
