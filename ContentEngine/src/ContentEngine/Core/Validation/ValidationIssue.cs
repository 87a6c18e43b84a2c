/*
 * Pairs a validation message with the name of its field.
 */
namespace ContentEngine.Core.Validation
{
    public class ValidationIssue
    {
        public string Message;
        public string FieldName;
    }
}
