/*
 * Holds text helpers. One splits a WPF TextBlock into the lines it is laid out on. The others
 * guess a file's encoding by scanning all of its bytes, first for valid UTF-8 and then for a
 * UTF-16 byte-order mark, falling back to Encoding.Default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Documents;

namespace HisAgent.Utility
{
    public static class TextUtils
    {
        public static IEnumerable<string> GetLines(this System.Windows.Controls.TextBlock source)
        {
            var text = source.Text;
            var p1 = source.ContentStart.GetPositionAtOffset(1, LogicalDirection.Forward);
            for (int lastIndex = 0; ;)
            {
                // Each pass measures the symbol distance from p1 to the start of the next line and
                // cuts that many characters from Text; when no next line exists, the rest of Text
                // becomes the last line.
                var p2 = p1?.GetLineStartPosition(1);
                int len = p2 != null ? p1.GetOffsetToPosition(p2) : text.Length - lastIndex;
                yield return text.Substring(lastIndex, len);
                lastIndex += len;
                p1 = p2;
                // The loop ends only after yielding the final piece, so a one-line block yields
                // its whole text once.
                if (p2 == null) yield break;
            }
        }

        /// <summary>
        /// Opens the file read-only and hands the stream to the stream overload.
        /// </summary>
        public static System.Text.Encoding GetType(string FILE_NAME)
        {
            using (FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read))
            {
                System.Text.Encoding r = GetType(fs);
                fs.Close();
                return r;
            }
        }

        public static System.Text.Encoding GetType(FileStream fs)
        {
            byte[] Unicode = new byte[] { 0xFF, 0xFE, 0x41 };
            byte[] UnicodeBIG = new byte[] { 0xFE, 0xFF, 0x00 };
            byte[] UTF8 = new byte[] { 0xEF, 0xBB, 0xBF }; //带BOM 
            Encoding reVal = Encoding.Default;

            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            int i;
            // A length beyond int range fails to parse and leaves i at 0, so nothing is read and
            // the empty array counts as UTF-8.
            int.TryParse(fs.Length.ToString(), out i);
            byte[] ss = r.ReadBytes(i);
            // UTF-8 validity is tested before the BOM checks, so pure ASCII and empty input also
            // report UTF8. UTF-16 input reaches the later branches because 0xFF and 0xFE are never
            // valid UTF-8 lead bytes.
            if (IsUTF8Bytes(ss) || (ss.Length >= 3 && ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFE && ss[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFF && ss[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            // Closing the reader also closes the stream passed in.
            r.Close();
            return reVal;

        }

        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool IsUTF8Bytes(byte[] data)
        {
            // After a lead byte, the counter minus one is the number of continuation bytes still
            // owed; it returns to 1 once the character is complete.
            int charByteCounter = 1; //计算当前正分析的字符应还有的字节数
            byte curByte; //当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            if (charByteCounter > 1)
            {
                return false; //最后一个字符不完整，不是UTF8
            }
            return true;
        }
    }
}
