/*
 * Keeps link-frame, device and general log messages in memory until the user interface drains
 * them, and can also write them to text files. Each logging call adds an entry to a display queue,
 * read through the Get...Entries methods. Once StartLogToFile has run, each call also adds the
 * entry to a matching file queue. A one-second timer empties the file queues into appended files
 * under BASE_DIRECTORY. Detailed messages only ever go to a file queue. StopLogToFile flushes the
 * queues and appends a stop line, and it does nothing unless StartLogToFile ran first.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;

namespace S16Tool
{
  /// <summary>
  /// An immutable message stamped with local time, which is set when the entry is created unless
  /// the caller passes a time.
  /// </summary>
  public class LogEntry
  {
    readonly DateTime itsTime;
    readonly string itsMessage;

    public LogEntry(string message)
    {
      itsTime = DateTime.Now;
      itsMessage = message;
    }

    public LogEntry(string message, DateTime time)
    {
      itsTime = time;
      itsMessage = message;
    }

    public string Message
    {
      get { return itsMessage; }
    }

    public DateTime Time
    {
      get { return itsTime; }
    }
  }

  /// <summary>
  /// A link frame; the prefix tells the direction, the postfix is empty.
  /// </summary>
  public class LinkLogEntry : LogEntry
  {
    /// <summary>
    /// "&lt;&lt; " for received frames and "&gt;&gt; " for sent ones; it is written before the
    /// timestamp in the link log file.
    /// </summary>
    readonly string itsPrefix;

    protected LinkLogEntry(string message, string prefix)
      : base(message)
    {
      itsPrefix = prefix;
    }

    public string Prefix
    {
      get { return itsPrefix; }
    }

    public string Postfix
    {
      get { return ""; }
    }
  }

  public class LinkInEntry : LinkLogEntry
  {
    public LinkInEntry(string message)
      : base(message, "<< ")
    {
    }
  }

  public class LinkOutEntry : LinkLogEntry
  {
    public LinkOutEntry(string message)
      : base(message, ">> ")
    {
    }
  }

  /// <summary>
  /// Wraps Queue&lt;T&gt; so that each operation holds the monitor of the inner queue while it
  /// runs.
  /// </summary>
  public class ThreadSafeQueue<T>
  {
    public int Count
    {
      get
      {
        Monitor.Enter(itsQueue);
        int count = itsQueue.Count;
        Monitor.Exit(itsQueue);
        return count;
      }
    }

    public void Enqueue(T item)
    {
      Monitor.Enter(itsQueue);
      itsQueue.Enqueue(item);
      Monitor.Exit(itsQueue);
    }

    /// <summary>
    /// The lock is held for the whole batch, so other writers cannot interleave items inside it.
    /// </summary>
    public void Enqueue(T[] items)
    {
      Monitor.Enter(itsQueue);
      foreach (T item in items)
      {
        itsQueue.Enqueue(item);
      }
      Monitor.Exit(itsQueue);
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException when the queue is empty.
    /// </summary>
    public T Dequeue()
    {
      Monitor.Enter(itsQueue);
      T item = itsQueue.Dequeue();
      Monitor.Exit(itsQueue);
      return item;
    }

    /// <summary>
    /// The copy and the clear happen under one lock, so no item added in between is lost or
    /// returned twice. An empty queue gives an empty array.
    /// </summary>
    public T[] DequeueAll()
    {
      Monitor.Enter(itsQueue);
      T[] items = itsQueue.ToArray();
      itsQueue.Clear();
      Monitor.Exit(itsQueue);
      return items;
    }

    public void Clear()
    {
      Monitor.Enter(itsQueue);
      itsQueue.Clear();
      Monitor.Exit(itsQueue);
    }

    readonly Queue<T> itsQueue;

    public ThreadSafeQueue()
    {
      itsQueue = new Queue<T>();
    }
  }

  public static class Log
  {
    public const Int32 REQUEST_PERIOD = 50;
    const string DETALIED_LOG_FILE = "~s16_detailedLog.log";
    const string LINK_LOG_FILE = "~s16_linkLog.log";
    const string DEVICE_LOG_FILE = "~s16_deviceLog.log";
    const string GENERAL_LOG_FILE = "~s16_generalLog.log";
    /// <summary>
    /// GetErrorFileName replaces {0} with a number from 1 to 999.
    /// </summary>
    const string CRITICAL_ERROR_LOG_FILE = "_error{0}.log";
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes; CheckFileSize truncates a file whose length is at or
    /// above this.
    /// </summary>
    const Int32 MAX_LOG_FILE_SIZE = 10 * 1024 * 1024;  // 10 MB

    /// <summary>
    /// Display queues are created eagerly. The link, device and general file queues stay null until
    /// StartLogToFile, which is why the enqueue methods check them for null.
    /// </summary>
    static ThreadSafeQueue<LinkLogEntry> itsLinkLog = new ThreadSafeQueue<LinkLogEntry>();
    static ThreadSafeQueue<LogEntry> itsDeviceLog = new ThreadSafeQueue<LogEntry>();
    static ThreadSafeQueue<LogEntry> itsGeneralLog = new ThreadSafeQueue<LogEntry>();
    static ThreadSafeQueue<LogEntry> itsDetailedLogToFile = new ThreadSafeQueue<LogEntry>();
    static ThreadSafeQueue<LinkLogEntry> itsLinkLogToFile;
    static ThreadSafeQueue<LogEntry> itsDeviceLogToFile;
    static ThreadSafeQueue<LogEntry> itsGeneralLogToFile;
    static System.Timers.Timer itsTimer;
    /// <summary>
    /// Serialises UpdateLogFiles between timer ticks and StopLogToFile.
    /// </summary>
    static object itsLock = new object();
    static string detaliedPath;
    static string linkPath;
    static string devicePath;
    static string generalPath;

    public static void LinkIn(byte[] message)
    {
      Link(new LinkInEntry(LinkBytesToString(message)));
    }

    public static void LinkOut(byte[] message)
    {
      Link(new LinkOutEntry(LinkBytesToString(message)));
    }

    /// <summary>
    /// Draining means each entry reaches only one caller, and only once.
    /// </summary>
    public static LinkLogEntry[] GetLinkEntries()
    {
      return itsLinkLog.DequeueAll();
    }

    public static void Detailed(string message)
    {
      var entry = new LogEntry(message);
      itsDetailedLogToFile.Enqueue(entry);
    }

    /// <summary>
    /// The same entry objects go into both queues, so the display and the file share them.
    /// </summary>
    public static void Device(LogEntry[] messages)
    {
      itsDeviceLog.Enqueue(messages);
      if (itsDeviceLogToFile != null)
      {
        itsDeviceLogToFile.Enqueue(messages);
      }
    }

    public static LogEntry[] GetDeviceEntries()
    {
      return itsDeviceLog.DequeueAll();
    }

    public static void General(string message)
    {
      var entry = new LogEntry(message);
      itsGeneralLog.Enqueue(entry);
      if (itsGeneralLogToFile != null)
      {
        itsGeneralLogToFile.Enqueue(entry);
      }
    }

    public static LogEntry[] GetGeneralEntries()
    {
      return itsGeneralLog.DequeueAll();
    }

    static void Link(LinkLogEntry entry)
    {
      itsLinkLog.Enqueue(entry);
      if (itsLinkLogToFile != null)
      {
        itsLinkLogToFile.Enqueue(entry);
      }
    }

    /// <summary>
    /// The queues, the timer and the paths must all be set before CreateFiles runs, because that
    /// method uses the paths and starts the timer.
    /// </summary>
    public static void StartLogToFile()
    {
      itsLinkLogToFile = new ThreadSafeQueue<LinkLogEntry>();
      itsDeviceLogToFile = new ThreadSafeQueue<LogEntry>();
      itsGeneralLogToFile = new ThreadSafeQueue<LogEntry>();
      itsTimer = new System.Timers.Timer(1000.0);
      detaliedPath = Path.Combine(FilePaths.BASE_DIRECTORY, DETALIED_LOG_FILE);
      linkPath = Path.Combine(FilePaths.BASE_DIRECTORY, LINK_LOG_FILE);
      devicePath = Path.Combine(FilePaths.BASE_DIRECTORY, DEVICE_LOG_FILE);
      generalPath = Path.Combine(FilePaths.BASE_DIRECTORY, GENERAL_LOG_FILE);
      CreateFiles();
    }

    /// <summary>
    /// A final flush writes whatever was queued since the last tick, then a stop line is appended
    /// to all four files.
    /// </summary>
    public static void StopLogToFile()
    {
      if (itsTimer == null)
      {
        return;
      }
      itsTimer.Stop();
      itsTimer.Dispose();
      UpdateLogFiles();
      string[] message = {Utility.TimeNow() + Strings.T("Log stopped")};
      try
      {
        WriteMessagesToFile(detaliedPath, message);
        WriteMessagesToFile(generalPath, message);
        WriteMessagesToFile(linkPath, message);
        WriteMessagesToFile(devicePath, message);
      }
      catch (IOException ex)
      {
        MainForm.Error(ex.Message);
      }
    }

    /// <summary>
    /// The error file is written before the flush, so the exception is recorded even if flushing
    /// fails. The caller gets its path.
    /// </summary>
    public static string StopOnCriticalErrorAndCreateErrorLog(Exception ex)
    {
      string errorFileName = GetErrorFileName();
      CreateErrorFile(errorFileName, ex);
      StopLogToFile();
      return errorFileName;
    }

    /// <summary>
    /// Example: {0x0A, 0xFF} becomes "0A FF ", and Remove drops the trailing space to give "0A FF".
    /// An empty array makes Remove(-1) throw ArgumentOutOfRangeException.
    /// </summary>
    public static string LinkBytesToString(byte[] data)
    {
      string stringData = "";
      foreach (var b in data)
      {
        stringData += b.ToString("X2") + " ";
      }
      return stringData.Remove(stringData.Length - 1);
    }

    /// <summary>
    /// Tries _error1.log up to _error999.log and returns the first that does not exist. If all
    /// exist, the fallback _error0.log has no base directory, so it is relative to the current
    /// directory.
    /// </summary>
    static string GetErrorFileName()
    {
      string mask = Path.Combine(FilePaths.BASE_DIRECTORY, CRITICAL_ERROR_LOG_FILE);
      for (int i = 1; i < 1000; i++)
      {
        string item = string.Format(mask, i);
        if (File.Exists(item) == false)
        {
          return item;
        }
      }
      return string.Format(CRITICAL_ERROR_LOG_FILE, 0);
    }

    static void CreateErrorFile(string fileName, Exception ex)
    {
      // The invariant culture keeps the timestamp format independent of the machine's locale.
      string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
		  text += Environment.NewLine + Environment.NewLine;
		  text += ex.Message;
		  text += Environment.NewLine + Environment.NewLine;
		  text += ex.StackTrace;
		  // File.CreateText overwrites any existing file of that name.
		  using (var sw = File.CreateText(fileName))
		  {
		    sw.WriteLine(text);
		  }
    }

    static void CreateFiles()
    {
      string text = Utility.TimeNow() + Strings.T("Log started");
      // Each label is padded to 25 characters so the values line up in one column. Only the
      // detailed log gets this block.
      string systemInfo =
        "  Machine name: ".PadRight(25) + Environment.MachineName + Environment.NewLine +
        "  CPU: ".PadRight(25) + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") + Environment.NewLine +
        "  Number of cores: ".PadRight(25) + Environment.ProcessorCount + Environment.NewLine +
        "  OS Version: ".PadRight(25) + Environment.OSVersion + Environment.NewLine +
        "  x64 OS: ".PadRight(25) + Environment.Is64BitOperatingSystem + Environment.NewLine +
        "  x64 process: ".PadRight(25) + Environment.Is64BitProcess + Environment.NewLine +
        "  User domain name: ".PadRight(25) + Environment.UserDomainName + Environment.NewLine +
        "  User name: ".PadRight(25) + Environment.UserName + Environment.NewLine +
        "  Framework version: ".PadRight(25) + Environment.Version + Environment.NewLine +
        "  Application version: ".PadRight(25) + MainForm.APPLICATION_VERSION +
        Environment.NewLine + Environment.NewLine;
      // File.CreateText truncates existing logs, so each session starts with fresh files. On
      // IOException the error is reported and the timer is never started. File queues then keep
      // growing until StopLogToFile flushes them.
      try
      {
        using (var sw = File.CreateText(detaliedPath))
        {
          sw.WriteLine(systemInfo + text);
        }
        using (var sw = File.CreateText(linkPath))
        {
          sw.WriteLine(text);
        }
        using (var sw = File.CreateText(devicePath))
        {
          sw.WriteLine(text);
        }
        using (var sw = File.CreateText(generalPath))
        {
          sw.WriteLine(text);
        }
      }
      catch (IOException ex)
      {
        MainForm.Error(ex.Message);
        return;
      }
      // The handler is attached only after all four files exist.
      itsTimer.Elapsed += ItsTimer_Elapsed;
      itsTimer.Start();
    }

    static void ItsTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      UpdateLogFiles();
    }

    static void UpdateLogFiles()
    {
      // If another flush holds the lock, this one returns at once instead of waiting. The entries
      // stay queued for the next tick.
      if (Monitor.TryEnter(itsLock) == false)
      {
        return;
      }

      try
      {
        // DequeueAll returns entries in FIFO order, so each file keeps the order in which entries
        // were logged.
        WriteMessagesToFile(detaliedPath, itsDetailedLogToFile.DequeueAll());
        WriteLinkLogMessagesToFile();
        WriteMessagesToFile(devicePath, itsDeviceLogToFile.DequeueAll());
        WriteMessagesToFile(generalPath, itsGeneralLogToFile.DequeueAll());
      }
      catch (IOException ex)
      {
        MainForm.Error(ex.Message);
      }
      finally
      {
        Monitor.Exit(itsLock);
      }
    }

    static void WriteMessagesToFile(string path, string[] messages)
    {
      // An empty batch skips the size check and does not open the file.
      if (messages.Length == 0)
      {
        return;
      }
      // Size is checked before appending, so a file can pass 10 MB by up to one batch.
      CheckFileSize(path);
      using (StreamWriter sw = new StreamWriter(path, true))
      {
        foreach (string message in messages)
        {
          sw.WriteLine(message);
        }
      }
    }

    static void WriteMessagesToFile(string path, LogEntry[] messages)
    {
      // Each line is the timestamp with milliseconds, then " --- ", then the message text.
      string[] stringMessages = Array.ConvertAll(messages, x => x.Time.ToString("yyyy-MM-dd HH:mm:ss.fff --- ",
        CultureInfo.InvariantCulture) + x.Message);
      WriteMessagesToFile(path, stringMessages);
    }

    static void WriteLinkLogMessagesToFile()
    {
      // Example: LinkIn({0x01, 0x02}) is written as "<< " + timestamp + " --- 01 02", with the
      // empty postfix after it.
      string[] stringMessages = Array.ConvertAll(itsLinkLogToFile.DequeueAll(), x => x.Prefix +
        x.Time.ToString("yyyy-MM-dd HH:mm:ss.fff --- ", CultureInfo.InvariantCulture) + x.Message + x.Postfix);
      WriteMessagesToFile(linkPath, stringMessages);
    }

    static void CheckFileSize(string path)
    {
      // FileInfo.Length throws FileNotFoundException, an IOException, if the file is missing.
      // Callers catch it and report the error.
      FileInfo f = new FileInfo(path);
      if (f.Length < MAX_LOG_FILE_SIZE)
      {
        return;
      }
      // Truncation discards all earlier content and leaves only "..." and a blank line, after
      // which appending resumes.
      using (var sw = File.CreateText(path))
      {
        sw.WriteLine("..." + Environment.NewLine);
      }
    }
  }
}
