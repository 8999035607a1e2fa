using System.Windows.Controls;

namespace Common.UI.Controls.Trial
{
    /// <summary>
    /// The text box of the CN sign-in form's fields (email, activation code).
    /// </summary>
    public class WatermarkedMaskedTextBox : TextBox
    {
    }
}
