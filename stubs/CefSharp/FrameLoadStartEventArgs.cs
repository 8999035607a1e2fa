// Plain stand-in for CefSharp (an embedded browser, a renderer that is not rebuilt): the arguments of
// the event a browser raises when a frame starts loading an address.
using System;

namespace CefSharp
{
    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
