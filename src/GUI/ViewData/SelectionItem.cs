/*
 * Holds one selectable entry for binding, pairing an ID of type T with a Title of type K, plus a
 * background brush and tooltip. Only IsSelected raises PropertyChanged, and only when its value
 * changes.
 */
using System.ComponentModel;
using System.Windows.Media;


namespace TachiFox.GUI.ViewData
{
    public class SelectionItem<T, K> : INotifyPropertyChanged
    {
        /// <summary>
        /// Black until a caller assigns another brush.
        /// </summary>
        private Brush _background = Brushes.Black;
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public T ID { get; set; }
        public K Title { get; set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Assigning the current value returns early, so no event fires.
                if (isSelected == value)
                    return;

                isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }

        public string ToolTip { get; set; }

        private void RaisePropertyChanged(string prop)
        {
            // The event is null with no subscribers, so this check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
