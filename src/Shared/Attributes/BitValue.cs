/*
 * Attribute holding an integer that EnumUtil.GetBitValue reads; fields without it yield 0.
 */
using System;

namespace Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BitValue : Attribute
    {
        public int Value { get; }

        public BitValue(int value)
        {
            Value = value;
        }
    }
}
