//
// UAC helper pro Vistu
//

using System;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Security.Principal;

namespace cz.ralnoria.telvator.utils.gui
{
    public class UACCommandLink
    {
        #region Win32 API Declarations

        // === Win32 API Declarations ===


        [DllImport("user32")] static extern UInt32 SendMessage(IntPtr hWnd,
            UInt32 msg, UInt32 wParam, UInt32 lParam);

        const int BCM_FIRST = 0x1600;
        /// <summary>
        /// Button message that turns the shield icon on or off.
        /// </summary>
        const int BCM_SETSHIELD = (BCM_FIRST + 0x000C); //Elevated button
        #endregion

        #region Methods

        // === Methods ===

        // Gets a value indicating whether the current process is running with
        // administrative privileges.
        public static bool IsAdmin
        {
            get
            {

                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        // Sets a shield icon on the provided button.
        public static void AddShieldToButton(Button b)
        {
            // The shield is drawn only by the system button style, so the style is set before the
            // message is sent.
            b.FlatStyle = FlatStyle.System;

            // A nonzero lParam turns the shield on.
            SendMessage(b.Handle, BCM_SETSHIELD, 0, 0xFFFFFFFF);
        }

        #endregion
    }
}
