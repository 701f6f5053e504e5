/*
 * Holds photo-attendance settings: a mode string with a numeric on/off view, a user photo policy
 * and a face detection value, filled either from an XML node or directly through
 * SetPhotoAttendaceDefault.
 */
using System.Xml;

namespace dradavo.Desktop.FingerScanner.Configuration {
    public class PhotoAttendanceConfig {

        public int PhotoAttendanceModeInt {
            get {
                // ToLower makes the match case-insensitive: "ON" gives 1, "Off" gives 0, anything
                // else gives -1; a null mode string throws here.
                if (PhotoAttendanceModeString.ToLower().Equals("on")) return 1;
                else if (PhotoAttendanceModeString.ToLower().Equals("off")) return 0;
                else return -1;
            }
        }
        public string PhotoAttendanceModeString { get; set; }
        public string UserPhotoPolicy { get; set; }

        /// <summary>
        /// Face Detection between User and Employee Photo
        /// </summary>
        public string FaceDetectionValue { get; set; }

        internal void SetPhotoAttendace(XmlNode node) {
            // The mode comes from the element's inner text, while the other two values come from
            // its attributes.
            PhotoAttendanceModeString = node.InnerText;
            // Any attribute makes both lookups run; a missing UserPhotoPolicy or FaceDetection
            // attribute leaves its value null.
            if (node.Attributes != null && node.Attributes.Count > 0) {
                UserPhotoPolicy = node.Attributes["UserPhotoPolicy"]?.InnerText;
            }

            if (node.Attributes != null && node.Attributes.Count > 0) {
                FaceDetectionValue = node.Attributes["FaceDetection"]?.InnerText;
            }
        }

        public void SetPhotoAttendaceDefault(string mode, string photopolicy, string facedetect) {
            PhotoAttendanceModeString = mode;
            UserPhotoPolicy = photopolicy;
            FaceDetectionValue = facedetect;
        }
    }
}
