using System.Windows.Controls;

namespace CSM.Controls.Behaviors
{
    public interface IDynamicGridViewColumnProvider
    {
        /// <summary>
        /// The column, with its header and cell template, for one item of ColumnsSource.
        /// </summary>
        GridViewColumn CreateGridViewColumn(object column);
    }
}
