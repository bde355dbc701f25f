/*
 * Reads and writes single bits in byte arrays or ints. Bit index i of an array is bit i % 8 of
 * byte i / 8, counting from the lowest bit first. A null array or an out-of-range index makes the
 * methods return false and change nothing.
 */
using UnityEngine;

public class BitOperator
{
    #region 方法

    public BitOperator()
    {
    }

    /// <summary>
    /// 根据数组标志的位数以及位数下标，判断数组中指定下标位数是否为1 
    /// </summary>
    /// <param name="btArray">需要判断的组数组</param>
    /// <param name="iIndex">需要判断的下标</param>
    /// <returns>如果得到标志位1时返回true,否则返回false</returns>
    public static bool GetBitFlag(byte[] btArray, int iIndex)
    {
        if (btArray == null)
        {
            return false;
        }

        // Valid indexes run from 0 to eight times the array length minus one; index 10, for
        // example, tests mask 4 in byte 1.
        if (iIndex >= btArray.Length * 8 || iIndex < 0)
        {
            return false;
        }

        //从字节数组元素中的第iIndex/8得到下标所在元素
        int iArrIndex = iIndex / 8;

        //计算所在元素位数下标
        byte byIndex = (byte)(iIndex % 8);

        //设置所在元素的元素位数下标要设的标志

        byte byTemp = (byte)(1 << byIndex);

        //判断是否得到所要的标志位，如果得到则返回true
        if ((byTemp & btArray[iArrIndex]) == byTemp)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 根据标志的位数以及位数下标，判断数值中指定下标位数是否为1 
    /// </summary>
    /// <param name="nValue">需要判断的数值</param>
    /// <param name="iIndex">需要判断的下标</param>
    /// <returns>如果得到标志位1时返回true,否则返回false</returns>
    public static bool GetBitFlag(int nValue, int iIndex)
    {
        // Index 31 still works: 1 << 31 is the sign bit, and the masked compare tests it
        // correctly.
        if (iIndex > 31)
        {
            return false;
        }

        //计算所在元素位数下标
        int byTemp = 1 << iIndex;

        if ((byTemp & nValue) == byTemp)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 根据将数组标志的位数以及位数下标，设置数组中指定下标位数的值为指定值 
    /// </summary>
    /// <param name="btArray">需要设置的数组</param>
    /// <param name="iIndex">需要设置的下标</param>
    /// <param name="bFlag">需要设置的值</param>
    /// <returns>成功返回true, 失败返回false</returns>
    public static bool SetBitFlag(byte[] btArray, int iIndex, bool bFlag)
    {
        if (btArray == null)
        {
            return false;
        }

        if (iIndex >= btArray.Length * 8 || iIndex < 0)
        {
            return false;
        }

        //从字节数组元素中的第iIndex/8得到下标所在元素
        int iArrIndex = iIndex / 8;

        //计算所在元素位数下标
        int iByIndex = iIndex % 8;

        //设置所在元素的元素位数下标要设的标志
        byte byTemp = (byte)(1 << iByIndex);

        //如果为真时则设置为1，否则设置为0
        if (bFlag == true)
        {
            // Setting and clearing both leave the other seven bits of the byte unchanged.
            btArray[iArrIndex] = (byte)(btArray[iArrIndex] | byTemp);
        }
        else
        {
            // The complement clears only the chosen bit, and the cast back to byte drops the upper
            // bits that ~ sets in the int result.
            btArray[iArrIndex] = (byte)(btArray[iArrIndex] & (~byTemp));
        }

        return true;
    }

    #endregion
}
