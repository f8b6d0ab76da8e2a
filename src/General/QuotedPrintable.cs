/*
 * Converts between text and the quoted-printable byte form. Encode turns a string into bytes with
 * the given Encoding and escapes them; Decode unescapes a string to bytes and turns them back into
 * text with that Encoding. The private encode and decode take a header flag that the public
 * methods always pass as false, so tab, space, '?' and '_' stay literal and '_' is not read as a
 * space. Failures other than a null Encoding are caught: the public methods then return null and
 * leave the exception message in the static ErrorMessage, which each public call first resets to
 * null.
 */
using System;
using System.IO;
using System.Text;

namespace Seal.General
{
    /// <summary>
    /// Q-Encodingを提供するクラスです。
    /// </summary>
    public class QuotedPrintable
    {
        /// <summary>
        /// Uppercase hex digits indexed by nibble value, e.g. byte 0xE3 writes 'E' (index 14) then
        /// '3'.
        /// </summary>
        private static readonly byte[] hexChars = new byte[]
        {
            (byte)'0',(byte)'1',(byte)'2',(byte)'3',
            (byte)'4',(byte)'5',(byte)'6',(byte)'7',
            (byte)'8',(byte)'9',(byte)'A',(byte)'B',
            (byte)'C',(byte)'D',(byte) 'E',(byte) 'F',
        };

        /// <summary>
        /// 最後の処理でエラーが発生している場合は、エラーの内容を返します。エラーが発生していない場合はnullを返します。
        /// </summary>
        public static string ErrorMessage { get; private set; }

        /// <summary>
        /// 指定した文字列をQ-Encodingの形式にしエンコードします。
        /// </summary>
        /// <param name="quoteString">エンコードしたい文字列</param>
        /// <param name="encoding">エンコーディング</param>
        /// <returns>エンコードした文字列。エラーが発生した場合はnull。</returns>
        public static string Encode(string quoteString, Encoding encoding)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            // Reset before any work so a message from an earlier call is not taken for this call's
            // error; the static value is shared by every caller.
            QuotedPrintable.ErrorMessage = null;
            string str = null;
            try
            {
                // A null quoteString throws inside GetBytes, which lands in the catch below and
                // yields null.
                str = QuotedPrintable.encode(encoding.GetBytes(quoteString), false);
            }
            catch (Exception ex)
            {
                str = null;
                QuotedPrintable.ErrorMessage = ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 指定したバイト配列をQ-Encodingの形式にしエンコードします。
        /// </summary>
        /// <param name="quoteBytes">エンコードしたいバイト配列</param>
        /// <param name="quoteHeader">エンコード結果をMIMEヘッダの値の一部として使用する場合はtrue。それ以外はfalse。</param>
        /// <returns>エンコードした文字列。エラーが発生した場合はnull。</returns>
        private static string encode(byte[] quoteBytes, bool quoteHeader)
        {
            if (quoteBytes == null)
            {
                throw new ArgumentNullException("quoteBytes");
            }

            string str = null;
            // The capacity is only an initial size; the stream grows as needed.
            using (MemoryStream memoryStream = new MemoryStream(quoteBytes.Length * 4))
            {
                try
                {
                    // Counts output characters on the current line, not input bytes, so an escaped
                    // byte adds 3.
                    int lineLength = 0;
                    for (int i = 0; i < quoteBytes.Length; i++)
                    {
                        byte b = quoteBytes[i];
                        // Before a byte is written, a line already longer than 73 characters gets
                        // a soft break of "=" and CRLF; this check runs only outside header mode.
                        if (!quoteHeader && 73 < lineLength)
                        {
                            bool trailingSpace = false;
                            memoryStream.WriteByte((byte)'=');
                            // A tab or space at the break is written escaped ahead of the break,
                            // e.g. a space gives "=20=" then CRLF, so the line never ends in bare
                            // whitespace.
                            if (b == 9 || b == 32)
                            {
                                memoryStream.WriteByte(QuotedPrintable.hexChars[(b & 240) >> 4]);
                                memoryStream.WriteByte(QuotedPrintable.hexChars[b & 15]);
                                memoryStream.WriteByte((byte)'=');
                                trailingSpace = true;
                            }
                            memoryStream.WriteByte(13);
                            memoryStream.WriteByte(10);
                            lineLength = 0;
                            if (trailingSpace)
                            {
                                // The byte was already emitted as =XX above, so the normal path
                                // must not write it a second time.
                                continue;
                            }
                        }
                        bool quote;
                        // '=' is always escaped; other bytes pass literally only in the range 33
                        // through 127, so CR, LF and other control bytes become =0D, =0A and so
                        // on.
                        if (b != 9 && b != 32 && b != 63 && b != 95)
                        {
                            if (b != 61)
                            {
                                quote = (b < 33 || 127 < b);
                            }
                            else
                            {
                                quote = true;
                            }
                        }
                        else
                        {
                            // Tab, space, '?' and '_' are escaped only in header mode.
                            quote = quoteHeader;
                        }
                        if (quote)
                        {
                            memoryStream.WriteByte((byte)'=');
                            memoryStream.WriteByte(QuotedPrintable.hexChars[(b & 240) >> 4]);
                            memoryStream.WriteByte(QuotedPrintable.hexChars[b & 15]);
                            lineLength += 3;
                        }
                        else
                        {
                            memoryStream.WriteByte(b);
                            lineLength++;
                        }
                    }
                    // Every byte written is ASCII, so ASCII decoding maps the buffer to the string
                    // one to one.
                    str = Encoding.ASCII.GetString(memoryStream.ToArray());
                }
                catch (Exception ex)
                {
                    str = null;
                    QuotedPrintable.ErrorMessage = ex.Message;
                }
            }
            return str;
        }

        /// <summary>
        /// 指定した文字列からQ-Encodingの形式の文字列をデコードします。
        /// </summary>
        /// <param name="quotedString">Q-Encodingの形式の文字列</param>
        /// <returns>デコードした文字列。エラーが発生した場合は、null。</returns>
        public static string Decode(string quotedString, Encoding encoding)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            QuotedPrintable.ErrorMessage = null;
            string str = null;
            try
            {
                // decode reports its own failures by returning null after setting ErrorMessage,
                // hence the null test. A null quotedString throws before decode's try and is
                // caught here instead.
                byte[] bytes = QuotedPrintable.decode(quotedString, false);
                str = (bytes != null) ? encoding.GetString(bytes) : null;
            }
            catch (Exception ex)
            {
                str = null;
                QuotedPrintable.ErrorMessage = ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 指定した文字列からQ-Encodingの形式の文字列をデコードします。
        /// </summary>
        private static byte[] decode(string quotedString, bool dequoteHeader)
        {
            if (quotedString == null)
            {
                throw new ArgumentNullException("quotedString");
            }

            byte[] result = null;
            using (MemoryStream memoryStream = new MemoryStream(quotedString.Length))
            {
                try
                {
                    byte[] escape = new byte[3];
                    int escapeLength = 0;
                    for (int i = 0; i < quotedString.Length; i++)
                    {
                        // The cast keeps only the low 8 bits of each char, so the input is
                        // expected to be ASCII.
                        byte b = (byte)quotedString[i];
                        // escapeLength is 0 outside an escape; otherwise it counts the '=' and the
                        // characters collected after it, up to 3.
                        if (escapeLength == 0)
                        {
                            if (b == 61)
                            {
                                escape[escapeLength++] = b;
                            }
                            else
                            {
                                if (dequoteHeader && b == 95)
                                {
                                    memoryStream.WriteByte(32);
                                }
                                else
                                {
                                    memoryStream.WriteByte(b);
                                }
                            }
                        }
                        else
                        {
                            escape[escapeLength++] = b;
                        }
                        if (escapeLength == 3)
                        {
                            // "=" followed by CRLF is a soft line break and produces no output.
                            if (escape[1] == 13 && escape[2] == 10)
                            {
                                escapeLength = 0;
                            }
                            else
                            {
                                // CR,LFのどちらかしか含まれていなかった場合
                                if (escape[1] == 13 || escape[1] == 10)
                                {
                                    // A lone CR or LF after '=' is also treated as a soft break.
                                    // If the next character is '=', that starts a new escape and
                                    // escape[0] is kept; otherwise the character is written
                                    // literally, e.g. "=\nA" gives "A".
                                    if (escape[2] == 61)
                                    {
                                        escapeLength = 1;
                                    }
                                    else
                                    {
                                        memoryStream.WriteByte(escape[2]);
                                        escapeLength = 0;
                                    }
                                }
                                else
                                {
                                    byte decoded = 0;
                                    // Builds the byte from two hex digits, high nibble first, in
                                    // either case, e.g. "=3d" gives 0x3D; any other character
                                    // throws FormatException.
                                    for (int j = 1; j < 3; j++)
                                    {
                                        decoded = (byte)(decoded << 4);
                                        if (48 <= escape[j] && escape[j] <= 57)
                                        {
                                            decoded |= (byte)(escape[j] - 48);
                                        }
                                        else
                                        {
                                            if (65 <= escape[j] && escape[j] <= 70)
                                            {
                                                decoded |= (byte)(escape[j] - 55);
                                            }
                                            else
                                            {
                                                if (97 <= escape[j] && escape[j] <= 102)
                                                {
                                                    decoded |= (byte)(escape[j] - 87);
                                                }
                                                else
                                                {
                                                    throw new FormatException("incorrect form");
                                                }
                                            }
                                        }
                                    }
                                    memoryStream.WriteByte(decoded);
                                    escapeLength = 0;
                                }
                            }
                        }
                    }
                    // An escape still open when the input ends, such as a trailing "=4", adds
                    // nothing to the result.
                    result = memoryStream.ToArray();
                }
                catch (Exception ex)
                {
                    // A bad escape discards all bytes decoded so far and returns null.
                    result = null;
                    QuotedPrintable.ErrorMessage = ex.Message;
                }
            }
            return result;
        }
    }
}
