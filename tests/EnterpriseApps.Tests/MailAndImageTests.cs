/*
 * Sends mail and resizes images through each of the three Utility classes and checks the results
 * from outside the process. Mail is found in the Maildir by a subject made unique per call, and
 * images are checked by reading back their pixel size. Each test first calls EnterFolder. It sets
 * up the working folder that the classes read and run from, and all later steps in the test depend
 * on it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;
using Util001 = CaltaFen.Utility;
using Util002 = CaltaFen.Framework.Utility;

namespace EnterpriseApps.Tests
{
    /// <summary>
    /// EmailNotification and the image helpers of the three Utility classes. They read email.config and run
    /// ImageMagickConvert.exe / ProcessPhoto.cmd from the working folder, so these tests change it and run one at a time.
    /// SMTP: aiosmtpd on 127.0.0.1:25 storing each message in the Maildir /tmp/ea-maildir (started by .ci/test).
    /// </summary>
    [Collection("WorkingFolder")]
    public class MailAndImageTests
    {
        private static string EnterFolder()
        {
            string dir = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(dir, "email.config"),
                "<EmailSettings><MailServer smtpServer=\"127.0.0.1\" fromName=\"sender@example.test\" toName=\"a@example.test, b@example.test;a@example.test\" /></EmailSettings>");
            // The two helper programs are taken from the test's build folder.
            foreach (string script in new[] { "ImageMagickConvert.exe", "ProcessPhoto.cmd" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, script), Path.Combine(dir, script));
            // The current directory is process-wide, so it stays changed after the test returns.
            Directory.SetCurrentDirectory(dir);
            return dir;
        }

        private static string Received(string subject)
        {
            // EA_MAILDIR overrides the Maildir path. Messages are read from its new subfolder.
            string maildir = Environment.GetEnvironmentVariable("EA_MAILDIR") ?? "/tmp/ea-maildir";
            // Single throws when no message or more than one message contains the subject, which
            // is why every subject carries a Guid.
            return Directory.GetFiles(Path.Combine(maildir, "new")).Select(File.ReadAllText)
                .Single(m => m.Contains("Subject: " + subject));
        }

        private static void CheckMessage(string subject)
        {
            string message = Received(subject);
            Assert.Contains("X-MailFrom: sender@example.test", message);
            Assert.Contains("X-RcptTo: a@example.test, b@example.test, c@example.test", message);
            Assert.Contains("Hello team", message);
            Assert.Contains("report.txt", message);
            // The attachment's contents are expected base64-encoded in the raw message.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("figures 1 2 3")), message);
        }

        private static string Attachment()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "report.txt");
            File.WriteAllText(file, "figures 1 2 3");
            return file;
        }

        [Fact]
        public void EmailNotificationSendsThroughSmtp()
        {
            EnterFolder();
            // A fresh Guid per subject keeps each message's match unique for Received.
            string s1 = "s001-" + Guid.NewGuid(), s2 = "s002-" + Guid.NewGuid(), s3 = "s003-" + Guid.NewGuid();

            var m1 = new Util001.EmailNotification { CC = "c@example.test;;c@example.test", Subject = s1, Body = "Hello team", IsBodyHTML = false, AttachmentFileList = "," + Attachment() + "," };
            m1.Send();
            Assert.Equal("Notification sent", m1.SendMsg);
            // Here the two CC addresses are separated by a space only.
            var m2 = new Util002.EmailNotification { CC = "c@example.test c@example.test", Subject = s2, Body = "Hello team", IsBodyHTML = false, AttachmentFileList = Attachment() };
            m2.Send();
            var m3 = new global::Utility.EmailNotification { CC = "c@example.test", Subject = s3, Body = "Hello team", IsBodyHTML = false, AttachmentFileList = Attachment() };
            m3.Send();

            CheckMessage(s1);
            CheckMessage(s2);
            CheckMessage(s3);
        }

        [Fact]
        public void EmailNotificationWithoutSenderUsesPlaceholderAddress()
        {
            // email.config is rewritten without fromName, so each sender must fall back to
            // noreply@localhost.
            File.WriteAllText(Path.Combine(EnterFolder(), "email.config"), "<EmailSettings><MailServer smtpServer=\"127.0.0.1\" toName=\"a@example.test\" /></EmailSettings>");
            string s1 = "n001-" + Guid.NewGuid(), s2 = "n002-" + Guid.NewGuid(), s3 = "n003-" + Guid.NewGuid();
            new Util001.EmailNotification { Subject = s1 }.Send();
            new Util002.EmailNotification { Subject = s2 }.Send();
            new global::Utility.EmailNotification { Subject = s3 }.Send();
            foreach (string subject in new[] { s1, s2, s3 })
                Assert.Contains("X-MailFrom: noreply@localhost", Received(subject));
        }

        [Fact]
        public void EmailNotificationReadsClosedMailServerTagAndFailsOnMissingAttachment()
        {
            // MailServer now has a closing tag instead of being self-closing, and its attributes
            // must still be read.
            File.WriteAllText(Path.Combine(EnterFolder(), "email.config"),
                "<EmailSettings><MailServer smtpServer=\"127.0.0.1\" fromName=\"sender@example.test\" toName=\"a@example.test\"></MailServer></EmailSettings>");
            string s1 = "c001-" + Guid.NewGuid(), s2 = "c002-" + Guid.NewGuid(), s3 = "c003-" + Guid.NewGuid();
            // Two attachments are separated by ", ", so the space after the comma must be
            // tolerated.
            new Util001.EmailNotification { Subject = s1, AttachmentFileList = Attachment() + ", " + Attachment() }.Send();
            new Util002.EmailNotification { Subject = s2, AttachmentFileList = Attachment() + ", " + Attachment() }.Send();
            new global::Utility.EmailNotification { Subject = s3, AttachmentFileList = Attachment() + ", " + Attachment() }.Send();
            foreach (string subject in new[] { s1, s2, s3 })
                Assert.Contains("X-MailFrom: sender@example.test", Received(subject));

            // no mail goes out without the attachment
            string missing = Path.Combine(ProgramRunner.NewFolder(), "missing.txt");
            // Each lambda builds a message and returns its Send without calling it, so that
            // Assert.Throws makes the call. The list names an existing file before the missing
            // one.
            foreach (Func<string, Action> send in new Func<string, Action>[] {
                list => new Util001.EmailNotification { Subject = "m001", AttachmentFileList = list }.Send,
                list => new Util002.EmailNotification { Subject = "m002", AttachmentFileList = list }.Send,
                list => new global::Utility.EmailNotification { Subject = "m003", AttachmentFileList = list }.Send })
                Assert.Throws<FileNotFoundException>(send(Attachment() + "," + missing));
        }

        private static string Jpeg(string dir, string name)
        {
            // A blank 400×300 image gives a 4:3 source for the size checks below.
            string file = Path.Combine(dir, name);
            using (var bmp = new Bitmap(400, 300))
                bmp.Save(file, ImageFormat.Jpeg);
            return file;
        }

        private static Size SizeOf(string file)
        {
            // Image.FromFile keeps the file locked until disposed. The using block frees it, so
            // the same file can be overwritten later.
            using (var img = Image.FromFile(file))
                return img.Size;
        }

        [Fact]
        public void ThumbnailAndProcessPhotoShrinkToFit()
        {
            string dir = EnterFolder();
            // Each tuple pairs the thumbnail and photo method groups of one Utility class, so one
            // loop checks all three.
            var helpers = new (Action<int, int, string, string> thumb, Action<int, int, string, string> photo)[]
            {
                (Util001.GetImageThumbnail, Util001.ProcessPhoto),
                (Util002.GetImageThumbnail, Util002.ProcessPhoto),
                (global::Utility.GetImageThumbnail, global::Utility.ProcessPhoto),
            };
            foreach (var h in helpers)
            {
                // The source is rewritten on each pass, because the third call of the previous
                // pass shrank it in place.
                string src = Jpeg(dir, "src.jpg");
                h.thumb(100, 100, src, Path.Combine(dir, "thumb.jpg"));
                // A 400×300 image fitted into 100×100 scales by min(100/400, 100/300) = 0.25,
                // which gives 100×75.
                Assert.Equal(new Size(100, 75), SizeOf(Path.Combine(dir, "thumb.jpg")));
                h.photo(60, 90, src, Path.Combine(dir, "photo.jpg"));
                // Fitting into 60×90 scales by min(60/400, 90/300) = 0.15, which gives 60×45.
                Assert.Equal(new Size(60, 45), SizeOf(Path.Combine(dir, "photo.jpg")));
                h.thumb(40, 40, src, "");   // no target: the source itself
                // An empty target overwrites the source. Scaling by 40/400 = 0.1 gives 40×30.
                Assert.Equal(new Size(40, 30), SizeOf(src));
            }
        }
    }
}
