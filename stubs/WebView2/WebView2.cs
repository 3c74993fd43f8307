// Stand-in for the WebView2 browser control (Microsoft.Web.WebView2.WinForms / .Core) and for
// WebView2.DevTools.Dom, with only the members the window program calls. The real control is a
// renderer that cannot run here: this one is a blank control. EnsureCoreWebView2Async completes
// and raises CoreWebView2InitializationCompleted; navigating sets Source and raises
// NavigationStarting, SourceChanged and NavigationCompleted; no page is ever loaded, so selectors
// find nothing, frames are empty and scripts return "null".
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
    }

    public class CoreWebView2CreationProperties
    {
    }

    public class CoreWebView2Deferral
    {
        public void Complete()
        {
        }
    }

    public class CoreWebView2
    {
        private readonly Microsoft.Web.WebView2.WinForms.WebView2 view;

        internal CoreWebView2(Microsoft.Web.WebView2.WinForms.WebView2 view)
        {
            this.view = view;
        }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public string Source => view.Source == null ? "about:blank" : view.Source.AbsoluteUri;

        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;

        public event EventHandler<CoreWebView2ScriptDialogOpeningEventArgs> ScriptDialogOpening;

        public void Navigate(string uri)
        {
            view.Source = new Uri(uri);
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            return Task.FromResult("null");
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }

        public Exception InitializationException { get; internal set; }
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public string Uri { get; internal set; }

        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }

    public class CoreWebView2SourceChangedEventArgs : EventArgs
    {
        public bool IsNewDocument { get; internal set; }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        public string WebMessageAsJson { get; internal set; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        public bool Handled { get; set; }

        public CoreWebView2 NewWindow { get; set; }

        public CoreWebView2Deferral GetDeferral()
        {
            return new CoreWebView2Deferral();
        }
    }

    public class CoreWebView2ScriptDialogOpeningEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control, ISupportInitialize
    {
        private Uri source;

        public bool AllowExternalDrop { get; set; }

        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public Color DefaultBackgroundColor { get; set; } = Color.White;

        public double ZoomFactor { get; set; } = 1D;

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public event EventHandler<CoreWebView2SourceChangedEventArgs> SourceChanged;

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// Setting the address navigates: the events follow on the caller's message loop, as a
        /// browser raises them after the call returns.
        /// </summary>
        public Uri Source
        {
            get { return source; }
            set { Navigate(value); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(this);
                source = new Uri("about:blank");
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs { IsSuccess = true });
            }
            return Task.CompletedTask;
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            return Task.FromResult("null");
        }

        public void Reload()
        {
            if (source != null)
            {
                Navigate(source);
            }
        }

        private async void Navigate(Uri uri)
        {
            await EnsureCoreWebView2Async();
            var starting = new CoreWebView2NavigationStartingEventArgs { Uri = uri.AbsoluteUri };
            await Task.Yield();
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel)
            {
                return;
            }
            source = uri;
            SourceChanged?.Invoke(this, new CoreWebView2SourceChangedEventArgs { IsNewDocument = true });
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = true });
        }
    }
}
