/*
 * Maps a WPF message box image to a severity, passing Info as the fallback for images missing from
 * the table.
 */
using CSM.Common.Extensions;
using System.Collections.Generic;
using System.Windows;

namespace CSM.Controls
{
    public static class MessageBoxImageSeverities
    {
        public static CentralServer.Severity GetSeverity(MessageBoxImage image)
        {
            return Severities.GetOrDefault(image, CentralServer.Severity.Info);
        }

        /// <summary>
        /// The MessageBoxImage aliases share values, so Error and Stop hit the Hand entry, Warning
        /// the Exclamation entry and Information the Asterisk entry.
        /// </summary>
        private static readonly Dictionary<MessageBoxImage, CentralServer.Severity> Severities = new Dictionary<MessageBoxImage, CentralServer.Severity>()
        {
            { MessageBoxImage.None, CentralServer.Severity.Info },
            { MessageBoxImage.Hand, CentralServer.Severity.Critical },
            { MessageBoxImage.Question, CentralServer.Severity.Info },
            { MessageBoxImage.Exclamation, CentralServer.Severity.Normal },
            { MessageBoxImage.Asterisk, CentralServer.Severity.Info }
        };
    }
}
