/*
 * Gathers a hardware and system report on Windows from WMI queries and registry values, prints it
 * to the console, and writes the same data as an HTML page and a plain-text file next to the
 * executable. Main collects every value into local strings first, then passes those same strings
 * to the console printers, to BuildHtml and to the text builder, so the three outputs show
 * identical data. Single values come from WmiGet, while devices with several instances come from
 * Get…Info methods that return indented multi-line text ending in exactly one newline. BuildHtml
 * places most of those blocks verbatim, but BuildDiskTable parses GetVolumeInfo's text back into
 * bar charts, so the two depend on the same line labels. The only shared state is the nocolor
 * flag, which must be set before any coloured output.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using System.Management;

/// <summary>
/// All members are static and the class keeps no per-run state apart from nocolor, so each helper
/// can be called in any order once Main has read the arguments.
/// </summary>
class PCBlitzInfo
{
    /// <summary>
    /// Read by Clr on every coloured write. When true, foreground colours are never changed, but
    /// the ResetColor calls after each write still run.
    /// </summary>
    static bool nocolor = false;

    /// <summary>
    /// Runs in four phases inside one try block: collect every value, print the console view, write
    /// the HTML and TXT files, then try to open the HTML file. A failure in any phase skips the
    /// rest, and the key prompt at the end still runs unless /silent was given.
    /// </summary>
    static void Main(string[] args)
    {
        // HasArg needs an exact match apart from letter case, so "/SILENT" sets the flag but
        // "/silent:1" or "-silent" do not.
        bool silent  = HasArg(args, "/silent");
        nocolor      = HasArg(args, "/nocolor");

        // Helpers such as WmiGet and the Get…Info methods catch their own errors, so this outer
        // catch mostly sees failures from building paths, writing the files or console calls.
        try
        {
            // ── Erfassung aller Werte ──────────────────────────────────────

            string browser     = GetDefaultBrowser();
            // Empty when the user choice key has no ProgId or no command can be read; NV turns
            // that empty string into a placeholder for display.
            string browserPath = GetBrowserPath();

            // WmiGet returns an empty string, never null, when a class, property or instance is
            // missing, so later string operations on these values do not meet null.
            string osName    = WmiGet("Win32_OperatingSystem", "Caption");
            string osVersion = WmiGet("Win32_OperatingSystem", "Version");
            string osBuild   = WmiGet("Win32_OperatingSystem", "BuildNumber");
            string osArch    = WmiGet("Win32_OperatingSystem", "OSArchitecture");
            string osMfr     = WmiGet("Win32_OperatingSystem", "Manufacturer");
            // WMI date strings go through WmiDate; a value it cannot parse, including an empty
            // one, is passed on unchanged.
            string installDate = WmiDate(WmiGet("Win32_OperatingSystem", "InstallDate"));
            string lastBoot    = WmiDate(WmiGet("Win32_OperatingSystem", "LastBootUpTime"));
            string secureBoot  = GetSecureBoot();
            string biosMode    = GetBiosMode();

            string sysName   = WmiGet("Win32_ComputerSystem", "Name");
            string sysMfr    = WmiGet("Win32_ComputerSystem", "Manufacturer");
            string sysModel  = WmiGet("Win32_ComputerSystem", "Model");
            string sysType   = WmiGet("Win32_ComputerSystem", "SystemType");
            string domain    = WmiGet("Win32_ComputerSystem", "Domain");

            // TotalPhysicalMemory arrives as a byte count in text form; FormatBytes turns it into
            // a GB/MB/Bytes string, or keeps the raw text if it is not a number.
            string totalRam  = FormatBytes(WmiGet("Win32_ComputerSystem", "TotalPhysicalMemory"));
            string ramSlots  = GetRamSlots();

            // With several processor instances, WmiGet reports only the first one that has a
            // non-null value, so all five processor fields describe that first instance.
            string cpu       = WmiGet("Win32_Processor", "Name");
            string cpuCores  = WmiGet("Win32_Processor", "NumberOfCores");
            string cpuLogical= WmiGet("Win32_Processor", "NumberOfLogicalProcessors");
            string cpuMhz    = WmiGet("Win32_Processor", "MaxClockSpeed");
            string cpuSocket = WmiGet("Win32_Processor", "SocketDesignation");

            string boardMfr  = WmiGet("Win32_BaseBoard", "Manufacturer");
            string boardProd = WmiGet("Win32_BaseBoard", "Product");
            string boardVer  = WmiGet("Win32_BaseBoard", "Version");

            string biosMfr   = WmiGet("Win32_BIOS", "Manufacturer");
            string biosVer   = WmiGet("Win32_BIOS", "SMBIOSBIOSVersion");
            string biosDate  = WmiDate(WmiGet("Win32_BIOS", "ReleaseDate"));
            // The two parts are queried separately and joined with a dot; if both queries yield
            // nothing the result is just ".".
            string smbios    = WmiGet("Win32_BIOS", "SMBIOSMajorVersion") + "." + WmiGet("Win32_BIOS", "SMBIOSMinorVersion");

            // Each of these returns indented multi-line text trimmed to end in a single newline,
            // so the console, TXT and HTML writers can place them verbatim.
            string gpuInfo   = GetGpuInfo();
            string audioInfo = GetAudioInfo();
            string diskInfo  = GetDiskInfo();
            string volInfo   = GetVolumeInfo();
            string optInfo   = GetOpticalInfo();
            string printerInfo = GetPrinterInfo();
            string netInfo   = GetNetInfo();
            string usbInfo   = GetUsbInfo();

            // ── Konsolenansicht ────────────────────────────────────────────

            Header("PC-BLITZINFO  -  Systembericht");
            // This timestamp is taken separately from the one in the TXT file and the one in
            // BuildHtml, so the three can differ if the clock ticks over between them.
            Lbl("Erfasst am", DateTime.Now.ToString("dd.MM.yyyy  HH:mm:ss"));
            Lbl("Benutzer",   Environment.UserName);
            Console.WriteLine();

            Section("BROWSER");
            Lbl("Standard-Browser", browser);
            Lbl("Pfad",            NV(browserPath));
            Console.WriteLine();

            Section("BETRIEBSSYSTEM");
            Lbl("Name",         osName);
            Lbl("Version",      osVersion + "  Build " + osBuild);
            Lbl("Architektur",  osArch);
            Lbl("Hersteller",   osMfr);
            Lbl("Installiert am", installDate);
            Lbl("Letzter Start",  lastBoot);
            Lbl("Sicherer Start", secureBoot);
            Lbl("BIOS-Modus",     biosMode);
            Console.WriteLine();

            Section("SYSTEM");
            Lbl("PC-Name",    sysName);
            Lbl("Hersteller", sysMfr);
            Lbl("Modell",     sysModel);
            Lbl("Systemtyp",  sysType);
            Lbl("Domain/Wkgrp.", domain);
            Console.WriteLine();

            Section("ARBEITSSPEICHER (RAM)");
            Lbl("Gesamt installiert", totalRam);
            // ramSlots already ends with a newline, so WriteLine leaves a blank line before the
            // next section without an extra Console.WriteLine.
            Console.WriteLine(ramSlots);

            Section("PROZESSOR");
            // cpu is never null because WmiGet falls back to "", so Trim cannot throw here; it
            // removes padding some processors report in their name.
            Lbl("Bezeichnung", cpu.Trim());
            Lbl("Kerne/Threads", cpuCores + " Kerne, " + cpuLogical + " logische Prozessoren");
            Lbl("Max. Takt", cpuMhz + " MHz");
            Lbl("Sockel", cpuSocket);
            Console.WriteLine();

            Section("MAINBOARD");
            Lbl("Hersteller", boardMfr);
            Lbl("Produkt",    boardProd);
            Lbl("Version",    boardVer);
            Console.WriteLine();

            Section("BIOS");
            Lbl("Hersteller", biosMfr);
            Lbl("Version",    biosVer);
            Lbl("Datum",      biosDate);
            Lbl("SMBIOS",     smbios);
            Console.WriteLine();

            Section("GRAFIK");
            // Like the other blocks, gpuInfo ends with a newline, so this WriteLine adds a blank
            // separator line after the section.
            Console.WriteLine(gpuInfo);

            Section("MULTIMEDIA / AUDIO");
            Console.WriteLine(audioInfo);

            Section("LAUFWERKE (physisch)");
            Console.WriteLine(diskInfo);

            Section("DATENTRAEGER / PARTITIONEN");
            Console.WriteLine(volInfo);

            Section("OPTISCHE LAUFWERKE (CD/DVD/Blu-ray)");
            Console.WriteLine(optInfo);

            Section("DRUCKER");
            Console.WriteLine(printerInfo);

            Section("NETZWERK");
            Console.WriteLine(netInfo);

            Section("USB-GERAETE");
            Console.WriteLine(usbInfo);

            // Console output ends here; everything after this point writes files, so a file error
            // still leaves the full report on screen.
            Footer();

            // ── HTML + TXT exportieren ─────────────────────────────────────

            string appPath = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location);
            // The report is saved next to the running assembly, named after the current user, and
            // File.WriteAllText replaces any file of the same name from an earlier run.
            string htmlPath = Path.Combine(appPath,
                    "Hardwareinfo-" + Environment.UserName + ".html");

            // BuildHtml receives the raw strings and does all HTML escaping itself, so callers
            // must not escape them beforehand or the entities would show up literally.
            string html = BuildHtml(
                browser, browserPath,
                osName, osVersion, osBuild, osArch, osMfr, installDate, lastBoot, secureBoot, biosMode,
                sysName, sysMfr, sysModel, sysType, domain,
                totalRam, ramSlots,
                cpu, cpuCores, cpuLogical, cpuMhz, cpuSocket,
                boardMfr, boardProd, boardVer,
                biosMfr, biosVer, biosDate, smbios,
                gpuInfo, audioInfo,
                diskInfo, volInfo, optInfo,
                printerInfo,
                netInfo,
                usbInfo);

            // Written as UTF-8 to match the charset the page declares in its head.
            File.WriteAllText(htmlPath, html, Encoding.UTF8);

            string txtPath = Path.Combine(appPath,
                    "Hardwareinfo-" + Environment.UserName + ".txt");
            // The text export repeats the console layout with fixed-width label columns instead of
            // padding, reusing the already collected strings rather than querying again.
            var txt = new StringBuilder();
            txt.AppendLine("PC-BLITZINFO - Systembericht");
            txt.AppendLine("Erfasst am     : " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            txt.AppendLine("Benutzer       : " + Environment.UserName);
            txt.AppendLine();
            txt.AppendLine("--- BROWSER ---");
            txt.AppendLine("Standard-Browser : " + browser);
            txt.AppendLine("Pfad             : " + NV(browserPath));
            txt.AppendLine();
            txt.AppendLine("--- BETRIEBSSYSTEM ---");
            txt.AppendLine("Name           : " + osName);
            txt.AppendLine("Version        : " + osVersion + " Build " + osBuild);
            txt.AppendLine("Architektur    : " + osArch);
            txt.AppendLine("Hersteller     : " + osMfr);
            txt.AppendLine("Installiert am : " + installDate);
            txt.AppendLine("Letzter Start  : " + lastBoot);
            txt.AppendLine("Sicherer Start : " + secureBoot);
            txt.AppendLine("BIOS-Modus     : " + biosMode);
            txt.AppendLine();
            txt.AppendLine("--- SYSTEM ---");
            txt.AppendLine("PC-Name        : " + sysName);
            txt.AppendLine("Hersteller     : " + sysMfr);
            txt.AppendLine("Modell         : " + sysModel);
            txt.AppendLine("Systemtyp      : " + sysType);
            txt.AppendLine("Domain/Wkgrp.  : " + domain);
            txt.AppendLine();
            txt.AppendLine("--- ARBEITSSPEICHER (RAM) ---");
            txt.AppendLine("Gesamt         : " + totalRam);
            // ramSlots carries its own trailing newline, which is why no blank AppendLine follows
            // it, unlike the single-value sections.
            txt.AppendLine(ramSlots);
            txt.AppendLine("--- PROZESSOR ---");
            txt.AppendLine("Bezeichnung    : " + cpu.Trim());
            txt.AppendLine("Kerne/Threads  : " + cpuCores + " Kerne, " + cpuLogical + " logische Prozessoren");
            txt.AppendLine("Max. Takt      : " + cpuMhz + " MHz");
            txt.AppendLine("Sockel         : " + cpuSocket);
            txt.AppendLine();
            txt.AppendLine("--- MAINBOARD ---");
            txt.AppendLine("Hersteller     : " + boardMfr);
            txt.AppendLine("Produkt        : " + boardProd);
            txt.AppendLine("Version        : " + boardVer);
            txt.AppendLine();
            txt.AppendLine("--- BIOS ---");
            txt.AppendLine("Hersteller     : " + biosMfr);
            txt.AppendLine("Version        : " + biosVer);
            txt.AppendLine("Datum          : " + biosDate);
            txt.AppendLine("SMBIOS         : " + smbios);
            txt.AppendLine();
            txt.AppendLine("--- GRAFIK ---");
            txt.AppendLine(gpuInfo);
            txt.AppendLine("--- MULTIMEDIA / AUDIO ---");
            txt.AppendLine(audioInfo);
            txt.AppendLine("--- LAUFWERKE (physisch) ---");
            txt.AppendLine(diskInfo);
            txt.AppendLine("--- DATENTRAEGER / PARTITIONEN ---");
            txt.AppendLine(volInfo);
            txt.AppendLine("--- OPTISCHE LAUFWERKE ---");
            txt.AppendLine(optInfo);
            txt.AppendLine("--- DRUCKER ---");
            txt.AppendLine(printerInfo);
            txt.AppendLine("--- NETZWERK ---");
            txt.AppendLine(netInfo);
            txt.AppendLine("--- USB-GERAETE ---");
            txt.AppendLine(usbInfo);
            // Written only after the HTML file, so if the HTML write throws, no text file is
            // produced in this run.
            File.WriteAllText(txtPath, txt.ToString(), Encoding.UTF8);

            Clr(ConsoleColor.Green);
            Console.WriteLine("\nHTML gespeichert : " + htmlPath);
            Console.WriteLine("TXT gespeichert  : " + txtPath);
            Console.ResetColor();

            try
            {
                // Asks the shell to open the HTML file with its associated program; if that
                // throws, the catch below tries explorer.exe instead.
                System.Diagnostics.Process.Start(htmlPath);
                Clr(ConsoleColor.Cyan);
                Console.WriteLine("Browser wird geoeffnet...");
                Console.ResetColor();
            }
            catch
            {
                // Second attempt through explorer.exe; a failure here is ignored because both
                // files are already saved and their paths printed.
                try { System.Diagnostics.Process.Start("explorer.exe", htmlPath); }
                catch { }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is shown; the stack trace is not printed.
            Clr(ConsoleColor.Red);
            Console.WriteLine("Fehler: " + ex.Message);
            Console.ResetColor();
        }

        // Without /silent the console waits for a key so the window stays open when started by
        // double-click; /silent lets scripts finish without input.
        if (!silent)
        {
            Console.WriteLine("\nBitte Taste druecken zum Beenden...");
            Console.ReadKey();
        }
    }

    // ══════════════════════════════════════════════════════════════════════
    // Konsoleausgabe-Hilfsmethoden
    // ══════════════════════════════════════════════════════════════════════

    static void Clr(ConsoleColor c)
    {
        // Changes the foreground colour only when /nocolor was not given; callers still call
        // Console.ResetColor afterwards, which is harmless when no colour was set.
        if (!nocolor) Console.ForegroundColor = c;
    }

    static void Header(string title)
    {
        Clr(ConsoleColor.Cyan);
        Console.WriteLine("╔══════════════════════════════════════════════════════╗");
        // The title is padded to 52 characters so that "║  " + title + "║" is 56 characters wide,
        // matching the 54 box characters plus two corners above and below; a longer title pushes
        // the right edge outward.
        Console.WriteLine("║  " + title.PadRight(52) + "║");
        Console.WriteLine("╚══════════════════════════════════════════════════════╝");
        Console.ResetColor();
    }

    static void Footer()
    {
        Clr(ConsoleColor.Cyan);
        // A 54-character rule, the same length as the inner width of the header box.
        Console.WriteLine("══════════════════════════════════════════════════════");
        Console.ResetColor();
    }

    static void Section(string title)
    {
        Clr(ConsoleColor.Cyan);
        // Pads each section rule to 53 characters: 3 + title length + 1 + (49 − title length). For
        // "BIOS" that is 45 trailing dashes; Math.Max stops titles longer than 49 characters from
        // making a negative count.
        Console.WriteLine("── " + title + " " + new string('─', Math.Max(0, 49 - title.Length)));
        Console.ResetColor();
    }

    static void Lbl(string label, string value)
    {
        Clr(ConsoleColor.DarkGray);
        // The label is padded to 22 characters so the colons line up in one column across all
        // sections.
        Console.Write("  " + label.PadRight(22) + ": ");
        Clr(ConsoleColor.White);
        // Only null shows "(n/v)"; an empty string from WmiGet prints as a blank value.
        Console.WriteLine(value ?? "(n/v)");
        Console.ResetColor();
    }

    /// <summary>
    /// Treats both null and "" as missing; used only for the browser path, which GetBrowserPath
    /// returns as "" on any failure.
    /// </summary>
    static string NV(string s) =>
        string.IsNullOrEmpty(s) ? "(nicht ermittelbar)" : s;

    // ══════════════════════════════════════════════════════════════════════
    // WMI-Hilfsmethoden
    // ══════════════════════════════════════════════════════════════════════

    static string WmiGet(string cls, string prop)
    {
        // Any WMI failure, such as a missing class, an invalid property name or an access error,
        // is swallowed and yields "".
        try
        {
            // The query text is built from the class and property names, so only the caller's
            // constant names should be passed in here.
            using var s = new ManagementObjectSearcher("SELECT " + prop + " FROM " + cls);
            using var col = s.Get();
            foreach (ManagementObject mo in col)
            {
                object val = mo[prop];
                // Returns the first instance whose property is not null; later instances of
                // multi-instance classes are never read.
                if (val != null) return val.ToString();
            }
        }
        catch { }
        return "";
    }

    static string WmiDate(string d)
    {
        try
        {
            // WMI datetime strings start with year, month, day, hour and minute as fixed-width
            // digits; anything shorter than 14 characters cannot hold those fields and is returned
            // as given.
            if (string.IsNullOrEmpty(d) || d.Length < 14) return d;
            // Year comes from characters 0–3, month 4–5, day 6–7, hour 8–9 and minute 10–11;
            // seconds are set to 0 and the fraction and time-zone offset after position 14 are
            // ignored.
            var dt = new DateTime(
                int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2)),
                int.Parse(d.Substring(8, 2)), int.Parse(d.Substring(10, 2)), 0);
            // Out-of-range parts or non-digit characters make the parse or the DateTime
            // constructor throw, and the catch then returns the raw string unchanged.
            return dt.ToString("dd.MM.yyyy HH:mm");
        }
        catch { return d; }
    }

    static string FormatBytes(string raw)
    {
        try
        {
            // A non-numeric or empty string makes long.Parse throw and the original text is
            // returned, so unparsable values pass through untouched.
            long bytes = long.Parse(raw);
            // 1073741824 is 1024³: for example 17179869184 bytes gives 16 GB, rounded to two
            // decimals and formatted with the current culture's decimal separator.
            if (bytes >= 1073741824L) return Math.Round(bytes / 1024.0 / 1024.0 / 1024.0, 2) + " GB";
            // Between 1 MiB and 1 GiB the value is shown in MB with one decimal, e.g. 536870912
            // gives 512 MB; anything smaller, including 0, stays in bytes, as in "0 Bytes".
            if (bytes >= 1048576L)    return Math.Round(bytes / 1024.0 / 1024.0, 1)           + " MB";
            return bytes + " Bytes";
        }
        catch { return raw; }
    }

    static string GetBiosMode()
    {
        try
        {
            // Registry.GetValue returns null both when the value is absent and when the key does
            // not exist, and either case is reported as Legacy BIOS.
            object val = Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\SecureBoot\\State",
                "UEFISecureBootEnabled", null);
            // Only the presence of the value is checked, not its content, so a system with Secure
            // Boot turned off still counts as UEFI here.
            return val != null ? "UEFI" : "Legacy BIOS";
        }
        catch { return "(n/v)"; }
    }

    static string GetSecureBoot()
    {
        try
        {
            // Reads the same registry value as GetBiosMode, but here its content decides the
            // result.
            object val = Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\SecureBoot\\State",
                "UEFISecureBootEnabled", null);
            if (val == null) return "Nicht unterstuetzt / Legacy";
            // The value is unboxed as int, which fits a DWORD value; any other stored type makes
            // the cast throw and the catch returns "(n/v)". Only 1 means on; 0 or any other number
            // means off.
            return ((int)val == 1) ? "Ein" : "Aus";
        }
        catch { return "(n/v)"; }
    }

    // ══════════════════════════════════════════════════════════════════════
    // Hardware-Informationen
    // ══════════════════════════════════════════════════════════════════════

    static string GetRamSlots()
    {
        // Slot lines collected before an exception stay in the builder, so a failure
        // mid-enumeration yields the completed slots followed by one error line.
        var sb = new StringBuilder();
        try
        {
            const string q =
                "SELECT BankLabel, DeviceLocator, Capacity, Speed, "
                + "Manufacturer, PartNumber, MemoryType, SMBIOSMemoryType "
                + "FROM Win32_PhysicalMemory";
            using var s = new ManagementObjectSearcher(q);
            using var col = s.Get();
            int i = 1;
            foreach (ManagementObject mo in col)
            {
                // The label falls back from DeviceLocator to BankLabel to a running "Slot n",
                // where n counts the modules enumerated so far starting at 1.
                string slot     = (mo["DeviceLocator"] ?? mo["BankLabel"] ?? "Slot " + i).ToString().Trim();
                // A missing capacity becomes "0", which FormatBytes shows as "0 Bytes".
                string capRaw   = (mo["Capacity"] ?? "0").ToString();
                string speed    = (mo["Speed"] ?? "").ToString();
                string mfr      = (mo["Manufacturer"] ?? "").ToString().Trim();
                string partNo   = (mo["PartNumber"] ?? "").ToString().Trim();
                // SMBIOSMemoryType is preferred because it distinguishes newer memory generations;
                // a null there falls back to MemoryType, and "0" when both are null, which
                // GetRamType shows as "DDR (0)".
                string memTypeR = (mo["SMBIOSMemoryType"] ?? mo["MemoryType"] ?? "0").ToString();

                string cap  = FormatBytes(capRaw);
                string type = GetRamType(memTypeR);

                sb.AppendLine("  [" + slot + "]");
                sb.AppendLine("    Kapazitaet : " + cap);
                sb.AppendLine("    Typ        : " + type);
                // Speed, manufacturer and part number lines appear only when the values are not
                // empty, so a slot can show just capacity and type.
                if (!string.IsNullOrEmpty(speed))
                    sb.AppendLine("    Takt       : " + speed + " MHz");
                if (!string.IsNullOrEmpty(mfr))
                    sb.AppendLine("    Hersteller : " + mfr);
                if (!string.IsNullOrEmpty(partNo))
                    sb.AppendLine("    Part-Nr.   : " + partNo);
                i++;
            }
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        // TrimEnd removes trailing blank lines and whitespace, and the single "\n" restores one
        // line end; an empty result becomes just "\n".
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetRamType(string code)
    {
        // Maps memory type codes to names; any other code, including "0", becomes "DDR (code)" so
        // the raw number stays visible.
        switch (code)
        {
            case "20": return "DDR";
            case "21": return "DDR2";
            case "24": return "DDR3";
            case "26": return "DDR4";
            case "30": return "LPDDR4";
            case "34": return "DDR5";
            case "35": return "LPDDR5";
            default:   return "DDR (" + code + ")";
        }
    }

    static string GetGpuInfo()
    {
        var sb = new StringBuilder();
        try
        {
            // One block per video controller, each headed by the adapter name with indented detail
            // lines.
            using var s = new ManagementObjectSearcher(
                "SELECT Name, AdapterRAM, DriverVersion, VideoModeDescription, CurrentRefreshRate FROM Win32_VideoController");
            using var col = s.Get();
            foreach (ManagementObject mo in col)
            {
                string name    = (mo["Name"] ?? "").ToString();
                // A missing AdapterRAM becomes "0" and prints as "0 Bytes" after FormatBytes.
                string vramRaw = (mo["AdapterRAM"] ?? "0").ToString();
                string drv     = (mo["DriverVersion"] ?? "").ToString();
                string res     = (mo["VideoModeDescription"] ?? "").ToString();
                string refresh = (mo["CurrentRefreshRate"] ?? "").ToString();

                sb.AppendLine("  " + name);
                sb.AppendLine("    VRAM       : " + FormatBytes(vramRaw));
                sb.AppendLine("    Treiber    : " + drv);
                if (!string.IsNullOrEmpty(res))
                    sb.AppendLine("    Aufloesung : " + res);
                // A refresh rate of 0 is treated like a missing value and gets no line.
                if (!string.IsNullOrEmpty(refresh) && refresh != "0")
                    sb.AppendLine("    Refresh    : " + refresh + " Hz");
            }
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetAudioInfo()
    {
        var sb = new StringBuilder();
        try
        {
            using var s = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer, Status FROM Win32_SoundDevice");
            using var col = s.Get();
            // Tracks whether at least one named device was written, so an empty result shows a
            // placeholder instead of a blank block.
            bool any = false;
            foreach (ManagementObject mo in col)
            {
                string name = (mo["Name"] ?? "").ToString().Trim();
                string mfr  = (mo["Manufacturer"] ?? "").ToString().Trim();
                string stat = (mo["Status"] ?? "").ToString().Trim();
                // Devices without a name are skipped entirely and do not count toward the
                // placeholder check.
                if (string.IsNullOrEmpty(name)) continue;

                sb.AppendLine("  " + name);
                if (!string.IsNullOrEmpty(mfr))  sb.AppendLine("    Hersteller : " + mfr);
                if (!string.IsNullOrEmpty(stat)) sb.AppendLine("    Status     : " + stat);
                any = true;
            }
            if (!any) sb.AppendLine("  (Kein Audiogeraet gefunden)");
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetDiskInfo()
    {
        var sb = new StringBuilder();
        try
        {
            // One block per physical disk; optional lines appear only for non-empty values, while
            // the size line is always present.
            using var s = new ManagementObjectSearcher(
                "SELECT Caption, Size, MediaType, SerialNumber, FirmwareRevision, InterfaceType FROM Win32_DiskDrive");
            using var col = s.Get();
            foreach (ManagementObject mo in col)
            {
                string cap    = (mo["Caption"] ?? "").ToString().Trim();
                // A missing size becomes "0" and shows as "0 Bytes".
                string sizeRaw= (mo["Size"] ?? "0").ToString();
                string media  = (mo["MediaType"] ?? "").ToString();
                string serial = (mo["SerialNumber"] ?? "").ToString().Trim();
                string fw     = (mo["FirmwareRevision"] ?? "").ToString().Trim();
                string iface  = (mo["InterfaceType"] ?? "").ToString();

                sb.AppendLine("  " + cap);
                sb.AppendLine("    Groesse      : " + FormatBytes(sizeRaw));
                if (!string.IsNullOrEmpty(media)) sb.AppendLine("    Typ          : " + media);
                if (!string.IsNullOrEmpty(iface)) sb.AppendLine("    Schnittstelle: " + iface);
                if (!string.IsNullOrEmpty(fw))    sb.AppendLine("    Firmware     : " + fw);
                if (!string.IsNullOrEmpty(serial)) sb.AppendLine("    Seriennr.    : " + serial);
            }
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetVolumeInfo()
    {
        var sb = new StringBuilder();
        try
        {
            // DriveType 3 selects local fixed disks and 2 removable disks, so network shares and
            // optical drives are left out of this list.
            const string wql =
                "SELECT DeviceID, VolumeName, FileSystem, Size, FreeSpace, DriveType "
                + "FROM Win32_LogicalDisk WHERE DriveType = 3 OR DriveType = 2";
            using var s = new ManagementObjectSearcher(wql);
            using var col = s.Get();
            foreach (ManagementObject mo in col)
            {
                string drive = (mo["DeviceID"] ?? "").ToString();
                string label = (mo["VolumeName"] ?? "").ToString().Trim();
                string fs    = (mo["FileSystem"] ?? "").ToString();
                long total = 0, free = 0;
                // Each parse is guarded on its own, so a bad or missing size or free-space value
                // leaves that figure at 0 without dropping the volume.
                try { total = long.Parse((mo["Size"] ?? "0").ToString()); } catch { }
                try { free  = long.Parse((mo["FreeSpace"] ?? "0").ToString()); } catch { }
                // For example total 536870912000 and free 134217728000 give used 402653184000 and
                // a percentage of 75, shown as "75%".
                long used  = total - free;
                // A total of 0 would divide by zero, so the percentage becomes "?", which
                // BuildDiskTable later reads as 0.
                string pct = total > 0 ? (Math.Round(used * 100.0 / total, 1)) + "%" : "?";

                // The header line is the drive ID, with the volume label in brackets when there is
                // one.
                string lbl = string.IsNullOrEmpty(label) ? drive : (drive + "  [" + label + "]");
                sb.AppendLine("  " + lbl);
                // The labels Dateisystem, Gesamt, Belegt and Frei, and the "(pct)" after the used
                // size, are what BuildDiskTable looks for when it parses this text, so renaming
                // them breaks the HTML disk bars.
                sb.AppendLine("    Dateisystem : " + fs);
                sb.AppendLine("    Gesamt      : " + FormatBytes(total.ToString()));
                sb.AppendLine("    Belegt      : " + FormatBytes(used.ToString()) + "  (" + pct + ")");
                sb.AppendLine("    Frei        : " + FormatBytes(free.ToString()));
            }
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetOpticalInfo()
    {
        var sb = new StringBuilder();
        try
        {
            using var s = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer, MediaType, Drive FROM Win32_CDROMDrive");
            using var col = s.Get();
            // Set once any drive is listed; when none are found a placeholder line is written
            // instead.
            bool any = false;
            foreach (ManagementObject mo in col)
            {
                string name  = (mo["Name"] ?? "").ToString().Trim();
                string mfr   = (mo["Manufacturer"] ?? "").ToString().Trim();
                string media = (mo["MediaType"] ?? "").ToString().Trim();
                string drv   = (mo["Drive"] ?? "").ToString().Trim();

                // The drive letter is appended in parentheses only when WMI reports one.
                sb.AppendLine("  " + name + (string.IsNullOrEmpty(drv) ? "" : "  (" + drv + ")"));
                if (!string.IsNullOrEmpty(mfr))   sb.AppendLine("    Hersteller : " + mfr);
                if (!string.IsNullOrEmpty(media))  sb.AppendLine("    Typ        : " + media);
                any = true;
            }
            if (!any) sb.AppendLine("  (Kein optisches Laufwerk gefunden)");
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetPrinterInfo()
    {
        var sb = new StringBuilder();
        try
        {
            // One block per printer, with a [STANDARD] marker after the name of the default
            // printer.
            using var s = new ManagementObjectSearcher(
                "SELECT Name, Default, DriverName, PortName, Status, Local, Network FROM Win32_Printer");
            using var col = s.Get();
            bool any = false;
            foreach (ManagementObject mo in col)
            {
                string name  = (mo["Name"] ?? "").ToString().Trim();
                bool dflt;
                // Unboxing a null or non-bool value throws, so each flag falls back to false on
                // its own without affecting the others.
                try { dflt = (bool)mo["Default"]; } catch { dflt = false; }
                bool local;
                try { local = (bool)mo["Local"]; } catch { local = false; }
                bool net;
                try { net = (bool)mo["Network"]; } catch { net = false; }
                string drv   = (mo["DriverName"] ?? "").ToString().Trim();
                string port  = (mo["PortName"] ?? "").ToString().Trim();
                string stat  = (mo["Status"] ?? "").ToString().Trim();

                string defLabel = dflt ? "  [STANDARD]" : "";
                // Network wins over Local when both are set; when neither is set no type line is
                // written.
                string typeLabel = net ? "Netzwerkdrucker" : (local ? "Lokaler Drucker" : "");

                sb.AppendLine("  " + name + defLabel);
                if (!string.IsNullOrEmpty(typeLabel)) sb.AppendLine("    Typ        : " + typeLabel);
                if (!string.IsNullOrEmpty(drv))   sb.AppendLine("    Treiber    : " + drv);
                if (!string.IsNullOrEmpty(port))  sb.AppendLine("    Port       : " + port);
                if (!string.IsNullOrEmpty(stat))  sb.AppendLine("    Status     : " + stat);
                any = true;
            }
            if (!any) sb.AppendLine("  (Kein Drucker installiert)");
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetNetInfo()
    {
        var sb = new StringBuilder();
        try
        {
            // Only adapters with IP enabled are listed, which leaves out adapters that have no IP
            // configuration.
            using var s = new ManagementObjectSearcher(
                "SELECT Description, MACAddress, IPAddress, IPSubnet, DefaultIPGateway, "
                + "DHCPEnabled, DNSServerSearchOrder FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = True");
            using var col = s.Get();
            foreach (ManagementObject mo in col)
            {
                string desc  = (mo["Description"] ?? "").ToString();
                string mac   = (mo["MACAddress"] ?? "").ToString();
                // The address, gateway and DNS properties are string arrays that can be null; an
                // empty array then means no lines for that property.
                var ipArr    = mo["IPAddress"] as string[] ?? new string[0];
                var gwArr    = mo["DefaultIPGateway"] as string[] ?? new string[0];
                var dnsArr   = mo["DNSServerSearchOrder"] as string[] ?? new string[0];
                bool dhcp;
                // DHCPEnabled is unboxed the same guarded way as the printer flags, so a missing
                // value shows as "Nein".
                try { dhcp = (bool)mo["DHCPEnabled"]; } catch { dhcp = false; }

                sb.AppendLine("  " + desc);
                sb.AppendLine("    MAC        : " + mac);
                foreach (string ip in ipArr)   sb.AppendLine("    IP         : " + ip);
                foreach (string gw in gwArr)   sb.AppendLine("    Gateway    : " + gw);
                foreach (string dns in dnsArr)  sb.AppendLine("    DNS        : " + dns);
                // Every address, gateway and DNS server gets its own line, so an adapter with
                // several addresses produces several IP lines.
                sb.AppendLine("    DHCP       : " + (dhcp ? "Ja" : "Nein"));
            }
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    static string GetUsbInfo()
    {
        var sb = new StringBuilder();
        try
        {
            using (var s0 = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer, DeviceID FROM Win32_USBControllerDevice"))
            {
            }

            // PNPEntity nach USB-Geräteklasse durchsuchen
            using var s = new ManagementObjectSearcher(
                "SELECT Name, Manufacturer, Description FROM Win32_PnPEntity WHERE PNPClass = 'USB' OR PNPClass = 'HIDClass'"
                + " OR PNPClass = 'Keyboard' OR PNPClass = 'Mouse' OR PNPClass = 'Bluetooth'");
            // Matches devices whose PnP class is one of the listed USB, input or Bluetooth
            // classes, so the list covers more than USB hubs and controllers.
            using var col = s.Get();
            int count = 0;
            foreach (ManagementObject mo in col)
            {
                string name = (mo["Name"] ?? "").ToString().Trim();
                // Nameless entries are skipped and not counted toward the limit.
                if (string.IsNullOrEmpty(name)) continue;
                string mfr = (mo["Manufacturer"] ?? "").ToString().Trim();
                sb.AppendLine("  " + name);
                // Manufacturer lines are left out when empty or when they carry the generic
                // system-devices placeholder text.
                if (!string.IsNullOrEmpty(mfr) && mfr != "(Standardmaessige Systemgeraete)")
                    sb.AppendLine("    Hersteller : " + mfr);
                count++;
                // Output stops after the twentieth named device; at that point a continuation line
                // is added and enumeration ends.
                if (count >= 20) { sb.AppendLine("  ... (weitere Geraete vorhanden)"); break; }
            }
            // A count of 0 means no named device was written, which is reported with a placeholder
            // line.
            if (count == 0) sb.AppendLine("  (Keine USB/HID-Geraete ermittelt)");
        }
        catch (Exception ex) { sb.AppendLine("  (Fehler: " + ex.Message + ")"); }
        return sb.ToString().TrimEnd() + "\n";
    }

    // ══════════════════════════════════════════════════════════════════════
    // Argument-Hilfsmethode
    // ══════════════════════════════════════════════════════════════════════

    static bool HasArg(string[] args, string arg)
    {
        // Compares whole arguments with ordinal, case-insensitive matching and returns on the
        // first hit, so duplicates make no difference.
        foreach (string a in args)
            if (string.Equals(a, arg, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    // ══════════════════════════════════════════════════════════════════════
    // Browser-Erkennung
    // ══════════════════════════════════════════════════════════════════════

    static string GetDefaultBrowser()
    {
        // First source is the per-user protocol choice; its ProgId is turned into a display name
        // by substring matching.
        const string key = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        string progId = Registry.GetValue("HKEY_CURRENT_USER\\" + key, "ProgId", null) as string;
        if (!string.IsNullOrEmpty(progId))
            return FriendlyName(progId);

        // Second source is the per-user http open command, reduced to the executable's base name.
        string cmd = Registry.GetValue(
            @"HKEY_CURRENT_USER\Software\Classes\http\shell\open\command", "", null) as string;
        if (!string.IsNullOrEmpty(cmd))
            return ExtractExeName(cmd);

        // Last source is the machine-wide http command; if that is missing too, "Unbekannt" is
        // passed through ExtractExeName and comes back unchanged.
        string sys = Registry.GetValue(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\http\shell\open\command", "", null) as string;
        return ExtractExeName(sys ?? "Unbekannt");
    }

    static string FriendlyName(string p)
    {
        // Matching is case-insensitive and the first matching substring wins, so the order of
        // these checks decides the result when an identifier contains more than one of them.
        string l = p.ToLower();
        if (l.Contains("chrome"))   return "Google Chrome";
        if (l.Contains("firefox"))  return "Mozilla Firefox";
        if (l.Contains("edge"))     return "Microsoft Edge";
        if (l.Contains("ie") || l.Contains("iexplore")) return "Internet Explorer";
        if (l.Contains("opera"))    return "Opera";
        if (l.Contains("brave"))    return "Brave";
        if (l.Contains("vivaldi"))  return "Vivaldi";
        if (l.Contains("safari"))   return "Apple Safari";
        if (l.Contains("seamonkey")) return "SeaMonkey";
        // An identifier that matches none of the checks is returned in its original case.
        return p;
    }

    static string GetBrowserPath()
    {
        try
        {
            // Uses the same user-choice ProgId as GetDefaultBrowser; without one there is no class
            // key to look up, and "" is returned.
            const string key = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            string progId = Registry.GetValue("HKEY_CURRENT_USER\\" + key, "ProgId", null) as string;
            if (string.IsNullOrEmpty(progId)) return "";
            // The machine-wide class registration is tried first and the per-user one only when
            // the first read yields no string.
            string cmd = Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\" + progId + "\\shell\\open\\command", "", null) as string
                ?? Registry.GetValue(
                "HKEY_CURRENT_USER\\Software\\Classes\\" + progId + "\\shell\\open\\command", "", null) as string;
            // Registry or parse errors fall to the catch below and give "", which NV later shows
            // as not determinable.
            return ExtractPath(cmd ?? "");
        }
        catch { return ""; }
    }

    static string ExtractExeName(string cmd)
    {
        // If no path can be pulled out of the command, the whole command text is returned as the
        // name.
        string path = ExtractPath(cmd);
        if (string.IsNullOrEmpty(path)) return cmd;
        string b = Path.GetFileNameWithoutExtension(path);
        // FriendlyName is given the lowercased base name; if it maps to a known name that is
        // returned, otherwise the base name keeps its original case. For "\"C:\\Apps\\foo.exe\"
        // %1" the result is "foo".
        string f = FriendlyName(b.ToLower());
        return f != b.ToLower() ? f : b;
    }

    static string ExtractPath(string cmd)
    {
        // Handles both quoted and unquoted commands; "" and null both give "".
        if (string.IsNullOrEmpty(cmd)) return "";
        cmd = cmd.Trim();
        // For a quoted command the path is the text between the first two quotes; if the closing
        // quote sits at index 1 or is missing, the code falls through to splitting at the first
        // space.
        if (cmd.StartsWith("\"")) { int e = cmd.IndexOf('"', 1); if (e > 1) return cmd.Substring(1, e - 1); }
        int sp = cmd.IndexOf(' ');
        // For an unquoted command everything before the first space is taken, e.g. "C:\\x\\b.exe
        // -url %1" gives "C:\\x\\b.exe"; with no space the whole string is the path.
        return sp > 0 ? cmd.Substring(0, sp) : cmd;
    }

    // ══════════════════════════════════════════════════════════════════════
    // HTML-Erzeugung
    // ══════════════════════════════════════════════════════════════════════

    static string H(string s)
    {
        // Null and "" both become "", so callers can pass unchecked values.
        if (string.IsNullOrEmpty(s)) return "";
        // The ampersand is replaced first so the entities added by the later replacements are not
        // escaped a second time.
        return s.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;");
    }
    /// <summary>
    /// Assembles one self-contained page with inline CSS: a header, a grid of cards in a fixed
    /// order, and a footer. Plain values are escaped with H here, while fragments that already
    /// contain markup, like pills and rows, are joined without escaping.
    /// </summary>
    static string BuildHtml(
        string browser, string browserPath,
        string osName, string osVersion, string osBuild, string osArch, string osMfr, string installDate, string lastBoot, string secureBoot, string biosMode,
        string sysName, string sysMfr, string sysModel, string sysType, string domain,
        string totalRam, string ramSlots,
        string cpu, string cpuCores, string cpuLogical, string cpuMhz, string cpuSocket,
        string boardMfr, string boardProd, string boardVer,
        string biosMfr, string biosVer, string biosDate, string smbios,
        string gpuInfo, string audioInfo,
        string diskInfo, string volInfo, string optInfo,
        string printerInfo,
        string netInfo,
        string usbInfo)
    {
        // Takes its own timestamp, separate from the console and text-file ones.
        string ts    = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
        // The user name is escaped once and reused in the title and header, since it goes straight
        // into markup.
        string user  = H(Environment.UserName);
        var sb       = new StringBuilder();

        // ── HTML-Kopf ──────────────────────────────────────────────────────
        sb.Append(@"<!DOCTYPE html>
<html lang=""de"">
<head>
<meta charset=""UTF-8"">
<meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
<title>Hardwareinfo - " + user + @"</title>
<style>
  :root {
    --bg:       #0f1117;
    --surface:  #1a1d27;
    --card:     #22263a;
    --border:   #2e3350;
    --accent:   #4f8ef7;
    --accent2:  #7c5af7;
    --green:    #3ecf8e;
    --yellow:   #f5c842;
    --red:      #f76f6f;
    --text:     #e2e6f0;
    --muted:    #8890aa;
    --label:    #a0a8c0;
  }
  * { box-sizing: border-box; margin: 0; padding: 0; }
  body { background: var(--bg); color: var(--text); font-family: 'Segoe UI', system-ui, sans-serif; font-size: 14px; line-height: 1.6; }
  
  header { 
    background: linear-gradient(135deg, #1a1d27 0%, #16192a 100%);
    border-bottom: 1px solid var(--border);
    padding: 28px 40px 24px;
    display: flex; align-items: center; gap: 20px;
  }
  .logo { width: 52px; height: 52px; background: linear-gradient(135deg, var(--accent), var(--accent2)); border-radius: 14px; display: flex; align-items: center; justify-content: center; font-size: 26px; flex-shrink: 0; }
  header h1 { font-size: 22px; font-weight: 700; color: #fff; letter-spacing: 0.3px; }
  header p  { color: var(--muted); font-size: 13px; margin-top: 2px; }
  .badge { display: inline-block; background: var(--accent); color: #fff; font-size: 11px; font-weight: 600; padding: 2px 9px; border-radius: 20px; margin-left: 10px; vertical-align: middle; }

  .grid { display: grid; grid-template-columns: repeat(auto-fill, minmax(420px, 1fr)); gap: 18px; padding: 28px 40px; max-width: 1600px; margin: 0 auto; }

  .card { background: var(--card); border: 1px solid var(--border); border-radius: 12px; overflow: hidden; }
  .card.full { grid-column: 1 / -1; }
  .card-head { background: var(--surface); padding: 12px 18px; display: flex; align-items: center; gap: 10px; border-bottom: 1px solid var(--border); }
  .card-head .icon { font-size: 18px; width: 28px; text-align: center; }
  .card-head h2 { font-size: 13px; font-weight: 600; text-transform: uppercase; letter-spacing: 0.8px; color: var(--accent); }
  .card-body { padding: 14px 18px; }

  table { width: 100%; border-collapse: collapse; }
  td { padding: 5px 8px; vertical-align: top; }
  td:first-child { color: var(--label); width: 42%; white-space: nowrap; font-size: 13px; }
  td:last-child  { color: var(--text); font-weight: 500; word-break: break-word; }
  tr:not(:last-child) td { border-bottom: 1px solid #1e2236; }

  .pill { display: inline-block; padding: 1px 8px; border-radius: 20px; font-size: 11px; font-weight: 600; }
  .pill-green  { background: #1a3d2e; color: var(--green); }
  .pill-yellow { background: #3a3010; color: var(--yellow); }
  .pill-blue   { background: #1a2a4a; color: var(--accent); }
  .pill-red    { background: #3a1a1a; color: var(--red); }

  .pre-block { background: var(--surface); border: 1px solid var(--border); border-radius: 8px; padding: 12px 14px; font-family: 'Cascadia Code','Consolas',monospace; font-size: 12px; color: #c5cee8; white-space: pre-wrap; word-break: break-word; margin-top: 4px; }

  .disk-bar-wrap { margin-top: 6px; }
  .disk-bar-bg { background: #1e2236; border-radius: 4px; height: 6px; overflow: hidden; }
  .disk-bar-fill { height: 100%; border-radius: 4px; background: linear-gradient(90deg, var(--accent), var(--accent2)); }

  .std-badge { background: #1a3a20; color: var(--green); font-size: 11px; font-weight: 600; padding: 1px 7px; border-radius: 10px; margin-left: 6px; }

  footer { text-align: center; padding: 20px; color: var(--muted); font-size: 12px; border-top: 1px solid var(--border); margin-top: 10px; }
</style>
</head>
<body>

<header>
  <div class=""logo"">&#x26A1;</div>
  <div>
    <h1>PC-Blitzinfo &nbsp;<span class=""badge"">Systembericht</span></h1>
    <p>Erfasst am " + H(ts) + @" &nbsp;&bull;&nbsp; Benutzer: <strong>" + user + @"</strong></p>
  </div>
</header>

<div class=""grid"">
");

        // ── BROWSER ────────────────────────────────────────────────────────
        sb.Append(Card("&#x1F310;", "Standard-Browser",
            Row("Browser",    Pill(H(browser), "blue")) +
            Row("Pfad",       "<span style='font-family:monospace;font-size:12px'>" + H(NV(browserPath)) + "</span>")
        ));

        // ── BETRIEBSSYSTEM ─────────────────────────────────────────────────
        string secureBootPill = secureBoot == "Ein" ? Pill("Ein","green") : Pill(H(secureBoot),"yellow");
        // Only the exact strings "Ein" and "UEFI" from GetSecureBoot and GetBiosMode get green
        // pills; any other text, including "(n/v)", is escaped and shown yellow, so changing those
        // return strings changes the colours.
        string biosModePill   = biosMode == "UEFI"  ? Pill("UEFI","green") : Pill(H(biosMode),"yellow");
        sb.Append(Card("&#x1F4BB;", "Betriebssystem",
            Row("Name",          H(osName)) +
            Row("Version",       H(osVersion) + " &nbsp;<span style='color:var(--muted)'>Build</span> " + H(osBuild)) +
            Row("Architektur",   H(osArch)) +
            Row("Hersteller",    H(osMfr)) +
            Row("Installiert am",H(installDate)) +
            Row("Letzter Start", H(lastBoot)) +
            Row("Sicherer Start",secureBootPill) +
            Row("BIOS-Modus",    biosModePill)
        ));

        // ── SYSTEM ─────────────────────────────────────────────────────────
        sb.Append(Card("&#x1F3E0;", "System / Hardware",
            Row("PC-Name",      "<strong>" + H(sysName) + "</strong>") +
            Row("Hersteller",   H(sysMfr)) +
            Row("Modell",       H(sysModel)) +
            Row("Systemtyp",    H(sysType)) +
            Row("Domain / Wkgrp.", H(domain))
        ));

        // ── PROZESSOR ──────────────────────────────────────────────────────
        sb.Append(Card("&#x26A1;", "Prozessor",
            Row("Bezeichnung",  "<strong>" + H(cpu.Trim()) + "</strong>") +
            Row("Kerne / Threads", H(cpuCores) + " Kerne &nbsp;/&nbsp; " + H(cpuLogical) + " logische Prozessoren") +
            Row("Max. Takt",    H(cpuMhz) + " MHz") +
            Row("Sockel",       H(cpuSocket))
        ));

        // ── RAM ────────────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F4BE;", "Arbeitsspeicher (RAM)",
            Row("Gesamt installiert", "<strong style='color:var(--green)'>" + H(totalRam) + "</strong>"),
            ramSlots
        ));

        // ── MAINBOARD ──────────────────────────────────────────────────────
        sb.Append(Card("&#x1F9E9;", "Mainboard",
            Row("Hersteller",   H(boardMfr)) +
            Row("Produkt",      "<strong>" + H(boardProd) + "</strong>") +
            Row("Version",      H(boardVer))
        ));

        // ── BIOS ───────────────────────────────────────────────────────────
        sb.Append(Card("&#x1F4C0;", "BIOS",
            Row("Hersteller",   H(biosMfr)) +
            Row("Version",      H(biosVer)) +
            Row("Datum",        H(biosDate)) +
            Row("SMBIOS-Version", H(smbios))
        ));

        // ── GRAFIK ─────────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F5A5;", "Grafik", "", gpuInfo));

        // ── AUDIO ──────────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F50A;", "Multimedia / Audio", "", audioInfo));

        // ── LAUFWERKE (DISK) ───────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F4BE;", "Laufwerke (physisch)", "", diskInfo));

        // ── PARTITIONEN ────────────────────────────────────────────────────
        sb.Append("<div class='card full'><div class='card-head'><span class='icon'>&#x1F4C1;</span><h2>Datentr&auml;ger / Partitionen</h2></div><div class='card-body'>");
        // The volume card is the only block not shown as preformatted text: BuildDiskTable
        // reparses GetVolumeInfo's output into one bar per volume, and the card spans the full
        // grid width through the full class.
        sb.Append(BuildDiskTable(volInfo));
        sb.Append("</div></div>\n");

        // ── OPTISCHE LAUFWERKE ─────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F4BF;", "Optische Laufwerke (CD/DVD/Blu-ray)", "", optInfo));

        // ── DRUCKER ────────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F5A8;", "Drucker", "", printerInfo));

        // ── NETZWERK ───────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F4F6;", "Netzwerk", "", netInfo));

        // ── USB ────────────────────────────────────────────────────────────
        sb.Append(CardWithPre("&#x1F50C;", "USB-Geräte", "", usbInfo));

        // Closes the grid div opened at the end of the page head.
        sb.Append("</div>\n");
        // The footer shows the machine name from the environment, escaped like the other values.
        sb.Append("<footer>PC-Blitzinfo &bull; Erstellt am " + H(ts) + " &bull; " + H(Environment.MachineName) + "</footer>\n");
        sb.Append("</body></html>");
        return sb.ToString();
    }

    /// <summary>
    /// The icon is inserted raw because callers pass HTML character references; the title is
    /// escaped, but rows must already be finished, escaped markup from Row.
    /// </summary>
    static string Card(string icon, string title, string rows)
    {
        return "<div class='card'>"
            + "<div class='card-head'><span class='icon'>" + icon + "</span><h2>" + H(title) + "</h2></div>"
            + "<div class='card-body'><table>" + rows + "</table></div>"
            + "</div>\n";
    }

    /// <summary>
    /// Either part may be empty: callers pass "" for rows when a card holds only preformatted text.
    /// </summary>
    static string CardWithPre(string icon, string title, string rows, string pre)
    {
        string inner = "";
        if (!string.IsNullOrEmpty(rows)) inner += "<table>" + rows + "</table>";
        // The block is trimmed and escaped, and the pre-block style keeps its line breaks and
        // indentation, so the plain-text layout from the Get…Info methods appears unchanged.
        if (!string.IsNullOrEmpty(pre) && pre.Trim().Length > 0)
            inner += "<div class='pre-block'>" + H(pre.Trim()) + "</div>";
        return "<div class='card'>"
            + "<div class='card-head'><span class='icon'>" + icon + "</span><h2>" + H(title) + "</h2></div>"
            + "<div class='card-body'>" + inner + "</div>"
            + "</div>\n";
    }

    /// <summary>
    /// Only the label is escaped; the value is inserted as given so callers can pass markup, which
    /// means they must escape plain text themselves with H.
    /// </summary>
    static string Row(string label, string value)
    {
        return "<tr><td>" + H(label) + "</td><td>" + value + "</td></tr>";
    }

    /// <summary>
    /// The text is inserted unescaped, and the colour becomes part of the class name, so only
    /// green, yellow, blue and red have matching styles.
    /// </summary>
    static string Pill(string text, string color)
    {
        return "<span class='pill pill-" + color + "'>" + text + "</span>";
    }

    /// <summary>
    /// Turns the text from GetVolumeInfo back into per-volume HTML: each header line starts a
    /// volume, and the labelled lines after it fill in file system, total, used, percentage and
    /// free space.
    /// </summary>
    static string BuildDiskTable(string volInfo)
    {
        // Parse lines from GetVolumeInfo() output (plain text with indentation)
        // Each volume block has: DriveID header line, Dateisystem:, Gesamt:, Belegt:, Frei:
        var sb = new StringBuilder();
        // Splitting on both carriage return and line feed with empty entries removed handles
        // "\r\n" and "\n" alike and drops blank lines.
        string[] lines = volInfo.Split(new[]{'\n','\r'}, StringSplitOptions.RemoveEmptyEntries);

        // These locals hold the volume being gathered and are reset at each new header; flushVol
        // reads them through its closure.
        string curVol = "";
        string fs = "", total = "", belegt = "", frei = "", pct = "";

        // Writes the gathered volume as HTML; it does nothing while no header has been seen, so
        // the first header line does not emit an empty volume.
        Action flushVol = () =>
        {
            if (string.IsNullOrEmpty(curVol)) return;
            double p = 0;
            // The comma is turned into a dot so percentages written with a comma decimal
            // separator, such as "42,3%", still parse invariantly as 42.3; "?" or an empty value
            // fails the parse and leaves 0.
            try { p = double.Parse(pct.Replace("%","").Replace(",","."), System.Globalization.CultureInfo.InvariantCulture); } catch { }
            // Above 90% the bar is red and above 70% yellow; for example 75 is yellow, while
            // exactly 70 keeps the default gradient.
            string barColor = p > 90 ? "var(--red)" : p > 70 ? "var(--yellow)" : "linear-gradient(90deg,var(--accent),var(--accent2))";
            sb.Append("<div style='margin-bottom:14px'>");
            sb.Append("<div style='display:flex;justify-content:space-between;margin-bottom:4px'>");
            sb.Append("<strong>" + H(curVol) + "</strong>");
            sb.Append("<span style='color:var(--muted);font-size:12px'>" + H(fs) + " &nbsp;&bull;&nbsp; " + H(belegt) + " / " + H(total) + " &nbsp;(" + H(pct) + " belegt)</span>");
            sb.Append("</div>");
            // The width is the percentage truncated to an int and capped at 100, so 42.3 gives a
            // 42% bar.
            sb.Append("<div class='disk-bar-bg'><div class='disk-bar-fill' style='width:" + Math.Min(100,(int)p) + "%;background:" + barColor + "'></div></div>");
            sb.Append("<div style='display:flex;justify-content:flex-end;margin-top:3px;font-size:12px;color:var(--muted)'>" + H(frei) + " frei</div>");
            sb.Append("</div>");
        };

        foreach (string rawLine in lines)
        {
            string l = rawLine.Trim();
            // Any line that starts with none of the four field labels counts as a new volume,
            // including an error line, which then appears as a volume with empty fields and an
            // empty bar.
            if (!l.StartsWith("Dateisystem") && !l.StartsWith("Gesamt") && !l.StartsWith("Belegt") && !l.StartsWith("Frei"))
            {
                // New volume header line
                flushVol();
                // The trimmed header line, such as the drive ID with its bracketed label, becomes
                // the volume title, and all fields are cleared so nothing carries over from the
                // previous volume.
                curVol = l;
                fs = total = belegt = frei = pct = "";
            }
            else if (l.StartsWith("Dateisystem"))
                fs = l.Contains(":") ? l.Substring(l.IndexOf(':')+1).Trim() : l;
            else if (l.StartsWith("Gesamt"))
                total = l.Contains(":") ? l.Substring(l.IndexOf(':')+1).Trim() : l;
            else if (l.StartsWith("Belegt"))
            {
                // e.g. "Belegt      : 123.45 GB  (42.3%)"
                string after = l.Contains(":") ? l.Substring(l.IndexOf(':')+1).Trim() : l;
                // The percentage is the text inside the first pair of parentheses; for "375 GB
                // (75%)" this gives pct "75%" and used "375 GB".
                int pIdx = after.IndexOf('(');
                int pEnd = after.IndexOf(')');
                if (pIdx >= 0 && pEnd > pIdx)
                {
                    // Without a well-formed parenthesis pair, the whole text after the colon
                    // becomes the used value and the percentage stays empty, giving a 0% bar.
                    pct = after.Substring(pIdx+1, pEnd-pIdx-1).Trim();
                    belegt = after.Substring(0,pIdx).Trim();
                }
                else belegt = after;
            }
            else if (l.StartsWith("Frei"))
                frei = l.Contains(":") ? l.Substring(l.IndexOf(':')+1).Trim() : l;
        }
        // The last volume has no following header to trigger a flush, so it is written here after
        // the loop.
        flushVol();
        return sb.ToString();
    }
}
