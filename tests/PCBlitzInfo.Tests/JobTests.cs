/*
 * Eight end-to-end tests, one for each of J1 to J8. Each starts a fresh ProgramRun with the shared
 * MOF text Pc as its WMI repository, runs the built program with /silent, and checks the console
 * text, the saved HTML or TXT report, or what the fake explorer received. Some tests also set
 * registry values or run on a terminal first. Every assertion matches literal fragments, so the
 * expected strings fix the label padding, the German wording, the line order inside a block and
 * the "\n" line ends the program writes under Mono. Where the program filters a class, the
 * repository holds at least one instance it should show and one it should leave out.
 */
using System.IO;
using Xunit;

namespace PCBlitzInfo.Tests
{
    // One test a job (J1–J8), each through a run of the built program.
    public class JobTests
    {
        /// <summary>
        /// This is a verbatim string, so each "" is one quote in the MOF file. Sizes are whole
        /// multiples of 1073741824, so results come out round: Capacity 17179869184 is 16 ×
        /// 1073741824 and shows as "16 GB".
        /// </summary>
        internal const string Pc = @"
instance of Win32_OperatingSystem { Caption = ""Windows 11 Pro""; Version = ""10.0.22631""; BuildNumber = ""22631"";
    OSArchitecture = ""64-Bit""; Manufacturer = ""Microsoft Corporation"";
    InstallDate = ""20230115083000.000000+060""; LastBootUpTime = ""20241201070500.000000+060""; };
instance of Win32_ComputerSystem { Name = ""TEST-PC""; Manufacturer = ""Musterwerk""; Model = ""Tower 5"";
    SystemType = ""x64-based PC""; Domain = ""WORKGROUP""; TotalPhysicalMemory = 34359738368; };
instance of Win32_Processor { Name = "" Test CPU 3000 ""; NumberOfCores = 8; NumberOfLogicalProcessors = 16;
    MaxClockSpeed = 3600; SocketDesignation = ""AM4""; };
instance of Win32_BaseBoard { Manufacturer = ""BoardCo""; Product = ""B550-X""; Version = ""Rev 1.1""; };
instance of Win32_BIOS { Manufacturer = ""BiosCo""; SMBIOSBIOSVersion = ""F12""; ReleaseDate = ""20220930000000.000000+000"";
    SMBIOSMajorVersion = 3; SMBIOSMinorVersion = 4; };
instance of Win32_PhysicalMemory { BankLabel = ""BANK 0""; DeviceLocator = ""DIMM_A1""; Capacity = 17179869184;
    Speed = 3200; Manufacturer = ""Kingston""; PartNumber = ""KF432""; MemoryType = 0; SMBIOSMemoryType = 26; };
instance of Win32_PhysicalMemory { BankLabel = ""BANK 1""; DeviceLocator = ""DIMM_B1""; Capacity = 17179869184;
    MemoryType = 24; };
instance of Win32_VideoController { Name = ""GPU <X> & \""Pro\""""; AdapterRAM = 4294967296; DriverVersion = ""31.0.1"";
    VideoModeDescription = ""2560 x 1440""; CurrentRefreshRate = 144; };
instance of Win32_VideoController { Name = ""Onboard GPU""; AdapterRAM = 536870912; DriverVersion = ""30.0.9""; };
instance of Win32_SoundDevice { Name = ""HD Audio""; Manufacturer = ""Realtek""; Status = ""OK""; };
instance of Win32_DiskDrive { Caption = ""SSD 1TB""; Size = 1000204886016; MediaType = ""Fixed hard disk media"";
    SerialNumber = ""SN123""; FirmwareRevision = ""FW1""; InterfaceType = ""SCSI""; };
instance of Win32_LogicalDisk { DeviceID = ""C:""; VolumeName = ""System""; FileSystem = ""NTFS"";
    Size = 107374182400; FreeSpace = 42949672960; DriveType = 3; };
instance of Win32_LogicalDisk { DeviceID = ""E:""; FileSystem = ""FAT32""; Size = 10737418240; FreeSpace = 5368709120; DriveType = 2; };
instance of Win32_LogicalDisk { DeviceID = ""Z:""; FileSystem = ""NTFS""; Size = 10737418240; FreeSpace = 0; DriveType = 4; };
instance of Win32_CDROMDrive { Name = ""DVD-RW""; Manufacturer = ""ASUS""; MediaType = ""DVD Writer""; Drive = ""F:""; };
instance of Win32_Printer { Name = ""Office Laser""; Default = TRUE; DriverName = ""PCL 6""; PortName = ""USB001"";
    Status = ""OK""; Local = TRUE; Network = FALSE; };
instance of Win32_Printer { Name = ""Floor Printer""; Default = FALSE; PortName = ""IP_PORT""; Local = TRUE; Network = TRUE; };
instance of Win32_NetworkAdapterConfiguration { Description = ""Ethernet""; MACAddress = ""AA:BB:CC:00:11:22"";
    IPAddress = { ""10.0.0.5"", ""fe80::1"" }; DefaultIPGateway = { ""10.0.0.1"" }; DHCPEnabled = TRUE;
    DNSServerSearchOrder = { ""10.0.0.53"" }; IPEnabled = TRUE; };
instance of Win32_NetworkAdapterConfiguration { Description = ""WLAN""; MACAddress = ""AA:BB:CC:33:44:55"";
    IPAddress = { ""10.0.1.7"" }; DHCPEnabled = FALSE; IPEnabled = TRUE; };
instance of Win32_NetworkAdapterConfiguration { Description = ""Miniport""; IPEnabled = FALSE; };
instance of Win32_PnPEntity { Name = ""USB Stick""; Manufacturer = ""StickCo""; PNPClass = ""USB""; };
instance of Win32_PnPEntity { Name = ""Keyboard""; Manufacturer = ""KeyCo""; PNPClass = ""keyboard""; };
instance of Win32_PnPEntity { Name = ""PCI Bridge""; Manufacturer = ""Intel""; PNPClass = ""System""; };
";

        [Fact]
        public void J1_ConsoleReportShowsEverySectionFromWmi()
        {
            // Each ProgramRun has its own folder, so tests share no reports, registry or explorer
            // log.
            using var pc = new ProgramRun(Pc);
            string output = pc.Run("/silent");
            // Section titles are framed as "── TITLE ─…". The assert checks only the leading rule
            // and one trailing dash, so the width of the frame doesn't matter.
            foreach (string section in new[] { "BROWSER", "BETRIEBSSYSTEM", "SYSTEM", "ARBEITSSPEICHER (RAM)", "PROZESSOR",
                "MAINBOARD", "BIOS", "GRAFIK", "MULTIMEDIA / AUDIO", "LAUFWERKE (physisch)", "DATENTRAEGER / PARTITIONEN",
                "OPTISCHE LAUFWERKE (CD/DVD/Blu-ray)", "DRUCKER", "NETZWERK", "USB-GERAETE" })
                Assert.Contains("── " + section + " ─", output);
            Assert.Contains("Name                  : Windows 11 Pro", output);
            // The digits of the WMI datetime string are expected in dd.MM.yyyy HH:mm form.
            Assert.Contains("Installiert am        : 15.01.2023 08:30", output);
            Assert.Contains("PC-Name               : TEST-PC", output);
            // 34359738368 / 1073741824 = 32, so binary gigabytes are labelled GB and a whole value
            // has no decimals.
            Assert.Contains("Gesamt installiert    : 32 GB", output);
            // DIMM_A1 has MemoryType 0 and SMBIOSMemoryType 26 and is expected as DDR4. DIMM_B1
            // has only MemoryType 24 and is expected as DDR3, so both type fields matter. Module
            // blocks are labelled by DeviceLocator.
            Assert.Contains("  [DIMM_A1]\n    Kapazitaet : 16 GB\n    Typ        : DDR4\n    Takt       : 3200 MHz", output);
            Assert.Contains("  [DIMM_B1]\n    Kapazitaet : 16 GB\n    Typ        : DDR3\n", output);
            // The repository pads the CPU name with spaces. The single space after the colon and
            // the \n right after the name show it is trimmed at both ends.
            Assert.Contains("Bezeichnung           : Test CPU 3000\n", output);
            Assert.Contains("Kerne/Threads         : 8 Kerne, 16 logische Prozessoren", output);
            Assert.Contains("Produkt               : B550-X", output);
            Assert.Contains("Datum                 : 30.09.2022 00:00", output);
            // SMBIOSMajorVersion 3 and SMBIOSMinorVersion 4 are joined with a dot, giving 3.4.
            Assert.Contains("SMBIOS                : 3.4", output);
            Assert.Contains("Onboard GPU\n    VRAM       : 512 MB", output);
            Assert.Contains("HD Audio\n    Hersteller : Realtek\n    Status     : OK", output);
            // 1000204886016 / 1073741824 = 931.51…, so a size that isn't a whole gigabyte gets two
            // decimals.
            Assert.Contains("SSD 1TB\n    Groesse      : 931.51 GB", output);
            // C: is 100 GB with 40 GB free, so used = 100 − 40 = 60 GB, and 60 / 100 gives 60%.
            // The volume name follows the drive letter in brackets.
            Assert.Contains("  C:  [System]\n    Dateisystem : NTFS\n    Gesamt      : 100 GB\n    Belegt      : 60 GB  (60%)\n    Frei        : 40 GB", output);
            // E: has no VolumeName, so its line holds only the letter; this removable volume
            // (DriveType 2) is still listed.
            Assert.Contains("  E:\n    Dateisystem : FAT32", output);
            // Z: has DriveType 4, a network drive, and must not appear anywhere in the output.
            Assert.DoesNotContain("Z:", output);
            Assert.Contains("DVD-RW  (F:)", output);
            // Floor Printer has both Local and Network TRUE and is expected as a network printer,
            // so Network decides the type. The [STANDARD] tag goes only to the printer with
            // Default TRUE.
            Assert.Contains("Office Laser  [STANDARD]\n    Typ        : Lokaler Drucker", output);
            Assert.Contains("Floor Printer\n    Typ        : Netzwerkdrucker", output);
            // Array properties print one line per element in array order, and DHCPEnabled TRUE
            // shows as Ja.
            Assert.Contains("    IP         : 10.0.0.5\n    IP         : fe80::1\n    Gateway    : 10.0.0.1\n    DNS        : 10.0.0.53\n    DHCP       : Ja", output);
            // WLAN has no gateway or DNS entries, so those lines are absent and DHCP directly
            // follows the IP line.
            Assert.Contains("WLAN\n    MAC        : AA:BB:CC:33:44:55\n    IP         : 10.0.1.7\n    DHCP       : Nein", output);
            // Miniport has IPEnabled FALSE and must be left out.
            Assert.DoesNotContain("Miniport", output);
            // Both the USB entry and the lowercase "keyboard" class are listed, one after the
            // other; the PnP entry of class System must not appear.
            Assert.Contains("USB Stick\n    Hersteller : StickCo\n  Keyboard", output);
            Assert.DoesNotContain("PCI Bridge", output);
            // With this repository, no error text of any kind may appear.
            Assert.DoesNotContain("Fehler", output);
        }

        [Fact]
        public void J2_RegistryGivesBrowserAndSecureBoot()
        {
            using var pc = new ProgramRun(Pc);
            // The UserChoice ProgId names a class key under HKCU\Software\Classes, and that key's
            // open command holds the quoted executable path.
            pc.Registry(@"HKCU\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", "ProgId", "string", "FirefoxURL-308046B0AF4A39CB");
            pc.Registry(@"HKCU\Software\Classes\FirefoxURL-308046B0AF4A39CB\shell\open\command", "", "string",
                @"""C:\Program Files\Mozilla Firefox\firefox.exe"" -osint -url ""%1""");
            // With UEFISecureBootEnabled present and set to 1, secure boot is expected as Ein and
            // the mode as UEFI.
            pc.Registry(@"HKLM\SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", "int", "1");
            string output = pc.Run("/silent");
            Assert.Contains("Standard-Browser      : Mozilla Firefox", output);
            // The trailing \n shows the path ends at the closing quote, with the switches and the
            // URL placeholder cut off.
            Assert.Contains(@"Pfad                  : C:\Program Files\Mozilla Firefox\firefox.exe" + "\n", output);
            Assert.Contains("Sicherer Start        : Ein", output);
            Assert.Contains("BIOS-Modus            : UEFI", output);
        }

        [Fact]
        public void J3_HtmlReportHoldsTheFactsEscaped()
        {
            using var pc = new ProgramRun(Pc);
            pc.Registry(@"HKLM\SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", "int", "1");
            // The console names the saved file, which sits in the program's folder and is named
            // after the current user (see ReportPath).
            Assert.Contains("HTML gespeichert : " + pc.ReportPath(".html"), pc.Run("/silent"));
            string html = pc.Report(".html");
            Assert.Contains("<td>PC-Name</td><td><strong>TEST-PC</strong></td>", html);
            Assert.Contains("<td>Installiert am</td><td>15.01.2023 08:30</td>", html);
            Assert.Contains("<span class='pill pill-green'>Ein</span>", html);
            Assert.Contains("<span class='pill pill-green'>UEFI</span>", html);
            // Only the secure-boot key is set in this run, yet a blue Unbekannt pill is still
            // expected next to the green ones.
            Assert.Contains("<span class='pill pill-blue'>Unbekannt</span>", html);
            // The stub turns \" into a plain quote, so the name contains <, >, & and quotes; all
            // four must be HTML-escaped and the raw <X> must not occur.
            Assert.Contains("GPU &lt;X&gt; &amp; &quot;Pro&quot;", html);
            Assert.DoesNotContain("<X>", html);
            Assert.Contains("<strong>C:  [System]</strong>", html);
            // The HTML partition line reads "used / total (percent belegt)" and shows the same 60
            // GB / 100 GB as the console.
            Assert.Contains("NTFS &nbsp;&bull;&nbsp; 60 GB / 100 GB &nbsp;(60% belegt)", html);
            Assert.Contains("Office Laser  [STANDARD]", html);
            Assert.Contains("<h2>USB-Geräte</h2>", html);
        }

        [Fact]
        public void J4_TxtReportHoldsTheFacts()
        {
            using var pc = new ProgramRun(Pc);
            // The TXT report pads labels to 15 columns before the colon, where the console uses
            // 22.
            Assert.Contains("TXT gespeichert  : " + pc.ReportPath(".txt"), pc.Run("/silent"));
            string txt = pc.Report(".txt");
            Assert.Contains("--- BETRIEBSSYSTEM ---", txt);
            Assert.Contains("Name           : Windows 11 Pro", txt);
            Assert.Contains("Installiert am : 15.01.2023 08:30", txt);
            Assert.Contains("Bezeichnung    : Test CPU 3000", txt);
            Assert.Contains("  [DIMM_A1]", txt);
            Assert.Contains("Office Laser  [STANDARD]", txt);
            Assert.Contains("IP         : 10.0.0.5", txt);
        }

        [Fact]
        public void J5_ReportIsHandedToExplorer()
        {
            using var pc = new ProgramRun(Pc);
            // The fake explorer.exe writes its arguments to a log, and the program must hand it
            // exactly the HTML report path.
            pc.Run("/silent");
            Assert.Equal(pc.ReportPath(".html"), pc.Explorer);
        }

        [Fact]
        public void J6_SilentSkipsTheKeyWait()
        {
            using var pc = new ProgramRun(Pc);
            // Without /silent the output ends with the key prompt. ProgramRun closes standard
            // input right after the start, so no key is ever typed.
            Assert.EndsWith("Bitte Taste druecken zum Beenden...\n", pc.Run());
            string silent = pc.Run("/silent");
            Assert.DoesNotContain("Bitte Taste", silent);
            // The TXT report is still written in silent mode.
            Assert.True(File.Exists(pc.ReportPath(".txt")));
        }

        [Fact]
        public void J7_NoColorWritesNoColourChanges()
        {
            using var pc = new ProgramRun(Pc);
            // RunOnTerminal gives the program a pseudo-terminal, and the cyan ANSI code ESC[36m
            // must appear there.
            Assert.Contains("\u001b[36m", pc.RunOnTerminal("/silent"));
            string plain = pc.RunOnTerminal("/silent", "/nocolor");
            Assert.Contains("PC-BLITZINFO", plain);
            // The pattern matches the ANSI foreground codes 30 to 38; ESC[39m or ESC[0m would
            // still pass.
            Assert.DoesNotMatch("\u001b\\[3[0-8]", plain);
        }

        [Fact]
        public void J8_UnwritableReportShowsTheError()
        {
            using var pc = new ProgramRun(Pc);
            // A directory at the HTML path makes writing that file fail.
            Directory.CreateDirectory(pc.ReportPath(".html"));
            string output = pc.Run("/silent");
            // The failure is printed, nothing is reported as saved, no TXT file appears and
            // explorer is never called, so a failed HTML save stops the later steps.
            Assert.Contains("Fehler: ", output);
            Assert.DoesNotContain("gespeichert", output);
            Assert.False(File.Exists(pc.ReportPath(".txt")));
            Assert.Null(pc.Explorer);
        }
    }
}
