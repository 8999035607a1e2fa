/*
 * Gives the marshaller the native DRIVER_INFO_8 layout, so a record in a spooler-filled buffer can
 * be read field by field. Field order and sizes must match the native structure exactly, because
 * reordering or retyping one field shifts every later one.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Luminar.UI.Services
{
    /// <summary>
    /// The spooler's level 8 printer driver record (DRIVER_INFO_8); the strings stay pointers into
    /// the caller's buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DriverInfo8
    {
        public uint Version;
        public IntPtr Name;
        public IntPtr Environment;
        public IntPtr DriverPath;
        public IntPtr DataFile;
        public IntPtr ConfigFile;
        public IntPtr HelpFile;
        public IntPtr DependentFiles;
        public IntPtr MonitorName;
        public IntPtr DefaultDataType;
        public IntPtr PreviousNames;
        /// <summary>
        /// FILETIME holds the two 32-bit halves of a count of 100-nanosecond intervals.
        /// </summary>
        public FILETIME DriverDate;
        public ulong DriverVersion;
        public IntPtr ManufacturerName;
        public IntPtr OemUrl;
        public IntPtr HardwareId;
        public IntPtr Provider;
        public IntPtr PrintProcessor;
        public IntPtr VendorSetup;
        public IntPtr ColorProfiles;
        public IntPtr InfPath;
        public uint PrinterDriverAttributes;
        public IntPtr CoreDriverDependencies;
        public FILETIME MinInboxDriverVersionDate;
        public ulong MinInboxDriverVersion;
    }
}
