/*
 * Validates a whole row, given as a BindingGroup: it gathers the Error text of every item in the
 * group that implements IDataErrorInfo, and fails with the messages joined by commas when any are
 * non-empty.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace TachiFox.GUI.Validation
{
    public class RowDataInfoValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {

            BindingGroup bindingGroup = (BindingGroup)value;
            // Stays null until the first error is found, so null afterwards means no item reported
            // one.
            StringBuilder builderError = null;

            foreach (object item in bindingGroup.Items) {
                IDataErrorInfo info = item as IDataErrorInfo;
                if (info != null) {
                    if (!string.IsNullOrEmpty(info.Error)) {
                        if (builderError == null)
                            builderError = new StringBuilder();

                        // The separator is added only before the second and later messages, so "A"
                        // then "B" gives "A, B".
                        builderError.Append((builderError.Length != 0 ? ", " : "") + info.Error);
                    }
                }
            }

            if (builderError != null) // any errors?
                return new ValidationResult(false, builderError.ToString());
            else
                return ValidationResult.ValidResult;
        }
    }
}
