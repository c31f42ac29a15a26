namespace TachiFox.Properties.Resx.TFPro {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie anschließend ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public class TFProUIStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TFProUIStrings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TachiFox.Properties.Resx.TFPro.TFProUIStrings", typeof(TFProUIStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungssuchen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All ähnelt.
        /// </summary>
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 26-Week history ähnelt.
        /// </summary>
        public static string ARV26WeekHistory {
            get {
                return ResourceManager.GetString("ARV26WeekHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 26 Week prognosis ähnelt.
        /// </summary>
        public static string ARV26WeekPrognosis {
            get {
                return ResourceManager.GetString("ARV26WeekPrognosis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selects the path for database and download files
        ///     ähnelt.
        /// </summary>
        public static string BackupPath_Info {
            get {
                return ResourceManager.GetString("BackupPath_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The data are very important, be sure to choose the right location! ähnelt.
        /// </summary>
        public static string BackupPath_Info_DataAreImportant {
            get {
                return ResourceManager.GetString("BackupPath_Info_DataAreImportant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edit the path to the database and download files ähnelt.
        /// </summary>
        public static string BackupPath_Info_Edit {
            get {
                return ResourceManager.GetString("BackupPath_Info_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To create a backup, select an external device ähnelt.
        /// </summary>
        public static string BackupPath_Info_ExternalDevice {
            get {
                return ResourceManager.GetString("BackupPath_Info_ExternalDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select the data folder ähnelt.
        /// </summary>
        public static string BackupPath_Title {
            get {
                return ResourceManager.GetString("BackupPath_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die              Your Licence { 0 } includes { 1 }. {2} users already exists. Please use another filter option
        ///             to find the driver again, or reduce the amount of existing cards above. ähnelt.
        /// </summary>
        public static string CardNewCard_Info_MaxUser {
            get {
                return ResourceManager.GetString("CardNewCard_Info_MaxUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die City ähnelt.
        /// </summary>
        public static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die alias ähnelt.
        /// </summary>
        public static string ColCaptionAlias {
            get {
                return ResourceManager.GetString("ColCaptionAlias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die at date ähnelt.
        /// </summary>
        public static string ColCaptionAtDate {
            get {
                return ResourceManager.GetString("ColCaptionAtDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Card expiry date ähnelt.
        /// </summary>
        public static string ColCaptionCardExpiryDate {
            get {
                return ResourceManager.GetString("ColCaptionCardExpiryDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Card number ähnelt.
        /// </summary>
        public static string ColCaptionCardNumber {
            get {
                return ResourceManager.GetString("ColCaptionCardNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die First name ähnelt.
        /// </summary>
        public static string ColCaptionFirstName {
            get {
                return ResourceManager.GetString("ColCaptionFirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last activity ähnelt.
        /// </summary>
        public static string ColCaptionLastActivity {
            get {
                return ResourceManager.GetString("ColCaptionLastActivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last day downloaded ähnelt.
        /// </summary>
        public static string ColCaptionLastDownloadedDay {
            get {
                return ResourceManager.GetString("ColCaptionLastDownloadedDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last media reading ähnelt.
        /// </summary>
        public static string ColCaptionLastMediaReading {
            get {
                return ResourceManager.GetString("ColCaptionLastMediaReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last name ähnelt.
        /// </summary>
        public static string ColCaptionLastName {
            get {
                return ResourceManager.GetString("ColCaptionLastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Registration number ähnelt.
        /// </summary>
        public static string ColCaptionRegistrationNbr {
            get {
                return ResourceManager.GetString("ColCaptionRegistrationNbr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        public static string ColCaptionStatus {
            get {
                return ResourceManager.GetString("ColCaptionStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die to date ähnelt.
        /// </summary>
        public static string ColCaptionToDate {
            get {
                return ResourceManager.GetString("ColCaptionToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comment ähnelt.
        /// </summary>
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company Address ähnelt.
        /// </summary>
        public static string CompanyAddress {
            get {
                return ResourceManager.GetString("CompanyAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company Card Expiry Warning ähnelt.
        /// </summary>
        public static string CompanyCardExpiryWarning {
            get {
                return ResourceManager.GetString("CompanyCardExpiryWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company Card Readout Warning ähnelt.
        /// </summary>
        public static string CompanyCardReadoutWarning {
            get {
                return ResourceManager.GetString("CompanyCardReadoutWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company Name ähnelt.
        /// </summary>
        public static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap DeleteSymbol {
            get {
                object obj = ResourceManager.GetObject("DeleteSymbol", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Description ähnelt.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Complete data ähnelt.
        /// </summary>
        public static string DLKeyAll {
            get {
                return ResourceManager.GetString("DLKeyAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die four weeks ähnelt.
        /// </summary>
        public static string DLKeyFourWeeks {
            get {
                return ResourceManager.GetString("DLKeyFourWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die one month ähnelt.
        /// </summary>
        public static string DLKeyOneMonth {
            get {
                return ResourceManager.GetString("DLKeyOneMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die one week ähnelt.
        /// </summary>
        public static string DLKeyOneWeek {
            get {
                return ResourceManager.GetString("DLKeyOneWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die since last download ähnelt.
        /// </summary>
        public static string DLKeySinceLastDownload {
            get {
                return ResourceManager.GetString("DLKeySinceLastDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die six months ähnelt.
        /// </summary>
        public static string DLKeySixMonths {
            get {
                return ResourceManager.GetString("DLKeySixMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die three months ähnelt.
        /// </summary>
        public static string DLKeyThreeMonths {
            get {
                return ResourceManager.GetString("DLKeyThreeMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die three weeks ähnelt.
        /// </summary>
        public static string DLKeyThreeWeeks {
            get {
                return ResourceManager.GetString("DLKeyThreeWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die two weeks ähnelt.
        /// </summary>
        public static string DLKeyTwoWeeks {
            get {
                return ResourceManager.GetString("DLKeyTwoWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die two years ähnelt.
        /// </summary>
        public static string DLKeyTwoYears {
            get {
                return ResourceManager.GetString("DLKeyTwoYears", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die one year ähnelt.
        /// </summary>
        public static string DLKeyYear {
            get {
                return ResourceManager.GetString("DLKeyYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Clean up memory ähnelt.
        /// </summary>
        public static string DownloadKey_CleanUp {
            get {
                return ResourceManager.GetString("DownloadKey_CleanUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure that all files in download key should be deleted? ähnelt.
        /// </summary>
        public static string DownloadKey_CleanUpConfirm {
            get {
                return ResourceManager.GetString("DownloadKey_CleanUpConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The configuration file for for the download key was successfully downloaded from the portal. ähnelt.
        /// </summary>
        public static string DownloadKey_Config {
            get {
                return ResourceManager.GetString("DownloadKey_Config", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The configuration file for the download key was successfully downloaded from the TachiFox portal. ähnelt.
        /// </summary>
        public static string DownloadKey_ConfigFileCopied {
            get {
                return ResourceManager.GetString("DownloadKey_ConfigFileCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sufficient memory space is available. ähnelt.
        /// </summary>
        public static string DownloadKey_FreeSpaceOK {
            get {
                return ResourceManager.GetString("DownloadKey_FreeSpaceOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The download key memory is empty! ähnelt.
        /// </summary>
        public static string DownloadKey_NoFilesDeleted {
            get {
                return ResourceManager.GetString("DownloadKey_NoFilesDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Read data ähnelt.
        /// </summary>
        public static string DownloadKey_ReadData {
            get {
                return ResourceManager.GetString("DownloadKey_ReadData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you want to download new data from the {0} portal? ähnelt.
        /// </summary>
        public static string DownloadKey_ReadData_Quest {
            get {
                return ResourceManager.GetString("DownloadKey_ReadData_Quest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An driver card expires soon ähnelt.
        /// </summary>
        public static string DriverCardExpiryWarning {
            get {
                return ResourceManager.GetString("DriverCardExpiryWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An driver card needs to be read now ähnelt.
        /// </summary>
        public static string DriverCardReadoutWarning {
            get {
                return ResourceManager.GetString("DriverCardReadoutWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Should the driver not longer appear?ähnelt.
        /// </summary>
        public static string DriverCheckBoxToolTip {
            get {
                return ResourceManager.GetString("DriverCheckBoxToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Driver options ähnelt.
        /// </summary>
        public static string DriverFilter {
            get {
                return ResourceManager.GetString("DriverFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The filter option above can be used to search for a specific driver ähnelt.
        /// </summary>
        public static string DriverManagementBottomText {
            get {
                return ResourceManager.GetString("DriverManagementBottomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Driver ähnelt.
        /// </summary>
        public static string DriverManagementTitle {
            get {
                return ResourceManager.GetString("DriverManagementTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To read the data of chosen driver, select the connected device and click on download button. 
        ///
        ///If the read process has finished, the data is automatically transfered to TachiFox.ähnelt.
        /// </summary>
        public static string DriverManagementTopText {
            get {
                return ResourceManager.GetString("DriverManagementTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selecting a driverähnelt.
        /// </summary>
        public static string DriverSelectComboBoxInfo {
            get {
                return ResourceManager.GetString("DriverSelectComboBoxInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a driverähnelt.
        /// </summary>
        public static string DriverSelectListItemInfo {
            get {
                return ResourceManager.GetString("DriverSelectListItemInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die complete;first week;last week;intermediate period ähnelt.
        /// </summary>
        public static string DriverStatusEditSelectionList {
            get {
                return ResourceManager.GetString("DriverStatusEditSelectionList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 0;1;2;3 ähnelt.
        /// </summary>
        public static string DriverStatusEditSelectionListIdx {
            get {
                return ResourceManager.GetString("DriverStatusEditSelectionListIdx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die active;not relevant ähnelt.
        /// </summary>
        public static string DriverStatusSelectionList {
            get {
                return ResourceManager.GetString("DriverStatusSelectionList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 0;1 ähnelt.
        /// </summary>
        public static string DriverStatusSelectionListIdx {
            get {
                return ResourceManager.GetString("DriverStatusSelectionListIdx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Driver ähnelt.
        /// </summary>
        public static string DriverTitle {
            get {
                return ResourceManager.GetString("DriverTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleted items ähnelt.
        /// </summary>
        public static string File_DeletedItems {
            get {
                return ResourceManager.GetString("File_DeletedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please connect a vehicle unit to start the reading process.ähnelt.
        /// </summary>
        public static string FileProgressInfo {
            get {
                return ResourceManager.GetString("FileProgressInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die from ähnelt.
        /// </summary>
        public static string From_Time {
            get {
                return ResourceManager.GetString("From_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Below you can create a new holiday calendar or edit a existing one.ähnelt.
        /// </summary>
        public static string HoldayCalendarTopText {
            get {
                return ResourceManager.GetString("HoldayCalendarTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose days in the table above, to mark them as holiday days.ähnelt.
        /// </summary>
        public static string HolidayCalendarDayOverviewTitle {
            get {
                return ResourceManager.GetString("HolidayCalendarDayOverviewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save day(s)ähnelt.
        /// </summary>
        public static string HolidayCalendarDaySave {
            get {
                return ResourceManager.GetString("HolidayCalendarDaySave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure, that you want to save the currently selected days?ähnelt.
        /// </summary>
        public static string HolidayCalendarDaySaveQuestion {
            get {
                return ResourceManager.GetString("HolidayCalendarDaySaveQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Calendarsähnelt.
        /// </summary>
        public static string HolidayCalendarMenu {
            get {
                return ResourceManager.GetString("HolidayCalendarMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create calendarähnelt.
        /// </summary>
        public static string HolidayCalendarMenuCreate {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create/edit settingsähnelt.
        /// </summary>
        public static string HolidayCalendarMenuCreateAndEdit {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuCreateAndEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mark daysähnelt.
        /// </summary>
        public static string HolidayCalendarMenuCreateDay {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuCreateDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New calendarähnelt.
        /// </summary>
        public static string HolidayCalendarMenuCreateScheme {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuCreateScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete daysähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteDay {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No days are marked as public holiday in that year. Please select a different year.ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteDayError {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteDayError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure, that you want to delete all public holidays of {0}?ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteDayQuestion {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteDayQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete calendarähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteScheme {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die It is not possible to delete the calendar from the year 2001.ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteSchemeError {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteSchemeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The public holiday calendar from the given year is related to a driver and therefore cannot be deleted.
        ///Should a public holiday calendar be deleted, first of all, the applicable driver has to be changed.ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteSchemeIsRelatedToUser {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteSchemeIsRelatedToUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure, that you want to delete the calendar for the year {0}?ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteSchemeQuestion {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteSchemeQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All public holidays related to the selected year will also be deleted.ähnelt.
        /// </summary>
        public static string HolidayCalendarMenuDeleteSchemeQuestionYear {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuDeleteSchemeQuestionYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Editähnelt.
        /// </summary>
        public static string HolidayCalendarMenuEdit {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show overviewähnelt.
        /// </summary>
        public static string HolidayCalendarMenuShow {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update calendarähnelt.
        /// </summary>
        public static string HolidayCalendarMenuUpdateScheme {
            get {
                return ResourceManager.GetString("HolidayCalendarMenuUpdateScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No public holidays are marked in the selected year. To create public holidays, use the &quot;Create day&quot; function from the navigation bar.ähnelt.
        /// </summary>
        public static string HolidayCalendarNoDay {
            get {
                return ResourceManager.GetString("HolidayCalendarNoDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No calendar exists in the selected year. To create a new calendar, use the &quot;Create calendar&quot; function from the navigation bar.ähnelt.
        /// </summary>
        public static string HolidayCalendarNoScheme {
            get {
                return ResourceManager.GetString("HolidayCalendarNoScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Optionsähnelt.
        /// </summary>
        public static string HolidayCalendarOptions {
            get {
                return ResourceManager.GetString("HolidayCalendarOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Try again.ähnelt.
        /// </summary>
        public static string HolidayCalendarSaveSchemeAgain {
            get {
                return ResourceManager.GetString("HolidayCalendarSaveSchemeAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The calendar could not be created because an error occurred.ähnelt.
        /// </summary>
        public static string HolidayCalendarSaveSchemeErrorAndTryAgain {
            get {
                return ResourceManager.GetString("HolidayCalendarSaveSchemeErrorAndTryAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Changes could not be saved, because a calender with the given year name already exists.ähnelt.
        /// </summary>
        public static string HolidayCalendarSaveSchemeNotPossible {
            get {
                return ResourceManager.GetString("HolidayCalendarSaveSchemeNotPossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The calendar has been created successfully.ähnelt.
        /// </summary>
        public static string HolidayCalendarSaveSchemeOk {
            get {
                return ResourceManager.GetString("HolidayCalendarSaveSchemeOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Icon_Driver_24x24 {
            get {
                object obj = ResourceManager.GetObject("Icon_Driver_24x24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Icon_Vehicle_24x24 {
            get {
                object obj = ResourceManager.GetObject("Icon_Vehicle_24x24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Inactive drivers ähnelt.
        /// </summary>
        public static string IncludeInactivePersons {
            get {
                return ResourceManager.GetString("IncludeInactivePersons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Inactive vehicles ähnelt.
        /// </summary>
        public static string IncludeInactiveVehicles {
            get {
                return ResourceManager.GetString("IncludeInactiveVehicles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Issuing member state ähnelt.
        /// </summary>
        public static string IssuingAuthorityMemberState {
            get {
                return ResourceManager.GetString("IssuingAuthorityMemberState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Issuing authority name ähnelt.
        /// </summary>
        public static string IssuingAuthorityName {
            get {
                return ResourceManager.GetString("IssuingAuthorityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Language ähnelt.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Licence details ähnelt.
        /// </summary>
        public static string LicenceInfo {
            get {
                return ResourceManager.GetString("LicenceInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Max number of vehicle units ähnelt.
        /// </summary>
        public static string LicenceInfo_MaxVehicle {
            get {
                return ResourceManager.GetString("LicenceInfo_MaxVehicle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Max number of vehicle units overview ähnelt.
        /// </summary>
        public static string LicenceInfo_MaxVehicleSelected {
            get {
                return ResourceManager.GetString("LicenceInfo_MaxVehicleSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Max number of drivers ähnelt.
        /// </summary>
        public static string LicenceInfo_NewDriver {
            get {
                return ResourceManager.GetString("LicenceInfo_NewDriver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Max number of vehicles ähnelt.
        /// </summary>
        public static string LicenceInfo_NewVehicle {
            get {
                return ResourceManager.GetString("LicenceInfo_NewVehicle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose file destination ähnelt.
        /// </summary>
        public static string MenuChooseBackupPath {
            get {
                return ResourceManager.GetString("MenuChooseBackupPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company ähnelt.
        /// </summary>
        public static string MenuPerson {
            get {
                return ResourceManager.GetString("MenuPerson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is already an existing entry with this description value.ähnelt.
        /// </summary>
        public static string MsgValidationDescriptionAlreadyExist {
            get {
                return ResourceManager.GetString("MsgValidationDescriptionAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is already an existing entry with this index value.ähnelt.
        /// </summary>
        public static string MsgValidationIndexAlreadyExist {
            get {
                return ResourceManager.GetString("MsgValidationIndexAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A text or decimal value is missing.ähnelt.
        /// </summary>
        public static string MsgValidationStringIsMissing {
            get {
                return ResourceManager.GetString("MsgValidationStringIsMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The value exceeds {0} digits.ähnelt.
        /// </summary>
        public static string MsgValidationStringValueAbove {
            get {
                return ResourceManager.GetString("MsgValidationStringValueAbove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The number is less than 0.ähnelt.
        /// </summary>
        public static string MsgValidationStringValueBelow {
            get {
                return ResourceManager.GetString("MsgValidationStringValueBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No entries available ähnelt.
        /// </summary>
        public static string NoEntriesExist {
            get {
                return ResourceManager.GetString("NoEntriesExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All ähnelt.
        /// </summary>
        public static string NotAny {
            get {
                return ResourceManager.GetString("NotAny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Configurationsähnelt.
        /// </summary>
        public static string OwnConfiguration {
            get {
                return ResourceManager.GetString("OwnConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Planned absences ähnelt.
        /// </summary>
        public static string PlannedAbsences {
            get {
                return ResourceManager.GetString("PlannedAbsences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Download data ähnelt.
        /// </summary>
        public static string QuestReadData {
            get {
                return ResourceManager.GetString("QuestReadData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Region ähnelt.
        /// </summary>
        public static string Region {
            get {
                return ResourceManager.GetString("Region", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Regions_CH ähnelt.
        /// </summary>
        public static string Regions_CH {
            get {
                return ResourceManager.GetString("Regions_CH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 26Weeks ähnelt.
        /// </summary>
        public static string Report26Week {
            get {
                return ResourceManager.GetString("Report26Week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select driver first ähnelt.
        /// </summary>
        public static string ReportMovement_SelectInfo {
            get {
                return ResourceManager.GetString("ReportMovement_SelectInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Personal Use (Driver Dependent) ähnelt.
        /// </summary>
        public static string ReportMovement_Type_DriverDependent {
            get {
                return ResourceManager.GetString("ReportMovement_Type_DriverDependent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Private Use (Unknown Driver) ähnelt.
        /// </summary>
        public static string ReportMovement_Type_DriverIndependent {
            get {
                return ResourceManager.GetString("ReportMovement_Type_DriverIndependent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Other Movements (Driver) ähnelt.
        /// </summary>
        public static string ReportMovementExternalDriver {
            get {
                return ResourceManager.GetString("ReportMovementExternalDriver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Other Movements ähnelt.
        /// </summary>
        public static string ReportMovementExternalRides {
            get {
                return ResourceManager.GetString("ReportMovementExternalRides", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Special Days (year / user) ähnelt.
        /// </summary>
        public static string ReportSpecialDaysPerYearAndUser {
            get {
                return ResourceManager.GetString("ReportSpecialDaysPerYearAndUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select year and driver ähnelt.
        /// </summary>
        public static string ReportSpecialDaysPerYearAndUser_SelectConfirm {
            get {
                return ResourceManager.GetString("ReportSpecialDaysPerYearAndUser_SelectConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select 'Year' and 'Confirm' first ähnelt.
        /// </summary>
        public static string ReportSpecialDaysPerYearAndUser_SelectYear {
            get {
                return ResourceManager.GetString("ReportSpecialDaysPerYearAndUser_SelectYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save nevertheless ähnelt.
        /// </summary>
        public static string SaveNevertheless {
            get {
                return ResourceManager.GetString("SaveNevertheless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SaveSymbol {
            get {
                object obj = ResourceManager.GetObject("SaveSymbol", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System configuration ähnelt.
        /// </summary>
        public static string SettingsMenu {
            get {
                return ResourceManager.GetString("SettingsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string SettingsParamText {
            get {
                return ResourceManager.GetString("SettingsParamText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value ähnelt.
        /// </summary>
        public static string SettingsParamValue {
            get {
                return ResourceManager.GetString("SettingsParamValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To change the system default settings, you can use the following options or return to the overview page:ähnelt.
        /// </summary>
        public static string SettingsTopText {
            get {
                return ResourceManager.GetString("SettingsTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comment ähnelt.
        /// </summary>
        public static string Special_Day_Complete_Day {
            get {
                return ResourceManager.GetString("Special_Day_Complete_Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type ähnelt.
        /// </summary>
        public static string Special_Day_Type {
            get {
                return ResourceManager.GetString("Special_Day_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hours per day ähnelt.
        /// </summary>
        public static string Special_Day_Working_Hours_Per_Day {
            get {
                return ResourceManager.GetString("Special_Day_Working_Hours_Per_Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grouping of special day types ähnelt.
        /// </summary>
        public static string SpecialDayMenu {
            get {
                return ResourceManager.GetString("SpecialDayMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Add special day type ähnelt.
        /// </summary>
        public static string SpecialDayMenuCreateDay {
            get {
                return ResourceManager.GetString("SpecialDayMenuCreateDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete special day type ähnelt.
        /// </summary>
        public static string SpecialDayMenuDeleteDay {
            get {
                return ResourceManager.GetString("SpecialDayMenuDeleteDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The selected special day type could not be deleted, because it is used.ähnelt.
        /// </summary>
        public static string SpecialDayMenuDeleteDayError {
            get {
                return ResourceManager.GetString("SpecialDayMenuDeleteDayError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure, that you want to delete the selected special day type {0}?ähnelt.
        /// </summary>
        public static string SpecialDayMenuDeleteDayQuestion {
            get {
                return ResourceManager.GetString("SpecialDayMenuDeleteDayQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save special day type ähnelt.
        /// </summary>
        public static string SpecialDayMenuSaveDay {
            get {
                return ResourceManager.GetString("SpecialDayMenuSaveDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Changes could not be saved, because the selected special day type is already made, as well as a special day type with this description already exists.ähnelt.
        /// </summary>
        public static string SpecialDaySaveDayNotPossible {
            get {
                return ResourceManager.GetString("SpecialDaySaveDayNotPossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die On the left side you can delete or add special day types. The list gives an overview of all special day types grouped by special day type (e.g. personal absence: holiday, Sick note)ähnelt.
        /// </summary>
        public static string SpecialDayTopText {
            get {
                return ResourceManager.GetString("SpecialDayTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose if the day is a special day type absence, which has to be accounted and is no working day (e.g. holiday, bereavement, sick leave, etc.)ähnelt.
        /// </summary>
        public static string SpecialDayType_Tooltip_Absence {
            get {
                return ResourceManager.GetString("SpecialDayType_Tooltip_Absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose if the day is an non working day and the hours should not be accounted as a special day type absence (e.g. RFZ-Fahrer, Night compensation, Fictitious night hours, etc.)ähnelt.
        /// </summary>
        public static string SpecialDayType_Tooltip_NotRelevant {
            get {
                return ResourceManager.GetString("SpecialDayType_Tooltip_NotRelevant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose if the day is a working day and has to be accounted as special day type (e.g. military service, introductory course, education leave, etc.)ähnelt.
        /// </summary>
        public static string SpecialDayType_Tooltip_Work {
            get {
                return ResourceManager.GetString("SpecialDayType_Tooltip_Work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warning: The tachograph does not support all download options (please see manual of the used tachograph)! ähnelt.
        /// </summary>
        public static string TachographDownloadWarning {
            get {
                return ResourceManager.GetString("TachographDownloadWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die to ähnelt.
        /// </summary>
        public static string To_Time {
            get {
                return ResourceManager.GetString("To_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please try again ähnelt.
        /// </summary>
        public static string TryAgain {
            get {
                return ResourceManager.GetString("TryAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die USB-Gerät ähnelt.
        /// </summary>
        public static string UsbDeviceName {
            get {
                return ResourceManager.GetString("UsbDeviceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Valid from ähnelt.
        /// </summary>
        public static string ValidFrom {
            get {
                return ResourceManager.GetString("ValidFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Valid to ähnelt.
        /// </summary>
        public static string ValidTo {
            get {
                return ResourceManager.GetString("ValidTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Should the vehicle unit not longer appear?ähnelt.
        /// </summary>
        public static string VehicleCheckBoxToolTip {
            get {
                return ResourceManager.GetString("VehicleCheckBoxToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vehicle unit options ähnelt.
        /// </summary>
        public static string VehicleFilter {
            get {
                return ResourceManager.GetString("VehicleFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statement of account ähnelt.
        /// </summary>
        public static string VehicleImportOverviewTitle {
            get {
                return ResourceManager.GetString("VehicleImportOverviewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beneath you will find a summary of the transferred data. If the data is displayed completely only one driver is transferred; click on the driver numbers beside to transfer another driver&quot;.ähnelt.
        /// </summary>
        public static string VehicleImportOverviewTopText {
            get {
                return ResourceManager.GetString("VehicleImportOverviewTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The filter option abo can be used to search for a specific driver.ähnelt.
        /// </summary>
        public static string VehicleManagementBottomText {
            get {
                return ResourceManager.GetString("VehicleManagementBottomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vehicle unit ähnelt.
        /// </summary>
        public static string VehicleManagementTitle {
            get {
                return ResourceManager.GetString("VehicleManagementTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To read the &quot;Orientation data&quot; of chosen driver, select the connected vehicle device and click on download button.ähnelt.
        /// </summary>
        public static string VehicleManagementTopText {
            get {
                return ResourceManager.GetString("VehicleManagementTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please connect a vehicle unit ähnelt.
        /// </summary>
        public static string VehicleProgressInfo {
            get {
                return ResourceManager.GetString("VehicleProgressInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select the vehicle device: ähnelt.
        /// </summary>
        public static string VehicleSelectComboBoxInfo {
            get {
                return ResourceManager.GetString("VehicleSelectComboBoxInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vehicleähnelt.
        /// </summary>
        public static string VehicleTitle {
            get {
                return ResourceManager.GetString("VehicleTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Week ähnelt.
        /// </summary>
        public static string Week {
            get {
                return ResourceManager.GetString("Week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Download key ähnelt.
        /// </summary>
        public static string WinTitleTestDownloadKey {
            get {
                return ResourceManager.GetString("WinTitleTestDownloadKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Weekly time average ähnelt.
        /// </summary>
        public static string WorkTimeAvg {
            get {
                return ResourceManager.GetString("WorkTimeAvg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Weekly time maximum ähnelt.
        /// </summary>
        public static string WorkTimeMaxPerWeek {
            get {
                return ResourceManager.GetString("WorkTimeMaxPerWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Year ähnelt.
        /// </summary>
        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 2000;2001;2002;2003;2004;2005;2006;2007;2008;2009;2010;2011;2012;2013;2014 ähnelt.
        /// </summary>
        public static string YearSelectionList {
            get {
                return ResourceManager.GetString("YearSelectionList", resourceCulture);
            }
        }
    }
}
