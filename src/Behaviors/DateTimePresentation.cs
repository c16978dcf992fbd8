using System;
using System.Windows;
using Clt;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Dependency object which provides timezone and other presentation features for date time.
	/// </summary>
	public class DateTimePresentation : DependencyObject {
		/// <summary>
		/// Defines the timezone used for converting <see cref="DateTime"/> values to local time.
		/// </summary>
		public static readonly DependencyProperty TimeZoneProperty =
			DependencyProperty.RegisterAttached("TimeZone", typeof(ITimeZone), typeof(DateTimePresentation),
				new FrameworkPropertyMetadata(TimeZones.Utc, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// The value is inherited down the visual tree and defaults to UTC, so setting it on a
		/// window covers every element inside it.
		/// </summary>
		public static ITimeZone GetTimeZone(DependencyObject d) {
			return (ITimeZone)d.GetValue(TimeZoneProperty);
		}

		public static void SetTimeZone(DependencyObject d, ITimeZone zone) {
			d.SetValue(TimeZoneProperty, zone);
		}
	}
}
