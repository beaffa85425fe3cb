/*
 * Shows the terminal's current address and reads a new dotted IPv4 address, validating it into
 * four bytes. It then sends a 22-byte UDP packet to port 30718, both to the global broadcast
 * address and to a .255 address built from each local IPv4 address. The dialog returns true only
 * if parsing and every send succeed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Net;

namespace BELLEZA
{
    /// <summary>
    /// Interaction logic for wndNewIP.xaml
    /// </summary>
    public partial class wndNewIP : Window
    {
        public wndNewIP()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Must be set before the window loads, because Window_Loaded and the packet builder read
        /// it without a null check.
        /// </summary>
        public cEthTerms EthTerm { get; set; }
        private static char[] _SplitChar = { '.' };

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblAlteIP.Content = EthTerm.IP;
            txtNewIP.Focus();
        }

        private void btnSetNew_Click(object sender, RoutedEventArgs e)
        {
            byte[] tmp = new byte[4];
            try
            {   // sanity checks
                string sTemp = txtNewIP.Text;
                string[] sParts = sTemp.Split(_SplitChar);
                // Exactly four dot-separated parts are required, so "10.0.0" and "10.0.0.1.5" are
                // both rejected here.
                if (sParts.Length != 4)
                {
                    throw new Exception("Ungültige IP: 4 Bytes durch einen Punkt getrennt erforderlich!");
                }
                for (int i = 0; i < 4; i++)
                {
                    // Non-numeric or empty parts, such as the second part of "10..0.1", throw here
                    // and land in the same message box as the range error.
                    int k = Convert.ToInt32(sParts[i]);
                    if ((k >= 0) && (k <= 255))
                    {
                        tmp[i] = Convert.ToByte(k);
                    }
                    else
                    {
                        throw new Exception("Ungültige IP: Zulässiger Wertebereich 0-255!");
                    }
                }

            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Ungültige IP!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.EnableBroadcast = true;
                    // Layout: type at byte 3, text at bytes 4-11, serial number at 14-15 and the
                    // new address at 16-19. Bytes 0-2, 12-13 and 20-21 stay zero.
                    byte[] sendbuf = new byte[0x16]; // len 22
                    sendbuf[3] = 0xfc; // type
                    sendbuf[4] = (byte)'I';
                    sendbuf[5] = (byte)'P';
                    sendbuf[6] = (byte)'-';
                    sendbuf[7] = (byte)'S';
                    sendbuf[8] = (byte)'E';
                    sendbuf[9] = (byte)'T';
                    sendbuf[10] = (byte)'U';
                    sendbuf[11] = (byte)'P';
                    // SerienNr needs at least two elements, or this throws and the socket error
                    // box is shown.
                    sendbuf[14] = EthTerm.SerienNr[0];
                    sendbuf[15] = EthTerm.SerienNr[1];
                    Array.Copy(tmp, 0, sendbuf, 16, 4);
                    socket.SendTo(sendbuf, new IPEndPoint(IPAddress.Broadcast, 30718)); // broadcast
                    IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            byte[] t = ip.GetAddressBytes();
                            t[3] = 255; // set to 255
                            socket.SendTo(sendbuf, new IPEndPoint(IPAddress.Parse(t[0].ToString() + "." + t[1].ToString() + "." + t[2].ToString() + "." + t[3].ToString()), 30718)); // local broadcasts. to enable two ports with broadcast service running
                        }
                    }
                    socket.Close();
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "UDP Socket Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Reached only after parsing and every send succeeded; either failure shows a message
            // and leaves the dialog open.
            this.DialogResult = true;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
