/*
 * Kinds of input control: text box, dropdown, radio, IP address and combo box.
 */
namespace dradavo.Desktop.FingerScanner.ErrorProvide
{
    public enum ControlType
    {
        TextBox,
        Dropdown,
        Radio,
        IpAddress,
        ComboBox
         
    }
}
