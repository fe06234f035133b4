/*
 * Defines requests to a device. Each request runs synchronously through Execute, and success is a
 * single boolean. AtomicRequest sends one frame over a link layer that every instance shares: a
 * control byte, a subfunction code, then a payload. It then blocks until a reply, a disconnect or
 * a timeout event arrives. Composite requests build and run smaller requests in sequence and
 * return false at the first step that fails. Download requests load a file, write it in segments
 * while polling memory status, then verify the written range by checksum and raise progress
 * events. SetLinkLayer must be called before any atomic request runs; otherwise each one logs an
 * error and fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using FileManager;

namespace UserRequests
{
    /// <summary>
    /// Execute stores the outcome of the abstract PerformRequest, and Successful reads it back.
    /// Subclasses put all their work, blocking included, in PerformRequest.
    /// </summary>
    public abstract class UserRequest
    {
        /// <summary>
        /// Stays false until Execute runs, and each later Execute overwrites it, so it reflects
        /// only the most recent run.
        /// </summary>
        private bool successful = false;

        protected abstract bool PerformRequest();

        public void Execute()
        {
            successful = PerformRequest();
        }

        /// <summary>
        /// Every composite request chains its sub-requests through this method, checking each
        /// result before starting the next step.
        /// </summary>
        public bool ExecuteWithResult()
        {
            Execute();
            return successful;
        }

        public bool Successful
        {
            get { return successful; }
        }

        /// <summary>
        /// The base returns an empty string. AtomicRequest overrides it to expose device-supplied
        /// error text.
        /// </summary>
        public virtual string ErrorMessage
        {
            get 
            {
                return "";
            }
        }

        /// <summary>
        /// Passes itself typed as UserRequest, so the visitor's UserRequest overload is chosen.
        /// Subclasses that override Visit pass their own static type, which selects a more specific
        /// Accept overload. Classes without an override, such as RestartDevice, reach the visitor
        /// through this general overload.
        /// </summary>
        public virtual void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        /// <summary>
        /// False by default. GetDeviceXmlRequest, LogRequest and OnlineRequest override it to
        /// return true.
        /// </summary>
        public virtual bool IsBackgroundRequest
        {
            get
            {
                return false;
            }
        }

        public virtual string InProgressMessage
        {
                get
            {
                return System.String.Empty;
            }
        }
    }

    /// <summary>
    /// Runs a full device update: it waits for the signal, enters download mode, downloads
    /// firmware, downloads the configuration, then restarts the device. Progress from the firmware
    /// download and then from the config download is forwarded unchanged to this request's own
    /// subscribers.
    /// </summary>
    public class ManufactureDevice : DownloadRequest
    {
        private readonly FileRecord itsFirmwareFile;
        private readonly string itsConfigPath;
        private readonly ManualResetEvent itsGuiReadySignal;

        public ManufactureDevice(ManualResetEvent signal, FileRecord firmwareFile, string configPath)
        {
            itsFirmwareFile = firmwareFile;
            itsConfigPath = configPath;
            itsGuiReadySignal = signal;
        }

        protected override bool PerformRequest()
        {
            // Blocks the executing thread until the ManualResetEvent is set, and waits
            // indefinitely if it never is. Once set, the event stays set, so later waits on the
            // same event return at once.
            itsGuiReadySignal.WaitOne();

            if (!ActivateDownloadMode())
            {
                return false;
            }

            DownloadFirmware firmwareDownload = new DownloadFirmware(itsFirmwareFile);
            firmwareDownload.ProgressStepEvent += Download_ProgressStepEvent;
            if (!firmwareDownload.ExecuteWithResult())
            {
                return false;
            }

            DownloadConfig configDownload = new DownloadConfig(itsConfigPath);
            configDownload.ProgressStepEvent += Download_ProgressStepEvent;
            if (!configDownload.ExecuteWithResult())
            {
                return false;
            }

            // Sent only after both downloads have succeeded, so a failed download never leads to a
            // restart.
            RestartDevice restart = new RestartDevice();
            if (!restart.ExecuteWithResult())
            {
                return false;
            }

            return true;
        }

        private void Download_ProgressStepEvent(float progress)
        {
            RaiseProgressStepEvent(progress);
        }
    }

    /// <summary>
    /// Splits one read into chunks of at most FileRecord.MAXIMUM_PAYLOAD bytes, each sent as a
    /// MemoryRead, and appends the results in address order.
    /// </summary>
    public sealed class ReadAnyMemory : UserRequest
    {
        private readonly Int32 startAddress;
        /// <summary>
        /// Int16, so a single request covers at most 32767 bytes.
        /// </summary>
        private readonly Int16 numberOfBytes;
        private readonly S16Tool.Memory targetMemory;
        private readonly List<Byte> readData;

        public ReadAnyMemory(Int32 startAddress, Int16 numberOfBytes, S16Tool.Memory targetMemory)
        {
            this.startAddress = startAddress;
            this.numberOfBytes = numberOfBytes;
            this.targetMemory = targetMemory;
            // Created once per instance; PerformRequest only appends to it.
            this.readData = new List<byte>();
        }

        public Byte[] GetData()
        {
            return readData.ToArray();
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading memory");
            }
        }

        protected override bool PerformRequest()
        {
            Int16 requestByteCount = numberOfBytes;
            Int16 currentRequestLength;
            // The loop's step is the chunk length set inside the body. For example, with a limit
            // of 200 and 500 bytes requested, it reads 200 bytes at startAddress, 200 at +200 and
            // 100 at +400. If numberOfBytes is zero or negative, the loop does not run and the
            // method returns true with empty data.
            for (Int32 i = startAddress; i < startAddress + numberOfBytes; i += currentRequestLength)
            {
                currentRequestLength = Math.Min(requestByteCount, FileRecord.MAXIMUM_PAYLOAD);
                requestByteCount -= currentRequestLength;

                MemoryRead request = new MemoryRead(i, currentRequestLength, targetMemory);
                if (!request.ExecuteWithResult())
                {
                    // Bytes from chunks that were already read stay in readData when a later chunk
                    // fails.
                    return false;
                }

                readData.AddRange(request.GetData());
            }

            return true;
        }
    }

    /// <summary>
    /// Keeps the whole response payload, meaning everything after the three-byte reply header, as
    /// one array. ProcessIncomingData is sealed, so subclasses can only change the subfunction code
    /// and the payload they send.
    /// </summary>
    public abstract class SimpleResponseRequest : AtomicRequest
    {
        private Byte[] responseData;

        protected SimpleResponseRequest(SubFunction subfunctionCode) : base(subfunctionCode) { }

        public byte[] GetData()
        {
            // Null until a reply with status OK has been processed.
            return responseData;
        }

        protected sealed override void ProcessIncomingData(List<byte> data)
        {
            responseData = data.ToArray();
        }
    }

    /// <summary>
    /// Sends CORRECTIONS_GET with an empty payload. The raw reply is read through GetData.
    /// </summary>
    public sealed class CorrectionsGet : SimpleResponseRequest
    {
        public CorrectionsGet() : base(SubFunction.CORRECTIONS_GET) { }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading AD corrections");
            }
        }
    }

    /// <summary>
    /// Shared base for file downloads. It supplies the progress event, the download-mode switch and
    /// the load, write and verify sequence used by its subclasses.
    /// </summary>
    public abstract class DownloadRequest : UserRequest
    {
        public event Action<Single> ProgressStepEvent;

        protected void RaiseProgressStepEvent(Single value)
        {
            // With no subscribers, raising progress does nothing.
            if (ProgressStepEvent != null)
            {
                ProgressStepEvent(value);
            }
        }

        /// <summary>
        /// Logs the download, reports 0 progress, reads the whole file into memory, writes it in
        /// segments and verifies the written range by checksum. It reports 100 only after
        /// verification passes, and any failing step returns false without reporting further
        /// progress. The method does not enter download mode itself; the composite requests in this
        /// file call ActivateDownloadMode first.
        /// </summary>
        protected bool FileDownload(FileRecord fileRecord, S16Tool.Memory targetMemory)
        {
            S16Tool.Log.General(S16Tool.Strings.T("Downloading file...") + fileRecord.path + fileRecord.name);
            RaiseProgressStepEvent(0f);
            List<byte> fileBuffer = new List<byte>();

            if (!LoadFileToBuffer(fileRecord, fileBuffer))
            {
                return false;
            }

            if (!SendFileSegments(fileBuffer, fileRecord.startAddress, targetMemory))
            {
                return false;
            }

            // The checksum is computed locally over the exact bytes sent. ReadChecksum asks the
            // device for the checksum of the same address range and byte count and compares the
            // two.
            S16Tool.CheckSumArray checksumValue = new S16Tool.CheckSumArray(fileBuffer.ToArray());
            ReadChecksum checkFile = new ReadChecksum(fileRecord.startAddress, fileBuffer.Count, targetMemory, checksumValue);
            if (!checkFile.ExecuteWithResult())
            {
                return false;
            }

            S16Tool.Log.General(S16Tool.Strings.T("File download finished ({0} bytes)", fileBuffer.Count));
            RaiseProgressStepEvent(100);
            return true;
        }

        /// <summary>
        /// Sends a DownloadMode request, which has an empty payload. It logs "...OK" only when the
        /// device accepts.
        /// </summary>
        protected bool ActivateDownloadMode()
        {
            S16Tool.Log.General(S16Tool.Strings.T("Activating download mode..."));
            DownloadMode activateDownloadMode = new DownloadMode();
            if (!activateDownloadMode.ExecuteWithResult())
            {
                return false;
            }

            S16Tool.Log.General("...OK");
            return true;
        }

        /// <summary>
        /// The path is built by plain concatenation of path and name, so path must already end with
        /// a directory separator. Only IOException and its subclasses, such as file or directory
        /// not found, and UnauthorizedAccessException are caught and turned into false. Other
        /// exceptions propagate to the caller.
        /// </summary>
        private bool LoadFileToBuffer(FileRecord fileRecord, List<byte> emptyBuffer)
        {
            try
            {
                using (BinaryReader fileReader = new BinaryReader(File.OpenRead(fileRecord.path + fileRecord.name)))
                {
                    emptyBuffer.AddRange(fileReader.ReadBytes((int)fileReader.BaseStream.Length));
                }
            }
            catch (IOException exception)
            {
                S16Tool.Log.General(exception.Message);
                return false;
            }
            catch (UnauthorizedAccessException exception)
            {
                S16Tool.Log.General(exception.Message);
                return false;
            }

            return true;
        }

        private bool SendFileSegments(List<byte> fileBuffer, Int32 fileStartAddress, S16Tool.Memory targetMemory)
        {
            // Ceiling division. For example, with a limit of 256 and a 600-byte file, 600/256 is 2
            // with remainder 88, giving 3 segments at offsets 0, 256 and 512 with lengths 256, 256
            // and 88. An empty file gives 0 segments, so nothing is sent and the method returns
            // true.
            Int32 segmentCount = fileBuffer.Count / FileRecord.MAXIMUM_PAYLOAD;
            if (fileBuffer.Count % FileRecord.MAXIMUM_PAYLOAD > 0) 
                ++segmentCount;
            for (Int32 i = 0; i < segmentCount; ++i)
            {
                Int32 segmentLength = FileRecord.MAXIMUM_PAYLOAD;
                // When the file length is an exact multiple of the limit, this formula still
                // yields a full-length final segment.
                if (i == segmentCount - 1)
                {
                    // Handle the last (maybe incomplete) segment
                    segmentLength = fileBuffer.Count - (i * FileRecord.MAXIMUM_PAYLOAD);
                }
                Int32 targetAddress = i * FileRecord.MAXIMUM_PAYLOAD + fileStartAddress;

                // Make sure that the target is ready to rumble
                CheckMemoryStatus status = new CheckMemoryStatus(targetMemory, false);
                if(!status.ExecuteWithResult())
                {
                    return false;
                }

                // Send the data to the device
                MemoryWrite writeMemory = new MemoryWrite(targetAddress, targetMemory, fileBuffer.GetRange(i * FileRecord.MAXIMUM_PAYLOAD, segmentLength));
                if(!writeMemory.ExecuteWithResult())
                {
                    return false;
                }

                // Caps segment progress below 100. For example, with 3 segments it reports 32.33,
                // 65.67 and 99, leaving 100 to be raised after checksum verification.
                RaiseProgressStepEvent((100f * (i + 1) / (segmentCount)) - 1);
            }

            return true;
        }
    }

    /// <summary>
    /// One request-reply exchange. The request subscribes to the shared link layer's events, sends
    /// the frame asynchronously and blocks. The first of three events (data received, disconnect or
    /// timeout) unsubscribes, records data or an error, and releases the wait. CheckErrors then
    /// turns the recorded error state into the result.
    /// </summary>
    public abstract class AtomicRequest : UserRequest
    {
        /// <summary>
        /// The empty string marks success. CheckErrors compares itsError against it and resets
        /// itsError to it afterwards.
        /// </summary>
        const string NO_ERROR = "";

        /// <summary>
        /// Static, so every atomic request of every subclass uses the one link layer passed to
        /// SetLinkLayer.
        /// </summary>
        static S16Tool.LinkLayer itsLinkLayer;

        /// <summary>
        /// Replaced with a new event on each PerformRequest call and disposed when that call
        /// finishes.
        /// </summary>
        AutoResetEvent answeredSignal;
        readonly SubFunction itsSubfunctionCode;

        /// <summary>
        /// Decodes text sent by the device, used both in error replies and in LogRequest entries.
        /// </summary>
        protected static readonly System.Text.Encoding itsTextEncoding = System.Text.Encoding.UTF8;

        /// <summary>
        /// itsError holds the message that gets logged. itsPublicErrorMessage, which ErrorMessage
        /// returns, is set only when the device itself supplies error text.
        /// </summary>
        protected String itsError = NO_ERROR;
        protected String itsPublicErrorMessage = String.Empty;

        public static void SetLinkLayer(S16Tool.LinkLayer linkLayer)
        {
            itsLinkLayer = linkLayer;
        }

        public override String ErrorMessage
        {
            get
            {
                return itsPublicErrorMessage;
            }
        }

        protected AtomicRequest(SubFunction subfunctionCode)
        {
            itsSubfunctionCode = subfunctionCode;
        }

        /// <summary>
        /// Sealed. Subclasses change behavior only through BuildPayload, ProcessIncomingData,
        /// ProcessErrorMessage and RequiredExtraTimeout, and the framing and waiting stay the same
        /// for all of them.
        /// </summary>
        protected sealed override bool PerformRequest()
        {
            if (itsLinkLayer == null)
            {
                S16Tool.Log.General(S16Tool.Strings.T("Link layer is uninitialized"));
                return false;
            }

            // Created before DoSingleRequest subscribes, so any event handler that fires can
            // always signal it.
            answeredSignal = new AutoResetEvent(false);

            try
            {
                DoSingleRequest();
                return CheckErrors();
            }
            finally
            {
                if(answeredSignal != null)
                {
                    answeredSignal.Dispose();
                }
            }
        }

        protected virtual void ProcessIncomingData(List<Byte> data)
        {
            // do nothing
        }

        protected virtual List<Byte> BuildPayload()
        {
            return new List<Byte>();
        }

        /// <summary>
        /// Device text takes precedence and becomes both the logged and the public message. Without
        /// text, only the logged message is set: either a generic unknown-error message or one that
        /// names the error code. In that case the public message keeps its previous value.
        /// </summary>
        protected virtual void ProcessErrorMessage(Byte errorCode, List<Byte> message)
        {
            if (message.Count > 0)
            {
                itsPublicErrorMessage = itsError = itsTextEncoding.GetString(message.ToArray());
            }
            else if ((ErrorCode)errorCode == ErrorCode.UNKNOWN)
            {
                itsError = S16Tool.Strings.T("An unknown operation error occured");
            }
            else
            {
                itsError = S16Tool.Strings.T("An operation error occured ({0})", (ErrorCode)errorCode);
            }
        }

        /// <summary>
        /// Sent in the LinkData along with the frame. The default is zero extra time.
        /// </summary>
        protected virtual TimeSpan RequiredExtraTimeout
        {
            get
            {
                return TimeSpan.FromMilliseconds(0);
            }
        }

        /// <summary>
        /// Frame layout: [PrivateASDU.CONTROL, subfunction code] followed by the subclass payload.
        /// A valid reply starts with [MONITOR, same subfunction, error code].
        /// </summary>
        List<Byte> BuildData()
        {
            List<Byte> serializedData = BuildHeader();
            serializedData.AddRange(BuildPayload());
            return serializedData;
        }

        List<Byte> BuildHeader()
        {
            return new List<Byte>() { (Byte)PrivateASDU.CONTROL, (Byte)itsSubfunctionCode };
        }

        void DoSingleRequest()
        {
            // Subscribing before sending means a reply that arrives quickly is still seen by the
            // handlers.
            SubscribeToLinkEvents();

            itsLinkLayer.SendDataAsync(new S16Tool.LinkData(BuildData(), RequiredExtraTimeout));

            // Has no timeout of its own. It relies on the link layer raising DataReceived, Timeout
            // or a Disconnected state change.
            answeredSignal.WaitOne();
        }

        bool CheckErrors()
        {
            // Example: the device replies with a non-OK code and no text. itsError is set to the
            // generic code message, and here it is logged with the subfunction name and number,
            // reset, and the request returns false.
            if (itsError == NO_ERROR)
            {
                return true;
            }

            S16Tool.Log.General(itsError + S16Tool.Strings.T(", subfunction: {0}({1})", itsSubfunctionCode, (Byte)itsSubfunctionCode));
            itsError = NO_ERROR;
            return false;
        }

        /// <summary>
        /// Unsubscribes first so that later link-layer traffic no longer reaches this finished
        /// request. The reply is processed before the signal is set, so results are in place when
        /// Execute returns.
        /// </summary>
        private void LinkLayer_DataReceived(List<Byte> linkData)
        {
            UnsubscribeFromLinkEvents();
            LinkDataReceived(linkData);
            answeredSignal.Set();
        }

        private void LinkDataReceived(List<Byte> linkData)
        {
            // A bad header leaves the message from CheckHeader in itsError, and no payload
            // processing happens.
            if (!CheckHeader(linkData))
            {
                return;
            }

            // Drops the three header bytes. A reply of exactly three bytes gives an empty list.
            List<Byte> responseData = linkData.GetRange(3, linkData.Count - 3);

            if (linkData[2] != (Byte)ErrorCode.OPERATION_OK)
            {
                ProcessErrorMessage(linkData[2], responseData);
                return;
            }

            ProcessIncomingData(responseData);
        }

        /// <summary>
        /// Only a Disconnected state ends the request. Any other state change is ignored and the
        /// wait continues.
        /// </summary>
        private void LinkLayer_LinkStateChanged(S16Tool.LinkStatus status)
        {
            if(status != S16Tool.LinkStatus.Disconnected)
            {
                return;
            }

            UnsubscribeFromLinkEvents();
            itsError = S16Tool.Strings.T("Sending request data was unsuccessful, because the underlying link layer has been disconnected");
            answeredSignal.Set();
        }

        private void LinkLayer_Timeout()
        {
            UnsubscribeFromLinkEvents();
            itsError = S16Tool.Strings.T("User request timed out");
            answeredSignal.Set();
        }

        /// <summary>
        /// Enforces the reply header: at least three bytes, the MONITOR direction byte first, then
        /// the same subfunction code that was sent. Each failure records a distinct message in
        /// itsError.
        /// </summary>
        private bool CheckHeader(List<byte> linkData)
        {
            if (linkData.Count < 3)
            {
                itsError = S16Tool.Strings.T("Invalid private header. Expected length is {0} bytes but received {1} bytes", 3, linkData.Count);
                return false;
            }

            if (linkData[0] != (Byte)PrivateASDU.MONITOR)
            {
                itsError = S16Tool.Strings.T("Wrong private ASDU direction: ") + linkData[0];
                return false;
            }

            if (linkData[1] != (Byte)itsSubfunctionCode)
            {
                itsError = S16Tool.Strings.T("Wrong subfunction code arrived: {0}", linkData[1]);
                return false;
            }

            return true;
        }

        private void SubscribeToLinkEvents()
        {
            itsLinkLayer.DataReceived += LinkLayer_DataReceived;
            itsLinkLayer.LinkStateChanged += LinkLayer_LinkStateChanged;
            itsLinkLayer.Timeout += LinkLayer_Timeout;
        }

        private void UnsubscribeFromLinkEvents()
        {
            itsLinkLayer.DataReceived -= LinkLayer_DataReceived;
            itsLinkLayer.LinkStateChanged -= LinkLayer_LinkStateChanged;
            itsLinkLayer.Timeout -= LinkLayer_Timeout;
        }
    }

    /// <summary>
    /// Sends EVENTS_CLEAR with an empty payload. Success depends only on the device's status code.
    /// </summary>
    public sealed class EventsClear : AtomicRequest
    {
        public EventsClear() : base(SubFunction.EVENTS_CLEAR) { }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Clearing events");
            }
        }
    }

    /// <summary>
    /// Erases the pages that cover a memory range when the target memory requires it. It first
    /// writes the memory status, then for each page it clears the sector, polls until the memory is
    /// idle and checks that the page's checksum matches all-0xFF content. Any failing step stops
    /// the loop.
    /// </summary>
    sealed class ClearMemory : UserRequest
    {
        private readonly Int32 startAddress;
        private readonly Int64 length;
        private readonly S16Tool.Memory targetMemory;

        public ClearMemory(Int32 startAddress, Int64 length, S16Tool.Memory targetMemory)
        {
            this.startAddress = startAddress;
            this.length = length;
            this.targetMemory = targetMemory;
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Erasing memory");
            }
        }

        protected override bool PerformRequest()
        {
            if (!targetMemory.ClearNeeded)
            {
                // Doesn't need clearing, done
                return true;
            }

            MemoryStatusWrite statusWrite = new MemoryStatusWrite(targetMemory);
            if (!statusWrite.ExecuteWithResult())
            {
                return false;
            }

            // This is the index of the last page, and the loop includes it. For example, with a
            // PageSize of 4096 and a length of 10000, 9999/4096 is 2, so pages 0 to 2 are erased
            // and 3 are logged. A length of 4096 gives index 0, one page. A length of 0 gives
            // (-1)/4096, which truncates to 0, so one page is still erased.
            Int64 numberOfSegments = (length - 1) / targetMemory.PageSize;
            S16Tool.Log.General(S16Tool.Strings.T("Erasing {0} flash pages...", numberOfSegments + 1));

            for (Int32 i = 0; i <= numberOfSegments; i++)
            {
                Int32 segmentAddress = startAddress + (i * targetMemory.PageSize);
                // Aligns down to a page boundary. For example, with startAddress 5000 and PageSize
                // 4096, 5000 % 4096 is 904, so page 0 is cleared at 4096 and page 1 at 8192.
                segmentAddress -= segmentAddress % targetMemory.PageSize;

                MemorySectorClear sectorClear = new MemorySectorClear(segmentAddress, targetMemory);
                if (!sectorClear.ExecuteWithResult())
                {
                    return false;
                }

                // Passing true makes CheckMemoryStatus log the time spent waiting for this erase.
                CheckMemoryStatus polling = new CheckMemoryStatus(targetMemory, true);
                if(!polling.ExecuteWithResult())
                {
                    return false;
                }

                // Validate if the sectors are really empty
                List<Byte> sectorContent = new List<byte>(targetMemory.PageSize);
                // Erased flash reads back as 0xFF, so the expected checksum is computed over a
                // full page of 255 bytes.
                for(Int32 byteIndex = 0; byteIndex < targetMemory.PageSize; byteIndex++)
                {
                    sectorContent.Add(255);
                }

                ReadChecksum checkSector = new ReadChecksum(segmentAddress, targetMemory.PageSize, targetMemory, new S16Tool.CheckSumArray(sectorContent.ToArray()));
                if(!checkSector.ExecuteWithResult())
                {
                    return false;
                }
            }

            S16Tool.Log.General("..." + S16Tool.Strings.T("OK"));
            return true;
        }
    }

    /// <summary>
    /// Waits for the signal, enters download mode and downloads only the configuration, forwarding
    /// its progress unchanged.
    /// </summary>
    sealed class DownloadConfigInDownloadMode : DownloadRequest
    {
        private readonly string itsConfigPath;
        private readonly ManualResetEvent guiReadySignal;

        public DownloadConfigInDownloadMode(ManualResetEvent signal, string configPath)
        {
            itsConfigPath = configPath;
            guiReadySignal = signal;
        }

        protected override bool PerformRequest()
        {
            guiReadySignal.WaitOne();

            if (!ActivateDownloadMode())
            {
                return false;
            }

            DownloadConfig configDownload = new DownloadConfig(itsConfigPath);
            configDownload.ProgressStepEvent += DownloadConfig_ProgressStepEvent;
            if (!configDownload.ExecuteWithResult())
            {
                return false;
            }

            S16Tool.Log.General(S16Tool.Strings.T("Config. download successfully finished"));
            return true;
        }

        private void DownloadConfig_ProgressStepEvent(float progress)
        {
            RaiseProgressStepEvent(progress);
        }
    }

    /// <summary>
    /// Waits for the signal, enters download mode and downloads only the firmware, forwarding its
    /// progress unchanged.
    /// </summary>
    sealed class DownloadFirmwareInDownloadMode : DownloadRequest
    {
        private readonly FileRecord itsFileRecord;
        private readonly ManualResetEvent guiReadySignal;

        public DownloadFirmwareInDownloadMode(ManualResetEvent signal, FileRecord fileRecord)
        {
            itsFileRecord = fileRecord;
            guiReadySignal = signal;
        }

        protected override bool PerformRequest()
        {
            guiReadySignal.WaitOne();

            if (!ActivateDownloadMode())
            {
                return false;
            }

            DownloadFirmware firmwareDownload = new DownloadFirmware(itsFileRecord);
            firmwareDownload.ProgressStepEvent += DownloadFirmware_ProgressStepEvent;
            if (!firmwareDownload.ExecuteWithResult())
            {
                return false;
            }

            S16Tool.Log.General(S16Tool.Strings.T("Firmware download successfully finished"));
            return true;
        }

        private void DownloadFirmware_ProgressStepEvent(float progress)
        {
            RaiseProgressStepEvent(progress);
        }
    }

    /// <summary>
    /// Reads a fixed 1024 bytes at the file-system start address. ReadAnyMemory splits the read
    /// into chunks as needed.
    /// </summary>
    sealed class GetFileTable : UserRequest
    {
        private Byte[] readData;

        public Byte[] GetData()
        {
            // Null until PerformRequest succeeds.
            return readData;
        }

        protected override bool PerformRequest()
        {
            ReadAnyMemory readMemory = new ReadAnyMemory(S16Tool.S16MemoryMap.FILESYSTEM_STARTADDRESS, 1024, S16Tool.Memory.FileSystemMemory);
            if (!readMemory.ExecuteWithResult())
            {
                return false;
            }

            readData = readMemory.GetData();
            return true;
        }
    }

    /// <summary>
    /// Ensures a local copy of the device descriptor exists. It reads and parses the device's file
    /// table, then returns success if the descriptor file already exists locally. Otherwise it
    /// reads every segment of "device.xml", writes them to a temporary file and moves that file
    /// into place.
    /// </summary>
    public sealed class GetDeviceXmlRequest : UserRequest
    {
        public GetDeviceXmlRequest() { }

        public override bool IsBackgroundRequest
        {
            get
            {
                return true;
            }
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading device descriptor file");
            }
        }

        protected override bool PerformRequest()
        {
            FileTable fileTable = new FileTable(S16Tool.FilePaths.BASE_DIRECTORY);

            GetFileTable getFileTable = new GetFileTable();
            if (!getFileTable.ExecuteWithResult())
            {
                return false;
            }

            if(!fileTable.ParseFileTable(getFileTable.GetData()))
            {
                return false;
            }

            // The file table is still read and parsed when the file already exists, so a failure
            // in that read fails the request even though nothing would be downloaded.
            if (File.Exists(S16Tool.FilePaths.CurrentDeviceDescriptorFile))
            {
                S16Tool.Log.General(S16Tool.Strings.T("Device desctriptor already exists:") + "\r\n\t" + S16Tool.FilePaths.CurrentDeviceDescriptorFile);
                return true;
            }

            FileRecord deviceXmlRecord = fileTable.GetFile("device.xml");
            // If the table has no "device.xml" entry, the request fails without logging anything.
            if (deviceXmlRecord == null)
            {
                return false;
            }

            List<Byte> xmlBuffer = new List<Byte>();

            // Segments are concatenated in the order SegmentAddresses yields them. Each segment is
            // read with its own length.
            foreach(Int32 segmentAddress in deviceXmlRecord.SegmentAddresses)
            {
                ReadAnyMemory readMemory = new ReadAnyMemory(segmentAddress, (Int16)deviceXmlRecord.SegmentLength(segmentAddress), S16Tool.Memory.FileSystemMemory);
                if (!readMemory.ExecuteWithResult())
                {
                    return false;
                }

                xmlBuffer.AddRange(readMemory.GetData());
            }

            // Writing to a temporary path and moving it afterwards means the current descriptor
            // path only ever receives a completely written file.
            if (!CreateFile(xmlBuffer.ToArray()))
            {
                return false;
            }

            return MoveFile();
        }

        private bool CreateFile(Byte[] fileBuffer)
        {
            try
            {
                using (FileStream writeStream = File.Create(S16Tool.FilePaths.TemporaryDeviceDescriptorFile))
                {
                    // The encoding passed to BinaryWriter affects only string writes. The byte
                    // array is written as-is.
                    using (BinaryWriter outputFile = new BinaryWriter(writeStream, new UTF8Encoding()))
                    {
                        outputFile.Write(fileBuffer);
                    }
                }
            }
            catch (IOException exception)
            {
                S16Tool.Log.General(S16Tool.Strings.T("Unable to create device descriptor file") + Environment.NewLine + exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// File.Move throws IOException when the destination already exists. That case, like other
        /// I/O failures, is logged and returned as false.
        /// </summary>
        private bool MoveFile()
        {
            try
            {
                File.Move(S16Tool.FilePaths.TemporaryDeviceDescriptorFile, S16Tool.FilePaths.CurrentDeviceDescriptorFile);
            }
            catch (IOException exception)
            {
                S16Tool.Log.General(S16Tool.Strings.T("Unable to move device descriptor file") + Environment.NewLine + exception.Message);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Uses the same subfunction as PerformanceReset. The single payload byte selects the
    /// operation: 1 here to read, 2 there to reset.
    /// </summary>
    public sealed class PerformanceGet : SimpleResponseRequest
    {
        private const Byte PERFORMANCE_GET_SUBCODE = 1;

        public PerformanceGet() : base(SubFunction.PERFORMANCE_GET_SET) { }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading device performance data");
            }
        }

        protected override List<byte> BuildPayload()
        {
            return new List<Byte> { PERFORMANCE_GET_SUBCODE };
        }
    }

    /// <summary>
    /// Polls the memory status every TIME_DIVIDER milliseconds until it reads 0 or the attempt
    /// limit ErasingTime / TIME_DIVIDER is reached. Because it is a do-while loop, at least one
    /// read always happens. For example, an ErasingTime of 500 allows up to 50 reads. An
    /// ErasingTime below 10 gives a limit of 0, so only the single read happens.
    /// </summary>
    sealed class CheckMemoryStatus : UserRequest
    {
        private const Int32 TIME_DIVIDER = 10;
        private readonly S16Tool.Memory targetMemory;
        private readonly Boolean afterErasing;

        public CheckMemoryStatus(S16Tool.Memory targetMemory, bool afterErasing)
        {
            this.targetMemory = targetMemory;
            this.afterErasing = afterErasing;
        }

        protected override bool PerformRequest()
        {
            Int32 attempts = 0;

            MemoryStatusRead readStatus = new MemoryStatusRead(targetMemory);
            do
            {
                if (!readStatus.ExecuteWithResult())
                {
                    return false;
                }

                ++attempts;
                // The sleep also follows the read that finds the memory idle, so every call takes
                // at least TIME_DIVIDER milliseconds.
                System.Threading.Thread.Sleep(TIME_DIVIDER);

            } while ((readStatus.Status != 0) && (attempts < targetMemory.ErasingTime / TIME_DIVIDER));

            if (readStatus.Status != 0)
            {
                S16Tool.Log.General(S16Tool.Strings.T("After {0}ms and {1}x attempts the memory is still busy", targetMemory.ErasingTime, attempts));
                return false;
            }
            // An idle status on the very first read after an erase means a busy state was never
            // observed. This is logged, but the request still succeeds.
            if ((afterErasing == true) && (attempts == 1))
            {
                S16Tool.Log.General(S16Tool.Strings.T("Memory busy state has not received"));
            }

            if (afterErasing)
            {
                // The reported time is attempts × 10 ms. For example, 7 reads are logged as 70 ms;
                // the time taken by the reads themselves is not counted.
                S16Tool.Log.General(String.Format("...OK ({0}ms)...", (attempts * TIME_DIVIDER)));
            }
            return true;
        }
    }

    /// <summary>
    /// Fetches device log text and forwards it to the device log as parsed entries.
    /// </summary>
    public sealed class LogRequest : AtomicRequest
    {
        public LogRequest() : base(SubFunction.LOG_REQUEST) { }

        public override bool IsBackgroundRequest
        {
            get
            {
                return true;
            }
        }

        protected override void ProcessIncomingData(List<byte> data)
        {
            if (data.Count == 0)
            {
                return;
            }

            S16Tool.Log.Device(UserDataToLogEntry(data));
        }

        private S16Tool.LogEntry[] UserDataToLogEntry(List<byte> message)
        {
            // The text is decoded as UTF-8, "\n" is converted to the platform newline and the
            // result is split on NUL characters, one entry per piece. A trailing NUL produces a
            // final empty piece, which becomes an entry with DateTime.MinValue.
            return Array.ConvertAll(itsTextEncoding.GetString(message.ToArray()).Replace("\n", Environment.NewLine).Split(new char[]{'\0'}), Converter);
        }

        private S16Tool.LogEntry Converter(String input)
        {
            // The first 23 characters are treated as a timestamp, so at least 24 characters are
            // needed. Exactly 23 characters counts as having no timestamp.
            if (input.Length < 24)
            {
                // Not enough data for a valid log entry (timestamp)
                return new S16Tool.LogEntry(input, DateTime.MinValue);
            }

            DateTime convertedDateTime;

            // DateTime.TryParse uses the current culture's formats. An entry that fails to parse
            // keeps its full text with DateTime.MinValue.
            if (!DateTime.TryParse(input.Remove(23), out convertedDateTime))
            {
                // Log entry timestamp is invalid
                return new S16Tool.LogEntry(input, DateTime.MinValue);
            }

            // For example, for a 30-character entry, the first 23 characters become the timestamp
            // and the remaining 7, with leading spaces trimmed, become the text.
            input = input.Remove(0, 23).TrimStart(new Char[] {' '});
            return new S16Tool.LogEntry(input, convertedDateTime);
        }
    }

    /// <summary>
    /// Sends ONLINE_REQUEST with a payload of two zero bytes, and keeps the reply payload minus its
    /// first four bytes.
    /// </summary>
    public sealed class OnlineRequest : AtomicRequest
    {
        private List<Byte> readData;

        public OnlineRequest() : base(SubFunction.ONLINE_REQUEST) { }

        public override bool IsBackgroundRequest
        {
            get
            {
                return true;
            }
        }

        public List<Byte> GetData()
        {
            // Null until a successful reply has been processed.
            return readData;
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        protected override void ProcessIncomingData(List<Byte> data)
        {
            readData = data.GetRange(4, data.Count - 4);
        }

        protected override List<byte> BuildPayload()
        {
            List<Byte> payload = new List<Byte>();

            // Reserved bytes
            payload.AddRange(new Byte[2]);

            return payload;
        }
    }

    /// <summary>
    /// Verifies a device memory range against a checksum computed locally. It requests checksums in
    /// blocks of 16384 bytes, combines them with AddSegment and compares the final Value. For
    /// example, 40000 bytes are requested as 16384, 16384 and 7232. A mismatch is logged in
    /// hexadecimal and returns false.
    /// </summary>
    sealed class ReadChecksum : UserRequest
    {
        private readonly Int32 startAddress;
        private readonly Int32 numberOfBytes;
        private readonly S16Tool.Memory targetMemory;
        private readonly S16Tool.CheckSumArray calculated;

        public ReadChecksum(Int32 startAddress, Int32 numberOfBytes, S16Tool.Memory targetMemory, S16Tool.CheckSumArray calculated)
        {
            this.startAddress = startAddress;
            this.numberOfBytes = numberOfBytes;
            this.targetMemory = targetMemory;
            this.calculated = calculated;
        }

        protected override bool PerformRequest()
        {
            S16Tool.CheckSumArray readChecksums = new S16Tool.CheckSumArray();
            Int32 requestByteCount = numberOfBytes;
            const Int32 maxByteCount = 16384;
            Int16 currentRequestLength;
            for (Int32 i = startAddress; i < startAddress + numberOfBytes; i += maxByteCount)
            {
                // 16384 fits in Int16, so this cast cannot overflow. The fixed loop step matches
                // the request length because only the last block can be shorter.
                currentRequestLength = (Int16)Math.Min(requestByteCount, maxByteCount);
                requestByteCount -= currentRequestLength;

                MemoryChecksum request = new MemoryChecksum(i, currentRequestLength, targetMemory);
                if (!request.ExecuteWithResult())
                {
                    return false;
                }

                readChecksums.AddSegment(request.SegmentChecksum);
            }

            if (readChecksums.Value != calculated.Value)
            {
                S16Tool.Log.General(S16Tool.Strings.T("Checksum error. Calculated = 0x{0}, read = 0x{1}", calculated.Value.ToString("X2"), readChecksums.Value.ToString("X2")));
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Fetches event block descriptors with EventsRead, then fills each non-empty block with a
    /// ReadAnyMemory of its start address, length and memory.
    /// </summary>
    public sealed class ReadEvents : UserRequest
    {
        private S16Tool.EventBlock[] eventBlocks;

        public S16Tool.EventBlock[] GetEventBlocks()
        {
            return eventBlocks;
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading events");
            }
        }

        protected override bool PerformRequest()
        {
            EventsRead readEvents = new EventsRead();
            if (!readEvents.ExecuteWithResult())
            {
                return false;
            }

            // Assigned before the blocks are filled, so after a failed fill GetEventBlocks still
            // returns the array, with only some blocks filled.
            eventBlocks = readEvents.GetEventBlocks();

            foreach (S16Tool.EventBlock block in eventBlocks)
            {
                if (block.Length == 0)
                {
                    // no events in this block
                    continue;
                }

                if (!FillEventBlock(block))
                {
                    return false;
                }
            }

            return true;
        }

        private bool FillEventBlock(S16Tool.EventBlock eventBlock)
        {
            ReadAnyMemory readAnyMemory = new ReadAnyMemory(eventBlock.StartAddress, (Int16)eventBlock.Length, eventBlock.CurrentMemory);
            if (!readAnyMemory.ExecuteWithResult())
            {
                return false;
            }

            // The block's SetBytes result decides success, so data it rejects fails the whole
            // request.
            return eventBlock.SetBytes(readAnyMemory.GetData());
        }
    }

    /// <summary>
    /// A single MEMORY_READ of up to one payload's worth of bytes. ReadAnyMemory is what splits
    /// larger reads into these.
    /// </summary>
    sealed class MemoryRead : AtomicRequest
    {
        private readonly Int32 startAddress;
        private readonly Int16 numberOfBytes;
        private readonly S16Tool.Memory targetMemory;
        private Byte[] responseData;

        public MemoryRead(Int32 startAddress, Int16 numberOfBytes, S16Tool.Memory targetMemory) : base(SubFunction.MEMORY_READ)
        {
            this.startAddress = startAddress;
            this.numberOfBytes = numberOfBytes;
            this.targetMemory = targetMemory;
        }

        public Byte[] GetData()
        {
            return responseData;
        }

        protected override void ProcessIncomingData(List<Byte> data)
        {
            // The first eight bytes of the reply payload are skipped; only the bytes after them
            // are kept as data.
            responseData = data.GetRange(8, data.Count - 8).ToArray();
        }

        /// <summary>
        /// Payload: the 4-byte address, the 2-byte length, then the bytes of targetMemory.Id. All
        /// are written by BitConverter in the host's byte order.
        /// </summary>
        protected override List<Byte> BuildPayload()
        {
            List<Byte> payload = new List<Byte>();
            payload.AddRange(BitConverter.GetBytes(startAddress));
            payload.AddRange(BitConverter.GetBytes(numberOfBytes));
            payload.AddRange(BitConverter.GetBytes(targetMemory.Id));
            return payload;
        }
    }

    /// <summary>
    /// Sends PARAMETERS_READ with a single byte selecting the parameter set. The raw reply is read
    /// through GetData.
    /// </summary>
    public class ParametersRead : SimpleResponseRequest
    {
        private Byte parsetIndex;

        public ParametersRead(Byte parsetIndex) : base(SubFunction.PARAMETERS_READ)
        {
            this.parsetIndex = parsetIndex;
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading parameters");
            }
        }

        protected override List<byte> BuildPayload()
        {
            return new List<Byte> { parsetIndex };
        }
    }

    /// <summary>
    /// Sends SETTINGS_READ with an empty payload. The raw reply is read through GetData.
    /// </summary>
    public sealed class SettingsRead : SimpleResponseRequest
    {
        public SettingsRead() : base(SubFunction.SETTINGS_READ) { }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Reading device settings");
            }
        }
    }

    /// <summary>
    /// The single payload byte 2 selects a reset on the subfunction shared with PerformanceGet.
    /// </summary>
    sealed class PerformanceReset : AtomicRequest
    {
        private const Byte PERFORMANCE_RESET_SUBCODE = 2;
        public PerformanceReset() : base(SubFunction.PERFORMANCE_GET_SET) { }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Resetting device performance data");
            }
        }

        protected override List<byte> BuildPayload()
        {
            return new List<Byte> { PERFORMANCE_RESET_SUBCODE };
        }
    }

    /// <summary>
    /// Empty payload. ManufactureDevice sends it as its last step.
    /// </summary>
    public sealed class RestartDevice : AtomicRequest
    {
        public RestartDevice() : base(SubFunction.RESTART_DEVICE)
        {
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Sending restart request");
            }
        }
    }

    public sealed class TimeSet : AtomicRequest
    {
        public TimeSet() : base(SubFunction.TIME_SET) { }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get
            {
                return S16Tool.Strings.T("Setting device time");
            }
        }

        /// <summary>
        /// The local time is taken when the frame is built, just before sending, not when the
        /// request object was created.
        /// </summary>
        protected override List<byte> BuildPayload()
        {
            S16Tool.DeviceTime currentTime = new S16Tool.DeviceTime(DateTime.Now);
            List<Byte> payload = new List<byte>();
            payload.AddRange(currentTime.bTime);
            return payload;
        }
    }

    /// <summary>
    /// Empty payload. ActivateDownloadMode sends it to put the device into download mode before any
    /// file download.
    /// </summary>
    sealed class DownloadMode : AtomicRequest
    {
        public DownloadMode() : base(SubFunction.DOWNLOAD_MODE) { }
    }
}
