using TachiFox.GUI.View;
using TachiFox.GUI.ViewData;
using TachiFoxLib.Models;

namespace TachiFox
{
    /// <summary>
    /// The start's licence part: the one way into the activation window, at the first start and
    /// whenever the portal asks for a new activation.
    /// </summary>
    public static class Prolog
    {
        /// <summary>
        /// Shows the activation window (isEditMode: the stored data are being changed) and returns
        /// whether the portal activated the installation there.
        /// </summary>
        public static bool ShowActivationWindow(bool isEditMode)
        {
            Activation activation = Activation.Load();
            ActivationWindows window = new ActivationWindows();
            ActivationViewData viewData = new ActivationViewData(activation, isEditMode);
            viewData.RequestClose += window.Close;
            window.DataContext = viewData;
            window.ShowDialog();
            return activation.IsActivationValid;
        }
    }
}
