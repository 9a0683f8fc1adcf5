/*
 * Validates the octet text boxes of an IP range panel and shows a balloon tool tip on bad input.
 * The panel validators find boxes by control name, compared in upper case, and pass each box's
 * text to the per-octet checks. Those checks parse at most three characters and test a range that
 * differs by octet position. All tool tips go through one static ToolTip, so RemoveToolTip clears
 * whatever DisplayToolTipError showed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AuthAnvilConfiguration
{
    static class IPControlControl
    {
        //This component is used to validate the text to IP of the IPControlControl object for row deletion.
        public static bool IsValidToIP(Panel ipToPanel)
        {
            // Only a box named TXT_TOIPFOUR is checked and the other boxes are ignored, so one
            // passing box is enough to return true.
            bool isValid = false;
            int foundIpOctets = 0;
            for (int i = 0; i < ipToPanel.Controls.Count; i++)
            {
                switch (ipToPanel.Controls[i].Name.ToUpper())
                {
                    case "TXT_TOIPFOUR":
                        if(CheckFourthOctet(ipToPanel.Controls[i].Text))
                        { foundIpOctets += 1; }
                        break;
                }
            }
            if (foundIpOctets > 0)
            { isValid = true; }
            else
            { isValid = false; }
            return isValid;
        }

        // This component is used to validate the 'from' IP address
        public static bool IsValidFromIP(Panel IpFromPanel)
        {
            // Each passing box named TXT_IPONE to TXT_IPFOUR adds one, and at least four are
            // needed, so with one box per name every octet must pass.
            bool isValid = false;
            int foundIpOctets = 0;
            for (int i = 0; i < IpFromPanel.Controls.Count; i++)
            {
                switch (IpFromPanel.Controls[i].Name.ToUpper())
                {
                    case "TXT_IPONE":
                        if (CheckFirstOctet(IpFromPanel.Controls[i].Text))
                        { foundIpOctets += 1; }
                        break;
                    case "TXT_IPTWO":
                        if (CheckSecondOctet(IpFromPanel.Controls[i].Text))
                        { foundIpOctets += 1; }
                        break;
                    case "TXT_IPTHREE":
                        if (CheckThirdOctet(IpFromPanel.Controls[i].Text))
                        { foundIpOctets += 1; }
                        break;
                    case "TXT_IPFOUR":
                        if (CheckFourthOctet(IpFromPanel.Controls[i].Text))
                        { foundIpOctets += 1; }
                        break;
                }
            }
            if (foundIpOctets > 3)
            { isValid = true; }
            else
            { isValid = false; }
            return isValid;
        }

        /// <summary>
        /// When the text has a period, this returns true and the text before the first period, so a
        /// typed "12." leaves "12". Otherwise the text comes back unchanged with false.
        /// </summary>
        public static bool CheckForPeriod(string txtBoxValue, out string txtBoxNewValue)
        {
            bool found = false;
            if (txtBoxValue.Contains("."))
            {
                string[] splitString = txtBoxValue.Split('.');
                txtBoxNewValue = splitString[0];
                found = true;
            }
            else
            {
                txtBoxNewValue = txtBoxValue;
                found = false;
            }
            return found;
        }

        public static bool CheckFirstOctet(string txtBoxValue)
        {
            bool isValid = false;
            int octectValue = 0;
            // Texts of four or more characters fail before parsing. Shorter ones that
            // Convert.ToInt16 rejects, such as an empty box or letters, throw and are caught as
            // failures. A null text throws from Length before either check.
            if (txtBoxValue.Length < 4)
            {
                try
                {
                    octectValue = Convert.ToInt16(txtBoxValue);
                    // The first octet must be 1 to 255, so 0 fails here although it passes the
                    // second and third checks. "-5" parses but fails the range.
                    if (octectValue > 0 & octectValue < 256)
                    {
                        isValid = true;
                    }
                    else
                    {
                        isValid = false;
                    }
                }
                catch
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool CheckSecondOctet(string txtBoxValue)
        {
            bool isValid = false;
            int octectValue = 0;
            if (txtBoxValue.Length < 4)
            {
                try
                {
                    octectValue = Convert.ToInt16(txtBoxValue);
                    // The second octet accepts 0 to 255.
                    if (octectValue >= 0 & octectValue < 256)
                    {
                        isValid = true;
                    }
                    else
                    {
                        isValid = false;
                    }
                }
                catch
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool CheckThirdOctet(string txtBoxValue)
        {
            bool isValid = false;
            int octectValue = 0;
            if (txtBoxValue.Length < 4)
            {
                try
                {
                    octectValue = Convert.ToInt16(txtBoxValue);
                    // The third octet uses the same 0 to 255 range as the second.
                    if (octectValue >= 0 & octectValue < 256)
                    {
                        isValid = true;
                    }
                    else
                    {
                        isValid = false;
                    }
                }
                catch
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool CheckFourthOctet(string txtBoxValue)
        {
            bool isValid = false;
            int octectValue = 0;
            if (txtBoxValue.Length < 4)
            {
                try
                {
                    octectValue = Convert.ToInt16(txtBoxValue);
                    // The fourth octet accepts only 1 to 254, so both 0 and 255 fail.
                    if (octectValue > 0 & octectValue < 255)
                    {
                        isValid = true;
                    }
                    else
                    {
                        isValid = false;
                    }
                }
                catch
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        static bool CheckRangeOctet()
        {
            return true;
        }

        public static bool MoveToNextTextBox()
        {
            return true;
        }

        public static void DisplayToolTipError(TextBox tBox, Panel panel)
        {         
            int x;
            int y;
            Point p = tBox.Location;
            x = p.X;
            // The tip is placed at the box's X and one panel height above the box's Y, in panel
            // coordinates. It stays for 2000 ms, and the box is then cleared.
            y = tBox.Location.Y-panel.Height;
            toolTip.IsBalloon = true;
            toolTip.Show("The IP address entered is not a valid IP", panel, x, y, 2000);
            tBox.Text = "";
        }

        /// <summary>
        /// Removes every tool tip shown by this control.
        /// </summary>
        public static void RemoveToolTip()
        {
            toolTip.RemoveAll();
        }

        /// <summary>
        /// A single static ToolTip, created when the class is first used, is shared by every show
        /// and removal call.
        /// </summary>
        static ToolTip toolTip = new ToolTip();
    }
}
