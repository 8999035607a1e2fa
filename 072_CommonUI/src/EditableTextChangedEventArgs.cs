using System;

namespace Common.UI
{
    /// <summary>
    /// The end of an inline text edit: the text before and after it and how it ended.
    /// </summary>
    public class EditableTextChangedEventArgs : EventArgs
    {
        public string PreviewsText { get; set; }

        public string NewText { get; set; }

        public TextChangeReason Reason { get; set; }
    }
}
