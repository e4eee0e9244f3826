// Stand-in for the directory behind System.DirectoryServices: distinguished names and search filters
// as the directory reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.DirectoryServices
{
    /// <summary>A distinguished name; names compare without case and RDN values may carry \ escapes.</summary>
    internal class Dn
    {
        private List<string[]> _rdns;

        public string Text
        {
            get { return string.Join(",", _rdns.Select(r => r[0] + "=" + r[1])); }
        }

        public string Type
        {
            get { return _rdns[0][0]; }
        }

        /// <summary>The first RDN as written, e.g. "CN=value".</summary>
        public string Rdn
        {
            get { return _rdns[0][0] + "=" + _rdns[0][1]; }
        }

        /// <summary>The first RDN's value without escapes.</summary>
        public string Value
        {
            get { return Unescape(_rdns[0][1]); }
        }

        public string Key
        {
            get { return KeyOf(_rdns); }
        }

        public string ParentKey
        {
            get { return KeyOf(_rdns.Skip(1)); }
        }

        public Dn Parent
        {
            get { return new Dn { _rdns = _rdns.Skip(1).ToList() }; }
        }

        public Dn Under(Dn parent)
        {
            return new Dn { _rdns = _rdns.Take(1).Concat(parent._rdns).ToList() };
        }

        private static string KeyOf(IEnumerable<string[]> rdns)
        {
            return string.Join("\u0001", rdns.Select(r => (r[0] + "=" + Unescape(r[1])).ToLowerInvariant()));
        }

        public static Dn Parse(string text)
        {
            List<string[]> rdns = new List<string[]>();
            foreach (string part in Split(text, ','))
            {
                List<string> pair = Split(part, '=');
                if (pair.Count != 2 || !Regex.IsMatch(pair[0].Trim(), "^[A-Za-z][A-Za-z0-9-]*$") || pair[1].Trim().Length == 0
                    || Regex.IsMatch(pair[1], @"(^|[^\\])(\\\\)*[+""<>;]"))
                    throw Invalid();
                rdns.Add(new[] { pair[0].Trim(), pair[1].Trim() });
            }
            return new Dn { _rdns = rdns };
        }

        /// <summary>Splits at the separators that no backslash escapes.</summary>
        private static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\')
                {
                    if (i + 1 == text.Length)
                        throw Invalid();
                    part.Append(text[i]).Append(text[++i]);
                }
                else if (text[i] == separator)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else
                    part.Append(text[i]);
            }
            parts.Add(part.ToString());
            return parts;
        }

        private static COMException Invalid()
        {
            return new COMException("An invalid dn syntax has been specified.", Store.InvalidDn);
        }

        /// <summary>
        /// Each \xx pair becomes one char here. In DN and filter escapes, hex pairs stand for UTF-8
        /// bytes, so a character written as two or more escaped bytes comes out as that many
        /// separate chars instead of one.
        /// </summary>
        public static string Unescape(string value)
        {
            return Regex.Replace(value, @"\\([0-9A-Fa-f]{2}|.)", m => m.Groups[1].Value.Length == 2
                ? ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString() : m.Groups[1].Value);
        }
    }

    /// <summary>An LDAP search filter, with the leniencies of the filters the snap-in writes.</summary>
    internal class Filter
    {
        private readonly string _text;
        private int _at;

        private Filter(string text)
        {
            _text = text;
        }

        public static Func<Dictionary<string, List<object>>, bool> Parse(string text)
        {
            text = (text ?? "").Trim();
            if (!text.StartsWith("("))
                text = "(" + text + ")";
            Filter filter = new Filter(text);
            Func<Dictionary<string, List<object>>, bool> match = filter.Item();
            filter.Blank();
            if (filter._at != text.Length)
                throw filter.Invalid();
            return match;
        }

        private void Blank()
        {
            while (_at < _text.Length && _text[_at] == ' ')
                _at++;
        }

        private void Expect(char c)
        {
            Blank();
            if (_at >= _text.Length || _text[_at] != c)
                throw Invalid();
            _at++;
        }

        private ArgumentException Invalid()
        {
            return new ArgumentException("The (" + _text + ") search filter is invalid.");
        }

        private Func<Dictionary<string, List<object>>, bool> Item()
        {
            Expect('(');
            Blank();
            if (_at >= _text.Length)
                throw Invalid();
            char kind = _text[_at];
            if (kind == '&' || kind == '|' || kind == '!')
            {
                _at++;
                List<Func<Dictionary<string, List<object>>, bool>> items = new List<Func<Dictionary<string, List<object>>, bool>>();
                for (Blank(); _at < _text.Length && _text[_at] == '('; Blank())
                    items.Add(Item());
                Expect(')');
                if (kind == '!' && items.Count != 1)
                    throw Invalid();
                if (kind == '&')
                    return e => items.All(i => i(e));
                if (kind == '|')
                    return e => items.Any(i => i(e));
                return e => !items[0](e);
            }
            int close = _text.IndexOf(')', _at);
            if (close < 0)
                throw Invalid();
            string item = _text.Substring(_at, close - _at);
            _at = close + 1;
            return Simple(item);
        }

        private Func<Dictionary<string, List<object>>, bool> Simple(string item)
        {
            // Greater-or-equal, less-or-equal and approximate items are not read as such. The
            // attribute name keeps its trailing >, < or ~ and so matches no stored value, where
            // LDAP would compare the values.
            int equals = item.IndexOf('=');
            if (equals <= 0)
                throw Invalid();
            string attribute = item.Substring(0, equals).Trim(), value = item.Substring(equals + 1);
            Func<Dictionary<string, List<object>>, IEnumerable<string>> values = e =>
            {
                List<object> found;
                return e.TryGetValue(attribute.Split(':')[0], out found) ? found.Select(v => v.ToString()) : Enumerable.Empty<string>();
            };
            if (attribute.EndsWith(":"))
            {
                // The bitwise-AND matching rule: every bit of the number is set.
                int bits;
                // Only the bitwise-AND rule is taken. Active Directory also accepts the bitwise-OR
                // rule 1.2.840.113556.1.4.804, which this stub throws on as an invalid filter.
                if (attribute.Split(':')[1] != "1.2.840.113556.1.4.803" || !int.TryParse(Dn.Unescape(value), out bits))
                    throw Invalid();
                return e => values(e).Any(v => { int n; return int.TryParse(v, out n) && (n & bits) == bits; });
            }
            if (value == "*")
                return e => values(e).Any();
            if (value.Contains("*"))
            {
                Regex pattern = new Regex("^" + string.Join(".*", value.Split('*').Select(p => Regex.Escape(Dn.Unescape(p)))) + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return e => values(e).Any(v => pattern.IsMatch(v));
            }
            string wanted = Dn.Unescape(value);
            return e => values(e).Any(v => string.Equals(v, wanted, StringComparison.OrdinalIgnoreCase));
        }
    }
}
