/*
 * Records, under a fixed HKLM key, whether the x86 and x64 Visual C++ 2012 and 2013 runtimes need
 * installing. Main opens or creates that key, calls each check once per registry view and stores
 * the answer as "1" or "0". Each check reads a RuntimeMinimum Version value and compares it with a
 * fixed minimum. Missing data or any exception means install required.
 */
using Microsoft.Win32;
using System;

namespace ElvaZo.Installer.IsVC2012RedistInstalled
{
    internal class Program
    {
        static void Main(string[] args)
        {
            WriteInstallRequiredValues();
        }

        public static void WriteInstallRequiredValues()
        {
            //Write-Installation of both VC Redist 2012 and VC Redist 2013

            string registrySoftwareKey = @"SOFTWARE\VELLARIA\ElvaZo\Installer";
            using (RegistryKey registryBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // Opened writable so SetValue can succeed; an absent key is created below instead.
                RegistryKey registryKey = registryBaseKey.OpenSubKey(registrySoftwareKey, true);
                if (registryKey == null)
                {
                    registryKey = registryBaseKey.CreateSubKey(registrySoftwareKey);
                }

                // Each check runs once against the 32-bit and once against the 64-bit registry
                // view, so x86 and x64 runtimes are judged separately.
                registryKey.SetValue("IsVc2012Redist86InstallRequired", IsVcRedist2012InstallRequired(RegistryView.Registry32) ? "1" : "0", RegistryValueKind.String);
                registryKey.SetValue("IsVc2012Redist64InstallRequired", IsVcRedist2012InstallRequired(RegistryView.Registry64) ? "1" : "0", RegistryValueKind.String);

                registryKey.SetValue("IsVc2013Redist86InstallRequired", IsVcRedist2013InstallRequired(RegistryView.Registry32) ? "1" : "0", RegistryValueKind.String);
                registryKey.SetValue("IsVc2013Redist64InstallRequired", IsVcRedist2013InstallRequired(RegistryView.Registry64) ? "1" : "0", RegistryValueKind.String);
            }
        }

        public static bool IsVcRedist2012InstallRequired(RegistryView registryView)
        {
            try
            {
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (RegistryKey vsRedistKey = localKey.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\vc\Servicing\11.0\RuntimeMinimum"))
                    {
                        // A missing key leaves vsRedistKey null, so the value is null and install
                        // is reported as required.
                        object value = vsRedistKey?.GetValue("Version");
                        if (value == null) return true;

                        Version installedVersion = new Version(value.ToString());
                        Version currentVersion = new Version("11.0.61030");

                        // Versions compare component by component: installed 11.0.50727 is below
                        // 11.0.61030, so the method falls through to true.
                        if (installedVersion >= currentVersion) return false;
                    }
                }
            }
            catch
            {
            }

            // Reached when the version is older, or when opening, reading or parsing threw, since
            // the empty catch swallows it.
            return true;
        }

        public static bool IsVcRedist2013InstallRequired(RegistryView registryView)
        {
            try
            {
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (RegistryKey vsRedistKey = localKey.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\vc\Servicing\12.0\RuntimeMinimum"))
                    {
                        object value = vsRedistKey?.GetValue("Version");
                        if (value == null) return true;

                        Version installedVersion = new Version(value.ToString());
                        Version currentVersion = new Version("12.0.40660");

                        // Same rule as the 2012 check, against minimum 12.0.40660.
                        if (installedVersion >= currentVersion) return false;
                    }
                }
            }
            catch { }

            return true;
        }
    }
}
