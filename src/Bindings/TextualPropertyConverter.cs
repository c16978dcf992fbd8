using System;
using System.ComponentModel;
using System.Windows;
using Clt;
using CSM.Common.Extensions;
using CSM.Controls.Behaviors;
namespace CSM.Controls.Bindings {
	/// <summary>
	/// Converts a <see cref="DateTime"/> instance to valid string taking into account
	/// <see cref="DateTimePresentation.TimeZoneProperty"/>.
	/// </summary>
	/// <remarks>This implementation subscribes for the notifications upon creation and
	/// 	requires <see cref="Dispose"/> to be called to free up resources.
	/// </remarks>
	public class TextualPropertyConverter : IDisposable {
		/// <summary>
		/// Subscribes to time zone changes on this element so the cached zone can be reset; the
		/// subscription lives until Dispose is called.
		/// </summary>
		public TextualPropertyConverter(DependencyObject element) {
			_element = element;
			DependencyPropertyDescriptor
				.FromProperty(DateTimePresentation.TimeZoneProperty, typeof(DependencyObject))
				.AddValueChanged(_element, OnTimeZoneChanged);
		}

		public void Dispose() {
			// Repeated calls are no-ops, so the handler is removed at most once.
			if (_disposed) {
				return;
			}
			DependencyPropertyDescriptor
				.FromProperty(DateTimePresentation.TimeZoneProperty, typeof(DependencyObject))
				.RemoveValueChanged(_element, OnTimeZoneChanged);
			_disposed = true;
		}

		/// <summary>
		/// Coverts <paramref name="obj"/> to string value.
		/// </summary>
		/// <remarks>If given <paramref name="obj"/> is of type <see cref="DateTime"/> it is converted
		/// to the local time of the element's time zone before formatting.
		/// Otherwise <see cref="object.ToString()"/> is used.
		/// </remarks>
		public string Convert(object obj) {
			// Null maps to an empty string and strings pass through unchanged; only DateTime
			// values are shifted to the element's time zone.
			switch (obj) {
				case null:
					return string.Empty;
				case string str:
					return str;
				case DateTime time:
					return ConvertDateTime(time);
				default:
					return obj.ToString();
			}
		}

		/// <summary>
		/// Caches the zone read from the element; OnTimeZoneChanged clears the cache so the next
		/// read picks up the new value.
		/// </summary>
		private ITimeZone GetTimeZone() {
			return _timeZone ?? (_timeZone = DateTimePresentation.GetTimeZone(_element));
		}

		private string ConvertDateTime(DateTime time) {
			var timeZone = GetTimeZone();
			// With no zone set, the value is formatted as given, without conversion.
			if (timeZone != null) {
				time = timeZone.ToLocal(time);
			}

			return time.ToDateTimeString();
		}

		private void OnTimeZoneChanged(object sender, EventArgs e) {
			_timeZone = null;
		}

		private readonly DependencyObject _element;
		private bool _disposed;
		private ITimeZone _timeZone;
	}
}
