namespace TachiFoxLib.Models.Communication
{
    /// <summary>
    /// A request id sent to the portal (Properties.RequestParameterValues).
    /// </summary>
    public class RequestParameter
    {
        public string Id { get; set; }
    }
}
