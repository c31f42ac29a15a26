namespace TachiFox.Common
{
    public static class Common
    {
        public const string PROG_Name = "TachiFox-Pro";
    }

    /// <summary>
    /// Time models of the working-time rules; the values are the stored TimeModel setting.
    /// </summary>
    public enum TimeModel
    {
        ARV2011 = 0,
        EU2006 = 1,
        ARV1995 = 2
    }

    /// <summary>
    /// How report times are shown; the values are the stored RapportTime setting and match
    /// TachiFoxLib.Models.Base.ReportTime.
    /// </summary>
    public enum TimeType
    {
        UTC = 0,
        Local = 1
    }

    /// <summary>
    /// The program's languages; the values are the stored Language setting.
    /// </summary>
    public enum ProgramLanguage
    {
        DE = 1,
        FR = 2
    }
}
