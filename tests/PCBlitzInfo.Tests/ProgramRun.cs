/*
 * Gives each test a private copy of the built program and of what it reads: an optional MOF
 * repository, a registry stored as files the way Mono keeps it, and a logging shell script named
 * explorer.exe first on PATH. Registry writes files that the next run reads, so keys must be set
 * before that run. Start runs the copy under mono with HOME, MONO_REGISTRY_PATH and WMI_REPOSITORY
 * pointed into the folder, and Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace PCBlitzInfo.Tests
{
    // One user's PC: the built program in a fresh folder, a WMI repository, a registry and an
    // explorer.exe on PATH that notes what it is handed.
    sealed class ProgramRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pcblitzinfo-" + Guid.NewGuid().ToString("N"));
        readonly string repository;

        // A null repository leaves WMI_REPOSITORY unset.
        public ProgramRun(string mof)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "PCBlitzInfo.exe"), Path.Combine(Dir, "PCBlitzInfo.exe"));
            // The assignment happens only when mof isn't null; otherwise repository stays null and
            // Start removes WMI_REPOSITORY. An empty string still writes an empty file.
            if (mof != null) File.WriteAllText(repository = Path.Combine(Dir, "repository.mof"), mof);
            string explorer = Path.Combine(Dir, "bin", "explorer.exe");
            // On each call the script overwrites explorer.log with its arguments.
            File.WriteAllText(explorer, "#!/bin/sh\necho \"$@\" > \"" + Path.Combine(Dir, "explorer.log") + "\"\n");
            File.SetUnixFileMode(explorer, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        // Sets one value of a key such as @"HKCU\Software\Classes\http\shell\open\command";
        // the name "" is the key's default value, the type "string" or "int".
        public void Registry(string key, string name, string type, string value)
        {
            string root = key.StartsWith("HKCU") ? Path.Combine(Dir, "home", ".mono", "registry", "CurrentUser")
                                                 : Path.Combine(Dir, "hklm", "LocalMachine");
            // Substring(5) drops the four-letter root and its backslash. For example,
            // HKLM\SYSTEM\CurrentControlSet\Control\SecureBoot\State becomes
            // hklm/LocalMachine/system/currentcontrolset/control/secureboot/state, and any key not
            // starting with HKCU goes under HKLM.
            string folder = Path.Combine(root, key.Substring(5).ToLowerInvariant().Replace('\\', '/'));
            Directory.CreateDirectory(folder);
            // Each key folder holds a single values.xml, so a second value set on the same key
            // replaces the first; only the value is XML-escaped.
            File.WriteAllText(Path.Combine(folder, "values.xml"),
                "<values><value name=\"" + name + "\" type=\"" + type + "\">" + SecurityElement.Escape(value) + "</value></values>");
        }

        /// <summary>
        /// The arguments are joined into one string and passed as a single argument; with no
        /// arguments the string is empty and Start drops it.
        /// </summary>
        public string Run(params string[] args) => Start("mono", "PCBlitzInfo.exe", string.Join(" ", args));

        // Under a pseudo-terminal, as in a console window.
        public string RunOnTerminal(params string[] args) => Start("script", "-qec", "mono PCBlitzInfo.exe " + string.Join(" ", args), "/dev/null");

        string Start(string program, params string[] args)
        {
            var psi = new ProcessStartInfo(program) { WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string a in args) if (a != "") psi.ArgumentList.Add(a);
            psi.Environment["HOME"] = Path.Combine(Dir, "home");
            psi.Environment["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "hklm");
            psi.Environment["LANG"] = "C.UTF-8";
            psi.Environment["TERM"] = "xterm";
            psi.Environment["MONO_IOMAP"] = "all";
            // The bin folder comes first, so the name explorer.exe resolves to the logging script.
            psi.Environment["PATH"] = Path.Combine(Dir, "bin") + ":" + psi.Environment["PATH"];
            if (repository == null) psi.Environment.Remove("WMI_REPOSITORY");
            else psi.Environment["WMI_REPOSITORY"] = repository;
            using var p = Process.Start(psi);
            p.StandardInput.Close();
            // Reading all output before WaitForExit keeps the child from blocking on a full pipe.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        public string ReportPath(string extension) => Path.Combine(Dir, "Hardwareinfo-" + Environment.UserName + extension);

        public string Report(string extension) => File.ReadAllText(ReportPath(extension));

        // What explorer.exe was handed, or null when it wasn't called.
        public string Explorer
        {
            get
            {
                string log = Path.Combine(Dir, "explorer.log");
                // Trim removes the newline that echo adds.
                return File.Exists(log) ? File.ReadAllText(log).Trim() : null;
            }
        }

        public void Dispose() => Directory.Delete(Dir, true);
    }
}
