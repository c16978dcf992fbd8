/*
 * CollectionViewFilter for a ListView that parses Text into a GenericStringQuery and matches it
 * against each item's textual properties, read through an accessor that exists only while
 * attached.
 */
using System.Windows.Controls;
using CSM.Controls.Bindings;
using Clt.Queries;

namespace CSM.Controls.Behaviors {
	public class DynamicListViewFilter : CollectionViewFilter {
		protected ListView ListView => (ListView)Control;

		protected override void OnAttaching() {
			base.OnAttaching();
			_propertiesAccessor = new ListViewTextualPropertiesAccessor(ListView);
		}

		protected override void OnDetaching() {
			base.OnDetaching();
			_propertiesAccessor.Dispose();
			_propertiesAccessor = null;
		}

		protected override void OnTextChanged() {
			// Parsed before the base refresh so the refreshed view already uses the new query.
			_query.ParseQuery(Text);
			base.OnTextChanged();
		}

		protected override bool Filter(string text, object item) {
			return _query.MatchStrings(_propertiesAccessor.GetProperties(item));
		}

		private readonly GenericStringQuery _query = new GenericStringQuery();
		private ListViewTextualPropertiesAccessor _propertiesAccessor;
	}
}
