/*
 * Resolves a severity to a SolidColorBrush looked up by key in the application's resources;
 * GetColor returns that brush's colour. The keys must exist as application resources holding solid
 * brushes.
 */
using CSM.Common.Extensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CSM.Controls
{
    public static class SeverityBrushes
    {
        private static readonly Dictionary<CentralServer.Severity, string> Brushes =
            new Dictionary<CentralServer.Severity, string>()
            {
                { CentralServer.Severity.Unknown, "SeverityUnknownBrush" },
                { CentralServer.Severity.Info, "SeverityInfoBrush" },
                { CentralServer.Severity.Low, "SeverityLowBrush" },
                { CentralServer.Severity.Normal, "SeverityNormalBrush" },
                { CentralServer.Severity.High, "SeverityHighBrush" },
                { CentralServer.Severity.Critical, "SeverityCriticalBrush" },
            };

        public static SolidColorBrush GetBrush(CentralServer.Severity severity)
        {
            // Severities for which IsDefined is false are treated as Unknown, so the dictionary
            // indexer always finds a key.
            if (!severity.IsDefined())
                severity = CentralServer.Severity.Unknown;

            string key = Brushes[severity];
            // FindResource throws if the key is missing, and the cast throws if the resource is
            // not a SolidColorBrush.
            return (SolidColorBrush)Application.Current.FindResource(key);
        }

        public static Color GetColor(CentralServer.Severity severity)
        {
            return GetBrush(severity).Color;
        }
    }
}
