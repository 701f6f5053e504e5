/*
 * Runs MaciDevice through the host's IEnrollmentDevice2 interface, reading the sensor's image from
 * the file named by MACI_FINGER_FILE. The constructor registers four handlers that turn each
 * callback into a text line in events, so tests can assert the exact order of finger, image,
 * quality and capture notifications. PlaceFinger writes a checkerboard into the workspace and
 * points the variable at it. Each capture then reads that image, so a test can change the finger
 * between calls. Each test sets the active device and template format before Enroll or
 * CaptureVerify, and Dispose clears the variable and the workspace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralsalio.ValsaRen;
using Xunit;
using Acquisition = Ralsalio.RalsalioAcquisition;
using Maci = Ralsalio.ValsaRen.Maci;

namespace FingerScanner.Tests
{
    /// <summary>
    /// The 002 library's MaciDevice on the terminal stand-in, whose finger is the file named by
    /// MACI_FINGER_FILE. (Types are qualified: 001 declares a global TemplateFormat, and the toolkit's
    /// TimeoutException and CommunicationException share names with others.)
    /// </summary>
    public class MaciDeviceTests : IDisposable
    {
        /// <summary>
        /// Connection string: the transport name first, then semicolon-separated key=value pairs;
        /// the SetActiveDevice test extends it with an Application pair.
        /// </summary>
        private const string Terminal = "TCP;IP_Address=127.0.0.1;Port=11010";
        private readonly Workspace ws = new Workspace();
        private readonly MaciDevice device = new MaciDevice();
        private readonly List<string> events = new List<string>();

        public MaciDeviceTests()
        {
            // Handlers are registered through the interface variable, the same path the host uses,
            // rather than through MaciDevice's own members.
            Acquisition.IEnrollmentDevice2 host = device;
            // The raw status is cast to the acquisition FingerEventStatus, so the logged text is
            // the enum name, e.g. "finger Placed".
            host.RegisterFingerEvent(s => events.Add("finger " + (Acquisition.FingerEventStatus)s));
            // Records width, height, dpi and byte count; the 16x16 finger gives "image 16x16
            // 500dpi 256".
            host.RegisterImageEvent((image, w, h, dpi) => events.Add(String.Format("image {0}x{1} {2}dpi {3}", w, h, dpi, image.Length)));
            host.RegisterQualityEvent(q => events.Add("quality " + q));
            host.RegisterEnrollmentEvent(c => events.Add("capture " + c));
        }

        public void Dispose()
        {
            // Environment variables are process-wide, so clearing it keeps one test's finger from
            // being read by the next.
            Environment.SetEnvironmentVariable("MACI_FINGER_FILE", null);
            ws.Dispose();
        }

        /// <summary>
        /// A 16x16 checkerboard of two gray levels, put on the sensor; its contrast (quality) is
        /// (high - low) / 2 * 100 / 64. The phase makes a different finger of the same quality.
        /// </summary>
        private byte[] PlaceFinger(byte low, byte high, int phase = 0)
        {
            // Pixel i sits at column i % 16 and row i / 16, and is low when column + row + phase
            // is even. Phase 1 swaps every cell, giving an inverted pattern with the same
            // contrast. Example: PlaceFinger(80, 176) gives (176 - 80) / 2 * 100 / 64 = 48 * 100 /
            // 64 = 75.
            var pixels = Enumerable.Range(0, 256).Select(i => (i % 16 + i / 16 + phase) % 2 == 0 ? low : high).ToArray();
            // Levels and phase are in the name, so each distinct finger gets its own file.
            string path = Path.Combine(ws.Root, "finger-" + low + "-" + high + "-" + phase + ".raw");
            File.WriteAllBytes(path, pixels);
            Environment.SetEnvironmentVariable("MACI_FINGER_FILE", path);
            return pixels;
        }

        [Fact]
        public void EnrollGivesTheCapturedTemplateWithItsFormatAndQuality()
        {
            byte[] pixels = PlaceFinger(80, 176);
            device.SetActiveDevice(Terminal);

            // The format is set before each Enroll because the device applies it when it converts
            // the capture.
            device.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            var iso = device.Enroll();
            Assert.Equal(Acquisition.ErrorCodes.OK, iso.Status);
            Assert.Equal(Acquisition.TemplateFormat.ISO19794_2, iso.TemplateFormat);
            // 75 follows from the 80/176 checkerboard by the quality formula on PlaceFinger.
            Assert.Equal(75, iso.TemplateQuality);
            Assert.NotEmpty(iso.Template);

            // In RAW the capture is the image itself, so the template shows what was captured.
            device.SetTemplateFormat(Acquisition.TemplateFormat.RAW);
            var raw = device.Enroll();
            Assert.Equal(Acquisition.ErrorCodes.OK, raw.Status);
            Assert.Equal(Acquisition.TemplateFormat.RAW, raw.TemplateFormat);
            Assert.Equal(pixels, raw.Template);
        }

        [Fact]
        public void CaptureVerifyMatchesTheEnrolledFingerAndNotAnother()
        {
            PlaceFinger(80, 176);
            device.SetActiveDevice(Terminal);
            device.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            byte[] template = device.Enroll().Template;

            // Verifying against the template just enrolled from the same phase-0 finger must give
            // full scores.
            var same = device.CaptureVerify(template);
            Assert.Equal(Acquisition.ErrorCodes.OK, same.Status);
            Assert.Equal(100, same.MatchingScore);
            Assert.Equal(100, same.AuthenticationScore);

            // Phase 1 has the same quality, so the capture passes quality checks, yet its inverted
            // pattern scores 0 and still returns OK.
            PlaceFinger(80, 176, phase: 1);
            var other = device.CaptureVerify(template);
            Assert.Equal(Acquisition.ErrorCodes.OK, other.Status);
            Assert.Equal(0, other.MatchingScore);
            Assert.Equal(0, other.AuthenticationScore);

            // An empty template is refused with NULLParameterException, the same exception
            // SetActiveDevice gives for null or empty.
            Assert.Throws<Acquisition.NULLParameterException>(() => device.CaptureVerify(new byte[0]));
        }

        [Fact]
        public void SetActiveDeviceChecksTransportAddressAndPortAndKeepsApplicationOptional()
        {
            // The string is stored and returned exactly as given.
            device.SetActiveDevice(Terminal + ";Application=Tcp");
            Assert.Equal(Terminal + ";Application=Tcp", device.GetActiveDevice());

            // Without Application the previous one stays.
            device.SetActiveDevice("TCP;IP_Address=10.0.0.7;Port=4001");
            // The Application pair from the previous call is appended to the new string.
            Assert.Equal("TCP;IP_Address=10.0.0.7;Port=4001;Application=Tcp", device.GetActiveDevice());

            // Null and empty give NULLParameterException, while every malformed string below gives
            // InvalidParameterException.
            Assert.Throws<Acquisition.NULLParameterException>(() => device.SetActiveDevice(""));
            Assert.Throws<Acquisition.NULLParameterException>(() => device.SetActiveDevice(null));
            foreach (string wrong in new[]
            {
                "UDP;IP_Address=127.0.0.1;Port=11010",   // unknown transport
                "tcp;IP_Address=127.0.0.1;Port=11010",   // transport names are upper case
                "IP_Address=127.0.0.1;Port=11010",       // no transport
                "TCP;IP_Address=terminal-7;Port=11010",  // not an IP address
                "TCP;IP_Address=127.0.0.1",              // no port
                "TCP;IP_Address=127.0.0.1;Port=70000",   // port out of range
                "TCP;IP_Address=127.0.0.1;Port=ten",
                "TCP;IP_Address=127.0.0.1;Port=11010;Application=Serial",
            })
            {
                Assert.Throws<Acquisition.InvalidParameterException>(() => device.SetActiveDevice(wrong));
            }
        }

        [Fact]
        public void LiveQualityThresholdIsZeroToHundredAndDecidesWhetherAWeakFingerEnrolls()
        {
            // The accepted range is 0 to 100 inclusive; values just outside it on either side are
            // refused.
            Assert.Throws<Acquisition.InvalidParameterException>(() => device.SetLiveQualityThreshold(101));
            Assert.Throws<Acquisition.InvalidParameterException>(() => device.SetLiveQualityThreshold(-1));

            PlaceFinger(112, 144); // quality 25
            device.SetActiveDevice(Terminal);
            device.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            // The threshold 60 is above the finger's quality of 25.
            device.SetLiveQualityThreshold(60);
            var weak = device.Enroll();
            // A weak finger is not an exception: Enroll returns a status with a null template and
            // raises the ImageQualityConcern finger event.
            Assert.Equal(Acquisition.ErrorCodes.RALSALIO_QUALITY_CONCERN, weak.Status);
            Assert.Null(weak.Template);
            Assert.Contains("finger ImageQualityConcern", events);

            // A threshold equal to the quality (25) enrolls, so a quality that equals the
            // threshold passes.
            device.SetLiveQualityThreshold(25);
            Assert.Equal(Acquisition.ErrorCodes.OK, device.Enroll().Status);
        }

        [Fact]
        public void EnrollFailuresAreMappedByTheCatchChain()
        {
            PlaceFinger(80, 176);
            device.SetActiveDevice(Terminal);

            // MINEX, the default, has no terminal format: the converter's InvalidParameterException
            // is not a terminal exception, so it comes out as UnknownException.
            Assert.Equal(Acquisition.TemplateFormat.MINEX, device.GetTemplateFormat());
            // The format check fails before any capture, which is why no event was logged.
            Assert.Throws<Acquisition.UnknownException>(() => device.Enroll());
            Assert.Empty(events);

            device.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            // A missing finger file surfaces as the acquisition TimeoutException, as if no finger
            // was placed.
            Environment.SetEnvironmentVariable("MACI_FINGER_FILE", Path.Combine(ws.Root, "no-finger.raw"));
            Assert.Throws<Acquisition.TimeoutException>(() => device.Enroll());

            string notSquare = Path.Combine(ws.Root, "not-square.raw");
            // Ten bytes cannot form a square image, and the capture fails with
            // EnrollmentException.
            File.WriteAllBytes(notSquare, new byte[10]);
            Environment.SetEnvironmentVariable("MACI_FINGER_FILE", notSquare);
            Assert.Throws<Acquisition.EnrollmentException>(() => device.Enroll());
        }

        [Fact]
        public void TerminalEventsReachTheRegisteredHandlers()
        {
            PlaceFinger(80, 176);
            device.SetActiveDevice(Terminal);
            device.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            device.Enroll();

            // One capture produces these four events; Enroll takes three captures, each followed
            // by its running count.
            var capture = new[] { "finger Placed", "image 16x16 500dpi 256", "quality 75", "finger Removed" };
            var expected = capture.Concat(new[] { "capture 1" }).Concat(capture).Concat(new[] { "capture 2" })
                .Concat(capture).Concat(new[] { "capture 3" });
            Assert.Equal(expected, events);

            // Cases the stand-in's sensor does not produce, through MaciDevice's own callbacks.
            events.Clear();
            var pixels = new byte[4];
            // Arguments are pixels, width, horizontal dpi, height, vertical dpi, compression and
            // bits per pixel. This compressed image is dropped, as are the 16-bit one and the one
            // whose two resolutions differ; only the uncompressed 8-bit 2x2 at 250 dpi both ways
            // reaches the handler.
            device.OnImageEventHandler(pixels, 2, 500, 2, 500, (Maci.ImageCompressionAlgorithm)1, 8);
            device.OnImageEventHandler(pixels, 2, 500, 2, 500, Maci.ImageCompressionAlgorithm.NO_COMPRESSION, 16);
            device.OnImageEventHandler(pixels, 2, 500, 2, 250, Maci.ImageCompressionAlgorithm.NO_COMPRESSION, 8);
            device.OnImageEventHandler(pixels, 2, 250, 2, 250, Maci.ImageCompressionAlgorithm.NO_COMPRESSION, 8);
            // Per the expected list, 300 and -5 are both reported as 255, and 255 passes through.
            device.OnQualityEventHandler(300);
            device.OnQualityEventHandler(-5);
            device.OnQualityEventHandler(255);
            // Only the second argument appears in the event, so this logs "capture 2".
            device.OnEnrollEventHandler(4, 2);
            device.OnFingerEventHandler(Maci.FingerEventStatus.LatentPlaceRejected);
            Assert.Equal(new[] { "image 2x2 250dpi 4", "quality 255", "quality 255", "capture 2", "finger LatentPlaceRejected" }, events);
        }

        [Fact]
        public void EnrollWorksWithoutEventHandlers()
        {
            PlaceFinger(80, 176);
            // A fresh device with no handlers registered: Enroll must complete without calling
            // any.
            var bare = new MaciDevice();
            bare.SetActiveDevice(Terminal);
            bare.SetTemplateFormat(Acquisition.TemplateFormat.ISO19794_2);
            Assert.Equal(Acquisition.ErrorCodes.OK, bare.Enroll().Status);
        }
    }
}
