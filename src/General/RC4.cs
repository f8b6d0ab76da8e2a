/*
 * Implements the RC4 stream cipher over strings whose characters are treated as single bytes in
 * code page 1252. Encrypt builds the key schedule from the password, then XORs each data byte with
 * the keystream and returns the same number of bytes as a string. XOR with the same keystream
 * undoes itself, so Decrypt simply calls Encrypt. pack and bin2hex convert between hex text and
 * such byte strings.
 */
using System.Text;

namespace Seal.General
{
    public class RC4
    {
        static int ord(char ch)
        {
            // Maps one char to its code page 1252 byte value, from 0 to 255.
            return Encoding.GetEncoding(1252).GetBytes(ch + "")[0];
        }

        static char chr(int i)
        {
            byte[] arrB = new byte[1];

            arrB[0] = (byte)i;
            return Encoding.GetEncoding(1252).GetString(arrB)[0];
        }

        static string pack(string packtype, string datastring)
        {
            int datalen, i, s;
            datalen = datastring.Length;
            // An odd-length hex string pads its last digit with '0', e.g. "ABC" gives bytes 0xAB
            // and 0xC0.
            byte[] outdata = new byte[datalen / 2 + datalen % 2];
            char[] data = new char[2];

            for (i = s = 0; i < datalen; i += 2)
            {
                data[0] = datastring[i];
                if (datalen - i == 1)
                    data[1] = '0';
                else
                    data[1] = datastring[i + 1];

                string sn = new string(data, 0, 2);
                try
                {
                    outdata[s++] = byte.Parse(sn, System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                }
            }
            return Encoding.GetEncoding(1252).GetString(outdata);
        }

        public static string bin2hex(string bindata)
        {
            var binb = Encoding.GetEncoding(1252).GetBytes(bindata);
            string data = "";
            for (var i = 0; i < binb.Length; i++)
            {
                // Writes two lowercase hex digits per byte, so the result is twice the byte count.
                data += binb[i].ToString("x2");
            }
            return data;
        }

        public static string Encrypt(string pwd, string data, bool ispwdHex)
        {
            // With ispwdHex, pwd holds hex digits that are first turned into raw key bytes.
            if (ispwdHex)
                pwd = pack("H*", pwd);

            int i, y, t;

            int pwd_length = pwd.Length;
            int data_length = data.Length;

            int[] key = new int[256];
            int[] box = new int[256];

            byte[] cipher = new byte[data.Length];

            y=0;
            for (i = 0; i < 256; i++)
            {
                // The password repeats to fill 256 entries; an empty password throws
                // DivideByZeroException here.
                key[i] = ord(pwd[i % pwd_length]);
                box[i] = i;
            }
            y= i = 0;
            for (; i < 256; i++)
            {
                y = (y + box[i] + key[i]) % 256;
                t = box[i];
                box[i] = box[y];
                box[y] = t;
            }
            int x = t = y = i = 0;
            for (; i < data_length; i++)
            {
                x = (x + 1) % 256;
                y = (y + box[x]) % 256;
                t = box[x];
                box[x] = box[y];
                box[y] = t;
                int k = box[(box[x] + box[y]) % 256];
                // Each keystream byte depends only on the key and the position, so encrypting
                // twice with the same key returns the input.
                cipher[i] = (byte)(ord(data[i]) ^ k);
            }
            return Encoding.GetEncoding(1252).GetString(cipher);
        }

        public static string Decrypt(string pwd, string data, bool ispwdHex)
        {
            return Encrypt(pwd, data, ispwdHex);
        }
    }
}
