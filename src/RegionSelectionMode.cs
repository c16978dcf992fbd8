using System.Windows.Media;

namespace CSM.Controls
{
    /// <summary>
    /// How a dragged rectangle changes the selection of a RegionSelection. The combining members
    /// keep the numbers of GeometryCombineMode, to which RegionSelection casts them.
    /// </summary>
    public enum RegionSelectionMode
    {
        Union = GeometryCombineMode.Union,
        Intersect = GeometryCombineMode.Intersect,
        Xor = GeometryCombineMode.Xor,
        Exclude = GeometryCombineMode.Exclude,

        /// <summary>Each rectangle replaces the selection.</summary>
        Single,

        /// <summary>Each rectangle goes to the Command and is not kept.</summary>
        SingleCommand,
    }
}
