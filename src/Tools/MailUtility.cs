/*
 * Writes a MailMessage to a file in MIME form, optionally starting with an "X-Unsent: 1" header
 * line. To do so it uses reflection to reach non-public members of System.Net.Mail: it builds the
 * internal MailWriter on the file stream, passes it to MailMessage's internal Send method, and
 * then closes the writer. FileMode.Create overwrites any existing file.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace anyPDF.Tools
{
    public static class MailUtility
    {
        public static void Save(this MailMessage message, string filename, bool addUnsentHeader = true)
        {
            using (var filestream = File.Open(filename, FileMode.Create))
            {
                if (addUnsentHeader)
                {
                    // The header is written to the stream before the mail writer is built on it,
                    // so it ends up as the file's first line.
                    var binaryWriter = new BinaryWriter(filestream);
                    binaryWriter.Write(Encoding.UTF8.GetBytes("X-Unsent: 1" + Environment.NewLine));
                }
                var assembly = typeof(SmtpClient).Assembly;
                var type = assembly.GetType("System.Net.Mail.MailWriter");

                // Looks up the non-public constructor that takes a Stream, so the writer writes
                // into the open file.
                var mailWriterContructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Stream) }, null);

                var mailWriter = mailWriterContructor.Invoke(new Object[] { filestream });

                var sendMethod = typeof(MailMessage).GetMethod("Send", BindingFlags.Instance | BindingFlags.NonPublic);

                // The message writes itself into the file through the internal writer instead of
                // being sent over SMTP.
                sendMethod.Invoke(message, BindingFlags.Instance | BindingFlags.NonPublic, null, new Object[] { mailWriter, true, true }, null);

                // The writer is closed inside the using block, before the file stream itself is
                // disposed.
                var closeMethod = mailWriter.GetType().GetMethod("Close", BindingFlags.Instance | BindingFlags.NonPublic);
                closeMethod.Invoke(mailWriter, BindingFlags.Instance | BindingFlags.NonPublic, null, new Object[] { }, null);
            }
        }
    }
}
