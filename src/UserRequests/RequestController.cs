/*
 * Runs device requests one at a time on a background worker thread, behind a state object that
 * follows the link. While connected, the Running state queues requests and wakes the worker. While
 * not connected, the Suspended state only logs and drops them. Foreground requests are always
 * picked before background ones, and a 50 ms timer feeds due periodic requests into the background
 * queue. The start and end of each request, and every state change, are posted to the caller's
 * SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace UserRequests
{
    public class RequestController
    {
        readonly S16Tool.LinkLayer itsLinkLayer;
        readonly SynchronizationContext itsSynchronizationContext;

        /// <summary>
        /// Foreground requests. The worker takes from this queue first.
        /// </summary>
        readonly S16Tool.ThreadSafeQueue<UserRequest> itsRequestQueue;
        /// <summary>
        /// Background and periodic requests, served only when the foreground queue is empty.
        /// </summary>
        readonly S16Tool.ThreadSafeQueue<UserRequest> itsBackgroundRequestQueue;
        readonly PeriodicRequestController itsPeriodicRequestController;

        Thread itsWorkerThread;
        // One event for all workers, never disposed: a scheduler or Suspend may still set it
        // after a worker has ended.
        readonly ManualResetEvent jobArrivedSignal = new ManualResetEvent(false);

        /// <summary>
        /// True whenever no worker should run. It starts as true so that the initial Suspended
        /// state's call to Suspend returns at once.
        /// </summary>
        volatile bool requestToStop = true;
        /// <summary>
        /// The current state. Public scheduling calls and link events are forwarded to it.
        /// </summary>
        volatile SchedulerStatus itsStatus;

        public event SendOrPostCallback ExecutionStarted;
        public event SendOrPostCallback ExecutionFinished;

        public event SendOrPostCallback StatusRunning;
        public event SendOrPostCallback StatusSuspended;

        public RequestController(S16Tool.LinkLayer linkLayer, SynchronizationContext syncContext)
        {
            itsLinkLayer = linkLayer;
            itsLinkLayer.LinkStateChanged += ItsLinkLayer_LinkStateChanged;
            itsSynchronizationContext = syncContext;

            itsRequestQueue = new S16Tool.ThreadSafeQueue<UserRequest>();
            itsBackgroundRequestQueue = new S16Tool.ThreadSafeQueue<UserRequest>();
            // Created before SetStatus, because the Suspended state's status handler calls Stop on
            // it.
            itsPeriodicRequestController = new PeriodicRequestController(this);

            SetStatus(new SchedulerSuspended(this));

            // Sets the link layer that AtomicRequest uses to send requests.
            AtomicRequest.SetLinkLayer(itsLinkLayer);
        }

        /// <summary>
        /// When running, the request is queued and the worker is signalled. When suspended, it is
        /// only logged.
        /// </summary>
        public void ScheduleRequest(UserRequest request)
        {
            itsStatus.ScheduleRequest(request);
        }

        /// <summary>
        /// A name that is already registered is ignored, so the first registration keeps its
        /// request and period.
        /// </summary>
        public void AddPeriodicRequest(string name,  UserRequest request, TimeSpan period)
        {
            itsPeriodicRequestController.Add(new PeriodicRequest(name, request, period));
        }

        public void RemovePeriodicRequest(string name)
        {
            itsPeriodicRequestController.Remove(name);
        }

        void ItsLinkLayer_LinkStateChanged(S16Tool.LinkStatus status)
        {
            itsStatus.LinkStateChanged(status);
        }

        /// <summary>
        /// Ends any running worker and releases the periodic timer.
        /// </summary>
        public void Stop()
        {
            Suspend();
            itsPeriodicRequestController.Dispose();
        }

        /// <summary>
        /// Does nothing if the controller is already stopping. Otherwise the stop flag is raised
        /// before the signal is set, so a worker blocked in WaitOne wakes, sees the flag and leaves
        /// its loop.
        /// </summary>
        void Suspend()
        {
            if (requestToStop) return;

            requestToStop = true;
            jobArrivedSignal.Set(); // Exit the loop.
            itsPeriodicRequestController.Stop();
        }

        void Start()
        {
            // Cleared before the worker runs, so a Suspend that comes before it stops it.
            jobArrivedSignal.Reset();
            requestToStop = false;
            itsWorkerThread = new Thread(SchedulerLoop);
            // Each start creates a new background thread, which will not keep the process alive on
            // exit.
            itsWorkerThread.IsBackground = true;
            itsWorkerThread.Start();
        }

        /// <summary>
        /// Blocks on the signal while both queues are empty. Otherwise it takes one request,
        /// preferring the foreground queue, and runs it synchronously between the started and
        /// finished notifications.
        /// </summary>
        void SchedulerLoop()
        {
            {
                while (!requestToStop)
                {
                    if ((itsRequestQueue.Count == 0) && (itsBackgroundRequestQueue.Count == 0))
                    {
                        jobArrivedSignal.WaitOne();
                    }
                    else
                    {
                        UserRequest request;
                        if (itsRequestQueue.Count > 0)
                        {
                            request = itsRequestQueue.Dequeue();
                        }
                        else
                        {
                            request = itsBackgroundRequestQueue.Dequeue();
                        }

                        // Clears signals from earlier arrivals. A request queued meanwhile is
                        // still caught by the count check on the next pass, and the stop flag is
                        // tested at the top of each pass, so clearing a Set from Suspend here
                        // loses nothing.
                        jobArrivedSignal.Reset();
                        OnExecutionStarted(request);
                        request.Execute();
                        OnExecutionFinished(request);
                    }
                }
            }

            // After a stop, pending requests in both queues are dropped rather than carried into
            // the next run.
            itsRequestQueue.Clear();
            itsBackgroundRequestQueue.Clear();
        }

        /// <summary>
        /// Runs on the timer thread while the periodic list is locked. If the background queue
        /// holds more items than there are due requests, this tick is skipped. For example, 3
        /// queued and 2 due skips the tick, while 2 queued and 2 due schedules both.
        /// </summary>
        void SchedulePeriodicRequest(List<PeriodicRequest> requests)
        {
            if (itsBackgroundRequestQueue.Count > requests.Count)
            {
                return;
            }

            foreach (PeriodicRequest request in requests)
            {
                itsStatus.ScheduleBackgroundRequest(request.UnderlyingRequest);
                // The timestamp is taken whether or not the current state accepted the request.
                request.ScheduleHappened();
            }
        }

        /// <summary>
        /// The new state's constructor has already started or stopped the worker. OnStatusChanged
        /// then posts the event and starts or stops periodic scheduling.
        /// </summary>
        void SetStatus(SchedulerStatus newStatus)
        {
            itsStatus = newStatus;
            itsStatus.OnStatusChanged();
        }

        /// <summary>
        /// Posted rather than sent, so the worker does not wait for the handlers. The request
        /// object is passed as the callback state.
        /// </summary>
        void OnExecutionStarted(UserRequest request)
        {
            if (ExecutionStarted == null) return;
            itsSynchronizationContext.Post(ExecutionStarted, request);
        }

        void OnExecutionFinished(UserRequest request)
        {
            if (ExecutionFinished == null) return;
            itsSynchronizationContext.Post(ExecutionFinished, request);
        }

        void OnStatusRunning()
        {
            if (StatusRunning != null)
            {
              itsSynchronizationContext.Post(StatusRunning, new object());
            }
            // Periodic scheduling starts only after the running notification has been posted.
            itsPeriodicRequestController.Start();
        }

        void OnStatusSuspended()
        {
            itsPeriodicRequestController.Stop();
            if (StatusSuspended != null)
            {
                itsSynchronizationContext.Post(StatusSuspended, new object());
            }
        }
        
        /// <summary>
        /// A named request with a minimal spacing between schedules. Because lastScheduled starts
        /// at DateTime.MinValue, the request is due on the first tick.
        /// </summary>
        class PeriodicRequest
        {
            readonly string itsName;
            readonly UserRequest itsRequest;
            readonly TimeSpan itsMinimalPeriod;

            DateTime lastScheduled;

            public PeriodicRequest(string name, UserRequest request, TimeSpan minPeriod)
            {
                itsName = name;
                itsRequest = request;
                itsMinimalPeriod = minPeriod;
                
                lastScheduled = DateTime.MinValue;
            }

            public string Name { get { return itsName; } }
            public TimeSpan MinimalPeriod { get { return itsMinimalPeriod; } }

            public DateTime LastScheduled { get { return lastScheduled; } }
            public UserRequest UnderlyingRequest { get { return itsRequest; } }

            public void ScheduleHappened()
            {
                lastScheduled = DateTime.Now;
            }
        }


        /// <summary>
        /// Polls every 50 ms and hands the requests whose minimal period has elapsed to the
        /// controller. The timer is started and stopped so that it ticks only while the controller
        /// is enabled and holds at least one request.
        /// </summary>
        class PeriodicRequestController : IDisposable
        {
            const int CONTROLLER_RESOLUTION_MS = 50;

            readonly List<PeriodicRequest> itsRequestList = new List<PeriodicRequest>();
            readonly RequestController theController;
            readonly System.Timers.Timer itsTimer;

            /// <summary>
            /// Set by Start and cleared by Stop. Add starts the timer only while this is true.
            /// </summary>
            bool enabled;

            public PeriodicRequestController(RequestController controller)
            {
                theController = controller;
                itsTimer = new System.Timers.Timer();
                itsTimer.Interval = CONTROLLER_RESOLUTION_MS;
                itsTimer.Elapsed += ItsTimer_Elapsed;
            }

            public void Add(PeriodicRequest request)
            {
                lock (itsRequestList)
                {
                    var requestExists = itsRequestList.Exists(x => x.Name == request.Name);
                    
                    if (!requestExists)
                    {
                        itsRequestList.Add(request);
                    }

                    if (enabled && !itsTimer.Enabled)
                    {
                        itsTimer.Start();
                    }
                }
            }

            public void Remove(string name)
            {
                lock (itsRequestList)
                {
                    // Removing an unknown name does no harm: Find returns null and
                    // List.Remove(null) returns false.
                    PeriodicRequest request = itsRequestList.Find(x => x.Name == name);
                    itsRequestList.Remove(request);

                    if (enabled && (itsRequestList.Count == 0))
                    {
                        itsTimer.Stop();
                    }
                }
            }

            public void Start()
            {
                enabled = true;
                if (itsRequestList.Count > 0)
                {
                    itsTimer.Start();
                }
            }

            public void Stop()
            {
                enabled = false;
                itsTimer.Stop();
            }

            public void Dispose()
            {
                itsTimer.Dispose();
            }

            void ItsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                lock (itsRequestList)
                {
                    // A request is due once strictly more than its period has passed. For example,
                    // with a 1 s period, a request scheduled 1.2 s ago is due and one scheduled
                    // 0.8 s ago waits. The lock makes Add and Remove wait until this tick has
                    // finished scheduling.
                    var requests = itsRequestList.FindAll(x => ((DateTime.Now - x.LastScheduled) > x.MinimalPeriod));
                    theController.SchedulePeriodicRequest(requests);
                }
            }
        }

        /// <summary>
        /// Implemented by the Running and Suspended states, which replace each other on link
        /// events.
        /// </summary>
        interface SchedulerStatus
        {
            void ScheduleRequest(UserRequest request);
            void ScheduleBackgroundRequest(UserRequest request);
            void LinkStateChanged(S16Tool.LinkStatus status);
            void OnStatusChanged();
        }

        class SchedulerRunning : SchedulerStatus
        {
            readonly RequestController theController;

            /// <summary>
            /// Constructing this state starts a new worker thread, so it is created only on a
            /// switch to running.
            /// </summary>
            public SchedulerRunning(RequestController controller)
            {
                theController = controller;
                theController.Start();
            }

            public void ScheduleRequest(UserRequest request)
            {
                theController.itsRequestQueue.Enqueue(request);
                if (theController.requestToStop) return; // Avoid setting signal when shutting down.
                theController.jobArrivedSignal.Set();
            }

            public void ScheduleBackgroundRequest(UserRequest request)
            {
                theController.itsBackgroundRequestQueue.Enqueue(request);
                if (theController.requestToStop) return; // Avoid setting signal when shutting down.

                theController.jobArrivedSignal.Set();
            }

            /// <summary>
            /// Any status other than Connected suspends the controller. Connected is ignored while
            /// already running.
            /// </summary>
            public void LinkStateChanged(S16Tool.LinkStatus status)
            {
                if (status == S16Tool.LinkStatus.Connected)
                {
                    return;
                }
                theController.SetStatus(new SchedulerSuspended(theController));
            }

            public void OnStatusChanged()
            {
                theController.OnStatusRunning();
            }
        }

        class SchedulerSuspended : SchedulerStatus
        {
            readonly RequestController theController;

            /// <summary>
            /// Constructing this state stops the current worker, if there is one.
            /// </summary>
            public SchedulerSuspended(RequestController controller)
            {
                theController = controller;
                theController.Suspend();
            }

            public void ScheduleRequest(UserRequest request)
            {
                // Requests are not queued while suspended; they are logged and dropped.
                S16Tool.Log.General(S16Tool.Strings.T("Unable to schedule user request: {0}", request.ToString()));
            }

            public void ScheduleBackgroundRequest(UserRequest request)
            {
                S16Tool.Log.General(S16Tool.Strings.T("Unable to schedule background request: {0}", request.ToString()));
            }

            public void LinkStateChanged(S16Tool.LinkStatus status)
            {
                // Only Connected leaves this state, and doing so starts a new worker.
                if (status != S16Tool.LinkStatus.Connected)
                {
                    return;
                }
                theController.SetStatus(new SchedulerRunning(theController));
            }

            public void OnStatusChanged()
            {
                theController.OnStatusSuspended();
            }


        }
    }
}
