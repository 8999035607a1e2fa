/*
 * Holds the settings for one custom message box in plain settable properties. The constructors
 * fill only the caption, the text and the button set. The button labels, the info line, the link,
 * the checkbox and the actions are assigned afterwards through the property setters.
 */
using System;
using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.DataModels.Dialogs
{
    /// <summary>
    /// What a custom message box shows: its texts, its buttons and what each button runs. A text
    /// left empty keeps the box's own default.
    /// </summary>
    public class MessageBoxInfo
    {
        /// <summary>
        /// Sets the button set to OK alone, so a caption and a text are enough for a simple notice.
        /// </summary>
        public MessageBoxInfo(string caption, string text)
            : this(caption, text, CustomMessageBoxButton.OK)
        {
        }

        public MessageBoxInfo(string caption, string text, CustomMessageBoxButton buttons)
        {
            Caption = caption;
            Text = text;
            Buttons = buttons;
        }

        public string Caption { get; set; }

        public string Text { get; set; }

        public string Info { get; set; }

        public string Link { get; set; }

        public string LinkText { get; set; }

        public CustomMessageBoxButton Buttons { get; set; }

        public string OkButtonText { get; set; }

        public string YesButtonText { get; set; }

        public string NoButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public bool ShowCheckbox { get; set; }

        public string CheckboxText { get; set; }

        public Action OkCommand { get; set; }

        public Action YesCommand { get; set; }

        public Action CancelCommand { get; set; }

        public Action LinkCommand { get; set; }
    }
}
