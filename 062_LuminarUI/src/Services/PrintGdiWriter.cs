using System;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Threading;
using System.Windows;
using System.Windows.Xps;
using Common.Files.Print;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Prints on a printer whose driver is a GDI driver: the job goes through WPF's print queue,
    /// which hands the pages to the driver, with the driver's settings record (devmode) turned into
    /// the job's ticket. The renderer must already stand on its first page.
    /// </summary>
    internal static class PrintGdiWriter
    {
        public static bool TryPrint(string printerName, byte[] devMode, string documentName, PrintParameters parameters,
            Size pageSize, Thickness margins, PrintPageRenderer pages, CancellationToken token)
        {
            try
            {
                using var server = new LocalPrintServer();
                using PrintQueueCollection queues = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
                PrintQueue queue = queues.FirstOrDefault(candidate => string.Equals(candidate.FullName, printerName, StringComparison.OrdinalIgnoreCase));
                if (queue is null)
                {
                    Log.Error($"Print: the printer '{printerName}' was not found");
                    return false;
                }

                PrintTicket ticket;
                using (var converter = new PrintTicketConverter(queue.FullName, PrintTicketConverter.MaxPrintSchemaVersion))
                    ticket = converter.ConvertDevModeToPrintTicket(devMode);

                queue.CurrentJobSettings.Description = documentName;
                var paginator = new PrintPagePaginator(pages, pageSize, margins, parameters.IsZoomToFillEnabled, parameters.IsRotateToFillEnabled, token);
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                writer.Write(paginator, ticket);
                return true;
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex.InnerException is OperationCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to print on the GDI printer '{printerName}'", ex);
                return false;
            }
        }
    }
}
