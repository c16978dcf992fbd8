/*
 * Builds icon resource key strings for a severity by appending a size suffix to a per-severity
 * base name, with a large and a 16-pixel variant.
 */
using CSM.Common.Extensions;
using System.Collections.Generic;

namespace CSM.Controls
{
    public static class SeverityIcons
    {
        private static readonly Dictionary<CentralServer.Severity, string> Icons =
            new Dictionary<CentralServer.Severity, string>()
            {
                { CentralServer.Severity.Unknown, "SeverityUnknown" },
                { CentralServer.Severity.Info, "SeverityInfo" },
                { CentralServer.Severity.Low, "SeverityLow" },
                { CentralServer.Severity.Normal, "SeverityNormal" },
                { CentralServer.Severity.High, "SeverityHigh" },
                { CentralServer.Severity.Critical, "SeverityCritical" }
            };

        /// <summary>
        /// Suffix for the default icon size, used by GetIcon.
        /// </summary>
        private static readonly string Icon = "Icon";
        /// <summary>
        /// Suffix for the 16-pixel icon, used by GetIcon16.
        /// </summary>
        private static readonly string SmallIcon = "16Icon";

        public static string GetIcon(CentralServer.Severity severity)
        {
            return GetIcon(severity, false);
        }

        public static string GetIcon16(CentralServer.Severity severity)
        {
            return GetIcon(severity, true);
        }

        private static string GetIcon(CentralServer.Severity severity, bool small)
        {
            // Severities for which IsDefined is false fall back to Unknown, so the lookup below
            // finds a key.
            if (!severity.IsDefined())
                severity = CentralServer.Severity.Unknown;

            // For example, Critical yields "SeverityCriticalIcon", or "SeverityCritical16Icon"
            // when small is true.
            return Icons[severity] + (small ? SmallIcon : Icon);
        }
    }
}
