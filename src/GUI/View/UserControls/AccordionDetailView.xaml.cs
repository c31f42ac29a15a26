/*
 * Makes this view's expanders act as an accordion. Each Expanded handler forces its own expander
 * open and collapses the other four, so only one section stays open after any handler runs. The
 * null checks guard sibling fields that may not be assigned yet if a handler fires while the XAML
 * is still loading.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaction logic for AccordionDetailView.xaml
    /// </summary>
    public partial class AccordionDetailView : UserControl
    {

        public AccordionDetailView()
        {
            // InitializeComponent assigns the named expanders as it parses. An Expanded event
            // raised during this call can reach a handler while expanders declared later are still
            // null.
            InitializeComponent();
        }

        #region accordeon event handlers
        /// <summary>
        /// Event handler when expanded overview accordeon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expOverView_Expanded(object sender, RoutedEventArgs e)
        {
            // Setting the sender's IsExpanded to true again is a no-op. Setting the siblings to
            // false raises their Collapsed events, not Expanded, so these handlers never call each
            // other recursively.
            expOverView.IsExpanded = true;
            if (expGraphic != null)
            {
                expGraphic.IsExpanded = false;
            }
            if (expReport != null)
            {
                expReport.IsExpanded = false;
            }
            if (expPrognosisFuture != null)
            {
                expPrognosisFuture.IsExpanded = false;
            }
            if (expPrognosisHistory != null)
            {
                expPrognosisHistory.IsExpanded = false;
            }

        }
        /// <summary>
        /// Event handler when expanded graphic accordeon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expGraphic_Expanded(object sender, RoutedEventArgs e)
        {
            expGraphic.IsExpanded = true;
            // Unlike the overview handler, this one and the three below set expOverView, expReport
            // and expGraphic with no null check. They assume those fields exist by the time these
            // handlers run.
            expOverView.IsExpanded = false;
            expReport.IsExpanded = false;
            if (expPrognosisFuture != null)
            {
                expPrognosisFuture.IsExpanded = false;
            }
            if (expPrognosisHistory != null)
            {
                expPrognosisHistory.IsExpanded = false;
            }
        }
        /// <summary>
        /// Event handler when expanded report accordeon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expReport_Expanded(object sender, RoutedEventArgs e)
        {
            expReport.IsExpanded = true;
            expOverView.IsExpanded = false;
            expGraphic.IsExpanded = false;
            if (expPrognosisFuture != null)
            {
                expPrognosisFuture.IsExpanded = false;
            }
            if (expPrognosisHistory != null)
            {
                expPrognosisHistory.IsExpanded = false;
            }
        }


        /// <summary>
        /// Event handler when expanded prog history
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expPrognosisHistory_Expanded(object sender, RoutedEventArgs e)
        {
            // For example, opening history collapses report, overview, graphic and future, leaving
            // history as the only open section.
            expPrognosisHistory.IsExpanded = true;
            expReport.IsExpanded = false;
            expOverView.IsExpanded = false;
            expGraphic.IsExpanded = false;
            if (expPrognosisFuture != null)
            {
                expPrognosisFuture.IsExpanded = false;
            }
        }
        /// <summary>
        /// Event handler when expanded prog future
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expPrognosisFuture_Expanded(object sender, RoutedEventArgs e)
        {
            // The order of the collapse steps has no effect, because each assignment changes only
            // its own expander.
            expPrognosisFuture.IsExpanded = true;
            if (expPrognosisHistory != null)
            {
                expPrognosisHistory.IsExpanded = false;
            }
            expReport.IsExpanded = false;
            expOverView.IsExpanded = false;
            expGraphic.IsExpanded = false;
        }
        #endregion
    }
}
