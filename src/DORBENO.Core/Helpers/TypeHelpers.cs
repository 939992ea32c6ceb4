/*
 * Maps the field-type enum to CLR types and SQL column types, checks whether text fits a type, and
 * parses it; ParseValue relies on GetClrType to choose its parser, while IsParsable is a separate,
 * stricter test.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.Helpers
{
    /// <summary>
    /// Utility class for mapping ATDocumentFieldType enum to .NET types.
    /// </summary>
    public static class TypeHelpers
    {
        /// <summary>
        /// Null or any unlisted value falls back to string.
        /// </summary>
        public static Type GetClrType(ATDocumentFieldType? fieldType) =>
             fieldType switch
             {
                 ATDocumentFieldType.Boolean => typeof(bool),
                 ATDocumentFieldType.Integer => typeof(int),
                 ATDocumentFieldType.Number => typeof(decimal),
                 ATDocumentFieldType.String => typeof(string),
                 ATDocumentFieldType.Date => typeof(DateTime),
                 _ => typeof(string)
             };
        
        /// <summary>
        /// String with size 50 gives NVARCHAR(50), without size NVARCHAR(255); DECIMAL(28, 14)
        /// keeps 14 of 28 digits after the point; unlisted types get NVARCHAR(MAX).
        /// </summary>
        public static string GetSqlType(ATDocumentFieldType fieldType, int? size = null) =>
            fieldType switch 
            { 
                ATDocumentFieldType.Boolean => "BIT", 
                ATDocumentFieldType.Integer => "INT", 
                ATDocumentFieldType.Number => "DECIMAL(28, 14)", 
                ATDocumentFieldType.String => size.HasValue ? $"NVARCHAR({size})" : "NVARCHAR(255)", 
                ATDocumentFieldType.Date => "DateTime", 
                _ => "NVARCHAR(MAX)" 
            };
        
        /// <summary>
        /// Boolean accepts true or false in any case, or exactly "0" and "1", so "2" fails here
        /// though ParseValue would turn it into false; unlisted types return false.
        /// </summary>
        public static bool IsParsable(this ATDocumentFieldType fieldType, string fieldValue)
        {
            try
            {
                return fieldType switch
                {
                    ATDocumentFieldType.String => true,
                    ATDocumentFieldType.Boolean => bool.TryParse(fieldValue, out _) || fieldValue == "0" || fieldValue == "1",
                    ATDocumentFieldType.Integer => int.TryParse(fieldValue, out _),
                    ATDocumentFieldType.Number => decimal.TryParse(fieldValue, out _),
                    ATDocumentFieldType.Date => DateTime.TryParse(fieldValue, out _),
                    _ => false
                };
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty input returns null before any parsing; unlisted types come back as the raw
        /// string because GetClrType maps them to string.
        /// </summary>
        public static object? ParseValue(ATDocumentFieldType fieldType, string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return null; // Handle null or empty values
            }

            Type clrType = TypeHelpers.GetClrType(fieldType);

            try
            {
                return clrType switch
                {
                    Type t when t == typeof(bool) => ParseBooleanValue(fieldValue),
                    Type t when t == typeof(int) => int.Parse(fieldValue),
                    Type t when t == typeof(decimal) => decimal.Parse(fieldValue),
                    Type t when t == typeof(DateTime) => DateTime.Parse(fieldValue),
                    Type t when t == typeof(string) => fieldValue,
                    _ => throw new InvalidOperationException($"Unsupported field type: {fieldType}")
                };
            }
            catch (FormatException ex)
            {
                // Rewraps format errors with the value and type, e.g. "abc" as Integer gives
                // "Failed to parse 'abc' to Int32"; overflow errors from the Parse calls pass
                // through unchanged.
                throw new FormatException($"Failed to parse '{fieldValue}' to {clrType.Name}", ex);
            }
        }
        
        /// <summary>
        /// Never throws: "True" gives true, "1" true, "0" or "5" false, and any other text false,
        /// so Boolean fields never reach the FormatException branch.
        /// </summary>
        private static bool ParseBooleanValue(string value)
        {
            if (bool.TryParse(value, out bool boolResult))
            {
                return boolResult;
            }

            if (int.TryParse(value, out int intResult))
            {
                return intResult == 1; // Convert [1, 0] to true, false
            }

            return false;
        }
    }
}
