/*
 * Builds a temporary RAS phone book holding one VPN entry for the chosen protocol. Open must run
 * first: it binds callbacks to the WPF dispatcher and opens a newly named .pbk file.
 * EnsurePhoneBook then looks for a matching VPN device and adds an entry whose number is
 * localhost; RasDialerWrap supplies the real host at dial time.
 */
using DotRas;
using System;
using System.IO;
using System.Linq;
using System.Windows;

public class PhoneBookWrap
{
    public readonly RasPhoneBook _phonebook = new RasPhoneBook();
    public static string PhoneBookDir
    {
        get
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarnoDex");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
    }
    public static string PhoneBookPath
    {
        get
        {
            // Every read gives a new GUID file name in "N" format (32 hex digits, no dashes), so
            // Open reads it only once; RasDialerWrap later gets the path back through
            // entry.Owner.Path.
            return System.IO.Path.Combine(PhoneBookDir, string.Format("{0:N}.pbk", Guid.NewGuid()));
        }
    }

    public void Open()
    {
        _phonebook.SynchronizingObject = new DispatcherSynchronizingObject(Application.Current.Dispatcher);
        _phonebook.Open(PhoneBookPath);
    }

    public void EnsurePhoneBook(VpnClient.DotRasWrap.VpnProtocol vpnProtocol)
    {
        var device = GetDevice(vpnProtocol);
        // If no VPN device matches, no entry is added, and the entry lookup in RasDialerWrap.Dial
        // then finds nothing.
        if (device == null)
        {
            return;
        }

        DotRas.RasEntry entry = DotRas.RasEntry.CreateVpnEntry(
            "GarnoDex " + vpnProtocol.ToString(),
            "localhost",
            GetStrategy(vpnProtocol),
            device
        );

        // L2TP entries are marked to use a pre-shared key; RasDialerWrap.Dial sets that key on the
        // entry before dialing.
        if (vpnProtocol == VpnClient.DotRasWrap.VpnProtocol.L2TP)
        {
            entry.Options.UsePreSharedKey = true;
            entry.Options.UseLogOnCredentials = true;
        }

        _phonebook.Entries.Add(entry);
        Console.WriteLine("phoneBook add entry: " + entry.Name + ".");
    }

    private static DotRas.RasDevice GetDevice(VpnClient.DotRasWrap.VpnProtocol protocol)
    {
        // Devices match by case-insensitive substring, so PPTP matches any VPN device whose name
        // contains "pptp"; the first match in the list wins.
        return DotRas.RasDevice.GetDevices().FirstOrDefault(d => d.DeviceType == DotRas.RasDeviceType.Vpn && d.Name.ToLower().Contains(protocol.ToString().ToLower()));
    }

    private static DotRas.RasVpnStrategy GetStrategy(VpnClient.DotRasWrap.VpnProtocol protocol)
    {
        switch (protocol)
        {
            case VpnClient.DotRasWrap.VpnProtocol.PPTP:
                return DotRas.RasVpnStrategy.PptpOnly;
            case VpnClient.DotRasWrap.VpnProtocol.L2TP:
                return DotRas.RasVpnStrategy.L2tpOnly;
            default:
                // Only PPTP and L2TP map to a strategy; any other protocol throws once a device
                // has been found.
                throw new NotSupportedException();
        }
    }
}
