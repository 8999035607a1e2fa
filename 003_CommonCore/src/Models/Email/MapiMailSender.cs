/*
 * Opens the system mail program's new-message window with files attached, through Simple MAPI.
 * Paths that do not exist are dropped, and one MapiFileDesc per remaining file is marshalled into
 * a single unmanaged block. MAPISendMail is called with no session and no window handle, using the
 * logon-UI and dialog flags so the user finishes the message. The marshalled strings are then
 * released and the block is freed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Core.Interfaces;

namespace Common.Core.Models.Email
{
    /// <summary>
    /// Opens a new message of the system's mail program with the files attached, through the
    /// Windows mail interface (Simple MAPI).
    /// </summary>
    public class MapiMailSender : IMailSender
    {
        /// <summary>
        /// Flags OR-ed together for MAPISendMail: show a logon prompt if needed and show the
        /// message dialog.
        /// </summary>
        private const int MapiLogonUi = 0x1;
        private const int MapiDialog = 0x8;

        /// <summary>
        /// A class, so it is marshalled as a pointer to its fields; field order and types must stay
        /// as laid out for the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        public void ShareFilesEmail(string[] pathes)
        {
            // A null array becomes empty, and only files that exist are attached.
            var files = pathes?.Where(File.Exists).ToArray() ?? Array.Empty<string>();
            var size = Marshal.SizeOf<MapiFileDesc>();
            // At least one element's worth is allocated so the block is never zero-sized; with no
            // files the message's file pointer is zero anyway.
            var buffer = Marshal.AllocHGlobal(size * Math.Max(files.Length, 1));
            try
            {
                for (var i = 0; i < files.Length; i++)
                {
                    var file = new MapiFileDesc { Position = -1, PathName = files[i], FileName = Path.GetFileName(files[i]) };
                    // Each descriptor is written at its offset, i * size bytes into the block;
                    // false because the block is freshly allocated and holds nothing to release.
                    Marshal.StructureToPtr(file, buffer + i * size, false);
                }
                var message = new MapiMessage { FileCount = files.Length, Files = files.Length > 0 ? buffer : IntPtr.Zero };
                MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                for (var i = 0; i < files.Length; i++)
                {
                    // Releases the strings that StructureToPtr allocated for each descriptor
                    // before the block itself is freed.
                    Marshal.DestroyStructure<MapiFileDesc>(buffer + i * size);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
