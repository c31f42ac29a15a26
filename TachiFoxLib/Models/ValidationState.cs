namespace TachiFoxLib.Models
{
    /// <summary>
    /// One validation note on an activity (shown with it while editing).
    /// </summary>
    public class ValidationState
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
