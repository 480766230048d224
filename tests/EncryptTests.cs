using System;
using System.Collections.Generic;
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
            foreach (string text in new[] { "AB12", "hello world", "?", "中文 & more/\\+=", "" , "a longer text that spans several cipher blocks 0123456789" })
            {
                string token = encoder.EncryptString(text);
                Assert.Equal(-1, token.IndexOfAny("=?/&\\+".ToCharArray()));
                Assert.Equal(text, Factory.GetInstanceRe("EncryptRe").DecryptString(token));
            }
            });
        }
    }
}
