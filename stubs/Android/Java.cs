// Stand-in for the Java runtime types the Xamarin.Android bindings hand out: Java.Lang.Object
// (the base of bound objects), Java.Lang.String (a Java string as a char sequence) and Java.Net.URI.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object { }

    public sealed class String : Object, IEnumerable<char>
    {
        private readonly string _value;
        public String(string value) { _value = value ?? throw new System.ArgumentNullException(nameof(value)); }
        public override string ToString() => _value;
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Java.Net
{
    public class URI : Java.Lang.Object
    {
        private readonly System.Uri _uri;
        // Parses an absolute URI; a malformed one throws, as java.net.URI does.
        public URI(string str) { _uri = new System.Uri(str, System.UriKind.Absolute); }
        public string Scheme => _uri.Scheme;
        public string Host => _uri.Host;
        public override string ToString() => _uri.OriginalString;
    }
}
