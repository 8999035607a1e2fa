using System.Windows.Controls;
using System.Windows.Input;
using Luminar.DAM.AiAssistant.ViewModels;

namespace Luminar5.UI.Views.AiAssistant;

/// <summary>
/// The AI assistant's chat; its view model is the main content's assistant.
/// </summary>
public partial class AiAssistantView : UserControl
{
    public AiAssistantView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The shortcuts are held while the question box has the keyboard.
    /// </summary>
    private void OnPromptFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
    {
        (DataContext as AiAssistantViewModel)?.FocusChangedCommand.Execute(((TextBox)sender).IsKeyboardFocused);
    }
}
