/*
 * Reads signed and unsigned integers stored most significant byte first from a byte array, on a
 * machine of either byte order. On a little-endian machine each method uses ReverseBytes to copy
 * the needed bytes in reversed order and hands that copy to BitConverter at index 0. On a
 * big-endian machine BitConverter reads the array in place.
 */
using System;
using System.Collections.Concurrent;
using Core.MobileBackup.Model;

namespace Core.MobileBackup.Utilities
{
    public class BigEndianBitConverter
    {

        #region 方法

        /// <summary>
        /// 将字节数组中指定位置的大端字节转换为对应的数值
        /// </summary>
        public static short ToInt16(byte[] value, int startIndex)
        {
            // Example: the bytes 0x01 0x02 at startIndex are reversed to 0x02 0x01, which
            // BitConverter on a little-endian machine reads as 0x0102, that is 258.
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            return BitConverter.ToInt16(value, startIndex);
        }
        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            return BitConverter.ToUInt16(value, startIndex);
        }
        public static int ToInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            return BitConverter.ToInt32(value, startIndex);
        }
        public static uint ToUInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            return BitConverter.ToUInt32(value, startIndex);
        }
        public static long ToInt64(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt64(ReverseBytes(value, startIndex, 8), 0);
            }
            return BitConverter.ToInt64(value, startIndex);
        }

        /// <summary>
        /// 将给定数组中的元素由小端转成大端（高低位顺序互转）
        /// </summary>
        /// <param name="inArray">要转换字节顺序的数组</param>
        /// <param name="offset">数组中的起始位置</param>
        /// <param name="count">要转换的元素数</param>
        /// <returns>大端 / 小端 排序操作结果</returns>
        public static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {
            // Fills the new array from its end backwards, so for offset 3 and count 4, inArray[3]
            // lands in slot 3 and inArray[6] in slot 0. The input stays unchanged, and offset plus
            // count must stay within inArray or indexing throws IndexOutOfRangeException.
            int highCounter = count;
            byte[] temporaryBytes = new byte[count];

            for (int i = offset; i < offset + count; i++)
            {
                temporaryBytes[--highCounter] = inArray[i];
            }
            return temporaryBytes;
        }

        #endregion
    }
}
