// Stand-in for Win32Mapi.SimpleMapi (used by MainViewModel.SendDocumentByEmail): attaches files and
// opens the mail client's compose window through MAPISendMail in MAPI32.dll.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Win32Mapi
{
    /// <summary>
    /// Sends files with Simple MAPI; the default mail client does the sending.
    /// </summary>
    public class SimpleMapi
    {
        /// <summary>
        /// MAPISendMail's results (MAPI's own codes; only those the program reads, plus SUCCESS).
        /// </summary>
        public enum RETURN_VALUE
        {
            SUCCESS = 0,
            USER_ABORT = 1,
            FAILURE = 2,
            ATTACHMENT_NOT_FOUND = 11,
            ATTACHMENT_OPEN_FAILURE = 12,
            ATTACHMENT_TOO_LARGE = 28
        }

        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        private readonly List<string> attachments = new List<string>();

        /// <summary>
        /// The result of the last Send.
        /// </summary>
        public RETURN_VALUE ErrorValue { get; private set; }

        public void Attach(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// Sends the message with the attached files; with showDialog the mail client's compose
        /// window opens for the user. Without MAPI32.dll the result is FAILURE.
        /// </summary>
        public void Send(string subject, string body, bool showDialog)
        {
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = Marshal.AllocHGlobal(size * attachments.Count);
            try
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    var file = new MapiFileDesc
                    {
                        position = -1,
                        pathName = attachments[i],
                        fileName = System.IO.Path.GetFileName(attachments[i])
                    };
                    Marshal.StructureToPtr(file, files + i * size, false);
                }

                var message = new MapiMessage
                {
                    subject = subject,
                    noteText = body,
                    fileCount = attachments.Count,
                    files = files
                };
                int flags = showDialog ? MAPI_DIALOG | MAPI_LOGON_UI : MAPI_LOGON_UI;
                ErrorValue = (RETURN_VALUE)MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, flags, 0);
            }
            catch (DllNotFoundException)
            {
                ErrorValue = RETURN_VALUE.FAILURE;
            }
            catch (EntryPointNotFoundException)
            {
                ErrorValue = RETURN_VALUE.FAILURE;
            }
            finally
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    Marshal.DestroyStructure(files + i * size, typeof(MapiFileDesc));
                }
                Marshal.FreeHGlobal(files);
            }
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }
    }
}
