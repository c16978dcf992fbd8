/*
 * Keeps the scene overlay disabled and unfocusable while modal windows exist anywhere in its
 * owner's tree of owned windows. The constructor collects these windows and hooks each one's
 * Closed event. Each close triggers a rescan, and the overlay is re-enabled only when no modal
 * windows remain.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CSM.Common.Extensions;

namespace CSM.Controls.Scene
{
	internal class SceneOverlayModalDialogHelper
	{
		private readonly SceneOverlayWindow _overlay;
		private readonly HashSet<Window>    _modalWindows = new HashSet<Window>();

		public SceneOverlayModalDialogHelper(SceneOverlayWindow overlay)
		{
			_overlay = overlay;
			UpdateModalWindows();
			if (_modalWindows.Count == 0)
				return;
			_overlay.IsEnabled = false;
			_overlay.Focusable = false;
		}

		void GetModalWindows(Window owner, HashSet<Window> modalWindows)
		{
			foreach (Window ownedWindow in owner.OwnedWindows)
			{
				if (ownedWindow.IsModal())
					modalWindows.Add(ownedWindow);
				// Recurses into every owned window, modal or not, so that modal windows nested at
				// any depth are found.
				GetModalWindows(ownedWindow, modalWindows);
			}
		}

		void UpdateModalWindows()
		{
			var modalWindows = new HashSet<Window>();
			GetModalWindows(_overlay.Owner, modalWindows);
			foreach (var win in modalWindows)
			{
				// Add returns false for windows already tracked, so a rescan never subscribes the
				// same window twice.
				if (_modalWindows.Add(win))
					win.Closed += OnModalWindowClosed;
			}
		}

		void OnModalWindowClosed(object sender, EventArgs e)
		{
			var win = (Window)sender;
			if (!_modalWindows.Remove(win))
				return;
			win.Closed -= OnModalWindowClosed;
			UpdateModalWindows();
			if (_modalWindows.Count > 0)
				return;
			_overlay.IsEnabled = true;
			_overlay.Focusable = true;
		}
	}
}
