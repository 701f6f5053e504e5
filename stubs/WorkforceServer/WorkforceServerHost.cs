// Stand-in for the workforce server: hosts IPushPullExt at <base>/PushPull and IServiceMain at
// <base>/TimelogService with ServiceHost + BasicHttpBinding, as the program's App.config expects.
// Usable in-process by tests: Start, look at Data, Stop.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using dradavo.Desktop.FingerScanner.PPService;
using dradavo.Desktop.FingerScanner.TimelogService;

namespace WorkforceServer
{
    public sealed class WorkforceServerHost : IDisposable
    {
        public const string DefaultBaseAddress = "http://127.0.0.1:8733/";
        public const string PushPullPath = "PushPull";
        public const string TimelogPath = "TimelogService";

        ServiceHost pushPullHost, timelogHost;

        /// <summary>What the server holds; lock Data.SyncRoot when reading it while the program runs.</summary>
        public WorkforceData Data { get; private set; }
        public WorkforceService Service { get; private set; }
        public Uri BaseAddress { get; private set; }
        public Uri PushPullAddress => new Uri(BaseAddress, PushPullPath);
        public Uri TimelogAddress => new Uri(BaseAddress, TimelogPath);

        /// <summary>Receives one line per call (set before Start); null for silence.</summary>
        public Action<string> Log { get; set; }

        /// <summary>
        /// Loads the seed file (null: no data) and starts serving at the base address (null: the
        /// default). Throws if the address is taken.
        /// </summary>
        public void Start(string baseAddress, string seedPath) =>
            Start(baseAddress, seedPath == null ? new WorkforceData() : WorkforceData.Load(seedPath));

        /// <summary>Starts serving data built in code (write `(string)null` to pass no seed file to the other overload).</summary>
        public void Start(string baseAddress, WorkforceData data)
        {
            if (pushPullHost != null)
                throw new InvalidOperationException("Already started");
            string address = string.IsNullOrEmpty(baseAddress) ? DefaultBaseAddress : baseAddress;
            BaseAddress = new Uri(address.EndsWith("/") ? address : address + "/");
            Data = data ?? new WorkforceData();
            Service = new WorkforceService(Data) { Log = Log };

            // One host per contract: Mono's HttpListener serves only the first endpoint of a host.
            try
            {
                pushPullHost = Open(typeof(IPushPullExt), PushPullAddress);
                timelogHost = Open(typeof(IServiceMain), TimelogAddress);
            }
            catch
            {
                Stop();
                throw;
            }
        }

        ServiceHost Open(Type contract, Uri address)
        {
            var host = new ServiceHost(Service);
            host.AddServiceEndpoint(contract, CreateBinding(), address);
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug != null)
                debug.HttpHelpPageEnabled = false;
            host.Open();
            return host;
        }

        /// <summary>The program's client limits (64 MB messages, App.config "LargeMessages").</summary>
        public static BasicHttpBinding CreateBinding()
        {
            const int limit = 64 * 1024 * 1024;
            return new BasicHttpBinding
            {
                MaxReceivedMessageSize = limit,
                MaxBufferSize = limit,
                MaxBufferPoolSize = limit,
                ReaderQuotas = new XmlDictionaryReaderQuotas
                {
                    MaxArrayLength = limit, MaxStringContentLength = limit, MaxBytesPerRead = limit,
                    MaxDepth = 64, MaxNameTableCharCount = limit,
                },
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
            };
        }

        public void Stop()
        {
            Close(timelogHost);
            Close(pushPullHost);
            timelogHost = pushPullHost = null;
        }

        static void Close(ServiceHost host)
        {
            if (host == null)
                return;
            try
            {
                host.Close(TimeSpan.FromSeconds(5));
            }
            catch (Exception)
            {
                host.Abort();
            }
        }

        public void Dispose() => Stop();
    }
}
