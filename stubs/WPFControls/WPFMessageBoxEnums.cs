// Stand-in for the outside WPFControls assembly (no registry serves it): the enums of WPFMessageBox.
// The program spells some members two ways (OK/Ok, OKCancel/OkCancel, NONE/None, Info/Information);
// each pair is one value.

namespace WPFControls
{
    /// <summary>The buttons a WPFMessageBox shows.</summary>
    public enum WPFMessageBoxButtons
    {
        OK,
        Ok = OK,
        OKCancel,
        OkCancel = OKCancel,
        YesNo,
        /// <summary>Save, Don't save and Cancel; "Don't save" answers No.</summary>
        SaveNotsave
    }

    /// <summary>The picture a WPFMessageBox shows beside its text.</summary>
    public enum WPFMessageBoxImage
    {
        None,
        Information,
        Info = Information,
        Asterisk,
        Warning,
        Exclamation,
        Alert,
        Error,
        Question,
        Checkmark,
        OK,
        Ok = OK
    }

    /// <summary>The button the user pressed; None when the box was closed without a choice.</summary>
    public enum WPFMessageBoxResult
    {
        None,
        NONE = None,
        OK,
        Ok = OK,
        Cancel,
        Yes,
        No,
        Save
    }
}
