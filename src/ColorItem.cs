/*
 * Pairs a Color with a display title from GetColorName and a brush built once in the constructor;
 * ToString returns that title.
 */
using System.Windows.Media;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls
{
    public class ColorItem : NotifyPropertyChanged
    {
        public ColorItem(Color color)
        {
            Title = color.GetColorName(true);
            Color = color;
            Brush = new SolidColorBrush(color);
        }

        public string Title { get; private set; }

        public Color Color { get; private set; }

        public Brush Brush { get; private set; }

        public override string ToString() { return Title; }
    }
}
