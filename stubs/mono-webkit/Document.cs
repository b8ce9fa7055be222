// Stand-in for the browser engine that cannot run here: the document of a loaded page.
// It reads the page file, finds elements by their id attribute in the HTML text, keeps
// the HTML written into an element, and does not run script (InvokeScript only writes
// the script text to System.Diagnostics.Trace). Members the control does not use
// throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    // INode members shared by the document and its elements; nodes raise no events.
    abstract class Node : INode
    {
        INode INode.AppendChild(INode child) => throw new NotSupportedException();
        void INode.AttachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        void INode.AttachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        void INode.DetachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        void INode.DetachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        void INode.FireEvent(string eventName) => throw new NotSupportedException();
        INode INode.InsertBefore(INode newChild, INode refChild) => throw new NotSupportedException();
        INode INode.RemoveChild(INode child) => throw new NotSupportedException();
        INode INode.ReplaceChild(INode newChild, INode oldChild) => throw new NotSupportedException();
        IntPtr INode.AccessibleObject => throw new NotSupportedException();
        IAttributeCollection INode.Attributes => throw new NotSupportedException();
        INodeList INode.ChildNodes => throw new NotSupportedException();
        INode INode.FirstChild => throw new NotSupportedException();
        INode INode.LastChild => throw new NotSupportedException();
        string INode.LocalName => throw new NotSupportedException();
        INode INode.Next => throw new NotSupportedException();
        IDocument INode.Owner => throw new NotSupportedException();
        INode INode.Parent => throw new NotSupportedException();
        INode INode.Previous => throw new NotSupportedException();
        NodeType INode.Type => throw new NotSupportedException();
        string INode.Value { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        event NodeEventHandler INode.Click { add { } remove { } }
        event NodeEventHandler INode.DoubleClick { add { } remove { } }
        event NodeEventHandler INode.KeyDown { add { } remove { } }
        event NodeEventHandler INode.KeyPress { add { } remove { } }
        event NodeEventHandler INode.KeyUp { add { } remove { } }
        event NodeEventHandler INode.MouseDown { add { } remove { } }
        event NodeEventHandler INode.MouseEnter { add { } remove { } }
        event NodeEventHandler INode.MouseLeave { add { } remove { } }
        event NodeEventHandler INode.MouseMove { add { } remove { } }
        event NodeEventHandler INode.MouseOver { add { } remove { } }
        event NodeEventHandler INode.MouseUp { add { } remove { } }
        event NodeEventHandler INode.OnBlur { add { } remove { } }
        event NodeEventHandler INode.OnFocus { add { } remove { } }
    }

    sealed class Document : Node, IDocument
    {
        readonly string html;
        readonly Dictionary<string, Element> elements = new Dictionary<string, Element>();

        /// <summary>
        /// Only a file URI naming an existing file is read. Any other URL, including http, or a
        /// string that is not a URI, leaves the page empty, so every id lookup gives null; the real
        /// engine loads the page from wherever the URL points.
        /// </summary>
        public Document(string url)
        {
            Url = url;
            try
            {
                var uri = new Uri(url);
                html = uri.IsFile && File.Exists(uri.LocalPath) ? File.ReadAllText(uri.LocalPath) : "";
            }
            catch (UriFormatException)
            {
                html = "";
            }
        }

        public string Url { get; }

        // Same element object for the same id, so that written HTML is kept.
        public IElement GetElementById(string id)
        {
            if (id == null)
                return null;
            if (!elements.TryGetValue(id, out Element element))
            {
                // Lookups always search the file text as first read. Markup written into another
                // element's InnerHTML is never found, unlike a real DOM, where written markup
                // becomes part of the tree.
                string inner = FindInnerHtml(id);
                if (inner == null)
                    return null;
                elements[id] = element = new Element(inner);
            }
            return element;
        }

        // Inner HTML of the first element with this id, or null. Tags with the same name
        // nested inside it are counted so that its own end tag is found.
        string FindInnerHtml(string id)
        {
            // The id is matched in raw text, so an id inside an HTML comment or a script string
            // counts too. The inner HTML returned is the source text as written, not a
            // serialization of a parsed tree as a browser gives.
            var start = new Regex(@"<([A-Za-z][\w-]*)\b[^>]*?\sid\s*=\s*(""|')" + Regex.Escape(id) + @"\2[^>]*>");
            Match m = start.Match(html);
            if (!m.Success)
                return null;
            if (m.Value.EndsWith("/>"))
                return "";
            var tag = new Regex(@"<(/?)" + m.Groups[1].Value + @"\b[^>]*>", RegexOptions.IgnoreCase);
            int begin = m.Index + m.Length, depth = 1;
            for (Match t = tag.Match(html, begin); t.Success; t = t.NextMatch())
            {
                if (t.Groups[1].Value == "/")
                {
                    if (--depth == 0)
                        return html.Substring(begin, t.Index - begin);
                }
                else if (!t.Value.EndsWith("/>"))
                {
                    depth++;
                }
            }
            return "";
        }

        public string InvokeScript(string script)
        {
            Trace.WriteLine("InvokeScript: " + script);
            return null;
        }

        /// <summary>
        /// Handlers added here are dropped and never called, whereas the real engine raises this
        /// event when a page finishes loading.
        /// </summary>
        event EventHandler IDocument.LoadStopped { add { } remove { } }

        IAttribute IDocument.CreateAttribute(string name) => throw new NotSupportedException();
        IElement IDocument.CreateElement(string tagName) => throw new NotSupportedException();
        IElement IDocument.GetElement(int x, int y) => throw new NotSupportedException();
        IElementCollection IDocument.GetElementsByTagName(string id) => throw new NotSupportedException();
        void IDocument.Write(string text) => throw new NotSupportedException();
        IElement IDocument.Active => throw new NotSupportedException();
        string IDocument.ActiveLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Anchors => throw new NotSupportedException();
        IElementCollection IDocument.Applets => throw new NotSupportedException();
        string IDocument.BackColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Background { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElement IDocument.Body => throw new NotSupportedException();
        string IDocument.Charset { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Cookie { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IDocumentType IDocument.DocType => throw new NotSupportedException();
        IElement IDocument.DocumentElement => throw new NotSupportedException();
        string IDocument.Domain => throw new NotSupportedException();
        string IDocument.ForeColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Forms => throw new NotSupportedException();
        IElementCollection IDocument.Images => throw new NotSupportedException();
        IDOMImplementation IDocument.Implementation => throw new NotSupportedException();
        string IDocument.LinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Links => throw new NotSupportedException();
        IStylesheetList IDocument.Stylesheets => throw new NotSupportedException();
        string IDocument.Title { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.VisitedLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IWindow IDocument.Window => throw new NotSupportedException();
    }

    sealed class Element : Node, IElement
    {
        public Element(string innerHtml) { InnerHTML = innerHtml; }

        /// <summary>
        /// Setting this only stores the string; nothing is parsed or shown, whereas the real engine
        /// re-parses and renders the new markup.
        /// </summary>
        public string InnerHTML { get; set; }

        IElement IElement.AppendChild(IElement child) => throw new NotSupportedException();
        void IElement.Blur() => throw new NotSupportedException();
        void IElement.Focus() => throw new NotSupportedException();
        string IElement.GetAttribute(string name) => throw new NotSupportedException();
        IElementCollection IElement.GetElementsByTagName(string id) => throw new NotSupportedException();
        bool IElement.HasAttribute(string name) => throw new NotSupportedException();
        void IElement.ScrollIntoView(bool alignWithTop) => throw new NotSupportedException();
        void IElement.SetAttribute(string name, string value) => throw new NotSupportedException();
        IElementCollection IElement.All => throw new NotSupportedException();
        IElementCollection IElement.Children => throw new NotSupportedException();
        int IElement.ClientHeight => throw new NotSupportedException();
        int IElement.ClientWidth => throw new NotSupportedException();
        Stream IElement.ContentStream => throw new NotSupportedException();
        bool IElement.Disabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IElement.InnerText { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.OffsetHeight => throw new NotSupportedException();
        int IElement.OffsetLeft => throw new NotSupportedException();
        IElement IElement.OffsetParent => throw new NotSupportedException();
        int IElement.OffsetTop => throw new NotSupportedException();
        int IElement.OffsetWidth => throw new NotSupportedException();
        string IElement.OuterHTML { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IElement.OuterText { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.ScrollHeight => throw new NotSupportedException();
        int IElement.ScrollLeft { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.ScrollTop { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.ScrollWidth => throw new NotSupportedException();
        string IElement.Style { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.TabIndex { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IElement.TagName => throw new NotSupportedException();
    }
}
