/*
 * Negates the boolean that the inherited Convert(object) returns, reversing its decision.
 */
namespace CSM.Controls.Converters
{
    public class OppositeVisibilityCollapsedConverter : VisibilityCollapsedConverter
    {
        protected override bool Convert(object value)
        {
            return !base.Convert(value);
        }
    }
}
