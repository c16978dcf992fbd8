/*
 * Separator entry for a mask item list. All three properties start null, and a null MaskPart makes
 * the insert path do nothing.
 */
using CSM.Common;

namespace CSM.Controls
{
    public class MaskedItemSeparator : NotifyPropertyChanged, IMaskedItem
    {
        public string Name { get; set; }
        public string MaskPart { get; set; }
        public string Id { get; set; }

        public MaskedItemSeparator()
        {
        }
    }
}
