using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace CSM.Controls.Extensions
{

    /// <summary>
    /// Clicks the button from code through its automation peer, so Click is raised as for a user
    /// click.
    /// </summary>
    public static class ButtonExtensions
    {

        #region Public

        /// <summary>
        /// Invokes the button programmatically.
        /// </summary>
        /// <returns>True, if the invoke request has been carried out; false if the invoke request could not be completed.</returns>
        public static bool Invoke(this Button button)
        {
            IInvokeProvider invokeProvider;
            var peer = new ButtonAutomationPeer(button);
            // GetPattern returns null when the peer offers no Invoke pattern; the method then
            // returns false instead of throwing.
            if ((invokeProvider = (IInvokeProvider)peer.GetPattern(PatternInterface.Invoke)) == null)
            {
                return false;
            }

            invokeProvider.Invoke();
            return true;
        }

        #endregion

    }

}
