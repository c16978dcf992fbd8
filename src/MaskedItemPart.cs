/*
 * A named mask fragment that can be inserted into a masked text, with Id defaulting to empty. Its
 * auto-properties raise no change notifications of their own.
 */
using CSM.Common;

namespace CSM.Controls
{
    public class MaskedItemPart : NotifyPropertyChanged, IMaskedItem
    {
        public MaskedItemPart(string name, string maskPart, string id = "")
        {
            this.Name = name;
            this.MaskPart = maskPart;
            this.Id = id;
        }
        public string Name { get; set; }
        public string MaskPart { get; set; }
        public string Id { get; set; }
    }
}
