/*
 * Attaches an error message to a TextBox or ComboBox through an ErrorProvider; a control not
 * matching controlType throws InvalidCastException, and other types set nothing.
 */
using System.Windows.Forms;

namespace dradavo.Desktop.FingerScanner.ErrorProvide {
    public class ErrorControl {
        public void DisplayError(string errorText, Control control, ControlType controlType, ErrorProvider error) {
            switch (controlType) {
                case ControlType.TextBox:
                    var t = (TextBox)control;
                    error.SetError(t, errorText);
                    break;
                case ControlType.ComboBox:
                    var c = (ComboBox)control;
                    error.SetError(c, errorText);
                    break;
            }
        }
    }
}
