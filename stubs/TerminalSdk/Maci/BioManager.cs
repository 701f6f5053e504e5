// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// A captured image: pixels, width and horizontal resolution, height and vertical resolution
    /// (dots per inch), compression and bits per pixel.
    /// </summary>
    public delegate void ImageEvent(byte[] image, int width, int horizontalResolution, int height, int verticalResolution, ImageCompressionAlgorithm compression, int bitsPerPixel);

    /// <summary>
    /// The finger was placed, removed, or something happened to the capture.
    /// </summary>
    public delegate void FingerEvent(FingerEventStatus status);

    /// <summary>
    /// The quality (0 to 100) of the image just captured.
    /// </summary>
    public delegate void QualityEvent(int quality);

    /// <summary>
    /// An enrolment capture is done: the finger (0-based) and the capture (1-based).
    /// </summary>
    public delegate void EnrollmentEvent(int finger, int capture);

    /// <summary>
    /// The terminal's fingerprint sensor.
    /// </summary>
    public interface IBioManager
    {
        void SetImageCallback(ImageEvent callback);

        void SetFingerCallback(FingerEvent callback);

        void SetQualityCallback(QualityEvent callback);

        void SetEnrollmentCallback(EnrollmentEvent callback);

        VerificationResult Verify(Record reference, uint matchingThreshold, ReturnMatchingScore returnScore, ushort timeoutInSeconds);

        AcquisitionResult Acquire(BioDataFormat format, uint minimumFingers, uint maximumFingers, EnrollmentType enrollmentType, ushort timeoutInSeconds);

        void SetAcquisitionQualityThreshold(uint threshold);

        void SetBiometricCoder(BiometricCoder coder);

        void SetBioPresenceDetectionMode(int mode);

        void SetExportFingerprintQuality(ExportFingerprintQuality export);

        void SetFingerprintLatentDetection(FingerprintLatentDetection detection);

        void SetFFDSecurityLevel(FFDSecurityLevel level);

        void SetFVPSecurityLevel(FVPSecurityLevel level);

        void SetSecurityLevelCompatibility(AdvancedSecurityLevelsCompatibility compatibility);
    }

    public class AcquisitionResult
    {
        private readonly BiometricStatus status;
        private readonly Record record;

        internal AcquisitionResult(BiometricStatus status, Record record)
        {
            this.status = status;
            this.record = record;
        }

        public BiometricStatus GetStatus()
        {
            return status;
        }

        /// <summary>
        /// The captured finger's bio data (none unless the status is Success).
        /// </summary>
        public Record GetRecord()
        {
            return record;
        }
    }

    public class VerificationResult
    {
        private readonly BiometricStatus status;
        private readonly uint matchingScore;

        internal VerificationResult(BiometricStatus status, uint matchingScore)
        {
            this.status = status;
            this.matchingScore = matchingScore;
        }

        public BiometricStatus GetStatus()
        {
            return status;
        }

        public uint GetMatchingScore()
        {
            return matchingScore;
        }
    }

    /// <summary>
    /// The sensor stand-in. "The finger on the sensor" is the file named by the environment
    /// variable MACI_FINGER_FILE: a raw 8-bit grayscale square image (width = height = square root
    /// of the file's length), read at each capture. No variable, no file or an empty file means no
    /// finger: the capture ends at once with OperationTimeoutException (nothing is waited for). A
    /// file whose length is not a square is a MaciException.
    ///
    /// A capture raises, in order and on the calling thread: FingerEvent Placed, ImageEvent (the
    /// pixels, 500 dpi both ways, NO_COMPRESSION, 8 bits per pixel), QualityEvent, then
    /// ImageQualityConcern when the quality is under the threshold, then FingerEvent Removed. An
    /// exception thrown by a callback ends the call with that exception. The quality is the
    /// image's contrast: its standard deviation of gray levels times 100 / 64, at most 100.
    ///
    /// Bio data from an image: for RAW and RAW_JAIL_IFF, an Image holding the pixels; for any
    /// other format, a Template of 44 bytes: "MACT", the format number (32-bit little-endian),
    /// width and height (16-bit little-endian each), and the SHA-256 of the pixels. So the same
    /// image always gives the same bio data, and two images give equal bio data only when equal.
    /// </summary>
    internal class BioManager : IBioManager
    {
        internal const string FingerFileVariable = "MACI_FINGER_FILE";
        internal const int Resolution = 500;
        internal const uint MatchScore = 100;

        private ImageEvent imageCallback;
        private FingerEvent fingerCallback;
        private QualityEvent qualityCallback;
        private EnrollmentEvent enrollmentCallback;
        private uint qualityThreshold;

        // Kept as set; the stand-in's captures and matching do not depend on them.
#pragma warning disable 0414
        private BiometricCoder coder;
        private int presenceDetectionMode;
        private ExportFingerprintQuality exportQuality;
        private FingerprintLatentDetection latentDetection;
        private FFDSecurityLevel ffdLevel;
        private FVPSecurityLevel fvpLevel;
        private AdvancedSecurityLevelsCompatibility compatibility;
#pragma warning restore 0414

        public void SetImageCallback(ImageEvent callback)
        {
            imageCallback = callback;
        }

        public void SetFingerCallback(FingerEvent callback)
        {
            fingerCallback = callback;
        }

        public void SetQualityCallback(QualityEvent callback)
        {
            qualityCallback = callback;
        }

        public void SetEnrollmentCallback(EnrollmentEvent callback)
        {
            enrollmentCallback = callback;
        }

        public void SetAcquisitionQualityThreshold(uint threshold)
        {
            if (threshold > 100)
            {
                throw new MaciArgumentException(String.Format("A quality threshold is 0 to 100, not {0}.", threshold));
            }
            qualityThreshold = threshold;
        }

        public void SetBiometricCoder(BiometricCoder coder)
        {
            this.coder = coder;
        }

        public void SetBioPresenceDetectionMode(int mode)
        {
            presenceDetectionMode = mode;
        }

        public void SetExportFingerprintQuality(ExportFingerprintQuality export)
        {
            exportQuality = export;
        }

        public void SetFingerprintLatentDetection(FingerprintLatentDetection detection)
        {
            latentDetection = detection;
        }

        public void SetFFDSecurityLevel(FFDSecurityLevel level)
        {
            ffdLevel = level;
        }

        public void SetFVPSecurityLevel(FVPSecurityLevel level)
        {
            fvpLevel = level;
        }

        public void SetSecurityLevelCompatibility(AdvancedSecurityLevelsCompatibility compatibility)
        {
            this.compatibility = compatibility;
        }

        /// <summary>
        /// Captures the one finger the stand-in has (so minimumFingers must be 1): three times for
        /// complete enrolment, once for light, each followed by EnrollmentEvent(0, capture). On
        /// success the record holds one bio data of the asked format with the image's quality.
        /// </summary>
        public AcquisitionResult Acquire(BioDataFormat format, uint minimumFingers, uint maximumFingers, EnrollmentType enrollmentType, ushort timeoutInSeconds)
        {
            if (minimumFingers != 1 || maximumFingers < minimumFingers)
            {
                throw new MaciArgumentException(String.Format("The sensor captures one finger; asked for {0} to {1}.", minimumFingers, maximumFingers));
            }
            int captures = enrollmentType == EnrollmentType.Complete ? 3 : 1;
            Capture capture = null;
            for (int i = 1; i <= captures; i++)
            {
                capture = CaptureFinger(timeoutInSeconds);
                if (capture.Quality < qualityThreshold)
                {
                    return new AcquisitionResult(BiometricStatus.QualityConcern, new Record());
                }
                if (enrollmentCallback != null)
                {
                    enrollmentCallback(0, i);
                }
            }

            Record record = new Record();
            BioData bioData = MakeBioData(capture, format);
            bioData.SetQuality(capture.Quality);
            record.AddBioData(bioData);
            return new AcquisitionResult(BiometricStatus.Success, record);
        }

        /// <summary>
        /// Captures the finger and compares it with each bio data of the reference, made again from
        /// the capture in that bio data's format. Equal bytes: score 100, else 0 (0 too when no
        /// score is asked for). The status is Success whenever the capture was good enough.
        /// </summary>
        public VerificationResult Verify(Record reference, uint matchingThreshold, ReturnMatchingScore returnScore, ushort timeoutInSeconds)
        {
            if (reference == null || reference.GetBioDataListSize() == 0)
            {
                throw new MaciArgumentException("The reference record holds no bio data.");
            }
            Capture capture = CaptureFinger(timeoutInSeconds);
            if (capture.Quality < qualityThreshold)
            {
                return new VerificationResult(BiometricStatus.QualityConcern, 0);
            }

            uint score = 0;
            for (uint i = 0; i < reference.GetBioDataListSize(); i++)
            {
                BioData bioData = reference.GetBioData(i);
                if (bioData != null && Equal(bioData.GetData().ToBytes(), MakeBioData(capture, bioData.GetFormat()).GetData().ToBytes()))
                {
                    score = MatchScore;
                }
            }
            return new VerificationResult(BiometricStatus.Success, returnScore == ReturnMatchingScore.YES ? score : 0);
        }

        private Capture CaptureFinger(ushort timeoutInSeconds)
        {
            string path = Environment.GetEnvironmentVariable(FingerFileVariable);
            byte[] pixels = null;
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                pixels = File.ReadAllBytes(path);
            }
            if (pixels == null || pixels.Length == 0)
            {
                throw new OperationTimeoutException(String.Format("No finger was placed on the sensor within {0} s.", timeoutInSeconds));
            }
            int side = (int)Math.Round(Math.Sqrt(pixels.Length));
            if (side * side != pixels.Length)
            {
                throw new MaciException(String.Format("The sensor image has {0} bytes, not a square 8-bit image.", pixels.Length));
            }

            Capture capture = new Capture(pixels, side, ComputeQuality(pixels));
            RaiseFinger(FingerEventStatus.Placed);
            if (imageCallback != null)
            {
                imageCallback((byte[])pixels.Clone(), side, Resolution, side, Resolution, ImageCompressionAlgorithm.NO_COMPRESSION, 8);
            }
            if (qualityCallback != null)
            {
                qualityCallback(capture.Quality);
            }
            if (capture.Quality < qualityThreshold)
            {
                RaiseFinger(FingerEventStatus.ImageQualityConcern);
            }
            RaiseFinger(FingerEventStatus.Removed);
            return capture;
        }

        private void RaiseFinger(FingerEventStatus status)
        {
            if (fingerCallback != null)
            {
                fingerCallback(status);
            }
        }

        private static int ComputeQuality(byte[] pixels)
        {
            double sum = 0;
            foreach (byte pixel in pixels)
            {
                sum += pixel;
            }
            double mean = sum / pixels.Length;
            double squares = 0;
            foreach (byte pixel in pixels)
            {
                squares += (pixel - mean) * (pixel - mean);
            }
            double deviation = Math.Sqrt(squares / pixels.Length);
            return (int)Math.Min(100, Math.Round(deviation * 100 / 64));
        }

        private static BioData MakeBioData(Capture capture, BioDataFormat format)
        {
            BioData bioData = new BioData();
            if (format == BioDataFormat.RAW || format == BioDataFormat.RAW_JAIL_IFF)
            {
                bioData.SetBioData((byte[])capture.Pixels.Clone(), BioDataType.Image, format);
                return bioData;
            }

            byte[] template = new byte[44];
            template[0] = (byte)'M';
            template[1] = (byte)'A';
            template[2] = (byte)'C';
            template[3] = (byte)'T';
            int number = (int)format;
            template[4] = (byte)(number & 0xFF);
            template[5] = (byte)((number >> 8) & 0xFF);
            template[6] = (byte)((number >> 16) & 0xFF);
            template[7] = (byte)((number >> 24) & 0xFF);
            template[8] = (byte)(capture.Side & 0xFF);
            template[9] = (byte)(capture.Side >> 8);
            template[10] = (byte)(capture.Side & 0xFF);
            template[11] = (byte)(capture.Side >> 8);
            using (SHA256 sha = SHA256.Create())
            {
                sha.ComputeHash(capture.Pixels).CopyTo(template, 12);
            }
            bioData.SetBioData(template, BioDataType.Template, format);
            return bioData;
        }

        private static bool Equal(byte[] first, byte[] second)
        {
            if (first.Length != second.Length)
            {
                return false;
            }
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }
            return true;
        }

        private class Capture
        {
            internal readonly byte[] Pixels;
            internal readonly int Side;
            internal readonly int Quality;

            internal Capture(byte[] pixels, int side, int quality)
            {
                Pixels = pixels;
                Side = side;
                Quality = quality;
            }
        }
    }
}
