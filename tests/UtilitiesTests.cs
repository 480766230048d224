/*
 * Checks four utilities: ListDic's ordered dictionary behaviour, the Convert and Provider
 * singletons, ArrayOper.GetWordList's prefix search, and StrBuilder's indenting. Dump renders a
 * ListDic as key=value pairs. It also checks the index-based getters against key lookup on each
 * call, so every ListDic assertion confirms that the indexes stay in step with the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.DEncrypt;
using Common.Singleton;
using Common.StrHelp;
using Common.Utilities;
using Xunit;

namespace Common.Tests
{
    public class UtilitiesTests
    {
        private static string Dump(ListDic<string, int> d)
        {
            string s = string.Join(",", d.Select(p => p.Key + "=" + p.Value));
            // The index-based getters and the key lookup must tell the same story.
            for (int i = 0; i < d.Count; i++)
            {
                Assert.Equal(d[d.IndexOfKey(i)], d.IndexOfValue(i));
                Assert.Equal(d.IndexOfKey(i), d.IndexOfKeyValue(i).Key);
            }
            return s;
        }

        [Fact]
        public void ListDicKeepsInsertionOrderThroughEveryChange()
        {
            var d = new ListDic<string, int>();
            d.Add("b", 1);
            d.Add("a", 2);
            d.Add("c", 3);
            // Add(key, value) with an existing key is silently ignored and keeps a=2. Adding a
            // KeyValuePair with an existing key throws ArgumentException instead.
            d.Add("a", 99);
            Assert.Equal("b=1,a=2,c=3", Dump(d));

            Assert.Throws<ArgumentException>(() => d.Add(new KeyValuePair<string, int>("c", 5)));
            d.Add(new KeyValuePair<string, int>("d", 4));
            Assert.Equal("b=1,a=2,c=3,d=4", Dump(d));

            // The indexer replaces an existing value in its current position and appends a new key
            // at the end.
            d["a"] = 20;
            d["e"] = 5;
            Assert.Equal("b=1,a=20,c=3,d=4,e=5", Dump(d));

            Assert.True(d.Remove("a"));
            Assert.False(d.Remove("zz"));
            // Removal by KeyValuePair matches on the key alone: d goes although its value is 4,
            // not 0.
            Assert.True(d.Remove(new KeyValuePair<string, int>("d", 0)));
            Assert.Equal("b=1,c=3,e=5", Dump(d));
            Assert.Equal(new[] { "b", "c", "e" }, d.Keys);
            Assert.Equal(new[] { 1, 3, 5 }, d.Values);
            d.Clear();
            Assert.Equal("", Dump(d));
        }

        [Fact]
        public void SingletonsGiveOneInstancePerClassNameAndPerType()
        {
            WebDomain.Run(() =>
            {
                // CreateInstance returns one cached instance per class name and target type. The
                // same name and type give the same object, while the same class requested as
                // IEncrypt is a separate instance.
                IEncryptRe re = Convert<IEncryptRe>.CreateInstance("Common.DEncrypt.EncryptRe, Common");
                Assert.Same(re, Convert<IEncryptRe>.CreateInstance("Common.DEncrypt.EncryptRe, Common"));
                IEncrypt a = Convert<IEncrypt>.CreateInstance("Common.DEncrypt.EncryptRe, Common");
                IEncrypt b = Convert<IEncrypt>.CreateInstance("Common.DEncrypt.EncryptUnRe, Common");
                Assert.NotSame(re, a);
                Assert.IsType<EncryptUnRe>(b);
                // EncryptUnRe cannot be cast to IEncryptRe, so the call throws
                // InvalidCastException. The second attempt shows that the first failure left
                // nothing cached that would be returned instead.
                for (int i = 0; i < 2; i++)
                {
                    Assert.Throws<InvalidCastException>(() => Convert<IEncryptRe>.CreateInstance("Common.DEncrypt.EncryptUnRe, Common"));
                }
            });
            Assert.Same(Provider<StringBuilder>.Instance, Provider<StringBuilder>.Instance);
            Assert.NotNull(Provider<StringBuilder>.Instance);
            // Provider<T>.Instance returns the same object on every read. For int it is 0.
            Assert.Equal(0, Provider<int>.Instance);
        }

        [Fact]
        public void GetWordListReturnsCaseInsensitivePrefixMatchesUpToCount()
        {
            var oper = new ArrayOper();
            string[] words = { "banana", "Apple", "apricot", "APPLET", "cherry", "application" };
            // Matching ignores case, and results keep the words' original order and spelling.
            // count caps how many words come back, and a null word list gives null.
            Assert.Equal(new[] { "Apple", "APPLET", "application" }, oper.GetWordList("app", 10, words));
            Assert.Equal(new[] { "Apple", "APPLET" }, oper.GetWordList("APP", 2, words));
            // A prefix equal to a whole word also matches that word.
            Assert.Equal(new[] { "apricot" }, oper.GetWordList("APRICOT", 5, words));
            Assert.Empty(oper.GetWordList("zeta", 5, words));
            Assert.Null(oper.GetWordList("a", 5, null));
        }

        [Fact]
        public void StrBuilderIndentsWithThePrefixAndEndsLines()
        {
            StringBuilder sb = new StringBuilder("{");
            // StrBuilder writes into the caller's StringBuilder, with "  " as one indent level and
            // "\n" as the line end.
            var b = new StrBuilder(ref sb, "  ", "\n");
            b.AppendLine("a");
            b.AppendLine(3, "b");
            b.Append(0, "c");
            b.Append("d");
            // Trace: AppendLine("a") adds one indent level, giving "  a\n". AppendLine(3, "b")
            // adds three levels, giving "      b\n". Append(0, "c") adds no indent, and
            // Append("d") adds one level, giving "  d" with no line end.
            Assert.Equal("{  a\n      b\nc  d", sb.ToString());
        }
    }
}
