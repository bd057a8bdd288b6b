using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System;

namespace Siphon_Spirit {
#if WINDOWS || XBOX
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args) {
            try {
                using (Game1 game = new Game1()) {
                    game.Run();
                }
            }
            catch (Exception e) {
                string version = "Version 1.06";
                string status = "Alpha";
                #if DEMO
                                status += " Demo";
                #endif

                MailAddress from = new MailAddress("crashmanager@studio.example");
                MailAddress to = new MailAddress("crash.reports@studio.example");
                string subject = "Siphon Spirit Crash Log " + version + " " + status;
                SmtpClient client = new SmtpClient(Environment.GetEnvironmentVariable("SIPHON_SMTP_HOST") ?? "smtp.gmail.com", 587);  // the mail server host can be set in the environment
                client.EnableSsl = true;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(from.Address, Environment.GetEnvironmentVariable("SIPHON_SMTP_PASSWORD"));  // the mail account's password comes from the environment
                string sent = "Crash data has been sent to Northwind Studio.";
                try {
                    using (MailMessage message = new MailMessage(from, to) { Subject = subject, Body = version + "\n" + status + "\n" + e.ToString() + "\n\n" + Game1.debugger?.SpecialMessage + "\n\n" + Game1.debugger?.ToString() }) {
                        client.Send(message);
                    }
                }
                catch (Exception) {
                    // offline, login refused: the notice still shows, with the crash itself
                    sent = "Crash data could not be sent:\n" + e.Message;
                }
                MessageBox.Show("An error has occured.  We are sorry :(  " + sent);
            }
        }
    }
#endif
}
