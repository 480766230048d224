/*
 * Checks the encryption factories. The reversible encoder must turn any text into a token free of
 * =, ?, /, &, \ and + and decode it back, and the one-way encoder must give the fixed uppercase
 * hex digest for abc. Providers looked up by name must be created once and then shared, even when
 * many threads ask at the same moment. Each test runs inside WebDomain.Run, and the concurrency
 * test starts a fresh application host so that its threads are the first to ask.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Hosting;
using Common.DEncrypt;
using Xunit;

namespace Common.Tests
{
    public class EncryptTests
    {
        [Fact]
        public void ReversibleTokenIsUrlSafeAndRoundTrips()
        {
            WebDomain.Run(() =>
            {
                IEncryptRe encoder = Factory.GetInstanceRe();
                Assert.Same(encoder, Factory.GetInstanceRe("EncryptRe"));
                string ciphers = "";
                // "e" ciphers to "SnOpQtuGe3K5ZmvrGzU+/w==", "h" to "/Qtd...": every substituted character occurs.
                foreach (string text in new[] { "e", "h", "AB12", "?", "中文 & more/\\+=", "", "a longer text that spans several cipher blocks 0123456789" })
                {
                    // The raw SymmetrySecret ciphers are collected only to prove, after the loop,
                    // that they do contain +, / and =. This shows the token check on the next
                    // lines is not passing trivially.
                    ciphers += new SymmetrySecret(text).Encrypt();
                    string token = encoder.EncryptString(text);
                    Assert.Equal(-1, token.IndexOfAny("=?/&\\+".ToCharArray()));
                    Assert.Equal(text, encoder.DecryptString(token));
                }
                Assert.Contains("+", ciphers);
                Assert.Contains("/", ciphers);
                Assert.Contains("=", ciphers);
            });
        }

        [Fact]
        public void HashIsSha1HexAndDefaultProviderIsTheConfiguredOne()
        {
            WebDomain.Run(() =>
            {
                Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Factory.GetInstanceUnRe().EncryptString("abc"));
                // defaultProvider="EncryptUnRe" in the configuration.
                IEncrypt byDefault = Factory.GetInstance();
                Assert.IsType<EncryptUnRe>(byDefault);
                Assert.Same(byDefault, Factory.GetInstance());
                Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", byDefault.EncryptString("abc"));
            });
        }

        [Fact]
        public void ConcurrentFirstUseCreatesOneProviderAndOneSingleton()
        {
            // A new ASP.NET domain, so that nothing is cached yet.
            ((WebDomain)ApplicationHost.CreateApplicationHost(typeof(WebDomain), "/", AppDomain.CurrentDomain.BaseDirectory)).Execute(() =>
            {
                // All 48 threads block on this event and are released together, so their first
                // calls overlap instead of running one after another.
                var start = new ManualResetEvent(false);
                var got = new object[48];
                var threads = new List<Thread>();
                for (int i = 0; i < got.Length; i++)
                {
                    // This is a per-iteration copy. Without it, the lambda would capture the
                    // shared loop variable and read whatever value i has when the thread runs.
                    int n = i;
                    threads.Add(new Thread(() =>
                    {
                        start.WaitOne();
                        try
                        {
                            got[n] = n % 3 == 0 ? Factory.GetInstanceRe("EncryptRe") : n % 3 == 1 ? (object)EncryptProvider.Instance("EncryptUnRe")
                                : Common.Singleton.Convert<IEncrypt>.CreateInstance("Common.DEncrypt.EncryptRe, Common");
                        }
                        catch (Exception ex)
                        {
                            // A thrown exception is stored as the result, so it fails the identity
                            // check below instead of being lost on a worker thread.
                            got[n] = ex;
                        }
                    }) { IsBackground = true });
                    threads[n].Start();
                }
                start.Set();
                Assert.All(threads, t => Assert.True(t.Join(10000)));
                // Threads are grouped by n % 3 into the three creation routes. Each result must be
                // the very object its group's first thread got; for example, got[7] is checked
                // against got[1].
                for (int i = 3; i < got.Length; i++)
                    Assert.Same(got[i % 3], got[i]);
            });
        }

        [Fact]
        public void UnknownOrMistypedProviderFailsAndIsNotCached()
        {
            WebDomain.Run(() =>
            {
                // Running the loop twice shows the failures are not cached: each bad lookup throws
                // again rather than returning a stored result.
                for (int i = 0; i < 2; i++)
                {
                    Assert.Throws<KeyNotFoundException>(() => Factory.GetInstanceRe("NoSuchProvider"));
                    // EncryptRe is configured, but its class is not an IEncryptUnRe.
                    Assert.Throws<InvalidCastException>(() => Factory.GetInstanceUnRe("EncryptRe"));
                }
            });
        }
    }
}
