/*
 * Declares ValueBase, the abstract contract for constant values: zero tests, conversions to each
 * integer width, floating variants, comparisons and binary operators. It also implements
 * FloatValue and the ordering comparisons of ArithmeticValue. FloatValue keeps one double plus a
 * ValueKind2 code that records whether it stands for a 32-bit or a 64-bit float. Its integer
 * conversions cast that double and wrap the result in an IntValue or LongValue tagged with the
 * target kind, and CreateOfKind picks one of them from a kind code. ArithmeticValue resolves a
 * reference operand first, then compares in 64 or 32 bits depending on the process pointer size.
 */
using System;

namespace Arithmetic
{
    internal partial class Arithmetic2
    {
        /// <summary>
        /// Abstract base for every constant operand, so each subclass must supply all the
        /// conversions, operators and comparisons below; IsConstant is fixed to true here.
        /// </summary>
        private abstract class ValueBase : StackValue
        {
            public abstract bool IsZero();

            public abstract bool IsNonZero();

            public abstract StackValue CreateOfKind(ValueKind2 kind);

            public abstract IntValue ToBoolean();

            public abstract IntValue ToSByte();

            public abstract IntValue ToByte();

            public abstract IntValue ToInt16();

            public abstract IntValue ToUInt16();

            public abstract IntValue ToInt32();

            public abstract IntValue ToUInt32();

            public abstract LongValue ToInt64();

            public abstract LongValue ToUInt64();

            public abstract IntValue ToSByteAlias();

            public abstract IntValue ToInt16Alias();

            public abstract IntValue ToInt32Alias();

            public abstract LongValue ToInt64Alias();

            public abstract IntValue ToByteAlias();

            public abstract IntValue ToUInt16Alias();

            public abstract IntValue ToUInt32Alias();

            public abstract LongValue ToUInt64Alias();

            public abstract IntValue ToCheckedSByte();

            public abstract IntValue ToWrappedSByte();

            public abstract IntValue ToCheckedInt16();

            public abstract IntValue ToWrappedInt16();

            public abstract IntValue ToCheckedInt32();

            public abstract IntValue ToWrappedInt32();

            public abstract LongValue ToCheckedInt64();

            public abstract LongValue ToWrappedInt64();

            public abstract IntValue ToCheckedByte();

            public abstract IntValue ToByteAlternate();

            public abstract IntValue ToUShortPrimary();

            public abstract IntValue ToUShortAlternate();

            public abstract IntValue ToUIntPrimary();

            public abstract IntValue ToUIntAlternate();

            public abstract LongValue ToULongPrimary();

            public abstract LongValue ToULongAlternate();

            public abstract FloatValue AsSingleVariant();

            public abstract FloatValue AsDoubleVariant();

            public abstract FloatValue AsDecimalVariant();

            public abstract ArithmeticValue LessThanOperator();

            public abstract ArithmeticValue GreaterThanOperator();

            public abstract ArithmeticValue EqualityOperator();

            public abstract ArithmeticValue InequalityOperator();

            public abstract ArithmeticValue LessOrEqualOperator();

            public abstract ArithmeticValue GreaterOrEqualOperator();

            public abstract StackValue Plus();

            public abstract StackValue Add(StackValue other);

            public abstract StackValue Subtract(StackValue other);

            public abstract StackValue Multiply(StackValue other);

            public abstract StackValue Divide(StackValue other);

            public abstract StackValue Remainder(StackValue other);

            public abstract StackValue BitwiseAnd(StackValue other);

            public abstract StackValue BitwiseOr(StackValue other);

            public abstract StackValue BitwiseXor(StackValue other);

            public abstract StackValue ShiftLeft(StackValue other);

            public abstract StackValue ShiftRight(StackValue other);

            public abstract StackValue LogicalAnd(StackValue other);

            public abstract StackValue LogicalOr(StackValue other);

            public abstract StackValue Power(StackValue other);

            public abstract StackValue Concatenate2(StackValue other);

            public abstract StackValue Coalesce(StackValue other);

            public abstract StackValue Negate();

            public abstract StackValue Complement(StackValue other);

            public abstract ValueBase Clone();

            public abstract StackValue Power2(StackValue other);

            public abstract StackValue Concatenate(StackValue other);

            public abstract StackValue Coalesce2(StackValue other);

            public abstract bool IsEqualTo(StackValue other);

            public abstract bool IsNotEqualTo(StackValue other);

            public abstract bool IsGreaterThan(StackValue other);

            public abstract bool IsGreaterOrEqual(StackValue other);

            public abstract bool IsLessOrEqual(StackValue other);

            public abstract bool IsSameValue(StackValue other);

            public abstract bool IsLessThan(StackValue other);
            /// <summary>
            /// Unlike IsLessThan, the ArithmeticValue override compares the unsigned views
            /// (ULongValue or UIntValue) of both operands.
            /// </summary>
            public abstract bool IsLessThanRaw(StackValue other);

            /// <summary>
            /// Every ValueBase reports itself as constant unless a subclass overrides this again.
            /// </summary>
            internal override bool IsConstant()
            {
                return true;
            }

            protected ValueBase()
            {
            }
        }
        private partial class FloatValue : ValueBase
        {
            /// <summary>
            /// Always stored as a double, even when Code says Float32; a float passed to a
            /// constructor is widened exactly.
            /// </summary>
            public double Value;

            /// <summary>
            /// Records the floating width this value represents; ConvertToType uses it to decide
            /// whether an untyped request gets a float or a double.
            /// </summary>
            public ValueKind2 Code;

            /// <summary>
            /// The source must really be a FloatValue, otherwise the casts throw
            /// InvalidCastException; Kind is not copied, only Value and Code.
            /// </summary>
            internal override void CopyFrom(StackValue source)
            {
                Value = ((FloatValue)source).Value;
                Code = ((FloatValue)source).Code;
            }

            internal override void CopyFromBase(StackValue source)
            {
                CopyFrom(source);
            }

            /// <summary>
            /// Every constructor sets Kind to NodeKind.Double, whatever Code they set; this one
            /// assumes a 64-bit value.
            /// </summary>
            public FloatValue(double value)
            {
                Kind = NodeKind.Double;
                Code = ValueKind2.Float64;
                Value = value;
            }

            /// <summary>
            /// Copy constructor used by Clone; all three fields are value types, so the copy shares
            /// no state with the source.
            /// </summary>
            public FloatValue(FloatValue source)
            {
                Kind = source.Kind;
                Code = source.Code;
                Value = source.Value;
            }

            public override ValueBase Clone()
            {
                return new FloatValue(this);
            }

            public FloatValue(double value, ValueKind2 code)
            {
                Kind = NodeKind.Double;
                Value = value;
                Code = code;
            }

            /// <summary>
            /// Tags the value as Float32 so that ConvertToType with a null or object target gives
            /// back a float rather than a double.
            /// </summary>
            public FloatValue(float value)
            {
                Kind = NodeKind.Double;
                Value = value;
                Code = ValueKind2.Float32;
            }

            public FloatValue(float value, ValueKind2 code)
            {
                Kind = NodeKind.Double;
                Value = value;
                Code = code;
            }

            /// <summary>
            /// Negative zero compares equal to 0d and counts as zero; NaN does not, so a NaN value
            /// is non-zero, HasValue returns true and ToBoolean gives 1.
            /// </summary>
            public override bool IsZero()
            {
                return Value == 0d;
            }

            public override bool IsNonZero()
            {
                return !IsZero();
            }

            public override string ToString()
            {
                return Value.ToString();
            }

            /// <summary>
            /// Maps a target kind to the matching conversion; Float32 and Float64 stay floating,
            /// Int1 becomes a 0/1 IntValue, and any kind not listed throws an Exception whose
            /// message is ErrorCode.UnknownType as text.
            /// </summary>
            public override StackValue CreateOfKind(ValueKind2 kind)
            {
                switch (kind)
                {
                    case ValueKind2.Float32:
                        return AsSingleVariant();
                    case ValueKind2.Float64:
                        return AsDoubleVariant();
                    case ValueKind2.Int1:
                        return ToBoolean();
                    case ValueKind2.Int8:
                        return ToSByte();
                    case ValueKind2.UInt8:
                        return ToByte();
                    case ValueKind2.Int16:
                        return ToInt16();
                    case ValueKind2.UInt16:
                        return ToUInt16();
                    case ValueKind2.Int32:
                        return ToInt32();
                    case ValueKind2.UInt32:
                        return ToUInt32();
                    case ValueKind2.Int64:
                        return ToInt64();
                    case ValueKind2.UInt64:
                        return ToUInt64();
                    default:
                        throw new Exception(ErrorCode.UnknownType.ToString());
                }
            }

            /// <summary>
            /// A Nullable&lt;T&gt; target is unwrapped first, so float? is handled like float. For
            /// example, with Code Float32 and Value 1.5, a null or object target yields (float)1.5,
            /// while typeof(double) yields 1.5 as a double. A target of any other type also falls
            /// through to the boxed double.
            /// </summary>
            internal override object ConvertToType(Type type)
            {
                if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    type = Nullable.GetUnderlyingType(type);
                }
                if (type == typeof(float))
                {
                    return (float)Value;
                }
                if (type == typeof(double))
                {
                    return Value;
                }
                if (type == null || type == typeof(object))
                {
                    if (Code == ValueKind2.Float32)
                    {
                        return (float)Value;
                    }
                }
                return Value;
            }

            /// <summary>
            /// Gives 0 for zero (including negative zero) and 1 for anything else, including NaN.
            /// </summary>
            public override IntValue ToBoolean()
            {
                return new IntValue(IsZero() ? 0 : 1);
            }

            /// <summary>
            /// A float value counts as present exactly when it is non-zero.
            /// </summary>
            internal override bool HasValue()
            {
                return IsNonZero();
            }

            /// <summary>
            /// These casts run in the project's default overflow context; in range they truncate
            /// toward zero, e.g. 3.9 gives 3 and -2.7 gives -2. C# leaves the result unspecified
            /// for an out-of-range double in an unchecked context.
            /// </summary>
            public override IntValue ToSByte()
            {
                return new IntValue((sbyte)Value, ValueKind2.Int8);
            }

            public override IntValue ToByte()
            {
                return new IntValue((byte)Value, ValueKind2.UInt8);
            }

            public override IntValue ToInt16()
            {
                return new IntValue((short)Value, ValueKind2.Int16);
            }

            public override IntValue ToUInt16()
            {
                return new IntValue((ushort)Value, ValueKind2.UInt16);
            }

            public override IntValue ToInt32()
            {
                return new IntValue((int)Value, ValueKind2.Int32);
            }

            public override IntValue ToUInt32()
            {
                return new IntValue((uint)Value, ValueKind2.UInt32);
            }

            public override LongValue ToInt64()
            {
                return new LongValue((long)Value, ValueKind2.Int64);
            }

            public override LongValue ToUInt64()
            {
                return new LongValue((ulong)Value, ValueKind2.UInt64);
            }

            /// <summary>
            /// The alias conversions delegate to the plain ones, so they truncate and tag kinds the
            /// same way.
            /// </summary>
            public override IntValue ToSByteAlias()
            {
                return ToSByte();
            }

            public override IntValue ToInt16Alias()
            {
                return ToInt16();
            }

            public override IntValue ToInt32Alias()
            {
                return ToInt32();
            }

            public override LongValue ToInt64Alias()
            {
                return ToInt64();
            }

            public override IntValue ToByteAlias()
            {
                return ToByte();
            }

            public override IntValue ToUInt16Alias()
            {
                return ToUInt16();
            }

            public override IntValue ToUInt32Alias()
            {
                return ToUInt32();
            }

            public override LongValue ToUInt64Alias()
            {
                return ToUInt64();
            }

            /// <summary>
            /// The checked cast truncates toward zero and then throws OverflowException if the
            /// result is outside the target range, e.g. 200.0 fails for sbyte while 127.9 gives
            /// 127; NaN or infinity also throws.
            /// </summary>
            public override IntValue ToCheckedSByte()
            {
                return new IntValue(checked((sbyte)Value), ValueKind2.Int8);
            }

            public override IntValue ToWrappedSByte()
            {
                return new IntValue(checked((sbyte)Value), ValueKind2.Int8);
            }

            public override IntValue ToCheckedInt16()
            {
                return new IntValue(checked((short)Value), ValueKind2.Int16);
            }

            public override IntValue ToWrappedInt16()
            {
                return new IntValue(checked((short)Value), ValueKind2.Int16);
            }

            public override IntValue ToCheckedInt32()
            {
                return new IntValue(checked((int)Value), ValueKind2.Int32);
            }

            public override IntValue ToWrappedInt32()
            {
                return new IntValue(checked((int)Value), ValueKind2.Int32);
            }

            public override LongValue ToCheckedInt64()
            {
                return new LongValue(checked((long)Value), ValueKind2.Int64);
            }

            public override LongValue ToWrappedInt64()
            {
                return new LongValue(checked((long)Value), ValueKind2.Int64);
            }

            /// <summary>
            /// As with the other checked casts, -0.5 truncates to 0 and passes, but -1.0 or 256.0
            /// throws OverflowException.
            /// </summary>
            public override IntValue ToCheckedByte()
            {
                return new IntValue(checked((byte)Value), ValueKind2.UInt8);
            }
        }
        private partial class ArithmeticValue : ValueBase
        {
            /// <summary>
            /// A reference operand is resolved before its type is tested. Any operand that is
            /// neither an IntValue nor an ArithmeticValue throws UnsupportedOperandException.
            /// </summary>
            public override bool IsLessThan(StackValue other)
            {
                if (other.IsReference())
                {
                    other = other.Resolve();
                }
                if (other.IsIntValue())
                {
                    // On a 64-bit process both sides are widened with ToInt64 and compared as
                    // signed longs.
                    if (IntPtr.Size == 8)
                    {
                        return ToInt64().Payload.LongValue < ((IntValue)other).ToInt64().Payload.LongValue;
                    }
                    // On a 32-bit process this side goes through ToInt32, but an IntValue operand
                    // is read directly from its Operand without conversion.
                    return ToInt32().Operand.IntValue < ((IntValue)other).Operand.IntValue;
                }
                if (other.IsArithmeticValue())
                {
                    if (IntPtr.Size == 8)
                    {
                        return ToInt64().Payload.LongValue < ((ArithmeticValue)other).ToInt64().Payload.LongValue;
                    }
                    // With two ArithmeticValue operands, both sides go through ToInt32 before the
                    // signed comparison.
                    return ToInt32().Operand.IntValue < ((ArithmeticValue)other).ToInt32().Operand.IntValue;
                }
                throw new UnsupportedOperandException();
            }

            /// <summary>
            /// Follows the same resolution and dispatch as IsLessThan, but compares the ULongValue
            /// or UIntValue fields, so the ordering is by those unsigned readings and not by the
            /// signed ones.
            /// </summary>
            public override bool IsLessThanRaw(StackValue other)
            {
                if (other.IsReference())
                {
                    other = other.Resolve();
                }
                if (other.IsIntValue())
                {
                    if (IntPtr.Size == 8)
                    {
                        return ToInt64().Payload.ULongValue < ((IntValue)other).ToInt64().Payload.ULongValue;
                    }
                    // Here too an IntValue operand is read from Operand as it stands, while this
                    // side is converted with ToInt32 first.
                    return ToInt32().Operand.UIntValue < ((IntValue)other).Operand.UIntValue;
                }
                if (other.IsArithmeticValue())
                {
                    if (IntPtr.Size == 8)
                    {
                        return ToInt64().Payload.ULongValue < ((ArithmeticValue)other).ToInt64().Payload.ULongValue;
                    }
                    return ToInt32().Operand.UIntValue < ((ArithmeticValue)other).ToInt32().Operand.UIntValue;
                }
                // Reached for any operand type other than IntValue or ArithmeticValue after
                // resolution.
                throw new UnsupportedOperandException();
            }
        }
    }
}
