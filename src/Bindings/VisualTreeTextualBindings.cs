/*
 * Collects the Binding objects set on known text-showing properties across an element and its
 * visual descendants, driven by a static list of type and property pairs that callers can extend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CSM.Common;

namespace CSM.Controls.Bindings {
	public class VisualTreeTextualBindings {
		public static void AddBindingDescription(Type type, DependencyProperty property) {
			// Inserting at the front makes later-added pairs come first in each element's results.
			BindingDescriptions.Insert(0, new BindingDescription(type, property));
		}

		/// <summary>
		/// Descendants come before visual itself in the list; an element matching several pairs
		/// yields one binding for each pair whose property is bound.
		/// </summary>
		public static List<Binding> GetBindings(DependencyObject visual) {
			return
				VisualTreeHelperEx.GetAllChildren(visual)
					.Concat(new[] {visual})
					.SelectMany(Select)
					.Where(x => x != null)
					.ToList();  
		}

		private static IEnumerable<Binding> Select(DependencyObject visual) {
			return from description in BindingDescriptions
								 where description.Type.IsInstanceOfType(visual)
								 let binding = BindingOperations.GetBinding(visual, description.Property)
								 where binding != null
								 select binding;
		}

		private class BindingDescription {
			public BindingDescription(Type type, DependencyProperty property) {
				Type = type;
				Property = property;
			}

			public Type Type { get; }
			public DependencyProperty Property { get; }
		}

		private static readonly List<BindingDescription> BindingDescriptions =
			new List<BindingDescription>(2) {
				new BindingDescription(
					typeof(DateTimeBlock), DateTimeBlock.ValueProperty),
				new BindingDescription(
					typeof(TextBlock), TextBlock.TextProperty),
			};
	}
}
