/*
 * Turns an exception and its inner-exception chain into a nested XML tree. An element named after
 * the exception type holds Message, optional StackTrace frames, Data entries and a child element
 * for the inner exception.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Pritarix.Standard.Models.Diagnostics {
    public class ExceptionXElement : XElement {
        public ExceptionXElement(Exception exception) : this(exception, false) { }

        /// <summary>
        /// The immediately invoked lambda builds the tree, and the base XElement copy constructor
        /// takes it as this element's name and content.
        /// </summary>
        public ExceptionXElement(Exception exception, bool omitStackTrace) : base(new Func<XElement>(() => {
            if (exception == null) throw new ArgumentNullException("exception");
            // A generic exception type is named after its first type argument. Other types use the
            // full type name with backticks removed, encoded as a valid XML name.
            var ex = exception.GetType().IsGenericType
                ? new XElement(exception.GetType().GetGenericArguments()[0].Name)
                : new XElement(XmlConvert.EncodeLocalName(exception.GetType().ToString().Replace("`", string.Empty)));
            if (exception.Message != null)
                ex.Add(new XElement("Message", exception.Message));
            // Substring(6) drops the leading "   at " of each stack frame line.
            if (!omitStackTrace && exception.StackTrace != null)
                ex.Add(new XElement("StackTrace", exception.StackTrace.Split('\n')
                    .Select(frame => new { frame, prettierFrame = frame.Substring(6).Trim() })
                    .Select(a => new XElement("Frame", a.prettierFrame))));
            // Data keys become element names, so they are XML-encoded, and null values are written
            // as the text null.
            if (exception.Data.Count > 0)
                ex.Add(new XElement("Data", exception.Data.Cast<DictionaryEntry>()
                    .Select(entry => new { entry, key = XmlConvert.EncodeLocalName(entry.Key.ToString()) })
                    .Select(a => new { a, value = a.entry.Value == null ? "null" : a.entry.Value.ToString() })
                    .Select(a => new XElement(a.a.key, a.value))));
            if (exception.InnerException != null)
                ex.Add(new ExceptionXElement(exception.InnerException, omitStackTrace));
            return ex;
        })()) { }
    }
}
