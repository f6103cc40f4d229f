/*
 * Accepts typed text only if it parses as a date in the current culture and falls on a day after
 * today.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MisaFen.View.Helper {
    public class FutureDateValidationRule : ValidationRule {
        #region Methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            DateTime date;
            // Null becomes an empty string, which fails parsing and gives "Invalid date"; extra
            // whitespace is tolerated.
            if (!DateTime.TryParse((value ?? "").ToString(), CultureInfo.CurrentCulture,
                DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal,
                out date)) {
                return new ValidationResult(false, "Invalid date");
            }
            // Only calendar days are compared, so a later time today fails while tomorrow at
            // midnight passes.
            if (date.Date > DateTime.Now.Date) return ValidationResult.ValidResult;
            return new ValidationResult(false, "Future date required");
        }

        #endregion Methods
    }
}
