/*
 * Drives the real Form1 and ExcelClient against a TcpListener that plays the SMS gateway, then
 * checks the log list box, the buttons, the lines the gateway side receives and the texts of the
 * dialogs that appeared. Log entries arrive through BeginInvoke, so waiting pumps the message loop
 * while polling the list box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ExcelClient.Tests
{
    // Each test is the gateway on 127.0.0.1:9500, so they all stay in this one class.
    public class GatewayTests : IDisposable
    {
        private readonly Form1 form = new Form1();
        private readonly TcpListener gateway = new TcpListener(IPAddress.Loopback, 9500);
        private readonly List<string> dialogTexts = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks through the message loop, which a modal ShowDialog keeps
        /// running, so it can close result dialogs that would otherwise block the test.
        /// </summary>
        private readonly System.Windows.Forms.Timer dialogCloser = new System.Windows.Forms.Timer { Interval = 100 };

        public GatewayTests()
        {
            // Showing the form creates its window handle, which BeginInvoke in the form's
            // callbacks needs.
            form.Show();
            // Closes every modal dialog and keeps the texts it showed.
            dialogCloser.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    dialogTexts.AddRange(dialog.Controls.Cast<Control>().Select(c => c.Text));
                    dialog.Close();
                }
            };
            dialogCloser.Start();
        }

        public void Dispose()
        {
            dialogCloser.Dispose();
            gateway.Stop();
            form.Close();
        }

        private T Find<T>(string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        private List<string> Log()
        {
            return Find<ListBox>("listBoxLog").Items.Cast<string>().ToList();
        }

        private void WaitForLog(string text)
        {
            // Polls up to 500 times, 10 ms apart (about five seconds); DoEvents runs the queued
            // BeginInvoke calls that add the entries.
            for (int i = 0; i < 500 && !Log().Any(entry => entry.Contains(text)); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.Contains(Log(), entry => entry.Contains(text));
        }

        [Fact]
        public void ConnectLogsGatewayReportsAndDisconnect()
        {
            gateway.Start();
            // The listener's backlog completes the TCP connection before AcceptTcpClient runs, so
            // the click handler can already see the client as connected.
            Find<Button>("buttonConnect").PerformClick();
            Assert.True(Find<Button>("buttonDisconnect").Enabled);
            using (TcpClient client = gateway.AcceptTcpClient())
            {
                // One ACCEPTED and one RECEIVED report, tab-separated and newline-terminated;
                // disposing the client right after closes the connection, so the form logs a
                // disconnect.
                byte[] reports = Encoding.UTF8.GetBytes("ACCEPTED\tid-1\nRECEIVED\t36201234567\tHello there\n");
                client.GetStream().Write(reports, 0, reports.Length);
            }
            WaitForLog("Disconnected from the SMS gateway");
            Assert.False(Find<Button>("buttonDisconnect").Enabled);
            Assert.Contains(Log(), entry => entry.Contains("Successfully connected to the SMS gateway"));
            Assert.Contains("Message accepted for delivery. Message id: id-1", Log());
            Assert.Contains(Log(), entry => entry.EndsWith(" Message received. Sender address: 36201234567 Message text: Hello there"));

            // Nothing listening: the socket's error is logged and the window stays disconnected.
            gateway.Stop();
            Find<Button>("buttonConnect").PerformClick();
            WaitForLog("Connection refused");
            Assert.False(Find<Button>("buttonDisconnect").Enabled);
        }

        [Fact]
        public void SendsOneMessagePerRowOfTheWorkbook()
        {
            string workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "messages.xlsx");
            string longText = "This text is longer than sixty characters so the log shows it shortened only";

            // With no connection yet, the run ends in the lost-connection dialog.
            form.excelClient.SendMessages(workbook);
            Assert.Contains("The connection to the SMS gateway was lost. Sending stopped.", dialogTexts);

            gateway.Start();
            form.excelClient.Connect();
            using (TcpClient client = gateway.AcceptTcpClient())
            {
                form.excelClient.SendMessages(workbook);
                form.excelClient.Disconnect();
                // Disconnect closes the client's side, so ReadToEnd returns everything sent; the 5
                // s timeout makes a hung read fail the test instead of blocking it.
                client.ReceiveTimeout = 5000;
                // Each line is SEND, id, sender name, recipient, country and content; Skip(2)
                // drops the command and the random id, giving for example
                // Alice|36201111111|HU|Hello Alice.
                string[] sent = new StreamReader(client.GetStream()).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Carol has no phone number; Eve comes after ten blank rows, past the end of the sheet.
                Assert.Equal(new[] { "Alice|36201111111|HU|Hello Alice", "Bob|36202222222|HU|" + longText, "Dave|36203333333||Nine blank rows before me" },
                    sent.Select(line => String.Join("|", line.Split('\t').Skip(2))));
            }
            // Three messages: Alice, Bob and Dave.
            Assert.Contains("3 message(s) sent.", dialogTexts);
            // Bob's 76-character text is logged as its first 60 characters followed by "...".
            WaitForLog("  Bob  " + longText.Substring(0, 60) + "...");
            Assert.DoesNotContain(Log(), entry => entry.Contains("close excel file"));

            form.excelClient.SendMessages(workbook + ".missing");
            WaitForLog("Error occured while trying to open excel file");
        }
    }
}
