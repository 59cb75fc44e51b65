/*
 * Evaluates IL stack arithmetic for int32, int64, native int and F values, and holds two invoker
 * caches keyed by a method and its by-ref field bindings. The integer classes send every binary
 * operation to Bin and every comparison to Cmp. Both of these first call Arg, which resolves
 * references and rejects operand pairs IL forbids; they then compute on 64 bits and narrow the
 * result with Make. Conversions go through Cv, which reads the source signed (S) or unsigned (U)
 * and throws OverflowException in its checked modes. Box turns integer bits into a CLR object of a
 * requested type, or of the width code's type. The declaration orders of NodeKind and Op are part
 * of the logic, because Arg and Bin compare their members with < and >.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace Arithmetic
{
    internal partial class Arithmetic2
    {
        internal partial class ExecutionFrame
        {
            /// <summary>
            /// Takes a target object and an argument array and returns an object; it is the value
            /// type of both invoker caches below.
            /// </summary>
            private delegate object InvokeDelegate(object target, object[] args);

            /// <summary>
            /// A by-ref parameter bound to a field: the callee gets the field's address.
            /// </summary>
            private sealed record ParameterMapping(FieldInfo TargetField);

            /// <summary>
            /// Cache key: the method and, per parameter, its field mapping (null for a plain argument).
            /// </summary>
            private sealed class InvokeKey
            {
                private readonly MethodBase method;
                private readonly ParameterMapping[] mappings;

                /// <summary>
                /// A null mappings array is stored as an empty one, so GetMapping and Equals never
                /// see null, and a key built with null matches one built with an empty array.
                /// </summary>
                public InvokeKey(MethodBase method, ParameterMapping[] mappings)
                {
                    this.method = method;
                    this.mappings = mappings ?? new ParameterMapping[0];
                }

                /// <summary>
                /// True when the parameter at index is bound to a field; an index past the end of
                /// the mapping array counts as a plain argument.
                /// </summary>
                public bool IsFieldArgument(int index) => GetMapping(index) != null;

                public ParameterMapping GetMapping(int index) => index < mappings.Length ? mappings[index] : null;

                /// <summary>
                /// Two keys match when they name the same method and their mapping arrays have the
                /// same length and element-wise equal entries; ParameterMapping is a record, so
                /// entries compare by TargetField rather than by reference.
                /// </summary>
                public override bool Equals(object obj) => obj is InvokeKey k && k.method == method && k.mappings.SequenceEqual(mappings);

                /// <summary>
                /// Hashes the method alone, so keys that differ only in their mappings share a
                /// bucket and Equals tells them apart; equal keys always hash equal.
                /// </summary>
                public override int GetHashCode() => method.GetHashCode();
            }

            /// <summary>
            /// Maps each key to its built delegate; it is static, so every frame shares the same
            /// dictionary.
            /// </summary>
            private static readonly Dictionary<InvokeKey, InvokeDelegate> staticInvokers = new Dictionary<InvokeKey, InvokeDelegate>();

            /// <summary>
            /// Same shape as staticInvokers but a separate dictionary, so a lookup in one never
            /// finds an entry stored in the other.
            /// </summary>
            private static readonly Dictionary<InvokeKey, InvokeDelegate> instanceInvokers = new Dictionary<InvokeKey, InvokeDelegate>();

            /// <summary>
            /// Always emits the four-byte ldc.i4 form, whatever the value, so the emitted size does
            /// not depend on the constant.
            /// </summary>
            private static void EmitLoadInt(ILGenerator il, int value) => il.Emit(OpCodes.Ldc_I4, value);
        }

        /// <summary>
        /// Stack kinds, ordered so that the kinds IL lets mix (int32 with native int) come first.
        /// </summary>
        private enum NodeKind { Int32, NativeInt, Int64, Double }

        /// <summary>
        /// Logical width codes; the values match TypeCode, which ConvertToType relies on.
        /// </summary>
        private enum ValueKind2 { Int1 = 3, Int8 = 5, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64, Float32, Float64 }

        /// <summary>
        /// The only member; Of uses its name as the exception message for a kind it cannot build.
        /// </summary>
        private enum ErrorCode { UnknownType }

        /// <summary>
        /// Bin depends on this order: every member after Rem is rejected for F, every member from
        /// Shl on is a shift, and AddOvfUn through MulOvfUn is the unsigned-overflow range, so a
        /// member added out of place changes which checks apply.
        /// </summary>
        private enum Op { Add, Sub, Mul, Div, Rem, And, Or, Xor, DivUn, RemUn, AddOvf, SubOvf, MulOvf, AddOvfUn, SubOvfUn, MulOvfUn, Shl, Shr, ShrUn }

        /// <summary>
        /// Thrown by Arg, Bin and FloatValue.Plus when an operand pair or operation has no IL
        /// meaning; it carries no message.
        /// </summary>
        private class UnsupportedOperandException : Exception
        {
        }

        private abstract class StackValue
        {
            /// <summary>
            /// The stack category of the value; Arg and Bin compare it with &lt; and &gt;, so they
            /// depend on NodeKind's order.
            /// </summary>
            public NodeKind Kind;

            internal abstract bool IsConstant();

            internal abstract bool HasValue();

            internal abstract object ConvertToType(Type type);

            internal abstract void CopyFrom(StackValue source);

            /// <summary>
            /// Defaults to CopyFrom; the CopyFrom overrides below cast the source to their own
            /// class, so the source must be the same kind.
            /// </summary>
            internal virtual void CopyFromBase(StackValue source) => CopyFrom(source);

            internal virtual bool IsReference() => false;

            /// <summary>
            /// Returns this by default; Arg calls it only when IsReference is true, to read through
            /// to the referenced value.
            /// </summary>
            internal virtual StackValue Resolve() => this;

            /// <summary>
            /// Tests only Kind, which the IntValue constructor sets to Int32.
            /// </summary>
            internal bool IsIntValue() => Kind == NodeKind.Int32;

            /// <summary>
            /// True for native int values, whose Kind the ArithmeticValue constructor sets.
            /// </summary>
            internal bool IsArithmeticValue() => Kind == NodeKind.NativeInt;
        }

        /// <summary>
        /// Both fields sit at offset 0, so one 32-bit pattern reads as int or uint with no
        /// conversion: an IntValue holding -1 reads back 4294967295 through UIntValue.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct Int32Bits
        {
            [FieldOffset(0)] public int IntValue;
            [FieldOffset(0)] public uint UIntValue;
        }

        /// <summary>
        /// The same overlay at 64 bits; LongValue's ulong constructor and ToUInt64 use it to keep
        /// the bit pattern.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct Int64Bits
        {
            [FieldOffset(0)] public long LongValue;
            [FieldOffset(0)] public ulong ULongValue;
        }

        /// <summary>
        /// The value sign-extended (S) or zero-extended from its own width (U) to 64 bits.
        /// </summary>
        private static long S(StackValue value) => ((ValueBase)value).ToInt64().Payload.LongValue;

        /// <summary>
        /// Reinterprets the zero-extended ulong as long, so a reading at or above 2^63 comes back
        /// negative. Example: an IntValue of -1 gives 4294967295, and a LongValue of -1 gives -1.
        /// </summary>
        private static long U(StackValue value) => (long)((ValueBase)value).ToUInt64().Payload.ULongValue;

        /// <summary>
        /// Unsigned widths and Int1, Float32 and Float64 all count as not signed; Cv only passes
        /// integer widths.
        /// </summary>
        private static bool Signed(ValueKind2 kind) => kind is ValueKind2.Int8 or ValueKind2.Int16 or ValueKind2.Int32 or ValueKind2.Int64;

        /// <summary>
        /// Integer conversion to the width kind: mode 0 is conv, 1 is conv.ovf, 2 is conv.ovf.un
        /// (the source read as unsigned). Unchecked conversions to unsigned widths zero-extend.
        /// </summary>
        private static long Cv(ValueBase v, ValueKind2 kind, int mode)
        {
            // Picks how the source is read: conv.ovf.un reads it unsigned, a plain conv to an
            // unsigned width zero-extends, and everything else sign-extends. Example: int32 -1
            // converted to UInt16 in mode 0 reads as 4294967295 and is cut to 65535.
            long x = mode == 2 || mode == 0 && !Signed(kind) ? U(v) : S(v);
            // Truncates to the target width with C# casts, which keep the low bits and extend them
            // back to long; Int64 and UInt64 fall to the default arm and leave x unchanged.
            long r = kind switch { ValueKind2.Int8 => (sbyte)x, ValueKind2.UInt8 => (byte)x, ValueKind2.Int16 => (short)x, ValueKind2.UInt16 => (ushort)x, ValueKind2.Int32 => (int)x, ValueKind2.UInt32 => (uint)x, _ => x };
            // In the checked modes, a truncated value that differs from x is out of range. The
            // second test catches what truncation misses: a negative source going to an unsigned
            // width in mode 1, or an unsigned reading of 2^63 or more going to a signed width in
            // mode 2. Examples: mode 1, -1 to UInt8 gives r 255, which is not -1, so it throws;
            // mode 1, -1 to UInt64 keeps r equal to x but fails the sign test; mode 2, long -1 to
            // UInt64 passes.
            if (mode > 0 && (r != x || x < 0 && Signed(kind) == (mode == 2))) throw new OverflowException();
            return r;
        }

        /// <summary>
        /// The int cast only reinterprets, because Cv has already fitted the value into 32 bits; a
        /// UInt32 result of 4294967295 is stored as the bits of -1.
        /// </summary>
        private static IntValue I(ValueBase v, ValueKind2 kind, int mode) => new IntValue((int)Cv(v, kind, mode), kind);

        /// <summary>
        /// Int64 and UInt64 targets share one LongValue layout; the kind tag records which reading
        /// was asked for.
        /// </summary>
        private static LongValue L(ValueBase v, ValueKind2 kind, int mode) => new LongValue(Cv(v, kind, mode), kind);

        /// <summary>
        /// Picks the 32- or 64-bit width from IntPtr.Size, signed or unsigned; mode 0 is conv.i or
        /// conv.u, mode 1 the .ovf form, mode 2 the .ovf .un form. Example: in a 64-bit process,
        /// int32 -1 with unsigned true and mode 0 becomes 4294967295.
        /// </summary>
        private static ArithmeticValue N(ValueBase v, bool unsigned, int mode) => new ArithmeticValue((nint)Cv(v, IntPtr.Size == 4 ? (unsigned ? ValueKind2.UInt32 : ValueKind2.Int32) : unsigned ? ValueKind2.UInt64 : ValueKind2.Int64, mode));

        /// <summary>
        /// Sends a width code to the matching conversion; every ValueKind2 member has an arm, so
        /// only a number cast from outside the enum reaches the throw.
        /// </summary>
        private static StackValue Of(ValueBase v, ValueKind2 kind) => kind switch
        {
            ValueKind2.Float32 => v.AsSingleVariant(),
            ValueKind2.Float64 => v.AsDoubleVariant(),
            ValueKind2.Int1 => v.ToBoolean(),
            ValueKind2.Int8 => v.ToSByte(),
            ValueKind2.UInt8 => v.ToByte(),
            ValueKind2.Int16 => v.ToInt16(),
            ValueKind2.UInt16 => v.ToUInt16(),
            ValueKind2.Int32 => v.ToInt32(),
            ValueKind2.UInt32 => v.ToUInt32(),
            ValueKind2.Int64 => v.ToInt64(),
            ValueKind2.UInt64 => v.ToUInt64(),
            _ => throw new Exception(ErrorCode.UnknownType.ToString())
        };

        /// <summary>
        /// Boxes integer bits as the type (Nullable unwrapped, enums included); with no type, or
        /// object, the width code picks the type. Other types get the code's type too.
        /// </summary>
        private static object Box(long v, Type type, ValueKind2 code)
        {
            // Unwraps Nullable so that int? boxes as int; a null type stays null and leaves the
            // choice to the width code.
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            // Enum.ToObject builds a boxed value of the enum type from the long.
            if (type != null && type.IsEnum) return Enum.ToObject(type, v);
            // Checked before the switch because IntPtr and UIntPtr have TypeCode.Object and would
            // otherwise fall to the default arm.
            if (type == typeof(IntPtr)) return (nint)v;
            if (type == typeof(UIntPtr)) return (nuint)v;
            // With no type, or with object, the ValueKind2 value is read as a TypeCode; this works
            // because the two enums share numbers, for example Int32 is 9 in both and Float64 is
            // 14, Double's code.
            switch (type == null || type == typeof(object) ? (TypeCode)code : Type.GetTypeCode(type))
            {
                // Any non-zero bits give true.
                case TypeCode.Boolean: return v != 0;
                // Reachable only through a char type, since no width code is 4.
                case TypeCode.Char: return (char)v;
                case TypeCode.SByte: return (sbyte)v;
                // Each integer cast keeps the low bits: Box(-1, typeof(byte), code) gives 255.
                case TypeCode.Byte: return (byte)v;
                case TypeCode.Int16: return (short)v;
                case TypeCode.UInt16: return (ushort)v;
                case TypeCode.Int32: return (int)v;
                case TypeCode.UInt32: return (uint)v;
                case TypeCode.Int64: return v;
                case TypeCode.UInt64: return (ulong)v;
                // Converts the integer's value, not its bits: 3 becomes 3.0f.
                case TypeCode.Single: return (float)v;
                case TypeCode.Double: return (double)v;
                // Types with no arm, such as string or decimal, box as the width code's type; the
                // recursive call passes no type, so it lands in an arm above for any ValueKind2
                // member.
                default: return Box(v, null, code);
            }
        }

        /// <summary>
        /// Resolves b and checks the pair against IL's operand table: int32 and native int mix,
        /// int64 and F pair only with themselves; a shift takes an int32 or native int amount.
        /// </summary>
        private static StackValue Arg(ValueBase a, StackValue b, bool shift)
        {
            // Reads through a reference first, so the kind checks below see the referenced value's
            // kind.
            if (b.IsReference()) b = b.Resolve();
            NodeKind k = a.Kind, m = b.Kind;
            // For a shift, the value may be any integer kind but the amount must be int32 or
            // native int. Otherwise equal kinds pass, and differing kinds pass only when both are
            // int32 or native int. Examples: int32 + native int passes, int32 + int64 throws,
            // int64 shl int32 passes, int32 shl int64 throws.
            if (shift ? k == NodeKind.Double || m > NodeKind.NativeInt : k != m && (k > NodeKind.NativeInt || m > NodeKind.NativeInt)) throw new UnsupportedOperandException();
            // Returns the resolved value, which callers must use in place of the original b.
            return b;
        }

        /// <summary>
        /// Narrows the 64-bit result to the stack kind: the int cast keeps the low 32 bits, and so
        /// does the nint cast in a 32-bit process.
        /// </summary>
        private static StackValue Make(NodeKind k, long r) => k == NodeKind.Int32 ? new IntValue((int)r) : k == NodeKind.Int64 ? new LongValue(r, ValueKind2.Int64) : new ArithmeticValue((nint)r);

        /// <summary>
        /// Binary IL arithmetic. Integers are computed on 64 bits and cut to the result width;
        /// F allows only add, sub, mul, div and rem.
        /// </summary>
        private static StackValue Bin(ValueBase a, StackValue b, Op op)
        {
            // Shifts are the ops from Shl on; Arg throws for any operand mix IL forbids.
            b = Arg(a, b, op >= Op.Shl);
            NodeKind k = a.Kind;
            if (k == NodeKind.Double)
            {
                // Every op after Rem is bitwise, unsigned, overflow-checked or a shift, and IL
                // defines none of these for F.
                if (op > Op.Rem) throw new UnsupportedOperandException();
                // Arg has made b's kind Double too, so both casts hold.
                double p = ((FloatValue)a).Value, q = ((FloatValue)b).Value;
                // Double arithmetic does not throw here: dividing by zero gives an infinity or
                // NaN, and % keeps the sign of p.
                return new FloatValue(op == Op.Add ? p + q : op == Op.Sub ? p - q : op == Op.Mul ? p * q : op == Op.Div ? p / q : p % q);
            }
            // int32 with native int yields native int; a shift keeps the value's own kind,
            // whatever the amount's kind.
            if (op < Op.Shl && b.Kind > k) k = b.Kind;
            // 32-bit results are needed for int32 and, in a 32-bit process, for native int;
            // otherwise the 64-bit result already has the right width.
            bool narrow = k == NodeKind.Int32 || k == NodeKind.NativeInt && IntPtr.Size == 4;
            // Both operands are sign-extended to 64 bits, so 32-bit sums and products fit without
            // wrapping: int.MaxValue + 1 gives 2147483648 here, and Make cuts it later.
            long x = S(a), y = S(b);
            // Unsigned views: in narrow mode only the low 32 bits are zero-extended, so -1 reads
            // as 4294967295, not ulong.MaxValue.
            ulong ux = narrow ? (uint)x : (ulong)x, uy = narrow ? (uint)y : (ulong)y;
            // Masks the shift count to the operand width: a count of 33 on int32 shifts by 1, and
            // 64 on int64 shifts by 0.
            int n = (int)y & (narrow ? 31 : 63);
            // Once widened to long, int.MinValue / -1 no longer overflows, so this makes the
            // 32-bit case throw as long.MinValue / -1 already does in C#. Division by zero is not
            // checked here; it surfaces as the DivideByZeroException of the C# operators.
            if (narrow && x == int.MinValue && y == -1 && op is Op.Div or Op.Rem) throw new OverflowException();
            // Shl and Shr may leave bits above bit 31 that Make drops: narrow 1 shl 31 gives
            // 2147483648, which ends as int.MinValue.
            long r = op switch
            {
                Op.Add => x + y,
                Op.Sub => x - y,
                Op.Mul => x * y,
                Op.Div => x / y,
                Op.Rem => x % y,
                Op.And => x & y,
                Op.Or => x | y,
                Op.Xor => x ^ y,
                Op.DivUn => (long)(ux / uy),
                Op.RemUn => (long)(ux % uy),
                Op.AddOvf => checked(x + y),
                Op.SubOvf => checked(x - y),
                Op.MulOvf => checked(x * y),
                Op.AddOvfUn => (long)checked(ux + uy),
                Op.SubOvfUn => (long)checked(ux - uy),
                Op.MulOvfUn => (long)checked(ux * uy),
                Op.Shl => x << n,
                Op.Shr => x >> n,
                _ => (long)(ux >> n)
            };
            // In narrow mode the checked 64-bit ops cannot overflow on 32-bit inputs, apart from a
            // negative unsigned difference, which checked rejects itself, so overflow is tested
            // against the 32-bit range here. Examples: add.ovf 2147483647 + 1 gives 2147483648,
            // whose int cast differs, so it throws; add.ovf.un 4294967295 + 1 gives 4294967296,
            // above uint.MaxValue, so it throws.
            if (narrow && (op is Op.AddOvf or Op.SubOvf or Op.MulOvf ? (int)r != r : op >= Op.AddOvfUn && op <= Op.MulOvfUn && (ulong)r > uint.MaxValue)) throw new OverflowException();
            // Unchecked results wrap to the operand width when Make narrows them.
            return Make(k, r);
        }

        /// <summary>
        /// Orders a against b: -1, 0 or 1, or 2 when a NaN makes the pair unordered.
        /// </summary>
        private static int Cmp(ValueBase a, StackValue b, bool unsigned)
        {
            // Uses the same pairing rules as a non-shift Bin.
            b = Arg(a, b, false);
            if (a.Kind == NodeKind.Double)
            {
                double p = ((FloatValue)a).Value, q = ((FloatValue)b).Value;
                // Every comparison with NaN is false, so a NaN falls through to 2; the unsigned
                // flag has no effect on F.
                return p < q ? -1 : p > q ? 1 : p == q ? 0 : 2;
            }
            // Unsigned order comes from reading the sign-extended values as ulong, which also
            // keeps 32-bit unsigned order: int32 -1 becomes ulong.MaxValue and sorts above 1, as
            // 4294967295 would.
            return unsigned ? ((ulong)S(a)).CompareTo((ulong)S(b)) : S(a).CompareTo(S(b));
        }

        /// <summary>
        /// Members shared by int32 and int64 values. Conversions follow IL's conv, conv.ovf and
        /// conv.ovf.un (the Wrapped/Alternate members); Plus is not, the other names map to
        /// div.un, rem.un, shr.un and the add/sub/mul .ovf and .ovf.un forms.
        /// </summary>
        private abstract class IntegerValue : ValueBase
        {
            /// <summary>
            /// The logical width, kept apart from Kind: an IntValue from a UInt8 conversion has
            /// Kind Int32 and Code UInt8. Box reads it when no target type is given.
            /// </summary>
            public ValueKind2 Code;

            /// <summary>
            /// Boxes the sign-extended value, and Box's casts restore the unsigned readings: a
            /// UInt32 holding the bits of -1 boxes as 4294967295.
            /// </summary>
            internal override object ConvertToType(Type type) => Box(S(this), type, Code);

            internal override bool HasValue() => IsNonZero();

            public override bool IsZero() => S(this) == 0;

            public override bool IsNonZero() => !IsZero();

            public override StackValue CreateOfKind(ValueKind2 kind) => Of(this, kind);

            /// <summary>
            /// Any non-zero value becomes 1 tagged Int1.
            /// </summary>
            public override IntValue ToBoolean() => new IntValue(IsNonZero() ? 1 : 0, ValueKind2.Int1);

            /// <summary>
            /// Plain conv truncates without a check: 300 to Int8 gives 44.
            /// </summary>
            public override IntValue ToSByte() => I(this, ValueKind2.Int8, 0);

            public override IntValue ToByte() => I(this, ValueKind2.UInt8, 0);

            public override IntValue ToInt16() => I(this, ValueKind2.Int16, 0);

            public override IntValue ToUInt16() => I(this, ValueKind2.UInt16, 0);

            public override IntValue ToInt32() => I(this, ValueKind2.Int32, 0);

            public override IntValue ToUInt32() => I(this, ValueKind2.UInt32, 0);

            /// <summary>
            /// The Alias members repeat the plain unchecked conversions.
            /// </summary>
            public override IntValue ToSByteAlias() => ToSByte();

            public override IntValue ToInt16Alias() => ToInt16();

            public override IntValue ToInt32Alias() => ToInt32();

            public override LongValue ToInt64Alias() => ToInt64();

            public override IntValue ToByteAlias() => ToByte();

            public override IntValue ToUInt16Alias() => ToUInt16();

            public override IntValue ToUInt32Alias() => ToUInt32();

            public override LongValue ToUInt64Alias() => ToUInt64();

            /// <summary>
            /// Mode 1 reads the source signed, so 200 to Int8 throws.
            /// </summary>
            public override IntValue ToCheckedSByte() => I(this, ValueKind2.Int8, 1);

            /// <summary>
            /// Mode 2 reads the source unsigned: int32 -1 reads as 4294967295, so it throws.
            /// </summary>
            public override IntValue ToWrappedSByte() => I(this, ValueKind2.Int8, 2);

            public override IntValue ToCheckedInt16() => I(this, ValueKind2.Int16, 1);

            public override IntValue ToWrappedInt16() => I(this, ValueKind2.Int16, 2);

            public override IntValue ToCheckedInt32() => I(this, ValueKind2.Int32, 1);

            public override IntValue ToWrappedInt32() => I(this, ValueKind2.Int32, 2);

            /// <summary>
            /// Never throws, since every signed reading fits Int64.
            /// </summary>
            public override LongValue ToCheckedInt64() => L(this, ValueKind2.Int64, 1);

            /// <summary>
            /// Throws only for an unsigned reading of 2^63 or more, which needs a 64-bit value with
            /// the top bit set.
            /// </summary>
            public override LongValue ToWrappedInt64() => L(this, ValueKind2.Int64, 2);

            public override IntValue ToCheckedByte() => I(this, ValueKind2.UInt8, 1);

            public override IntValue ToByteAlternate() => I(this, ValueKind2.UInt8, 2);

            /// <summary>
            /// Mode 1 to UInt16: a negative value throws through the sign test, and 70000 throws
            /// through truncation.
            /// </summary>
            public override IntValue ToUShortPrimary() => I(this, ValueKind2.UInt16, 1);

            public override IntValue ToUShortAlternate() => I(this, ValueKind2.UInt16, 2);

            public override IntValue ToUIntPrimary() => I(this, ValueKind2.UInt32, 1);

            public override IntValue ToUIntAlternate() => I(this, ValueKind2.UInt32, 2);

            /// <summary>
            /// Throws for any negative value; the mode 2 form below never throws, since an unsigned
            /// reading always fits 64 unsigned bits.
            /// </summary>
            public override LongValue ToULongPrimary() => L(this, ValueKind2.UInt64, 1);

            public override LongValue ToULongAlternate() => L(this, ValueKind2.UInt64, 2);

            public override FloatValue AsSingleVariant() => new FloatValue((float)S(this));

            public override FloatValue AsDoubleVariant() => new FloatValue((double)S(this));

            /// <summary>
            /// Reads the value unsigned from its own width, so int32 -1 gives 4294967295.0.
            /// </summary>
            public override FloatValue AsDecimalVariant() => new FloatValue((double)(ulong)U(this));

            /// <summary>
            /// Through N these are conv.i, conv.u, conv.ovf.i, conv.ovf.i.un, conv.ovf.u and
            /// conv.ovf.u.un, in the order declared here.
            /// </summary>
            public override ArithmeticValue LessThanOperator() => N(this, false, 0);

            public override ArithmeticValue GreaterThanOperator() => N(this, true, 0);

            public override ArithmeticValue EqualityOperator() => N(this, false, 1);

            public override ArithmeticValue InequalityOperator() => N(this, false, 2);

            /// <summary>
            /// conv.ovf.u: int32 -1 throws through Cv's sign test.
            /// </summary>
            public override ArithmeticValue LessOrEqualOperator() => N(this, true, 1);

            public override ArithmeticValue GreaterOrEqualOperator() => N(this, true, 2);

            /// <summary>
            /// Bitwise not, narrowed back by Make: ~5 gives -6 in either width.
            /// </summary>
            public override StackValue Plus() => Make(Kind, ~S(this));

            /// <summary>
            /// Negation wraps: int.MinValue negates to 2147483648 in 64 bits, and Make cuts it back
            /// to int.MinValue.
            /// </summary>
            public override StackValue Negate() => Make(Kind, -S(this));

            public override StackValue Add(StackValue other) => Bin(this, other, Op.Add);

            public override StackValue Subtract(StackValue other) => Bin(this, other, Op.Sub);

            public override StackValue Multiply(StackValue other) => Bin(this, other, Op.Mul);

            public override StackValue Divide(StackValue other) => Bin(this, other, Op.Div);

            public override StackValue Remainder(StackValue other) => Bin(this, other, Op.Rem);

            public override StackValue BitwiseAnd(StackValue other) => Bin(this, other, Op.And);

            public override StackValue BitwiseOr(StackValue other) => Bin(this, other, Op.Or);

            public override StackValue BitwiseXor(StackValue other) => Bin(this, other, Op.Xor);

            public override StackValue ShiftLeft(StackValue other) => Bin(this, other, Op.Shl);

            public override StackValue ShiftRight(StackValue other) => Bin(this, other, Op.Shr);

            /// <summary>
            /// Example: int32 -1 with 2 divides 4294967295 by 2 and gives 2147483647.
            /// </summary>
            public override StackValue LogicalAnd(StackValue other) => Bin(this, other, Op.DivUn);

            public override StackValue LogicalOr(StackValue other) => Bin(this, other, Op.RemUn);

            /// <summary>
            /// Unsigned right shift of the zero-extended 32 bits: int32 -8 by 1 gives 2147483644.
            /// </summary>
            public override StackValue Complement(StackValue other) => Bin(this, other, Op.ShrUn);

            public override StackValue Concatenate(StackValue other) => Bin(this, other, Op.AddOvf);

            public override StackValue Concatenate2(StackValue other) => Bin(this, other, Op.AddOvfUn);

            public override StackValue Coalesce(StackValue other) => Bin(this, other, Op.SubOvf);

            public override StackValue Coalesce2(StackValue other) => Bin(this, other, Op.SubOvfUn);

            public override StackValue Power(StackValue other) => Bin(this, other, Op.MulOvf);

            public override StackValue Power2(StackValue other) => Bin(this, other, Op.MulOvfUn);

            public override bool IsEqualTo(StackValue other) => Cmp(this, other, false) == 0;

            public override bool IsNotEqualTo(StackValue other) => Cmp(this, other, false) != 0;

            public override bool IsGreaterThan(StackValue other) => Cmp(this, other, false) == 1;

            public override bool IsGreaterOrEqual(StackValue other) => Cmp(this, other, false) is 0 or 1;

            public override bool IsLessOrEqual(StackValue other) => Cmp(this, other, false) is -1 or 0;

            public override bool IsSameValue(StackValue other) => Cmp(this, other, false) == 0;

            public override bool IsLessThan(StackValue other) => Cmp(this, other, false) == -1;

            /// <summary>
            /// Unsigned less-than: for an int32 pair, 1 is less than -1, because -1 reads as
            /// 4294967295.
            /// </summary>
            public override bool IsLessThanRaw(StackValue other) => Cmp(this, other, true) is -1 or 2;
        }

        private sealed class IntValue : IntegerValue
        {
            /// <summary>
            /// Arithmetic and ToInt64 read IntValue, and ToUInt64 reads UIntValue.
            /// </summary>
            public Int32Bits Operand;

            public IntValue(int value, ValueKind2 code = ValueKind2.Int32)
            {
                Kind = NodeKind.Int32;
                Operand.IntValue = value;
                Code = code;
            }

            /// <summary>
            /// Keeps the uint's bits: 4294967295 is stored as -1.
            /// </summary>
            public IntValue(uint value, ValueKind2 code) : this((int)value, code)
            {
            }

            internal override void CopyFrom(StackValue source)
            {
                // The cast throws InvalidCastException unless source is an IntValue.
                Operand = ((IntValue)source).Operand;
                Code = ((IntValue)source).Code;
            }

            /// <summary>
            /// A new object with the same bits and code, so a later CopyFrom on either object
            /// leaves the other unchanged.
            /// </summary>
            public override ValueBase Clone() => new IntValue(Operand.IntValue, Code);

            /// <summary>
            /// Sign-extends: -1 stays -1 as int64.
            /// </summary>
            public override LongValue ToInt64() => new LongValue(Operand.IntValue, ValueKind2.Int64);

            /// <summary>
            /// Zero-extends through UIntValue, so -1 becomes 4294967295; U relies on this.
            /// </summary>
            public override LongValue ToUInt64() => new LongValue((ulong)Operand.UIntValue, ValueKind2.UInt64);
        }

        private sealed class LongValue : IntegerValue
        {
            public Int64Bits Payload;

            public LongValue(long value, ValueKind2 code)
            {
                Kind = NodeKind.Int64;
                Payload.LongValue = value;
                Code = code;
            }

            /// <summary>
            /// Reinterprets the bits: ulong.MaxValue is stored as -1.
            /// </summary>
            public LongValue(ulong value, ValueKind2 code) : this((long)value, code)
            {
            }

            internal override void CopyFrom(StackValue source)
            {
                // The cast throws InvalidCastException unless source is a LongValue.
                Payload = ((LongValue)source).Payload;
                Code = ((LongValue)source).Code;
            }

            public override ValueBase Clone() => new LongValue(Payload.LongValue, Code);

            /// <summary>
            /// Keeps the bits but sets Code to Int64, so a UInt64-coded value reads as signed
            /// afterwards.
            /// </summary>
            public override LongValue ToInt64() => new LongValue(Payload.LongValue, ValueKind2.Int64);

            public override LongValue ToUInt64() => new LongValue(Payload.ULongValue, ValueKind2.UInt64);
        }

        /// <summary>
        /// A native int value; its members follow IntegerValue's.
        /// </summary>
        private partial class ArithmeticValue
        {
            /// <summary>
            /// Its size follows the process, which Bin and N check through IntPtr.Size.
            /// </summary>
            public nint Value;

            public ArithmeticValue(nint value)
            {
                Kind = NodeKind.NativeInt;
                Value = value;
            }

            internal override void CopyFrom(StackValue source)
            {
                // Copies only the value; the cast throws unless source is an ArithmeticValue.
                Value = ((ArithmeticValue)source).Value;
            }

            public override ValueBase Clone() => new ArithmeticValue(Value);

            /// <summary>
            /// With no type, or with object, boxes as IntPtr; the Int64 code decides only for types
            /// that Box has no arm for.
            /// </summary>
            internal override object ConvertToType(Type type) => Box(Value, type == null || type == typeof(object) ? typeof(IntPtr) : type, ValueKind2.Int64);

            internal override bool HasValue() => IsNonZero();

            public override bool IsZero() => Value == 0;

            public override bool IsNonZero() => !IsZero();

            public override StackValue CreateOfKind(ValueKind2 kind) => Of(this, kind);

            public override IntValue ToBoolean() => new IntValue(IsNonZero() ? 1 : 0, ValueKind2.Int1);

            /// <summary>
            /// Conversions go through Cv as IntegerValue's do; S and U read this value through
            /// ToInt64 and ToUInt64 below.
            /// </summary>
            public override IntValue ToSByte() => I(this, ValueKind2.Int8, 0);

            public override IntValue ToByte() => I(this, ValueKind2.UInt8, 0);

            public override IntValue ToInt16() => I(this, ValueKind2.Int16, 0);

            public override IntValue ToUInt16() => I(this, ValueKind2.UInt16, 0);

            public override IntValue ToInt32() => I(this, ValueKind2.Int32, 0);

            public override IntValue ToUInt32() => I(this, ValueKind2.UInt32, 0);

            public override LongValue ToInt64() => new LongValue((long)Value, ValueKind2.Int64);

            /// <summary>
            /// Casting through nuint zero-extends: in a 32-bit process -1 becomes 4294967295, in a
            /// 64-bit one ulong.MaxValue.
            /// </summary>
            public override LongValue ToUInt64() => new LongValue((ulong)(nuint)Value, ValueKind2.UInt64);

            public override IntValue ToSByteAlias() => ToSByte();

            public override IntValue ToInt16Alias() => ToInt16();

            public override IntValue ToInt32Alias() => ToInt32();

            public override LongValue ToInt64Alias() => ToInt64();

            public override IntValue ToByteAlias() => ToByte();

            public override IntValue ToUInt16Alias() => ToUInt16();

            public override IntValue ToUInt32Alias() => ToUInt32();

            public override LongValue ToUInt64Alias() => ToUInt64();

            public override IntValue ToCheckedSByte() => I(this, ValueKind2.Int8, 1);

            public override IntValue ToWrappedSByte() => I(this, ValueKind2.Int8, 2);

            public override IntValue ToCheckedInt16() => I(this, ValueKind2.Int16, 1);

            public override IntValue ToWrappedInt16() => I(this, ValueKind2.Int16, 2);

            public override IntValue ToCheckedInt32() => I(this, ValueKind2.Int32, 1);

            public override IntValue ToWrappedInt32() => I(this, ValueKind2.Int32, 2);

            public override LongValue ToCheckedInt64() => L(this, ValueKind2.Int64, 1);

            public override LongValue ToWrappedInt64() => L(this, ValueKind2.Int64, 2);

            public override IntValue ToCheckedByte() => I(this, ValueKind2.UInt8, 1);

            public override IntValue ToByteAlternate() => I(this, ValueKind2.UInt8, 2);

            public override IntValue ToUShortPrimary() => I(this, ValueKind2.UInt16, 1);

            public override IntValue ToUShortAlternate() => I(this, ValueKind2.UInt16, 2);

            public override IntValue ToUIntPrimary() => I(this, ValueKind2.UInt32, 1);

            public override IntValue ToUIntAlternate() => I(this, ValueKind2.UInt32, 2);

            public override LongValue ToULongPrimary() => L(this, ValueKind2.UInt64, 1);

            public override LongValue ToULongAlternate() => L(this, ValueKind2.UInt64, 2);

            public override FloatValue AsSingleVariant() => new FloatValue((float)Value);

            public override FloatValue AsDoubleVariant() => new FloatValue((double)Value);

            /// <summary>
            /// Reads the value as unsigned at native width.
            /// </summary>
            public override FloatValue AsDecimalVariant() => new FloatValue((double)(nuint)Value);

            public override ArithmeticValue LessThanOperator() => N(this, false, 0);

            public override ArithmeticValue GreaterThanOperator() => N(this, true, 0);

            public override ArithmeticValue EqualityOperator() => N(this, false, 1);

            public override ArithmeticValue InequalityOperator() => N(this, false, 2);

            public override ArithmeticValue LessOrEqualOperator() => N(this, true, 1);

            public override ArithmeticValue GreaterOrEqualOperator() => N(this, true, 2);

            /// <summary>
            /// Make narrows the not and negation results back to 32 bits in a 32-bit process.
            /// </summary>
            public override StackValue Plus() => Make(Kind, ~S(this));

            public override StackValue Negate() => Make(Kind, -S(this));

            /// <summary>
            /// Shares Bin with the other integer kinds, so mixing with int32 yields native int.
            /// </summary>
            public override StackValue Add(StackValue other) => Bin(this, other, Op.Add);

            public override StackValue Subtract(StackValue other) => Bin(this, other, Op.Sub);

            public override StackValue Multiply(StackValue other) => Bin(this, other, Op.Mul);

            public override StackValue Divide(StackValue other) => Bin(this, other, Op.Div);

            public override StackValue Remainder(StackValue other) => Bin(this, other, Op.Rem);

            public override StackValue BitwiseAnd(StackValue other) => Bin(this, other, Op.And);

            public override StackValue BitwiseOr(StackValue other) => Bin(this, other, Op.Or);

            public override StackValue BitwiseXor(StackValue other) => Bin(this, other, Op.Xor);

            public override StackValue ShiftLeft(StackValue other) => Bin(this, other, Op.Shl);

            public override StackValue ShiftRight(StackValue other) => Bin(this, other, Op.Shr);

            public override StackValue LogicalAnd(StackValue other) => Bin(this, other, Op.DivUn);

            public override StackValue LogicalOr(StackValue other) => Bin(this, other, Op.RemUn);

            public override StackValue Complement(StackValue other) => Bin(this, other, Op.ShrUn);

            public override StackValue Concatenate(StackValue other) => Bin(this, other, Op.AddOvf);

            public override StackValue Concatenate2(StackValue other) => Bin(this, other, Op.AddOvfUn);

            public override StackValue Coalesce(StackValue other) => Bin(this, other, Op.SubOvf);

            public override StackValue Coalesce2(StackValue other) => Bin(this, other, Op.SubOvfUn);

            public override StackValue Power(StackValue other) => Bin(this, other, Op.MulOvf);

            public override StackValue Power2(StackValue other) => Bin(this, other, Op.MulOvfUn);

            /// <summary>
            /// Both sides are sign-extended through S, so native int compares with int32 by value:
            /// -1 equals -1.
            /// </summary>
            public override bool IsEqualTo(StackValue other) => Cmp(this, other, false) == 0;

            public override bool IsNotEqualTo(StackValue other) => Cmp(this, other, false) != 0;

            public override bool IsGreaterThan(StackValue other) => Cmp(this, other, false) == 1;

            public override bool IsGreaterOrEqual(StackValue other) => Cmp(this, other, false) is 0 or 1;

            public override bool IsLessOrEqual(StackValue other) => Cmp(this, other, false) is -1 or 0;

            public override bool IsSameValue(StackValue other) => Cmp(this, other, false) == 0;
        }

        /// <summary>
        /// F: IL defines no bitwise, shift, unsigned or overflow-checked arithmetic and no not for
        /// it, so those throw. The .un conversions read the number as it is.
        /// </summary>
        private partial class FloatValue
        {
            /// <summary>
            /// F has only one reading, so the .un form reuses the checked byte conversion.
            /// </summary>
            public override IntValue ToByteAlternate() => ToCheckedByte();

            /// <summary>
            /// The checked cast truncates toward zero and throws OverflowException when the result
            /// is out of range or the value is NaN: 65535.9 gives 65535, and 70000.0 throws.
            /// </summary>
            public override IntValue ToUShortPrimary() => new IntValue(checked((ushort)Value), ValueKind2.UInt16);

            public override IntValue ToUShortAlternate() => ToUShortPrimary();

            public override IntValue ToUIntPrimary() => new IntValue(checked((uint)Value), ValueKind2.UInt32);

            public override IntValue ToUIntAlternate() => ToUIntPrimary();

            /// <summary>
            /// The same rule at 64 bits: -1.0 throws, while 1e19 fits.
            /// </summary>
            public override LongValue ToULongPrimary() => new LongValue(checked((ulong)Value), ValueKind2.UInt64);

            public override LongValue ToULongAlternate() => ToULongPrimary();

            public override FloatValue AsSingleVariant() => new FloatValue((float)Value);

            public override FloatValue AsDoubleVariant() => new FloatValue(Value);

            /// <summary>
            /// F has no unsigned reading, so the value passes through.
            /// </summary>
            public override FloatValue AsDecimalVariant() => new FloatValue(Value);

            /// <summary>
            /// Unchecked: in-range values truncate toward zero, and out-of-range values are not
            /// checked here.
            /// </summary>
            public override ArithmeticValue LessThanOperator() => new ArithmeticValue((nint)Value);

            /// <summary>
            /// Going through nuint lets values above nint's range, but within nuint's, keep their
            /// bits.
            /// </summary>
            public override ArithmeticValue GreaterThanOperator() => new ArithmeticValue((nint)(nuint)Value);

            /// <summary>
            /// Checked: NaN or an out-of-range value throws OverflowException; InequalityOperator
            /// reuses it.
            /// </summary>
            public override ArithmeticValue EqualityOperator() => new ArithmeticValue(checked((nint)Value));

            public override ArithmeticValue InequalityOperator() => EqualityOperator();

            /// <summary>
            /// Checked against nuint's range, so -1.5 throws while -0.5 truncates to 0; the nuint
            /// result is then reinterpreted as nint.
            /// </summary>
            public override ArithmeticValue LessOrEqualOperator() => new ArithmeticValue((nint)checked((nuint)Value));

            public override ArithmeticValue GreaterOrEqualOperator() => LessOrEqualOperator();

            /// <summary>
            /// IL's not has no F form.
            /// </summary>
            public override StackValue Plus() => throw new UnsupportedOperandException();

            public override StackValue Negate() => new FloatValue(-Value);

            /// <summary>
            /// Bin takes its F path, and b must also be F or Arg throws.
            /// </summary>
            public override StackValue Add(StackValue other) => Bin(this, other, Op.Add);

            public override StackValue Subtract(StackValue other) => Bin(this, other, Op.Sub);

            public override StackValue Multiply(StackValue other) => Bin(this, other, Op.Mul);

            public override StackValue Divide(StackValue other) => Bin(this, other, Op.Div);

            public override StackValue Remainder(StackValue other) => Bin(this, other, Op.Rem);

            /// <summary>
            /// The bitwise, shift and overflow forms here all reach Bin and throw: shifts fail in
            /// Arg because the value is F, and the rest fail on the op check.
            /// </summary>
            public override StackValue BitwiseAnd(StackValue other) => Bin(this, other, Op.And);

            public override StackValue BitwiseOr(StackValue other) => Bin(this, other, Op.Or);

            public override StackValue BitwiseXor(StackValue other) => Bin(this, other, Op.Xor);

            public override StackValue ShiftLeft(StackValue other) => Bin(this, other, Op.Shl);

            public override StackValue ShiftRight(StackValue other) => Bin(this, other, Op.Shr);

            public override StackValue LogicalAnd(StackValue other) => Bin(this, other, Op.DivUn);

            public override StackValue LogicalOr(StackValue other) => Bin(this, other, Op.RemUn);

            public override StackValue Complement(StackValue other) => Bin(this, other, Op.ShrUn);

            public override StackValue Concatenate(StackValue other) => Bin(this, other, Op.AddOvf);

            public override StackValue Concatenate2(StackValue other) => Bin(this, other, Op.AddOvfUn);

            public override StackValue Coalesce(StackValue other) => Bin(this, other, Op.SubOvf);

            public override StackValue Coalesce2(StackValue other) => Bin(this, other, Op.SubOvfUn);

            public override StackValue Power(StackValue other) => Bin(this, other, Op.MulOvf);

            public override StackValue Power2(StackValue other) => Bin(this, other, Op.MulOvfUn);

            /// <summary>
            /// With a NaN, Cmp returns 2, so every test here is false except IsNotEqualTo and
            /// IsLessThanRaw.
            /// </summary>
            public override bool IsEqualTo(StackValue other) => Cmp(this, other, false) == 0;

            public override bool IsNotEqualTo(StackValue other) => Cmp(this, other, false) != 0;

            public override bool IsGreaterThan(StackValue other) => Cmp(this, other, false) == 1;

            public override bool IsGreaterOrEqual(StackValue other) => Cmp(this, other, false) is 0 or 1;

            public override bool IsLessOrEqual(StackValue other) => Cmp(this, other, false) is -1 or 0;

            public override bool IsSameValue(StackValue other) => Cmp(this, other, false) == 0;

            public override bool IsLessThan(StackValue other) => Cmp(this, other, false) == -1;

            /// <summary>
            /// Unordered counts as less, so a NaN on either side gives true.
            /// </summary>
            public override bool IsLessThanRaw(StackValue other) => Cmp(this, other, true) is -1 or 2;
        }
    }
}
