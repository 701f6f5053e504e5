/*
 * Adapts a networked fingerprint terminal, reached through the Maci library, to the
 * RalsalioAcquisition IEnrollmentDevice2 contract. Setters only store values in fields; nothing is
 * sent to the terminal until CaptureVerify or Enroll runs. Each of those opens a fresh Terminal
 * over TCP through CreateBioManager, pushes the stored settings via InitializeBioManager, wires
 * the Maci callbacks to this object's handlers, runs one operation and disposes the terminal. The
 * handlers filter or clamp the Maci data and raise the public events, and each Maci exception is
 * rethrown as the matching RalsalioAcquisition exception. SetActiveDevice must succeed before
 * either operation, because an empty address is rejected.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using Ralsalio.ValsaRen.Maci;
using Ralsalio.RalsalioAcquisition;
using FingerEventStatus = Ralsalio.ValsaRen.Maci.FingerEventStatus;

namespace Ralsalio.ValsaRen
{
    public class MaciDevice : IEnrollmentDevice2
    {
        // The matching treshold to use with Verify
        private const uint MATCHING_TRESHOLD = 5;

        private const uint MINUTIAE_SIZE_TO_EXPORT = 1;

        // Number of fingers to enroll
        private const uint FINGERS_TO_ENROLL = 1;

        // Read quality treshold
        private const uint QUALITY_TRESHOLD = 60;

        // IO Timeout in seconds
        private const ushort TIMEOUT_IN_SECONDS = 60;

        // Image depth in bits per pixel
        private const Int32 GRAYSCALE_DEPTH_IN_BITS_PER_PIXEL = 8;
        
        #region Private members
        private TransportProtocol m_transport;

        private ApplicationProtocol m_application = ApplicationProtocol.PRACTICE;

        /// <summary>
        /// Empty until SetActiveDevice succeeds; CreateBioManager refuses to connect while it is
        /// empty, so CaptureVerify and Enroll fail with InvalidParameterException until then.
        /// </summary>
        private string m_address = "";

        /// <summary>
        /// Default TCP port, replaced only when SetActiveDevice validates a new one.
        /// </summary>
        private UInt16 m_port = 11010;

        private CoderAlgorithm m_coderAlgorithm = CoderAlgorithm.OBBEMEX;

        private Boolean m_consolidation = true;

        /// <summary>
        /// Shared by SetSecurityLevel and SetEnrollmentSecurityLevel, so the later call wins;
        /// InitializeBioManager derives both the FFD and FVP levels from it.
        /// </summary>
        private SecurityLevel m_securityLevel = SecurityLevel.FAR_005;

        private Boolean m_juvenileMode = false;

        /// <summary>
        /// Kept within 0 to 100 by SetLiveQualityThreshold and applied as the acquisition quality
        /// threshold on each new bio manager.
        /// </summary>
        private UInt32 m_qualityTreshold = QUALITY_TRESHOLD;

        private TemplateFormat m_templateFormat = TemplateFormat.MINEX;

        /// <summary>
        /// Seconds, per TIMEOUT_IN_SECONDS; passed unchanged to both Verify and Acquire.
        /// </summary>
        private UInt16 m_timeout = TIMEOUT_IN_SECONDS;

        /// <summary>
        /// Stored as given and only translated by Converter when a bio manager is initialized.
        /// </summary>
        private int m_advanced_security_level_compatibility = 0;
        #endregion

        // Interface implementation methods
        #region Public methods
        public void CancelAcquisition()
        {
            // For future use
            throw new RalsalioAcquisition.MethodNotImplementedException();
        }

        /// <summary>
        /// Captures a live finger on the terminal and matches it against the given template,
        /// returning the mapped status and the matching score.
        /// </summary>
        public RalsalioAcquisition.VerifyResult CaptureVerify(byte[] i_x_ReferenceTemplate)
        {
            // If no template to check is specified --> exception
            if ((i_x_ReferenceTemplate == null) ||
                (i_x_ReferenceTemplate.Length == 0))
            {
                // Thrown before the try block, so it reaches the caller as is instead of being
                // wrapped in UnknownException.
                throw new RalsalioAcquisition.NULLParameterException("Invalid template");
            }

            // Declared outside try so that the finally block can dispose it.
            Terminal terminal = null;
            try
            {
                // Create the result
                VerifyResult verify_result = new VerifyResult();

                // Create the bio manager
                IBioManager bio_manager = this.CreateBioManager(out terminal);

                // Create the record and fill it with the specified template
                Record record = new Record();
                BioData bio_data = new BioData();
                // The stored template format decides both the data type and the format tag the
                // terminal uses to read the reference bytes.
                bio_data.SetBioData(i_x_ReferenceTemplate, Converter.ToBioDataType(m_templateFormat), Converter.ToBioDataFormat(m_templateFormat));
                record.AddBioData(bio_data);

                // Register for events
                bio_manager.SetImageCallback(new ImageEvent(OnImageEventHandler));
                // These callbacks, with the image callback set just above, route terminal events
                // to the On...Handler methods below, which raise this object's public events; they
                // are set on every call because every call builds a new bio manager.
                bio_manager.SetFingerCallback(new FingerEvent(OnFingerEventHandler));
                bio_manager.SetQualityCallback(new QualityEvent(OnQualityEventHandler));
                bio_manager.SetEnrollmentCallback(new EnrollmentEvent(OnEnrollEventHandler));

                // Verify
                VerificationResult verify = bio_manager.Verify(record, MATCHING_TRESHOLD, ReturnMatchingScore.YES, m_timeout);
                // The outcome comes back as a status to map rather than an exception; only
                // exceptions from the Maci calls reach the catch blocks below.
                verify_result.Status = Converter.ToErrorCodes(verify.GetStatus());
                verify_result.MatchingScore = (int)verify.GetMatchingScore();
                // Same value in both fields; no separate authentication score is computed.
                verify_result.AuthenticationScore = verify_result.MatchingScore;
                return verify_result;
            }
            catch (Maci.CommunicationException e)
            {
                // Each Maci exception is rethrown as its RalsalioAcquisition counterpart with only
                // the message kept, not as an inner exception; anything else ends in
                // UnknownException at the last catch.
                throw new RalsalioAcquisition.CommunicationException(e.Message);
            }
            catch (Maci.LicenceException e)
            {
                throw new RalsalioAcquisition.LicenseException(e.Message);
            }
            catch (Maci.OperationTimeoutException e)
            {
                throw new RalsalioAcquisition.TimeoutException(e.Message);
            }
            catch (Maci.MaciArgumentException e)
            {
                throw new RalsalioAcquisition.InvalidParameterException(e.Message);
            }
            catch (Maci.MaciException e)
            {
                // Any remaining Maci error is reported as a verification failure; in Enroll the
                // same position maps to EnrollmentException.
                throw new RalsalioAcquisition.VerificationException(e.Message);
            }
            catch (Exception e)
            {
                throw new RalsalioAcquisition.UnknownException(e.Message);
            }
            finally
            {
                // Runs on success and on every exception path, so each call releases its own
                // terminal.
                terminal?.Dispose();
            }
        }
        
        /// <summary>
        /// Acquires one finger (FINGERS_TO_ENROLL as both counts) in the stored template format,
        /// with the enrollment type chosen from m_consolidation, and returns the first template
        /// with its format and quality when the status is OK.
        /// </summary>
        public RalsalioAcquisition.EnrollmentResult Enroll()
        {
            Terminal terminal = null;
            try
            {
                // Create the result
                EnrollmentResult enrollment_result = new EnrollmentResult();

                // Create the bio manager
                IBioManager bio_manager = this.CreateBioManager(out terminal);

                // Register for events
                bio_manager.SetImageCallback(new ImageEvent(OnImageEventHandler));
                bio_manager.SetFingerCallback(new FingerEvent(OnFingerEventHandler));
                bio_manager.SetQualityCallback(new QualityEvent(OnQualityEventHandler));
                bio_manager.SetEnrollmentCallback(new EnrollmentEvent(OnEnrollEventHandler));

                // Enroll
                AcquisitionResult acquire = bio_manager.Acquire(Converter.ToBioDataFormat(m_templateFormat), FINGERS_TO_ENROLL, FINGERS_TO_ENROLL, Converter.ToEnrollmentType(m_consolidation), m_timeout);
                // On a non-OK status the result carries only Status; Template, TemplateFormat and
                // TemplateQuality keep the values EnrollmentResult starts with.
                enrollment_result.Status = Converter.ToErrorCodes(acquire.GetStatus());
                if (RalsalioAcquisition.ErrorCodes.OK == enrollment_result.Status)
                {
                    Record acquire_record = acquire.GetRecord();
                    // An OK status with an empty record also leaves the template fields unset;
                    // only the first BioData is read even if more are present.
                    if (acquire_record.GetBioDataListSize() > 0)
                    {
                        BioData bio_data = acquire_record.GetBioData(0);
                        enrollment_result.TemplateFormat = Converter.ToTemplateFormat(bio_data.GetFormat());
                        // If the quality does not fit a byte, Convert.ToByte throws
                        // OverflowException, which the generic catch turns into UnknownException.
                        enrollment_result.TemplateQuality = Convert.ToByte(bio_data.GetQuality());
                        // The data is copied into a new array sized from its Count, so the result
                        // does not share storage with the record.
                        enrollment_result.Template = new byte[bio_data.GetData().Count];
                        bio_data.GetData().CopyTo(enrollment_result.Template);
                    }
                }

                return enrollment_result;
            }
            catch (Maci.CommunicationException e)
            {
                throw new RalsalioAcquisition.CommunicationException(e.Message);
            }
            catch (Maci.LicenceException e)
            {
                throw new RalsalioAcquisition.LicenseException(e.Message);
            }
            catch (Maci.OperationTimeoutException e)
            {
                throw new RalsalioAcquisition.TimeoutException(e.Message);
            }
            catch (Maci.MaciArgumentException e)
            {
                throw new RalsalioAcquisition.InvalidParameterException(e.Message);
            }
            catch (Maci.MaciException e)
            {
                throw new RalsalioAcquisition.EnrollmentException(e.Message);
            }
            catch (Exception e)
            {
                throw new RalsalioAcquisition.UnknownException(e.Message);
            }
            finally
            {
                terminal?.Dispose();
            }
        }

        /// <summary>
        /// The transport part is the fixed text TCP, not m_transport; with the defaults and no
        /// address set this yields TCP;IP_Address=;Port=11010;Application=PRACTICE.
        /// </summary>
        public String GetActiveDevice()
        {
            return String.Format("TCP;IP_Address={0};Port={1};Application={2}", m_address, m_port, m_application);
        }
        
        public RalsalioAcquisition.CoderAlgorithm GetCoderAlgorithm()
        {
            return m_coderAlgorithm;
        }

        /// <summary>
        /// No devices are listed; callers get null, not an empty array, here and from
        /// GetConnectedDevices.
        /// </summary>
        public String[] GetConnectedDevice()
        {
            return null;
        }

        public String[] GetConnectedDevices()
        {
            return null;
        }

        public Boolean GetConsolidation()
        {
            return m_consolidation;
        }

        public IntPtr GetDisplayHandle()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Converted back from the shared m_securityLevel, so it also reflects SetSecurityLevel
        /// calls.
        /// </summary>
        public RalsalioAcquisition.EnrollmentSecurityLevel GetEnrollmentSecurityLevel()
        {
            return Converter.ToEnrollmentSecurityLevel(m_securityLevel);
        }

        public RalsalioAcquisition.SecurityLevel GetSecurityLevel()
        {
            return m_securityLevel;
        }
        
        public Boolean GetJuvenileMode()
        {
            return m_juvenileMode;
        }

        public Int32 GetQualityThreshold()
        {
            // Obsolete method
            return GetLiveQualityThreshold();
        }

        public Int32 GetLiveQualityThreshold()
        {
            return (Int32)m_qualityTreshold;
        }
      
        public Int32 GetSecurityLevelCompatibility()
        {
            return m_advanced_security_level_compatibility;
        }

        public RalsalioAcquisition.TemplateFormat GetTemplateFormat()
        {
            return m_templateFormat;
        }

        public UInt16 GetTimeout()
        {
            return m_timeout;
        }

        /// <summary>
        /// Adds to the event's invocation list; registering the same handler twice makes it run
        /// twice, and the matching Unregister method removes one instance.
        /// </summary>
        public void RegisterEnrollmentEvent(RalsalioAcquisition.EnrollmentEventHandler i_EnrollmentEvent)
        {
            EnrollmentEvent += i_EnrollmentEvent;
        }

        public void RegisterFingerEvent(RalsalioAcquisition.FingerEventHandler i_FingerEvent)
        {
            FingerEvent += i_FingerEvent;
        }

        public void RegisterImageEvent(RalsalioAcquisition.ImageEventHandler i_ImageEvent)
        {
            ImageEvent += i_ImageEvent;
        }

        public void RegisterQualityEvent(RalsalioAcquisition.QualityEventHandler i_QualityEvent)
        {
            QualityEvent += i_QualityEvent;
        }

        /// <summary>
        /// Parses a semicolon-separated identifier such as
        /// TCP;IP_Address=...;Port=11010;Application=PRACTICE, where the transport, address and
        /// port parts are required and the application part is optional.
        /// </summary>
        public void SetActiveDevice(String i_ActiveDeviceIdentifier)
        {
            // Wrapping in semicolons gives every part, the first and last included, a delimiter on
            // both sides, which each regex relies on; TCP;IP_Address=A;Port=11010 becomes
            // ;TCP;IP_Address=A;Port=11010;.
            String active_device_identifier = String.Format(";{0};", i_ActiveDeviceIdentifier);

            if (String.IsNullOrEmpty(i_ActiveDeviceIdentifier))
            {
                throw new RalsalioAcquisition.NULLParameterException();
            }

            // The transport is the leftmost run of upper-case letters and underscores standing
            // alone between two semicolons, so its position among the parts does not matter.
            Match transport_match = new Regex(";([A-Z_]*);").Match(active_device_identifier);
            // The greedy .* prefix makes the last occurrence of a repeated key win, e.g.
            // ;Port=1;Port=2; yields port 2.
            Match address_match = new Regex(".*;IP_Address=([^;]*);").Match(active_device_identifier);
            Match port_match = new Regex(".*;Port=([^;]*);").Match(active_device_identifier);
            Match application_match = new Regex(".*;Application=([^;]*);").Match(active_device_identifier);

            if (!transport_match.Success || !address_match.Success || !port_match.Success)
            {
                throw new RalsalioAcquisition.InvalidParameterException();
            }

            // Check the validity of the values
            String transport = transport_match.Groups[1].Value;
            String address = address_match.Groups[1].Value;
            String port = port_match.Groups[1].Value;
           
            // Check the validity of the transport protocol
            if (!Enum.IsDefined(typeof(TransportProtocol), transport))
            {
                throw new RalsalioAcquisition.InvalidParameterException("Invalid transport protocol");
            }

            // Enum.IsDefined above compares names case-sensitively, so only an exact member name
            // reaches this Parse call despite its ignoreCase argument.
            m_transport = (TransportProtocol)Enum.Parse(typeof(TransportProtocol), transport, true);

            // Without an Application part the previously stored protocol, initially PRACTICE, is
            // kept.
            if (application_match.Success)
            {
                String application = application_match.Groups[1].Value;

                // Check the validity of the application protocol
                if (!Enum.IsDefined(typeof(ApplicationProtocol), application))
                {
                    throw new RalsalioAcquisition.InvalidParameterException("Invalid transport protocol");
                }

                // Set internal application
                m_application = (ApplicationProtocol)Enum.Parse(typeof(ApplicationProtocol), application, true);
            }

            // Check the validity of the address
            IPAddress ipaddress;
            // IPAddress.TryParse accepts numeric IPv4 and IPv6 literals, not host names;
            // m_transport, and possibly m_application, are already assigned here, so a rejected
            // address or port leaves them changed while m_address and m_port keep their old
            // values.
            if (!IPAddress.TryParse(address, out ipaddress))
            {
                throw new RalsalioAcquisition.InvalidParameterException("Invalid terminal ip address");
            }
            
            // Check the validity of the port
            UInt16 tcp_port;
            // Accepts 0 to 65535; a value such as 70000, or one that is not a number, is rejected.
            if (!UInt16.TryParse(port, out tcp_port))
            {
                throw new RalsalioAcquisition.InvalidParameterException("Invalid terminal tcp port");
            }

            // Set internal address and port
            m_address = address;
            m_port = tcp_port;
        }

        /// <summary>
        /// OBBEMEX is the only coder accepted.
        /// </summary>
        public void SetCoderAlgorithm(RalsalioAcquisition.CoderAlgorithm i_CoderAlgorithm)
        {
            if (i_CoderAlgorithm != RalsalioAcquisition.CoderAlgorithm.OBBEMEX)
            {
                throw new RalsalioAcquisition.InvalidParameterException();
            }
            m_coderAlgorithm = i_CoderAlgorithm;
        }

        public void SetConsolidation(Boolean i_Consolidation)
        {
            m_consolidation = i_Consolidation;
        }

        public void SetDisplayHandle(IntPtr i_Handle)
        {
        }

        public void SetEnrollmentSecurityLevel(RalsalioAcquisition.EnrollmentSecurityLevel i_EnrollmentSecurityLevel)
        {
            m_securityLevel = Converter.ToSecurityLevel(i_EnrollmentSecurityLevel);
        }

        public void SetSecurityLevel(RalsalioAcquisition.SecurityLevel i_SecurityLevel)
        {
            m_securityLevel = i_SecurityLevel;
        }

        public void SetJuvenileMode(Boolean i_JuvenileMode)
        {
            m_juvenileMode = i_JuvenileMode;
        }

        public void SetLiveQualityThreshold(Int32 i_QualityThreshold)
        {
            // Accepts 0 to 100: 101 fails the first test without parsing, -1 fails because
            // UInt32.TryParse rejects the text -1, and 60 is written straight into
            // m_qualityTreshold through the out argument.
            if ((i_QualityThreshold > 100) || (!UInt32.TryParse(i_QualityThreshold.ToString(), out m_qualityTreshold)))
            {
                throw new RalsalioAcquisition.InvalidParameterException();
            }
        }

        public void SetSecurityLevelCompatibility(Int32 i_SecurityLevelCompatibility)
        {
            m_advanced_security_level_compatibility = i_SecurityLevelCompatibility;
        }

        public void SetTemplateFormat(RalsalioAcquisition.TemplateFormat i_TemplateFormat)
        {
            // NONE is rejected, so m_templateFormat holds a concrete format for the Converter
            // calls in CaptureVerify and Enroll.
            if (i_TemplateFormat == RalsalioAcquisition.TemplateFormat.NONE)
            {
                throw new RalsalioAcquisition.InvalidParameterException();
            }
            m_templateFormat = i_TemplateFormat;
        }

        public void SetTimeout(UInt16 i_Timeout)
        {
            // Any value is accepted, including 0; it applies from the next CaptureVerify or
            // Enroll.
            m_timeout = i_Timeout;
        }

        public void UnregisterEnrollmentEvent(RalsalioAcquisition.EnrollmentEventHandler i_EnrollmentEvent)
        {
            EnrollmentEvent -= i_EnrollmentEvent;
        }

        public void UnregisterFingerEvent(RalsalioAcquisition.FingerEventHandler i_FingerEvent)
        {
            FingerEvent -= i_FingerEvent;
        }

        public void UnregisterImageEvent(RalsalioAcquisition.ImageEventHandler i_ImageEvent)
        {
            ImageEvent -= i_ImageEvent;
        }

        public void UnregisterQualityEvent(RalsalioAcquisition.QualityEventHandler i_QualityEvent)
        {
            QualityEvent -= i_QualityEvent;
        }
        #endregion

        #region Public events

        public virtual event RalsalioAcquisition.FingerEventHandler FingerEvent = null;

        public virtual event RalsalioAcquisition.EnrollmentEventHandler EnrollmentEvent = null;

        public virtual event RalsalioAcquisition.QualityEventHandler QualityEvent = null;

        public virtual event RalsalioAcquisition.ImageEventHandler ImageEvent = null;

        #endregion

        #region Internal callbacks
        /// <summary>
        /// Images that fail the check are dropped with no event; since both resolutions are then
        /// equal, the single resolution passed on is the horizontal one.
        /// </summary>
        public void OnImageEventHandler(Byte[] vecbuffer, int width, int horizontal_resolution, int height, int vertical_resolution, ImageCompressionAlgorithm compression_algorithm, int bits_per_pixel)
        {
            // On verifie ces trois parametres (>= SA250) :
            //  - resolution x et y egales
            //  - compression a 0
            //  - profondeur a 8 bits par pixel

            if ((horizontal_resolution == vertical_resolution) &&
               (compression_algorithm == ImageCompressionAlgorithm.NO_COMPRESSION) &&
               (bits_per_pixel == GRAYSCALE_DEPTH_IN_BITS_PER_PIXEL))
            {
                ImageEvent?.Invoke(vecbuffer, width, height, horizontal_resolution);
            }                 
          }

        /// <summary>
        /// Converter maps the Maci status to the RalsalioAcquisition status, which is then sent as
        /// a 16-bit integer.
        /// </summary>
        public void OnFingerEventHandler(FingerEventStatus status)
        {
            // An event with no registered handler is not raised. The same applies to the other
            // callbacks and Fire methods.
            FingerEvent?.Invoke(Convert.ToInt16(Converter.ToRalsalioAcquisitionFingerEventStatus(status)));
        }

        /// <summary>
        /// Clamps the score into a byte: 300 is reported as 255, 80 as 80, and a negative value
        /// such as -3 raises no event.
        /// </summary>
        public void OnQualityEventHandler(Int32 value)
        {
            if (Byte.MaxValue < value)
                QualityEvent?.Invoke(Byte.MaxValue);
            else if (0 <= value)
                QualityEvent?.Invoke((Byte)value);
        }

        /// <summary>
        /// Only the capture index is forwarded; the finger index is discarded because the public
        /// handler takes one argument.
        /// </summary>
        public void OnEnrollEventHandler(Int32 finger_index, Int32 capture_index)
        {
            EnrollmentEvent?.Invoke(capture_index);
        }

        // For simulation
        public void FireFingerEvent(FingerEventStatus status) 
        {
            // Same conversion as OnFingerEventHandler; each Fire method repeats its callback's
            // logic, so a change to one should be made to its twin.
            FingerEvent?.Invoke (Convert.ToInt16 (Converter.ToRalsalioAcquisitionFingerEventStatus (status)));
        }

        public void FireEnrollmentEvent(Int32 finger_index, Int32 capture_index)
        {
            EnrollmentEvent?.Invoke (capture_index);
        }

        public void FireQualityEvent(Int32 quality)
        {
            if (Byte.MaxValue < quality)
                QualityEvent?.Invoke (Byte.MaxValue);
            else if (0 <= quality)
                QualityEvent?.Invoke ((Byte)quality);
        }

        /// <summary>
        /// Applies the same resolution, compression and depth filter as OnImageEventHandler.
        /// </summary>
        public void FireImageEvent (Byte[] buffer, Int32 width, int horizontal_resolution, Int32 height, int vertical_resolution, ImageCompressionAlgorithm compression_algorithm, Int32 bits_per_pixel)
        {
            if ((horizontal_resolution == vertical_resolution) &&
   (compression_algorithm == ImageCompressionAlgorithm.NO_COMPRESSION) &&
   (bits_per_pixel == GRAYSCALE_DEPTH_IN_BITS_PER_PIXEL))
            {
                ImageEvent?.Invoke(buffer, width, height, horizontal_resolution);
            }
        }

        /// <summary>
        /// Opens a new TCP connection for each operation and returns a configured bio manager; the
        /// caller owns the terminal and must dispose it.
        /// </summary>
        private IBioManager CreateBioManager(out Terminal terminal)
        {
            if (String.IsNullOrEmpty(m_address))
            {
                // Thrown as a Maci exception so the caller's MaciArgumentException catch maps it
                // to InvalidParameterException.
                throw new Maci.MaciArgumentException("Invalid terminal connection string");
            }

            // Assigned before Connect so that, if Connect throws, the caller's finally block still
            // has the terminal to dispose.
            terminal = new Terminal();
            TcpConnectionParameters connection_parameters = new TcpConnectionParameters(m_address, m_port);
            terminal.Connect(connection_parameters, m_application);
            IBioManager bio_manager = terminal.CreateBioManager();

            // Settings are pushed when the bio manager is created, so changes made through the
            // setters take effect at the next operation, not on one already running.
            this.InitializeBioManager(ref bio_manager);
            return bio_manager;
        }

        /// <summary>
        /// Copies the stored settings onto the bio manager; bio presence detection mode 0,
        /// fingerprint quality export during enrollment and inactive latent detection are fixed
        /// values with no setter.
        /// </summary>
        private void InitializeBioManager(ref IBioManager bio_manager)
        {
            bio_manager.SetAcquisitionQualityThreshold(m_qualityTreshold);
            // Juvenile mode is what selects the biometric coder.
            bio_manager.SetBiometricCoder(Converter.ToBiometricCoder(m_juvenileMode));
            bio_manager.SetBioPresenceDetectionMode(0);
            bio_manager.SetExportFingerprintQuality(ExportFingerprintQuality.IN_ENROLLMENT);
            bio_manager.SetFingerprintLatentDetection(FingerprintLatentDetection.INACTIVE);
            // Both levels derive from the one m_securityLevel, so they cannot be set
            // independently.
            bio_manager.SetFFDSecurityLevel(Converter.ToFFDSecurityLevel(m_securityLevel));
            bio_manager.SetFVPSecurityLevel(Converter.ToFVPSecurityLevel(m_securityLevel));
            bio_manager.SetSecurityLevelCompatibility(Converter.ToSecurityLevelCompatibility(m_advanced_security_level_compatibility));
        }
        #endregion
    }
}
