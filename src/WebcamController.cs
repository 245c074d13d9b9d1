/*
 * Serves GET endpoints under the cashier prefix. Ping lists every installed printer as HTML and
 * reports whether the one named in the Printer app setting is among them. Open sends a one-page
 * print job to that printer and answers "Cashier Opened". Both endpoints turn any exception into a
 * 500 response whose body is the exception message.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;


namespace CashierService
{
    [RoutePrefix("cashier")]
    public class WebcamController : ApiController
    {
        // /cashier/ping
        [HttpGet]
        [Route("ping")]
        public HttpResponseMessage Ping()
        {
            try
            {
                bool isFound = false;
                // A missing Printer setting leaves this null, which never compares equal to an
                // installed name, so the red "Not Found" heading is shown.
                var printer = ConfigurationManager.AppSettings["Printer"];

                StringBuilder html = new StringBuilder();
                html.AppendLine("<ul><h2>Installed Printers List:</h2></ul>");

                foreach (String printerName in PrinterSettings.InstalledPrinters)
                {
                    // The match ignores case, so "Receipt" matches an installed "RECEIPT", and the
                    // loop keeps going so every printer is still listed.
                    if (string.Compare(printer, printerName, true) == 0)
                    {
                        isFound = true;
                    }

                    html.AppendLine(string.Format("<li>{0}</li>", printerName));
                }
                
                html.AppendLine("");
                if (isFound)
                {
                    html.AppendLine(string.Format("<h3 style=\"color: green;\">Printer {0} Found</h3>", printer));
                }
                else
                {
                    html.AppendLine(string.Format("<h3 style=\"color: red;\">Error: Printer {0} Not Found!</h3>", printer));
                }

                HttpResponseMessage result = new HttpResponseMessage();
                result.Content = new StringContent(html.ToString());
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
                return result;
            }
            catch(Exception ex)
            {
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(ex.Message) };
            }
        }

        // /cashier/open
        [HttpGet]
        [Route("open")]
        public HttpResponseMessage Open()
        {
            try
            {
                using (PrintDocument pd = new PrintDocument())
                {
                    // The print job goes to the printer named in the same setting that Ping
                    // checks.
                    pd.PrinterSettings.PrinterName = ConfigurationManager.AppSettings["Printer"];
                    // The handler does not set HasMorePages, so exactly one page is printed.
                    pd.PrintPage += new PrintPageEventHandler(PrintHandler);
                    // A failure while printing is caught below and returned as a 500 instead of
                    // "Cashier Opened".
                    pd.Print();
                }

                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("Cashier Opened") };
            }
            catch (Exception ex)
            {
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(ex.Message) };
            }
        }

        private void PrintHandler(object sender, PrintPageEventArgs ppeArgs)
        {
            // The font and format are created and disposed on each page that is drawn.
            using (Font printFont = new Font("Verdana", 12))
            using (StringFormat format = new StringFormat())
            {
                ppeArgs.Graphics.DrawString("Your string to print",
                    printFont, Brushes.Black, 0, 0, format);
            }
        }

    }
}
