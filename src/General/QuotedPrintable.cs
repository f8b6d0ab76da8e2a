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

            QuotedPrintable.ErrorMessage = null;
            string str = null;
            try
            {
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
            using (MemoryStream memoryStream = new MemoryStream(quoteBytes.Length * 4))
            {
                try
                {
                    int num = 0;
                    byte[] array = quoteBytes;
                    for (int i = 0; i < array.Length; i++)
                    {
                        byte b = array[i];
                        if (!quoteHeader && 73 < num)
                        {
                            bool trailingSpace = false;
                            memoryStream.WriteByte((byte)'=');
                            if (b == 9 || b == 32)
                            {
                                memoryStream.WriteByte(QuotedPrintable.hexChars[(b & 240) >> 4]);
                                memoryStream.WriteByte(QuotedPrintable.hexChars[(int)(b & 15)]);
                                memoryStream.WriteByte((byte)'=');
                                trailingSpace = true;
                            }
                            memoryStream.WriteByte(13);
                            memoryStream.WriteByte(10);
                            num = 0;
                            if (trailingSpace)
                            {
                                continue;
                            }
                        }
                        bool flag;
                        if (b != 9 && b != 32 && b != 63 && b != 95)
                        {
                            if (b != 61)
                            {
                                flag = (b < 33 || 127 < b);
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            flag = quoteHeader;
                        }
                        if (flag)
                        {
                            memoryStream.WriteByte((byte)'=');
                            memoryStream.WriteByte(QuotedPrintable.hexChars[(b & 240) >> 4]);
                            memoryStream.WriteByte(QuotedPrintable.hexChars[(int)(b & 15)]);
                            num += 3;
                        }
                        else
                        {
                            memoryStream.WriteByte(b);
                            num++;
                        }
                    }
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
                    byte[] array = new byte[3];
                    int num = 0;
                    char[] array2 = quotedString.ToCharArray();
                    for (int i = 0; i < array2.Length; i++)
                    {
                        byte b = (byte)array2[i];
                        if (num == 0)
                        {
                            if (b == 61)
                            {
                                array[num++] = b;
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
                            array[num++] = b;
                        }
                        if (num == 3)
                        {
                            if (array[1] == 13 && array[2] == 10)
                            {
                                num = 0;
                            }
                            else
                            {
                                // CR,LFのどちらかしか含まれていなかった場合
                                if (array[1] == 13 || array[1] == 10)
                                {
                                    if (array[2] == 61)
                                    {
                                        num = 1;
                                    }
                                    else
                                    {
                                        memoryStream.WriteByte(array[2]);
                                        num = 0;
                                    }
                                }
                                else
                                {
                                    byte b2 = 0;
                                    for (int j = 1; j < 3; j++)
                                    {
                                        b2 = (byte)((int)b2 << 4);
                                        if (48 <= array[j] && array[j] <= 57)
                                        {
                                            b2 |= (byte)(array[j] - 48);
                                        }
                                        else
                                        {
                                            if (65 <= array[j] && array[j] <= 70)
                                            {
                                                b2 |= (byte)(array[j] - 55);
                                            }
                                            else
                                            {
                                                if (97 <= array[j] && array[j] <= 102)
                                                {
                                                    b2 |= (byte)(array[j] - 87);
                                                }
                                                else
                                                {
                                                    throw new FormatException("incorrect form");
                                                }
                                            }
                                        }
                                    }
                                    memoryStream.WriteByte(b2);
                                    num = 0;
                                }
                            }
                        }
                    }
                    result = memoryStream.ToArray();
                }
                catch (Exception ex)
                {
                    result = null;
                    QuotedPrintable.ErrorMessage = ex.Message;
                }
            }
            return result;
        }
    }
}
