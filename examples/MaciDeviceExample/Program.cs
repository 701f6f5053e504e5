// A host's part for the 002 library: Ralsalio.ValsaRen.MaciDevice used through the acquisition
// toolkit's IEnrollmentDevice2. It runs on the terminal stand-in, whose "finger on the sensor" is the
// raw 8-bit grayscale square image named by the environment variable MACI_FINGER_FILE.
//
//   mono MaciDeviceExample.exe [finger-file]
//
// The finger file is the argument, else MACI_FINGER_FILE. When it does not exist, a sample finger is
// written there first.
using System;
using System.IO;
using Ralsalio.RalsalioAcquisition;
using Ralsalio.ValsaRen;

namespace MaciDeviceExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string fingerFile = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MACI_FINGER_FILE");
            if (String.IsNullOrEmpty(fingerFile))
            {
                Console.Error.WriteLine("usage: MaciDeviceExample.exe FINGER_FILE (or set MACI_FINGER_FILE)");
                return 2;
            }
            if (!File.Exists(fingerFile))
            {
                WriteSampleFinger(fingerFile);
                Console.WriteLine("Wrote a sample finger to {0}", fingerFile);
            }
            Environment.SetEnvironmentVariable("MACI_FINGER_FILE", Path.GetFullPath(fingerFile));

            // The host knows the device only through the toolkit interface.
            IEnrollmentDevice2 device = new MaciDevice();

            // Register all four events; an event with no handler is simply not raised.
            device.RegisterFingerEvent(status => Console.WriteLine("  finger event: {0}", (FingerEventStatus)status));
            device.RegisterImageEvent((image, width, height, resolution) =>
                Console.WriteLine("  image event: {0}x{1} at {2} dpi, {3} bytes", width, height, resolution, image.Length));
            device.RegisterQualityEvent(quality => Console.WriteLine("  quality event: {0}", quality));
            device.RegisterEnrollmentEvent(capture => Console.WriteLine("  enrolment event: capture {0} done", capture));

            device.SetActiveDevice("TCP;IP_Address=127.0.0.1;Port=11010;Application=PRACTICE");
            Console.WriteLine("Active device: {0}", device.GetActiveDevice());

            // The default format (MINEX) has no terminal mapping; ISO 19794-2 has one.
            device.SetTemplateFormat(TemplateFormat.ISO19794_2);

            Console.WriteLine("Enroll (three captures, consolidation is on):");
            EnrollmentResult enrolled = device.Enroll();
            Console.WriteLine("Enrolled: status {0}, format {1}, quality {2}, template {3} bytes",
                enrolled.Status, enrolled.TemplateFormat, enrolled.TemplateQuality,
                enrolled.Template == null ? 0 : enrolled.Template.Length);
            if (enrolled.Status != ErrorCodes.OK)
            {
                return 1;
            }

            Console.WriteLine("CaptureVerify against the enrolled template:");
            VerifyResult verified = device.CaptureVerify(enrolled.Template);
            Console.WriteLine("Verified: status {0}, matching score {1}, authentication score {2}",
                verified.Status, verified.MatchingScore, verified.AuthenticationScore);

            // Harmless mistakes the device checks before touching the terminal.
            foreach (string wrong in new[] { "", "TCP;IP_Address=terminal-7;Port=11010" })
            {
                try
                {
                    device.SetActiveDevice(wrong);
                }
                catch (Exception e) when (e is NULLParameterException || e is InvalidParameterException)
                {
                    Console.WriteLine("SetActiveDevice(\"{0}\"): {1}: {2}", wrong, e.GetType().Name, e.Message);
                }
            }
            Console.WriteLine("Active device is still: {0}", device.GetActiveDevice());
            return 0;
        }

        /// <summary>
        /// A plain generated pattern, not a real fingerprint: 128x128 gray levels of concentric
        /// rings, contrasted enough for the stand-in's quality measure.
        /// </summary>
        private static void WriteSampleFinger(string path)
        {
            const int side = 128;
            byte[] pixels = new byte[side * side];
            for (int y = 0; y < side; y++)
            {
                for (int x = 0; x < side; x++)
                {
                    double radius = Math.Sqrt((x - side / 2) * (x - side / 2) + (y - side / 2) * (y - side / 2));
                    pixels[y * side + x] = (byte)(128 + 127 * Math.Sin(radius / 2));
                }
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, pixels);
        }
    }
}
