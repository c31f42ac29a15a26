/*
 * Holds the installation's single stored activation row and its customer fields, checks them for
 * the entry form and asks the portal to activate. Load reads the first row of table Activation, or
 * returns an empty object when the database is not valid. Save replaces all rows with this one.
 * Each read of ActivationResult calls the static Portal again and stores the outcome, so
 * IsActivationValid reflects only the most recent read. IsValid runs GetValidationError over six
 * properties, and an error text means invalid.
 */
using System.Data;
using System.Text.RegularExpressions;
using TachiFoxLib.Models.Activate;
using TachiFoxLib.Properties;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// The installation's activation: the installation number and the customer data (table
    /// Activation, one row). Whether it is activated is the portal's answer alone (ActivationResult).
    /// </summary>
    public class Activation : BaseModelData
    {
        /// <summary>
        /// Save passes its values in this column order, so the column list and the VALUES list must
        /// stay aligned.
        /// </summary>
        private const string Columns = "InstallationNumber, SerialNumber, UserName, Parameter, FirstName, LastName, "
                                       + "CompanyName, City, PostalCode, Country, Email, ClientLanguage, NewsLetter";

        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Written only by the ActivationResult getter, through its out argument.
        /// </summary>
        private bool _isActivationValid;

        /// <summary>
        /// The portal that decides activations; without one, no activation is valid.
        /// </summary>
        public static IActivationPortal Portal { get; set; }

        public string Installation { get; set; }

        public string SerialNumber { get; set; }

        public string User { get; set; }

        public string Parameter { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string EmailConfirm { get; set; }

        /// <summary>
        /// Declared with new, so it hides the base class member of the same name.
        /// </summary>
        public new string Language { get; set; }

        public bool IsNewsLetter { get; set; }

        /// <summary>
        /// The required fields are filled in and the e-mail addresses are valid and equal.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Only these six fields are required. FirstName, CompanyName, Country and the
                // others may stay empty.
                foreach (string name in new[] { nameof(Installation), nameof(LastName), nameof(PostalCode), nameof(City), nameof(Email), nameof(EmailConfirm) })
                {
                    if (GetValidationError(name) != null)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Asks the portal to activate with these data and tells its answer (why not, when not).
        /// </summary>
        public string ActivationResult
        {
            get
            {
                // Reset first, so that without a portal the installation counts as not activated.
                _isActivationValid = false;
                if (Portal == null)
                {
                    return Resources.MsgActivationNoPortal;
                }

                // The out argument writes straight into the field. Each read of this property
                // sends a new request to the portal.
                return Portal.Activate(this, out _isActivationValid);
            }
        }

        /// <summary>
        /// True only when the portal activated the installation on the last ActivationResult.
        /// </summary>
        public bool IsActivationValid => _isActivationValid;

        public override string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Installation):
                    return Required(Installation);
                case nameof(LastName):
                    return Required(LastName);
                case nameof(PostalCode):
                    return Required(PostalCode);
                case nameof(City):
                    return Required(City);
                case nameof(Email):
                    // The address is trimmed before matching, so leading or trailing spaces do not
                    // make it invalid.
                    return IsStringMissing(Email) || !emailPattern.IsMatch(Email.Trim()) ? Resources.MsgValidationEmailInvalid : null;
                case nameof(EmailConfirm):
                    // Compared exactly, so case and spaces count. Two null values count as equal.
                    return EmailConfirm != Email ? Resources.MsgValidationEmailConfirmWrong : null;
                default:
                    return null;
            }
        }

        private static string Required(string value)
        {
            return IsStringMissing(value) ? Resources.MsgValidationFieldEmpty : null;
        }

        /// <summary>
        /// The stored activation, or an empty one.
        /// </summary>
        public static Activation Load()
        {
            Activation activation = new Activation();
            // Without a valid database, every field stays null and IsNewsLetter stays false.
            if (!Database.IsValid)
            {
                return activation;
            }

            DataTable table = Database.Query("SELECT " + Columns + " FROM Activation");
            // Only the first row is read. Save leaves at most one row in the table.
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                activation.Installation = RowValue.Text(row["InstallationNumber"]);
                activation.SerialNumber = RowValue.Text(row["SerialNumber"]);
                activation.User = RowValue.Text(row["UserName"]);
                activation.Parameter = RowValue.Text(row["Parameter"]);
                activation.FirstName = RowValue.Text(row["FirstName"]);
                activation.LastName = RowValue.Text(row["LastName"]);
                activation.CompanyName = RowValue.Text(row["CompanyName"]);
                activation.City = RowValue.Text(row["City"]);
                activation.PostalCode = RowValue.Text(row["PostalCode"]);
                activation.Country = RowValue.Text(row["Country"]);
                activation.Email = RowValue.Text(row["Email"]);
                // The confirmation is copied so that a loaded record passes the EmailConfirm check
                // without the address being typed again.
                activation.EmailConfirm = activation.Email;
                activation.Language = RowValue.Text(row["ClientLanguage"]);
                activation.IsNewsLetter = RowValue.Flag(row["NewsLetter"]);
            }

            return activation;
        }

        public bool Save()
        {
            // All rows are cleared before the insert, so the table holds only this activation. The
            // result is true only when the insert affected exactly one row.
            Database.Execute("DELETE FROM Activation");
            return Database.Execute("INSERT INTO Activation (" + Columns + ") VALUES (@installation, @serialNumber, @user, "
                                    + "@parameter, @firstName, @lastName, @companyName, @city, @postalCode, @country, @email, @language, @newsLetter)",
                       Installation, SerialNumber, User, Parameter, FirstName, LastName, CompanyName, City, PostalCode,
                       Country, Email, Language, IsNewsLetter) == 1;
        }
    }
}
