using System.Collections.Generic;

namespace CSM.Controls.Helpers
{
    /// <summary>
    /// Interface for objects that provide additional CSV columns.
    /// </summary>
    public interface IAdditionalCsvFieldsProvider
    {
        /// <summary>
        /// Headers give the extra column names; their order should match the values from
        /// GetAdditionalValues.
        /// </summary>
        List<string> GetAdditionalHeaders();
        /// <summary>
        /// Returns one row's extra cells for the given item, in the same order as the headers.
        /// </summary>
        List<string> GetAdditionalValues(object item);
    }
}
