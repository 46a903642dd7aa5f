/*
 * Runs the program against edge cases: no repository, an empty one, crafted PnP, disk and memory
 * instances, and browser keys outside UserChoice. Each test checks the fallback text or HTML
 * markup expected for its case.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PCBlitzInfo.Tests
{
    // The rules, fallbacks and error paths the jobs rest on, each through a run of the program.
    public class RuleTests
    {
        [Fact]
        public void WmiUnreachableAndEmptyRegistryShowFallbacks()
        {
            using var pc = new ProgramRun(null);
            string output = pc.Run("/silent");
            // With WMI_REPOSITORY unset, every stub query throws. Exactly nine sections are
            // expected to show that message, and the HTML report must still be saved.
            Assert.Equal(9, Regex.Matches(output, @"\(Fehler: WMI_REPOSITORY is not set\)").Count);
            // Both SMBIOS version numbers are missing, leaving only the joining dot.
            Assert.Contains("SMBIOS                : .\n", output);
            Assert.Contains("Standard-Browser      : Unbekannt\n  Pfad                  : (nicht ermittelbar)", output);
            // Without any UEFISecureBootEnabled value, both secure boot and BIOS mode fall back to
            // Legacy.
            Assert.Contains("Sicherer Start        : Nicht unterstuetzt / Legacy", output);
            Assert.Contains("BIOS-Modus            : Legacy BIOS", output);
            Assert.Contains("HTML gespeichert", output);
        }

        [Fact]
        public void EmptyClassesAndDeviceListLimits()
        {
            // An empty repository parses to no instances, so each query returns an empty
            // collection rather than an error.
            using var empty = new ProgramRun("");
            string output = empty.Run("/silent");
            Assert.Contains("(Kein Audiogeraet gefunden)", output);
            Assert.Contains("(Kein optisches Laufwerk gefunden)", output);
            Assert.Contains("(Kein Drucker installiert)", output);
            Assert.Contains("(Keine USB/HID-Geraete ermittelt)", output);

            var mof = new StringBuilder("instance of Win32_PnPEntity { Manufacturer = \"NoName\"; PNPClass = \"USB\"; };\n");
            for (int i = 1; i <= 21; i++)
                mof.Append("instance of Win32_PnPEntity { Name = \"Device " + i + "\"; Manufacturer = \"(Standardmaessige Systemgeraete)\"; PNPClass = \"HIDClass\"; };\n");
            using var many = new ProgramRun(mof.ToString());
            output = many.Run("/silent");
            // The nameless first entry must not take one of the places, so 20 named devices
            // appear, then the overflow note, and Device 21 is cut. The manufacturer text of these
            // devices must not be printed.
            Assert.Contains("  Device 20\n  ... (weitere Geraete vorhanden)", output);
            Assert.DoesNotContain("Device 21", output);
            Assert.DoesNotContain("Standardmaessige", output);
            Assert.DoesNotContain("NoName", output);
        }

        [Fact]
        public void PartitionBarsColourByFillLevel()
        {
            string Volume(string id, long size, long free) =>
                "instance of Win32_LogicalDisk { DeviceID = \"" + id + "\"; FileSystem = \"NTFS\"; Size = " + size + "; FreeSpace = " + free + "; DriveType = 3; };\n";
            const long gb = 1073741824;
            using var pc = new ProgramRun(Volume("C:", 100 * gb, 5 * gb) + Volume("D:", 100 * gb, 10 * gb)
                + Volume("E:", 100 * gb, 30 * gb) + Volume("F:", 0, 0));
            pc.Run("/silent");
            string[] bars = Regex.Matches(pc.Report(".html"), "disk-bar-fill' style='([^']*)'").Select(m => m.Groups[1].Value).ToArray();
            // The bar width is the used share, in file order: 95% is red, 90% is already yellow,
            // and 70% gets the normal gradient. F: with Size 0 gets width 0%.
            Assert.Equal(new[] {
                "width:95%;background:var(--red)",
                "width:90%;background:var(--yellow)",
                "width:70%;background:linear-gradient(90deg,var(--accent),var(--accent2))",
                "width:0%;background:linear-gradient(90deg,var(--accent),var(--accent2))" }, bars);
            // With Size 0, the sizes show as 0 Bytes and the percentage as ?.
            Assert.Contains("0 Bytes / 0 Bytes &nbsp;(? belegt)", pc.Report(".html"));
        }

        [Fact]
        public void BrowserFallsBackToHttpCommands()
        {
            using var user = new ProgramRun("");
            user.Registry(@"HKCU\Software\Classes\http\shell\open\command", "", "string", @"""C:\Apps\Vivaldi\vivaldi.exe"" -- ""%1""");
            user.Registry(@"HKLM\SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", "int", "0");
            string output = user.Run("/silent");
            // Without UserChoice, the HKCU http open command supplies the browser name, but no
            // path is shown even though the command holds a quoted one.
            Assert.Contains("Standard-Browser      : Vivaldi\n  Pfad                  : (nicht ermittelbar)", output);
            Assert.Contains("Sicherer Start        : Aus", output);
            // A value of 0 turns secure boot Aus, yet the value's presence still marks the mode as
            // UEFI.
            Assert.Contains("BIOS-Modus            : UEFI", output);

            using var machine = new ProgramRun("");
            machine.Registry(@"HKLM\SOFTWARE\Classes\http\shell\open\command", "", "string", @"C:\Tools\NetSurfer.exe %1");
            // With no HKCU key, the HKLM http command is used, and an unquoted executable still
            // yields a name.
            Assert.Contains("Standard-Browser      : NetSurfer\n", machine.Run("/silent"));
        }

        [Fact]
        public void RamModulesFallBackForNameTypeAndSize()
        {
            using var pc = new ProgramRun(
                "instance of Win32_PhysicalMemory { BankLabel = \"BANK 3\"; Capacity = 536870912; SMBIOSMemoryType = 99; };");
            // Without DeviceLocator, the BankLabel labels the block. 536870912 bytes is under one
            // binary gigabyte and shows as 512 MB, and an unmapped SMBIOSMemoryType shows as DDR
            // with the raw code.
            Assert.Contains("  [BANK 3]\n    Kapazitaet : 512 MB\n    Typ        : DDR (99)\n", pc.Run("/silent"));
        }
    }
}
