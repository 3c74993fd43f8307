// Stand-in for WebView2.DevTools.Dom (not served by any registry), with only the members the
// window program calls. It drives the page of the WebView2 stand-in, which never loads one: the
// context has no frames, selectors find nothing (null, or an empty array), and expressions
// evaluate to JSON null.
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace WebView2.DevTools.Dom
{
    public static class CoreWebView2Extensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 coreWebView2)
        {
            // Returns a new, empty context without using coreWebView2, where the library attaches
            // to the browser's DevTools protocol.
            return Task.FromResult(new WebView2DevToolsContext());
        }
    }

    /// <summary>
    /// What a document offers: an empty page has no element and every expression is null.
    /// </summary>
    public abstract class Document
    {
        private static readonly JsonElement JsonNull = JsonDocument.Parse("null").RootElement;

        public Task<HtmlElement> QuerySelectorAsync(string selector)
        {
            return QuerySelectorAsync<HtmlElement>(selector);
        }

        public Task<T> QuerySelectorAsync<T>(string selector) where T : Element
        {
            return Task.FromResult<T>(null);
        }

        public Task<HtmlElement[]> QuerySelectorAllAsync(string selector)
        {
            return Task.FromResult(new HtmlElement[0]);
        }

        public Task<HtmlElement> WaitForSelectorAsync(string selector)
        {
            // Returns at once with the null from QuerySelectorAsync, where the library waits for
            // an element to match the selector.
            return QuerySelectorAsync(selector);
        }

        public Task<JsonElement> EvaluateExpressionAsync(string script)
        {
            return Task.FromResult(JsonNull.Clone());
        }

        public Task<T> EvaluateExpressionAsync<T>(string script)
        {
            return Task.FromResult(default(T));
        }
    }

    public class WebView2DevToolsContext : Document
    {
        public Frame[] Frames { get; } = new Frame[0];

        public Keyboard Keyboard { get; } = new Keyboard();

        public Task DisposeAsync()
        {
            return Task.CompletedTask;
        }
    }

    public class Frame : Document
    {
        public string Name { get; internal set; }

        public string Url { get; internal set; }
    }

    public class Keyboard
    {
        /// <summary>
        /// Keyboard calls complete without sending any key, where the library types into the
        /// focused element.
        /// </summary>
        public Task TypeAsync(string text)
        {
            return Task.CompletedTask;
        }

        public Task PressAsync(string key)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// An element of a page. The stand-in's pages hold none, so no instance is ever handed out.
    /// </summary>
    public class Element
    {
        internal Element()
        {
        }

        public Task<string> GetInnerHtmlAsync() { return Task.FromResult(""); }

        public Task<string> GetOuterHtmlAsync() { return Task.FromResult(""); }

        public Task<string> GetInnerTextAsync() { return Task.FromResult(""); }

        public Task<string> GetAttributeAsync(string name) { return Task.FromResult<string>(null); }

        public Task SetAttributeAsync(string name, string value) { return Task.CompletedTask; }

        public Task<Element[]> QuerySelectorAllAsync(string selector) { return Task.FromResult(new Element[0]); }

        public Task<HtmlCollection<Element>> GetChildrenAsync() { return Task.FromResult(new HtmlCollection<Element>()); }

        public Task ClickAsync(Input.ClickOptions options = null) { return Task.CompletedTask; }

        public Task FocusAsync() { return Task.CompletedTask; }

        public Task TypeAsync(string text) { return Task.CompletedTask; }

        public Task PressAsync(string key) { return Task.CompletedTask; }
    }

    public class HtmlElement : Element
    {
        internal HtmlElement()
        {
        }

        public Task InvokeClickAsync() { return Task.CompletedTask; }

        public Task InvokeMemberAsync(string memberName) { return Task.CompletedTask; }

        public Task SetInnerTextAsync(string text) { return Task.CompletedTask; }
    }

    public class HtmlSelectElement : HtmlElement
    {
        internal HtmlSelectElement()
        {
        }

        public Task<string[]> SelectAsync(string[] values) { return Task.FromResult(new string[0]); }
    }

    public class HtmlInputElement : HtmlElement
    {
        internal HtmlInputElement()
        {
        }
    }

    public class HtmlCollection<T> where T : Element
    {
        internal HtmlCollection()
        {
        }

        public Task<int> GetLengthAsync() { return Task.FromResult(0); }

        public Task<T> ItemAsync(int index) { return Task.FromResult<T>(null); }
    }
}

namespace WebView2.DevTools.Dom.Input
{
    public class ClickOptions
    {
    }
}
