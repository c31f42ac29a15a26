namespace TachiFoxLib.Models.Communication
{
    /// <summary>
    /// An action the portal orders (e.g. updateIni, validateIniSign, doShutdown).
    /// </summary>
    public class ResponseParameter
    {
        public string Action { get; set; }
    }
}
