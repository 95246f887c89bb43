/*
 * Holds one analysis parameter. BuildParameterContents fills these fields by reflection from
 * attributes of the same name, so renaming a field changes which attribute sets it.
 */
namespace Zensaro.Calvin.Common
{
    /// <summary>
    /// One parameter of an analysis configuration
    /// </summary>
    public class ParameterContents
    {
        public string name = string.Empty;
        public string displayName = string.Empty;
        public string category = string.Empty;
        public string type = string.Empty;
        public string currentValue = string.Empty;
        public string minValue = string.Empty;
        public string maxValue = string.Empty;
        public string defaultValue = string.Empty;
        public string description = string.Empty;
        public string analysis = string.Empty;
        public bool isEditable;
        public int precision;
        public int maxLength;
        /// <summary>
        /// Set by AddFiles to the file's position in its list; otherwise it stays zero unless an
        /// index attribute sets it.
        /// </summary>
        public int index;
    }
}
