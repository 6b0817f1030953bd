using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace UICore.Code
{
    public class VersionNumbers
    {
        /// <summary>
        /// Created at type initialization and returned by Instance.
        /// </summary>
        private static readonly VersionNumbers versionNumbers = new VersionNumbers();

        private string uiVersion;
        private string systemInfoVersion;
        private string binaryPath;
        private String copyRight;
        /// <summary>
        /// Keyed by test id; GetTestVersion throws KeyNotFoundException for any other name.
        /// </summary>
        private Dictionary<string, string> testVersions = new Dictionary<string, string>() {
            {Id.FireStrikeP, "1.0"},
            {Id.FireStrikeX, "1.0"},
            {Id.CloudGate, "1.0"},
            {Id.IceStorm, "1.0"}
        };

        public void Initialize(Assembly executingAssembly)
        {
            AssemblyFileVersionAttribute version =
                Attribute.GetCustomAttribute(
                    executingAssembly,
                    typeof(AssemblyFileVersionAttribute)
                ) as AssemblyFileVersionAttribute;

            // version is null when the assembly has no file version attribute, and this line then
            // throws.
            string fullUiVersion = version.Version;

            //Remove build and revision part of version number (major.minor.build.revision)
            int firstDot = fullUiVersion.IndexOf('.');
            int secondDot = fullUiVersion.IndexOf('.', firstDot + 1);
            
            UiVersion = fullUiVersion.Substring(0, secondDot);

            binaryPath = Path.GetDirectoryName(Path.GetFullPath(executingAssembly.Location));

            AssemblyCopyrightAttribute copyRightAttrib =
                Attribute.GetCustomAttribute(
                    executingAssembly,
                    typeof(AssemblyCopyrightAttribute)
                ) as AssemblyCopyrightAttribute;

            copyRight = copyRightAttrib.Copyright;
        }

        public static VersionNumbers Instance
        {
            get { return versionNumbers; }
        }

        public string BinaryPath
        {
            get { return binaryPath; }
        }

        public String CopyRight
        {
            get { return copyRight; }
        }

        public string UiVersion
        {
            get { return uiVersion; }
            // Write-once: a second assignment throws, so calling Initialize twice on the shared
            // instance fails.
            set 
            {
                if (uiVersion != null)
                    throw new InvalidOperationException("UiVersion already set");

                uiVersion = value;
            }
        }

        public string SystemInfoVersion
        {
            get { return systemInfoVersion; }
            // Same write-once rule. Nothing in this class assigns it, so it stays null until a
            // caller does.
            set
            {
                if (systemInfoVersion != null)
                    throw new InvalidOperationException("SystemInfoVersion already set");

                systemInfoVersion = value;
            }
        }

        public string GetTestVersion(string testName)
        {
            return testVersions[testName];
        }
    }
}
