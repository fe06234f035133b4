using System;
using System.Globalization;
using System.Windows.Forms;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Events: read, clear and export the device's event log.
    /// </summary>
    public partial class MainForm
    {
        #region event page handlers

        /// <summary>
        /// Reads the event log of the device; runs on the Refresh button and when the page is shown.
        /// </summary>
        private void ReadEventsByUser()
        {
            ScheduleRequest(new ReadEvents());
        }

        /// <summary>
        /// Erases the event log of the device once the user agrees.
        /// </summary>
        private void ClearEvents()
        {
            if (Question(Strings.T("Do you want to clear the events of the device?")))
            {
                ScheduleRequest(new EventsClear());
            }
        }

        /// <summary>
        /// Writes the events shown to a text file the user picks. Events.Export appends to an
        /// existing file, so the dialog does not offer to replace it.
        /// </summary>
        private void ExportEvents()
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.T("Text files") + " (*.txt)|*.txt";
                dialog.DefaultExt = "txt";
                dialog.OverwritePrompt = false;
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return;
                }
                if (!events.Export(dialog.FileName))
                {
                    Error(Strings.T("The events cannot be exported to {0}", dialog.FileName));
                }
            }
        }

        #endregion

        #region results

        /// <summary>
        /// Shows each record of the blocks read: the template of its channel names it, and the
        /// online line the template points to renders its value. A record without a template or
        /// line is only counted as hidden.
        /// </summary>
        public void Accept(ReadEvents request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            events.Clear();
            foreach (EventBlock block in request.GetEventBlocks())
            {
                foreach (S16Event record in block.Events)
                {
                    SingleEventTemplate template = eventTemplate.GetTemplateByIndex(record.channelIndex);
                    var line = (template != null) ? itsOnlinePage.FindFirstLineByName(template.src) as OnlineLine : null;
                    if (line == null)
                    {
                        events.AddHidden();
                        continue;
                    }
                    events.Add(new string[]
                    {
                        record.timeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                        line.ParentFunctionTitle,
                        template.Title,
                        line.GetEventText(record.value)
                    });
                }
            }
            // Without rows the list keeps the "No events" title that Clear showed.
            if (events.NumberOfEvents > 0)
            {
                events.CreateUI();
            }
        }

        /// <summary>
        /// The device's log is empty now, and so is the list.
        /// </summary>
        public void Accept(EventsClear request)
        {
            if (CheckResult(request))
            {
                events.Clear();
            }
        }

        #endregion
    }
}
