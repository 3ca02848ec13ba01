/*
 * Reads SMS jobs from the active sheet of an Excel workbook and sends each one through an
 * ozSMSClient, reporting progress through the LogEvent delegate and ResultForm dialogs. The
 * constructor wires the client's connection and delivery events to handlers that log, and the
 * disconnect handler also raises DisconnectedEvent. SendMessages opens the file in a hidden Excel
 * instance and walks the rows with NextValidRow until a run of empty sender cells ends the sheet.
 * It then closes the workbook and releases the Excel objects it created.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using SMSClient;
using System.Windows.Forms;

namespace ExcelClient
{
    partial class ExcelClient
    {
        /// <summary>
        /// Owner window for every ResultForm dialog, so each result opens modally over the main
        /// form.
        /// </summary>
        private Form1 mainForm;
        internal delegate void LogEventMtd(string logEntry);
        /// <summary>
        /// Every log line in this class goes through this delegate, and each call site invokes it
        /// with no null check, so a handler must be assigned before the client raises events or
        /// SendMessages runs.
        /// </summary>
        internal LogEventMtd LogEvent;
        public event EventHandler DisconnectedEvent;
        private ozSMSClient mySMSClient;
        /// <summary>
        /// Counts accepted-for-delivery notifications; it is set to zero only in the constructor
        /// and is not reset by SendMessages.
        /// </summary>
        private int acceptedMsgs;
        /// <summary>
        /// Number of messages in the current SendMessages run for which the gateway returned an id;
        /// reset at the start of each run and shown in the final dialog.
        /// </summary>
        private int sentMsg;
        private ConcurrentDictionary<string, string> sendedMsgs;
        private Excel.Application excelApp = null;
        private Excel.Workbook excelWorkbook = null;
        private Excel.Sheets excelSheets = null;
        private Excel.Worksheet excelWorksheet = null;
        /// <summary>
        /// Passed for each optional parameter of Workbooks.Open and Workbook.Close so Excel applies
        /// its own defaults.
        /// </summary>
        private object oMissing = System.Reflection.Missing.Value;

        /// <summary>
        /// Longest run of rows with an empty column A that NextValidRow looks past; ten empty rows
        /// in a row mark the end of the data.
        /// </summary>
        int maxEmptyRows = 10;

        public ExcelClient(ozSMSClient mySMSClient, Form1 mainForm)
        {
            this.mainForm = mainForm;
            this.mySMSClient = mySMSClient;

            acceptedMsgs = 0;
            sentMsg = 0;
            sendedMsgs = new ConcurrentDictionary<string, string>();

            // The client keeps references to these handlers, so this object receives gateway
            // events for as long as the client holds them.
            mySMSClient.OnClientConnected += new SimpleEventHandler(mySMSClient_OnClientConnected);
            mySMSClient.OnClientDisconnected += new SimpleEventHandler(mySMSClient_OnClientDisconnected);
            mySMSClient.OnClientConnectionError += new ErrorEventHandler(mySMSClient_OnClientConnectionError);
            mySMSClient.OnMessageAcceptedForDelivery += new DeliveryEventHandler(mySMSClient_OnMessageAcceptedForDelivery);
            mySMSClient.OnMessageReceived += new DeliveryEventHandler(mySMSClient_OnMessageReceived);
        }

        internal void Connect()
        {
            // Setting Connected to true starts the connection, and reading it straight back
            // decides success; on failure the message box is the only report, since the method
            // returns nothing.
            mySMSClient.Connected = true;
            if (!mySMSClient.Connected)
            {
                MessageBox.Show("Cannot connect to Ozek NG!");
                return;
            }
        }

        internal void Disconnect()
        {
            if (mySMSClient.Connected)
            {
                mySMSClient.Connected = false;
            }
        }

        void mySMSClient_OnMessageAcceptedForDelivery(object sender, DeliveryEventArgs e)
        {
			LogEvent(String.Format ("Message accepted for delivery. Message id: {0}", e.Messageid));
            acceptedMsgs++;
        }

        void mySMSClient_OnMessageReceived(object sender, DeliveryEventArgs e)
        {
            LogEvent(DateTime.Now.ToString() + " Message received. Sender address: " + e.Senderaddress + " Message text: " + e.Messagedata);
        }

        void mySMSClient_OnClientConnectionError(object sender, ErrorEventArgs e)
        {
            LogEvent(DateTime.Now.ToString() + " " + e.ErrorMessage);
        }

        void mySMSClient_OnClientDisconnected(object sender, EventArgs e)
        {
            LogEvent(DateTime.Now.ToString() + " Disconnected from the SMS gateway ");
            // The null check skips raising the event when there are no subscribers, because
            // invoking a null event throws.
            if (DisconnectedEvent != null)
            {
                DisconnectedEvent(this, new EventArgs());
            }
        }

        void mySMSClient_OnClientConnected(object sender, EventArgs e)
        {
            LogEvent(DateTime.Now.ToString() + " Successfully connected to the SMS gateway ");
        }

        /// <summary>
        /// fileOpened tells the outer catch whether a failure came from opening the file or from
        /// the cleanup afterwards, because errors while sending are handled by the inner catch.
        /// </summary>
        public void SendMessages(string fileUrl)
        {
			bool fileOpened = false;
            // This local hides the field of the same name, and the cleanup below acts on this
            // local.
            Excel.Application excelApp = null;
            try
            {
                sentMsg = 0;
                string cellPhoneNumber = "";
                string content = "";
                string senderName = "";
                string country = "";
                int nextRow = 0;
                string messageId = "";

                //Open the excel file
                Excel.Workbooks excelWorkbooks;
                Excel.Workbook excelWorkbook;

                excelApp = new Excel.Application();
                excelApp.Visible = false;
                excelWorkbooks = excelApp.Workbooks;
                excelWorkbook = null;

                excelWorkbook = excelWorkbooks.Open(fileUrl, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing);
                // Only the sheet that is active when the file opens is read; it is kept in the
                // excelWorksheet field rather than a local.
                this.excelWorksheet = (Excel.Worksheet)excelWorkbook.ActiveSheet;
				fileOpened = true;

                //Send the messages
                try
                {
                    while (nextRow != -1)
                    {
                        messageId = "";
                        // Starting from 0 makes the first call check row 1, Excel's first row, so
                        // row 1 is treated as data if column A has a value.
                        nextRow = this.NextValidRow(nextRow);
                        if (nextRow == -1)
                            break;
                        
                        
                        // Column A holds the sender name, B the text, E the phone number and F the
                        // country; columns C and D are not read.
                        senderName = GetCellValue("A" + nextRow.ToString());
                        content = GetCellValue("B" + nextRow.ToString());
                        cellPhoneNumber = GetCellValue("E" + nextRow.ToString());
                        country = GetCellValue("F" + nextRow.ToString());
                        
                        // Rows that lack a sender, text or number are skipped without a log entry;
                        // the country may be empty.
                        if (!String.IsNullOrEmpty(senderName) && !String.IsNullOrEmpty(content) && !String.IsNullOrEmpty(cellPhoneNumber))
                        {
                            string contentForShow = content;
                            // Only the logged copy is shortened, so a 75-character text is logged
                            // as its first 60 characters plus "...", while the full text is sent.
                            if (content.Length > 60)
                            {
                                contentForShow = content.Substring(0, 60) + "...";
                            }
                            if (mySMSClient.Connected)
                            {
                                messageId = mySMSClient.sendMessageEx("", senderName, content, cellPhoneNumber, country, null);

                                // A null or empty id counts as a failed send: it is logged and is
                                // not added to sentMsg.
                                if (!String.IsNullOrEmpty(messageId))
                                {
                                    LogEvent(String.Format("Message sent: {0}  {1}  {2}", messageId, senderName, contentForShow));
                                    sentMsg++;
                                }
                                else
                                {
                                    LogEvent(String.Format("Error occured while trying to send the following message to the Ozeki NG. Message: {0}  {1}", senderName, contentForShow));
                                }                                
                            }
                            else
                            {
                                // If the connection drops partway through, the remaining rows are
                                // not sent; the return still runs the finally block, so the
                                // workbook is closed and Excel quits.
                                ResultForm dialogResult = new ResultForm();
                                dialogResult.SetConnectionLost();
                                dialogResult.ShowDialog(mainForm);
                                return;                                
                            }
                        }
                    }

                    // The summary shows only messages that got an id, not rows that were skipped
                    // or failed.
                    ResultForm resultForm = new ResultForm();
                    resultForm.SetMsgCount(sentMsg);
                    resultForm.ShowDialog(mainForm);
                }
                catch (Exception e)
                {
                    // Errors raised while reading or sending are handled here so the finally block
                    // still closes the workbook and the outer catch does not see them.
                    LogEvent(String.Format("Error occured while trying to send messages: {0}, error message: {1}", e.ToString(), e.Message));
                    ResultForm resultForm = new ResultForm();
                    resultForm.SetNegativResult();
                    resultForm.ShowDialog(mainForm);
                }
                finally
                {
                    //Close the excel application

                    excelWorkbook.Close(false, oMissing, oMissing); // close your workbook
                    // Each COM reference is released in turn, sheet and workbook before the collection
                    // and Quit before the application, so no reference keeps the hidden Excel process alive.
                    if (Marshal.IsComObject(excelWorksheet)) Marshal.ReleaseComObject(excelWorksheet);
                    excelWorksheet = null;
                    if (Marshal.IsComObject(excelWorkbook)) Marshal.ReleaseComObject(excelWorkbook);

                    excelWorkbook = null;

                    if (Marshal.IsComObject(excelWorkbooks)) Marshal.ReleaseComObject(excelWorkbooks);
                    excelWorkbooks = null;

                    excelApp.Quit();
                    if (Marshal.IsComObject(excelApp)) Marshal.ReleaseComObject(excelApp);
                    excelApp = null;               
                }
            }
            catch (Exception e)
            {
                if (!fileOpened)
                {
                    LogEvent(String.Format("Error occured while trying to open excel file. Exception {0}, error message: {1}", e.ToString(), e.Message));
                    MessageBox.Show(String.Format("Error occured while trying to open excel file.\r\nPlease see the event log for detailed information."));
                    // excelApp is null here when creating the Excel application itself threw, so
                    // there is nothing to quit.
                    if (excelApp != null)
                    {
                        excelApp.Quit();
                        if (Marshal.IsComObject(excelApp)) Marshal.ReleaseComObject(excelApp);
                    }
                }
                else
                {
                    LogEvent(String.Format("Error occured while trying to close excel file. Exception {0}, error message: {1}", e.ToString(),  e.Message));
                    MessageBox.Show(String.Format("Error occured while trying to close excel file.\r\nPlease see the event log for detailed information."));
                }
            }
        }

        /// <summary>
        /// Returns the first row after nextRow that has a sender in column A, or -1 once ten rows
        /// in a row, starting at nextRow + 1, are empty.
        /// </summary>
        private int NextValidRow(int nextRow)
        {
            try
            {
                int row2Check = 1;
                string fieldToCheck = "A";
                string nextSenderName;

                nextRow = nextRow + 1;
                nextSenderName = GetCellValue(fieldToCheck + nextRow.ToString());

                if (!String.IsNullOrEmpty(nextSenderName))
                {
                    return nextRow;
                }

                // This loop checks at most nine further rows after the empty one, and row2Check
                // ends one past the offset of the last row read.
                while (row2Check < maxEmptyRows && String.IsNullOrEmpty(nextSenderName))
                {
                    nextSenderName = GetCellValue(fieldToCheck + (row2Check + nextRow).ToString());
                    row2Check++;
                }
                // Example: nextRow 4 is empty and row 5 has a sender, so the loop reads row 5 with
                // row2Check 1, leaves it at 2, and 4 + 2 - 1 returns 5.
                return (String.IsNullOrEmpty(nextSenderName))?-1:nextRow + row2Check - 1;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occured while get next valid row. Message: " + e.Message);
                // Returning -1 ends the row loop in SendMessages, so a read error is treated like
                // the end of the data.
                return -1;
            }
        }
    }
}
