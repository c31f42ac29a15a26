namespace TachiFoxLib.Models.Activate
{
    /// <summary>
    /// The portal that decides an activation. The program hands it in (Activation.Portal), as the
    /// portal's web service client is the program's.
    /// </summary>
    public interface IActivationPortal
    {
        /// <summary>
        /// Asks the portal to activate the installation with these customer data; isActivated is
        /// true only when the portal activated it. Returns the text that tells the outcome.
        /// </summary>
        string Activate(Activation activation, out bool isActivated);
    }
}
