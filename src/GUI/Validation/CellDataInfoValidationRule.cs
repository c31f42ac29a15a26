/*
 * Validates one bound cell: it asks the bound data item, through IDataErrorInfo, for the error
 * text of the property named by the binding path, and fails with that text when it is not empty.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace TachiFox.GUI.Validation
{
    public class CellDataInfoValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {

            BindingExpression expression = value as BindingExpression;
            IDataErrorInfo info = expression.DataItem as IDataErrorInfo;
            string property = expression.ParentBinding.Path.Path;
            // The binding's path string, for example "Name", is the key passed to the item's
            // indexer.
            string columnErrorText = info[property];

            if (!String.IsNullOrEmpty(columnErrorText)) {
                return new ValidationResult(false, columnErrorText);
            }

            return ValidationResult.ValidResult;
        }
    }
}
