/*
 * Reads signed and unsigned integers stored least significant byte first, on a machine of either
 * byte order, as the mirror of BigEndianBitConverter. On a little-endian machine every method
 * reads the array in place through BitConverter. Only a big-endian machine goes through
 * ReverseBytes, which copies the bytes in reversed order. ToLittleEndianBytes applies the same
 * choice to a whole array.
 */
using System;
using System.Collections.Concurrent;
using Core.MobileBackup.Model;

namespace Core.MobileBackup.Utilities
{
    public class LittleEndianBitConverter
    {
        #region 方法

        /// <summary>
        /// 将给定数组中的元素由小端转成大端（高低位顺序互转）
        /// </summary>
        /// <param name="inArray">要转换字节顺序的数组</param>
        /// <param name="offset">数组中的起始位置</param>
        /// <param name="count">要转换的元素数</param>
        /// <returns>大端 / 小端 排序操作结果</returns>
        private static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {
            // The copy is filled back to front, so for count 2 the byte at offset lands in slot 1
            // and the next byte in slot 0; the source array is left unchanged.
            int highCounter = count;
            byte[] temporaryBytes = new byte[count];

            for (int i = offset; i < offset + count; i++)
            {
                temporaryBytes[--highCounter] = inArray[i];
            }
            return temporaryBytes;
        }


        /// <summary>
        /// 将字节数组中指定位置的小端字节转换为对应的数值
        /// </summary>
        public static short ToInt16(byte[] value, int startIndex)
        {
            // Example: the bytes 0x01 0x02 at startIndex read as 0x0201, that is 513, whether
            // BitConverter reads them in place or reads the reversed copy on a big-endian machine.
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            return BitConverter.ToInt16(value, startIndex);
        }
        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            return BitConverter.ToUInt16(value, startIndex);
        }
        public static int ToInt32(byte[] value, int startIndex)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            return BitConverter.ToInt32(value, startIndex);
        }
        public static uint ToUInt32(byte[] value, int startIndex)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            return BitConverter.ToUInt32(value, startIndex);
        }
        public static long ToInt64(byte[] value, int startIndex)
        {
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt64(ReverseBytes(value, startIndex, 8), 0);
            }
            return BitConverter.ToInt64(value, startIndex);
        }

        /// <summary>
        /// 排序 value 字节数组（如果是小字节序返回原数据）
        /// </summary>
        /// <param name="value">待排序的源字节数组</param>
        /// <param name="startIndex">待排序的起始 index 位置</param>
        /// <returns></returns>
        public static byte[] ToLittleEndianBytes(byte[] value, int startIndex)
        {
            // On a little-endian machine the same array instance is returned, not a copy, so later
            // changes by the caller show in the source. Otherwise ReverseBytes copies value.Length
            // bytes starting at startIndex, in reversed order.
            if (!BitConverter.IsLittleEndian)
            {
                return ReverseBytes(value, startIndex, value.Length);
            }
            return value;
        }

        #endregion
    }
}
