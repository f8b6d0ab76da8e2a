using System.Diagnostics;
using System.Text;
using Seal.General;
using Xunit;

namespace Seal.Tests
{
    public class GeneralTests
    {
        [Fact]
        public void AssemblyInfo_ReadsTheLibrary()
        {
            // AssemblyInfo describes the assembly that defines it, so the expected file name,
            // product and version are the library's own.
            var asm = typeof(AssemblyInfo).Assembly;
            var info = new AssemblyInfo();
            Assert.Equal("Seal.dll", info.FileName);
            Assert.Equal("Seal", info.Product);
            Assert.Equal(asm.GetName().Version.ToString(), info.Version);
            Assert.Equal(asm.GetName().CodeBase, info.FullPathName);
            Assert.False(string.IsNullOrEmpty(info.Oem));
        }

        class Product : ProductDetail
        {
            protected override string getOemKey() { return "OEM"; }
            protected override string getProductKey() { return "KEY"; }
            protected override FileVersionInfo getFileVersionInfo() { return FileVersionInfo.GetVersionInfo(typeof(ProductDetail).Assembly.Location); }
            protected override string getProductNickname() { return "My Product"; }
            public override int getSettingsVersion() { return 3; }
        }

        [Fact]
        public void ProductDetail_ReadsVersionInfoAndBuildsAddressesFromNickname()
        {
            var product = new Product();
            var version = FileVersionInfo.GetVersionInfo(typeof(ProductDetail).Assembly.Location);
            Assert.Equal("Seal", product.ProductTitle);
            Assert.Equal(version.Comments, product.ProductDescription);
            Assert.Equal(version.LegalCopyright, product.ProductCopyright);
            Assert.Equal("https://vendor.example/mdse/MyProduct/license.html", product.getUrlAboutLicense());
            Assert.Equal("https://vendor.example/mdse/MyProduct/order.html", product.getUrlRequestLicense());
            Assert.Equal("https://vendor.example/products/MyProduct/help/index.html", product.getUrlHelp());
        }

        [Fact]
        public void QuotedPrintable_RoundTripsNonAsciiEqualsAndLongLines()
        {
            // Mixes non-ASCII letters, an '=' that must become =3D, a 100-character run that
            // forces soft breaks, and a hard CRLF.
            var text = "Grüße = 100% " + new string('x', 100) + "\r\nend";
            var encoded = QuotedPrintable.Encode(text, Encoding.UTF8);
            Assert.StartsWith("Gr=C3=BC=C3=9Fe =3D 100% ", encoded);
            // Splitting on \n leaves each line's trailing \r, so 77 allows 76 encoded characters
            // plus that \r.
            Assert.All(encoded.Split('\n'), line => Assert.True(line.Length <= 77));
            Assert.Equal(text, QuotedPrintable.Decode(encoded, Encoding.UTF8));
        }

        [Fact]
        public void QuotedPrintable_BlankAtLineLimitGetsSoftBreak()
        {
            // The space that falls at the line limit is written as =20 before the soft break,
            // since a bare blank at the end of an encoded line would be lost.
            var text = new string('a', 74) + " tail";
            var encoded = QuotedPrintable.Encode(text, Encoding.UTF8);
            Assert.Equal(new string('a', 74) + "=20=\r\ntail", encoded);
            Assert.Equal(text, QuotedPrintable.Decode(encoded, Encoding.UTF8));
        }

        [Fact]
        public void QuotedPrintable_BadEscapeGivesNullAndError()
        {
            // "=ZZ" is not a hex escape, so Decode returns null and sets the static ErrorMessage.
            Assert.Null(QuotedPrintable.Decode("abc=ZZ", Encoding.UTF8));
            Assert.False(string.IsNullOrEmpty(QuotedPrintable.ErrorMessage));
            // "=" before a bare \n is a soft break and disappears from the result.
            Assert.Equal("ab", QuotedPrintable.Decode("a=\nb", Encoding.UTF8));
        }

        [Fact]
        public void RC4_MatchesKnownVectorAndDecrypts()
        {
            // Key "Key" on "Plaintext" gives bbf316e8d940af0ad3 as hex, and Decrypt reverses it.
            var cipher = RC4.Encrypt("Key", "Plaintext", false);
            Assert.Equal("bbf316e8d940af0ad3", RC4.bin2hex(cipher));
            Assert.Equal("Plaintext", RC4.Decrypt("Key", cipher, false));
            // With the hex flag the key is read as hex digits, so "4b6579" acts as the same bytes
            // as "Key".
            Assert.Equal(cipher, RC4.Encrypt("4b6579", "Plaintext", true));
            // The odd-length hex key "4b653" gives the same result as "Ke0", so its final lone
            // digit 3 acts as the byte 0x30.
            Assert.Equal(RC4.Encrypt("Ke0", "x", false), RC4.Encrypt("4b653", "x", true));
        }

        [Fact]
        public void StringFunc_HashesAndCountsWhiteSpace()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", StringFunc.StringHash("abc"));
            // With the flag false all three blanks (space, tab, newline) are counted; with true
            // only one of them is.
            Assert.Equal(3, StringFunc.CountWhiteSpace("a b\tc\nd", false));
            Assert.Equal(1, StringFunc.CountWhiteSpace("a b\tc\nd", true));
            Assert.Equal(0, StringFunc.CountWhiteSpace("abc", false));
        }
    }
}
