// Stand-in for the third-party ArabicSupport library: ArabicFixer.Fix prepares right-to-left text
// for a renderer that draws left to right. Arabic letters get their contextual presentation forms
// (isolated, final, initial, medial, and the lam-alef ligatures), then the text is reversed while
// runs of left-to-right characters (Latin letters, digits) keep their order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Letter -> first presentation form and number of forms (isolated, final, initial, medial).
        private static readonly Dictionary<char, KeyValuePair<char, int>> Forms = BuildForms();

        private static Dictionary<char, KeyValuePair<char, int>> BuildForms()
        {
            var forms = new Dictionary<char, KeyValuePair<char, int>>();
            // U+0621 (hamza) to U+063A (ghain), forms from U+FE80 in the same order.
            int[] counts1 = { 1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4 };
            // U+0641 (feh) to U+064A (yeh), forms from U+FED1.
            int[] counts2 = { 4, 4, 4, 4, 4, 4, 4, 2, 2, 4 };
            Add(forms, '\u0621', '\uFE80', counts1);
            Add(forms, '\u0641', '\uFED1', counts2);
            // Persian and Urdu letters (presentation forms A).
            forms['\u067E'] = new KeyValuePair<char, int>('\uFB56', 4);
            forms['\u0686'] = new KeyValuePair<char, int>('\uFB7A', 4);
            forms['\u0698'] = new KeyValuePair<char, int>('\uFB8A', 2);
            forms['\u06A9'] = new KeyValuePair<char, int>('\uFB8E', 4);
            forms['\u06AF'] = new KeyValuePair<char, int>('\uFB92', 4);
            forms['\u06CC'] = new KeyValuePair<char, int>('\uFBFC', 4);
            return forms;
        }

        private static void Add(Dictionary<char, KeyValuePair<char, int>> forms, char letter, char form, int[] counts)
        {
            foreach (var count in counts)
            {
                forms[letter++] = new KeyValuePair<char, int>(form, count);
                form = (char)(form + count);
            }
        }

        // Alef variant after lam -> isolated ligature (the final form follows it).
        private static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' }
        };

        private const char Lam = '\u0644';
        private const char Tatweel = '\u0640';

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            var text = new StringBuilder();
            foreach (var c in str)
            {
                if (!showTashkeel && IsTashkeel(c)) continue;
                text.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            }

            return Reverse(Shape(text.ToString()));
        }

        private static bool IsTashkeel(char c)
        {
            return c >= '\u064B' && c <= '\u0652';
        }

        private static bool JoinsForward(char c)
        {
            KeyValuePair<char, int> form;
            return c == Tatweel || (Forms.TryGetValue(c, out form) && form.Value == 4);
        }

        private static bool JoinsBackward(char c)
        {
            KeyValuePair<char, int> form;
            return c == Tatweel || (Forms.TryGetValue(c, out form) && form.Value >= 2);
        }

        private static char Neighbour(string text, int index, int step)
        {
            for (int i = index + step; i >= 0 && i < text.Length; i += step)
            {
                if (!IsTashkeel(text[i])) return text[i];
            }
            return '\0';
        }

        private static string Shape(string text)
        {
            var shaped = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                KeyValuePair<char, int> form;
                if (!Forms.TryGetValue(c, out form))
                {
                    shaped.Append(c);
                    continue;
                }

                var joinsPrevious = JoinsForward(Neighbour(text, i, -1));
                var next = Neighbour(text, i, 1);
                char ligature;
                if (c == Lam && LamAlef.TryGetValue(next, out ligature))
                {
                    shaped.Append(joinsPrevious ? (char)(ligature + 1) : ligature);
                    i = text.IndexOf(next, i + 1);
                    continue;
                }

                var joinsNext = JoinsBackward(next);
                int offset = 0;
                if (form.Value == 2 && joinsPrevious) offset = 1;
                if (form.Value == 4) offset = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
                shaped.Append((char)(form.Key + offset));
            }
            return shaped.ToString();
        }

        private static bool IsLeftToRight(char c)
        {
            return (char.IsLetterOrDigit(c) && c < '\u0590') || (c >= '\u0660' && c <= '\u0669');
        }

        private static string Reverse(string text)
        {
            var result = new StringBuilder(text.Length);
            int end = text.Length;
            while (end > 0)
            {
                int start = end - 1;
                if (IsLeftToRight(text[start]))
                {
                    while (start > 0 && IsLeftToRight(text[start - 1])) start--;
                    result.Append(text, start, end - start);
                }
                else
                {
                    result.Append(text[start]);
                }
                end = start;
            }
            return result.ToString();
        }
    }
}
