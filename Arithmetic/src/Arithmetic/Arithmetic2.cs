/*
 * Compiles a reflected method or constructor into a delegate that takes a target and an object
 * array of arguments and returns an object. Arguments are copied from the array into typed locals
 * and passed by value or by address, and positions the key marks as field arguments receive the
 * address of a mapped field instead. After the call, every by-ref position is written back into
 * the same array. Delegates are cached in one of two dictionaries chosen by nonVirtual.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Arithmetic
{
    internal partial class Arithmetic2
    {
        internal partial class ExecutionFrame
        {
            /// <summary>
            /// Returns the cached delegate for key if present; nonVirtual picks both the cache
            /// searched and whether call or callvirt is emitted.
            /// </summary>
            private static InvokeDelegate CreateInvoker(MethodBase method, bool nonVirtual, InvokeKey key)
            {
                InvokeDelegate cached = null;
                if (nonVirtual)
                {
                    if (staticInvokers.TryGetValue(key, out cached))
                    {
                        return cached;
                    }
                }
                else if (instanceInvokers.TryGetValue(key, out cached)) return cached;
                // Null for constructors, which selects the ConstructorInfo call path and a null
                // result below.
                MethodInfo methodInfo = method as MethodInfo;
                // Argument 0 is the target and argument 1 the argument array; the final true skips
                // visibility checks so non-public members can be called.
                DynamicMethod dynamicMethod = new DynamicMethod(string.Empty, typeof(Object), new Type[] { typeof(Object), typeof(Object[]) }, typeof(Arithmetic2), true);
                ILGenerator il = dynamicMethod.GetILGenerator();
                ParameterInfo[] parameters = method.GetParameters();
                Type[] parameterTypes = new Type[parameters.Length];
                int localCount;
                LocalBuilder[] locals;
                InvokeDelegate invoker;
                // By-ref types are stripped to their element type so locals hold plain values
                // whose addresses can be passed; for example (int, ref string) gives locals of int
                // and string.
                for (int i = 0; i < parameterTypes.Length; i++)
                    if (parameters[i].ParameterType.IsByRef)
                        parameterTypes[i] = parameters[i].ParameterType.GetElementType();
                    else
                        parameterTypes[i] = parameters[i].ParameterType;
                localCount = parameterTypes.Length;
                // A struct target needs one extra local, the last slot, holding a managed
                // reference into the boxed target.
                if (method.DeclaringType.IsValueType) localCount++;
                locals = new LocalBuilder[localCount];
                for (int i = 0; i < parameterTypes.Length; i++)
                    if (key.IsFieldArgument(i)) locals[i] = il.DeclareLocal(typeof(Object)); else locals[i] = il.DeclareLocal(parameterTypes[i]);
                if (method.DeclaringType.IsValueType) locals[locals.Length - 1] = il.DeclareLocal(method.DeclaringType.MakeByRefType());
                for (int i = 0; i < parameterTypes.Length; i++)
                {
                    // Loads args[i], unboxes or casts it unless it is a field argument, and stores
                    // it in locals[i].
                    il.Emit(OpCodes.Ldarg_1);
                    EmitLoadInt(il, i);
                    il.Emit(OpCodes.Ldelem_Ref);
                    if (!key.IsFieldArgument(i)) if (parameterTypes[i].IsValueType) il.Emit(OpCodes.Unbox_Any, parameterTypes[i]); else if (parameterTypes[i] != typeof(Object)) il.Emit(OpCodes.Castclass, parameterTypes[i]);
                    il.Emit(OpCodes.Stloc, locals[i]);
                }
                if (!method.IsStatic)
                {
                    il.Emit(OpCodes.Ldarg_0);
                    if (method.DeclaringType.IsValueType)
                    {
                        // Unbox yields a reference into the boxed target rather than a copy, so
                        // changes made by the call land in the object the caller passed.
                        il.Emit(OpCodes.Unbox, method.DeclaringType);
                        il.Emit(OpCodes.Stloc, locals[locals.Length - 1]);
                        il.Emit(OpCodes.Ldloc_S, locals[locals.Length - 1]);
                    }
                    else
                        il.Emit(OpCodes.Castclass, method.DeclaringType);
                }
                for (int i = 0; i < parameterTypes.Length; i++)
                    if (!key.IsFieldArgument(i)) if (parameters[i].ParameterType.IsByRef) il.Emit(OpCodes.Ldloca_S, locals[i]); else il.Emit(OpCodes.Ldloc, locals[i]); else
                    {
                        ParameterMapping mapping = key.GetMapping(i);
                        // An instance field is reached through the owner in locals[i], unboxed in
                        // place when the owner is a struct so the field is written inside that
                        // box.
                        if (mapping.TargetField.IsStatic)
                            il.Emit(OpCodes.Ldsflda, mapping.TargetField);
                        else if (mapping.TargetField.DeclaringType.IsValueType)
                        {
                            il.Emit(OpCodes.Ldloc, locals[i]);
                            il.Emit(OpCodes.Unbox, mapping.TargetField.DeclaringType);
                            il.Emit(OpCodes.Ldflda, mapping.TargetField);
                        }
                        else
                        {
                            il.Emit(OpCodes.Ldloc, locals[i]);
                            il.Emit(OpCodes.Castclass, mapping.TargetField.DeclaringType);
                            il.Emit(OpCodes.Ldflda, mapping.TargetField);
                        }
                    }
                if (nonVirtual) if (methodInfo != null)
                        il.EmitCall(OpCodes.Call, methodInfo, null); else il.Emit(OpCodes.Call, method as ConstructorInfo); else if (methodInfo != null)
                        il.EmitCall(OpCodes.Callvirt, methodInfo, null); else il.Emit(OpCodes.Callvirt, method as ConstructorInfo);
                // Leaves the boxed result on the stack, or null for void methods and constructors;
                // a by-ref return is dereferenced first, so the value is returned.
                if (methodInfo == null || methodInfo.ReturnType == typeof(void)) il.Emit(OpCodes.Ldnull); else if (methodInfo.ReturnType.IsByRef)
                {
                    Type returnType = methodInfo.ReturnType.GetElementType();
                    if (returnType.IsValueType) il.Emit(OpCodes.Ldobj, returnType); else il.Emit(OpCodes.Ldind_Ref);
                    if (returnType.IsValueType) il.Emit(OpCodes.Box, returnType);
                }
                else if (methodInfo.ReturnType.IsValueType) il.Emit(OpCodes.Box, methodInfo.ReturnType);
                // Each write-back pushes and consumes its own three values, so the result stays
                // beneath them on the stack until ret.
                for (int i = 0; i < parameterTypes.Length; i++)
                    if (parameters[i].ParameterType.IsByRef)
                        if (!key.IsFieldArgument(i))
                        {
                            // Copies the local, possibly changed by the callee, back into args[i],
                            // boxing value types.
                            il.Emit(OpCodes.Ldarg_1);
                            EmitLoadInt(il, i);
                            il.Emit(OpCodes.Ldloc, locals[i]);
                            if (locals[i].LocalType.IsValueType) il.Emit(OpCodes.Box, locals[i].LocalType);
                            il.Emit(OpCodes.Stelem_Ref);
                        }
                        else
                        {
                            ParameterMapping mapping = key.GetMapping(i);
                            // A static field's current value replaces args[i]; for an instance
                            // field the owner is stored again, its field already updated in place.
                            if (mapping.TargetField.IsStatic)
                            {
                                il.Emit(OpCodes.Ldarg_1);
                                EmitLoadInt(il, i);
                                il.Emit(OpCodes.Ldsfld, mapping.TargetField);
                                if (mapping.TargetField.FieldType.IsValueType) il.Emit(OpCodes.Box, mapping.TargetField.FieldType);
                                il.Emit(OpCodes.Stelem_Ref);
                            }
                            else
                            {
                                il.Emit(OpCodes.Ldarg_1);
                                EmitLoadInt(il, i);
                                il.Emit(OpCodes.Ldloc, locals[i]);
                                if (locals[i].LocalType.IsValueType) il.Emit(OpCodes.Box, locals[i].LocalType);
                                il.Emit(OpCodes.Stelem_Ref);
                            }
                        }
                il.Emit(OpCodes.Ret);
                invoker = (InvokeDelegate) dynamicMethod.CreateDelegate(typeof(InvokeDelegate));
                // Reached only after a cache miss, so later calls with an equal key reuse this
                // delegate.
                if (nonVirtual) staticInvokers.Add(key, invoker); else instanceInvokers.Add(key, invoker);
                return invoker;
            }
        }
    }
}
