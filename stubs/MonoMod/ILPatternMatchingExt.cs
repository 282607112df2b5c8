// Stand-in for MonoMod.Cil's instruction matchers (Instruction.MatchXxx). Each accepts the short and
// long forms of its opcode (ldloc.0-3/ldloc.s/ldloc, brfalse.s/brfalse, ldc.i4.0-8/ldc.i4.s/ldc.i4 ...),
// and compares members by declaring type and name, whether the operand is a Cecil reference (the
// body's own) or a reflection member (emitted by a manipulator).
using System;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using OpCode = Mono.Cecil.Cil.OpCode;

namespace MonoMod.Cil
{
    public static class ILPatternMatchingExt
    {
        public static bool Match(this Instruction instr, OpCode opcode) => instr.OpCode == opcode;
        public static bool Match<T>(this Instruction instr, OpCode opcode, T value) => instr.OpCode == opcode && Equals(instr.Operand, value);

        // Arithmetic and plain opcodes.
        public static bool MatchAdd(this Instruction instr) => instr.OpCode.Code == Code.Add;
        public static bool MatchSub(this Instruction instr) => instr.OpCode.Code == Code.Sub;
        public static bool MatchMul(this Instruction instr) => instr.OpCode.Code == Code.Mul;
        public static bool MatchDiv(this Instruction instr) => instr.OpCode.Code == Code.Div;
        public static bool MatchAnd(this Instruction instr) => instr.OpCode.Code == Code.And;
        public static bool MatchOr(this Instruction instr) => instr.OpCode.Code == Code.Or;
        public static bool MatchNeg(this Instruction instr) => instr.OpCode.Code == Code.Neg;
        public static bool MatchNot(this Instruction instr) => instr.OpCode.Code == Code.Not;
        public static bool MatchCeq(this Instruction instr) => instr.OpCode.Code == Code.Ceq;
        public static bool MatchCgt(this Instruction instr) => instr.OpCode.Code == Code.Cgt;
        public static bool MatchClt(this Instruction instr) => instr.OpCode.Code == Code.Clt;
        public static bool MatchDup(this Instruction instr) => instr.OpCode.Code == Code.Dup;
        public static bool MatchPop(this Instruction instr) => instr.OpCode.Code == Code.Pop;
        public static bool MatchNop(this Instruction instr) => instr.OpCode.Code == Code.Nop;
        public static bool MatchRet(this Instruction instr) => instr.OpCode.Code == Code.Ret;
        public static bool MatchLdnull(this Instruction instr) => instr.OpCode.Code == Code.Ldnull;
        public static bool MatchConvR4(this Instruction instr) => instr.OpCode.Code == Code.Conv_R4;
        public static bool MatchConvI4(this Instruction instr) => instr.OpCode.Code == Code.Conv_I4;

        // Constants.
        public static bool MatchLdcI4(this Instruction instr, int value) => instr.MatchLdcI4(out int found) && found == value;
        public static bool MatchLdcI4(this Instruction instr, out int value)
        {
            int? found = instr.OpCode.Code switch
            {
                Code.Ldc_I4_M1 => -1,
                Code.Ldc_I4_0 => 0,
                Code.Ldc_I4_1 => 1,
                Code.Ldc_I4_2 => 2,
                Code.Ldc_I4_3 => 3,
                Code.Ldc_I4_4 => 4,
                Code.Ldc_I4_5 => 5,
                Code.Ldc_I4_6 => 6,
                Code.Ldc_I4_7 => 7,
                Code.Ldc_I4_8 => 8,
                Code.Ldc_I4_S or Code.Ldc_I4 => Convert.ToInt32(instr.Operand),
                _ => null,
            };
            value = found ?? 0;
            return found.HasValue;
        }
        public static bool MatchLdcI8(this Instruction instr, long value) => instr.MatchLdcI8(out long found) && found == value;
        public static bool MatchLdcI8(this Instruction instr, out long value)
        {
            bool ok = instr.OpCode.Code == Code.Ldc_I8;
            value = ok ? Convert.ToInt64(instr.Operand) : 0;
            return ok;
        }
        public static bool MatchLdcR4(this Instruction instr, float value) => instr.MatchLdcR4(out float found) && found == value;
        public static bool MatchLdcR4(this Instruction instr, out float value)
        {
            bool ok = instr.OpCode.Code == Code.Ldc_R4;
            value = ok ? Convert.ToSingle(instr.Operand) : 0;
            return ok;
        }
        public static bool MatchLdcR8(this Instruction instr, double value) => instr.MatchLdcR8(out double found) && found == value;
        public static bool MatchLdcR8(this Instruction instr, out double value)
        {
            bool ok = instr.OpCode.Code == Code.Ldc_R8;
            value = ok ? Convert.ToDouble(instr.Operand) : 0;
            return ok;
        }
        public static bool MatchLdstr(this Instruction instr, string value) => instr.MatchLdstr(out string found) && found == value;
        public static bool MatchLdstr(this Instruction instr, out string value)
        {
            bool ok = instr.OpCode.Code == Code.Ldstr;
            value = ok ? instr.Operand as string : null;
            return ok;
        }

        // Locals and arguments.
        public static bool MatchLdloc(this Instruction instr, int index) => instr.MatchLdloc(out int found) && found == index;
        public static bool MatchLdloc(this Instruction instr, out int index) => Number(instr, out index, Code.Ldloc_0, Code.Ldloc_1, Code.Ldloc_2, Code.Ldloc_3, Code.Ldloc_S, Code.Ldloc);
        public static bool MatchStloc(this Instruction instr, int index) => instr.MatchStloc(out int found) && found == index;
        public static bool MatchStloc(this Instruction instr, out int index) => Number(instr, out index, Code.Stloc_0, Code.Stloc_1, Code.Stloc_2, Code.Stloc_3, Code.Stloc_S, Code.Stloc);
        public static bool MatchLdloca(this Instruction instr, int index) => instr.MatchLdloca(out int found) && found == index;
        public static bool MatchLdloca(this Instruction instr, out int index) => Number(instr, out index, null, null, null, null, Code.Ldloca_S, Code.Ldloca);
        public static bool MatchLdarg(this Instruction instr, int index) => instr.MatchLdarg(out int found) && found == index;
        public static bool MatchLdarg(this Instruction instr, out int index) => Number(instr, out index, Code.Ldarg_0, Code.Ldarg_1, Code.Ldarg_2, Code.Ldarg_3, Code.Ldarg_S, Code.Ldarg);
        public static bool MatchStarg(this Instruction instr, int index) => instr.MatchStarg(out int found) && found == index;
        public static bool MatchStarg(this Instruction instr, out int index) => Number(instr, out index, null, null, null, null, Code.Starg_S, Code.Starg);
        public static bool MatchLdarga(this Instruction instr, int index) => instr.MatchLdarga(out int found) && found == index;
        public static bool MatchLdarga(this Instruction instr, out int index) => Number(instr, out index, null, null, null, null, Code.Ldarga_S, Code.Ldarga);

        static bool Number(Instruction instr, out int index, Code? c0, Code? c1, Code? c2, Code? c3, Code shortForm, Code longForm)
        {
            Code code = instr.OpCode.Code;
            int? found = code == c0 ? 0 : code == c1 ? 1 : code == c2 ? 2 : code == c3 ? 3
                : code == shortForm || code == longForm ? OperandNumber(instr.Operand) : null;
            index = found ?? -1;
            return found.HasValue;
        }

        /// <summary>The local or argument number an operand stands for (arguments count `this` as 0).</summary>
        internal static int? OperandNumber(object operand) => operand switch
        {
            VariableDefinition v => v.Index,
            ParameterDefinition p => p.Index < 0 ? 0 : p.Sequence,
            int n => n,
            short n => n,
            sbyte n => n,
            byte n => n,
            ushort n => n,
            _ => null,
        };

        // Branches.
        public static bool MatchBr(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Br_S, Code.Br);
        public static bool MatchBr(this Instruction instr, ILLabel label) => instr.MatchBr(out ILLabel found) && found == label;
        public static bool MatchBrfalse(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Brfalse_S, Code.Brfalse);
        public static bool MatchBrfalse(this Instruction instr, ILLabel label) => instr.MatchBrfalse(out ILLabel found) && found == label;
        public static bool MatchBrtrue(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Brtrue_S, Code.Brtrue);
        public static bool MatchBrtrue(this Instruction instr, ILLabel label) => instr.MatchBrtrue(out ILLabel found) && found == label;
        public static bool MatchBeq(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Beq_S, Code.Beq);
        public static bool MatchBneUn(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Bne_Un_S, Code.Bne_Un);
        public static bool MatchBge(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Bge_S, Code.Bge);
        public static bool MatchBgt(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Bgt_S, Code.Bgt);
        public static bool MatchBle(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Ble_S, Code.Ble);
        public static bool MatchBlt(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Blt_S, Code.Blt);
        public static bool MatchLeave(this Instruction instr, out ILLabel label) => Branch(instr, out label, Code.Leave_S, Code.Leave);

        static bool Branch(Instruction instr, out ILLabel label, Code shortForm, Code longForm)
        {
            bool ok = instr.OpCode.Code == shortForm || instr.OpCode.Code == longForm;
            label = ok ? instr.Operand as ILLabel : null;
            return ok;
        }

        // Fields.
        public static bool MatchLdfld(this Instruction instr, out FieldReference field) => FieldOp(instr, Code.Ldfld, out field);
        public static bool MatchLdfld(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Ldfld && IsField(instr.Operand, type, name);
        public static bool MatchLdfld<T>(this Instruction instr, string name) => instr.MatchLdfld(typeof(T), name);
        public static bool MatchLdfld(this Instruction instr, FieldInfo field) => instr.OpCode.Code == Code.Ldfld && IsField(instr.Operand, field);
        public static bool MatchLdflda(this Instruction instr, out FieldReference field) => FieldOp(instr, Code.Ldflda, out field);
        public static bool MatchLdflda(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Ldflda && IsField(instr.Operand, type, name);
        public static bool MatchLdflda<T>(this Instruction instr, string name) => instr.MatchLdflda(typeof(T), name);
        public static bool MatchStfld(this Instruction instr, out FieldReference field) => FieldOp(instr, Code.Stfld, out field);
        public static bool MatchStfld(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Stfld && IsField(instr.Operand, type, name);
        public static bool MatchStfld<T>(this Instruction instr, string name) => instr.MatchStfld(typeof(T), name);
        public static bool MatchStfld(this Instruction instr, FieldInfo field) => instr.OpCode.Code == Code.Stfld && IsField(instr.Operand, field);
        public static bool MatchLdsfld(this Instruction instr, out FieldReference field) => FieldOp(instr, Code.Ldsfld, out field);
        public static bool MatchLdsfld(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Ldsfld && IsField(instr.Operand, type, name);
        public static bool MatchLdsfld<T>(this Instruction instr, string name) => instr.MatchLdsfld(typeof(T), name);
        public static bool MatchLdsfld(this Instruction instr, FieldInfo field) => instr.OpCode.Code == Code.Ldsfld && IsField(instr.Operand, field);
        public static bool MatchStsfld(this Instruction instr, out FieldReference field) => FieldOp(instr, Code.Stsfld, out field);
        public static bool MatchStsfld(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Stsfld && IsField(instr.Operand, type, name);
        public static bool MatchStsfld<T>(this Instruction instr, string name) => instr.MatchStsfld(typeof(T), name);
        public static bool MatchStsfld(this Instruction instr, FieldInfo field) => instr.OpCode.Code == Code.Stsfld && IsField(instr.Operand, field);

        static bool FieldOp(Instruction instr, Code code, out FieldReference field)
        {
            bool ok = instr.OpCode.Code == code;
            field = ok ? AsFieldReference(instr.Operand) : null;
            return ok;
        }

        // Calls.
        public static bool MatchCall(this Instruction instr, out MethodReference method) => MethodOp(instr, out method, Code.Call);
        public static bool MatchCall(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Call && IsMethod(instr.Operand, type, name);
        public static bool MatchCall<T>(this Instruction instr, string name) => instr.MatchCall(typeof(T), name);
        public static bool MatchCall(this Instruction instr, MethodBase method) => instr.OpCode.Code == Code.Call && IsMethod(instr.Operand, method);
        public static bool MatchCallvirt(this Instruction instr, out MethodReference method) => MethodOp(instr, out method, Code.Callvirt);
        public static bool MatchCallvirt(this Instruction instr, Type type, string name) => instr.OpCode.Code == Code.Callvirt && IsMethod(instr.Operand, type, name);
        public static bool MatchCallvirt<T>(this Instruction instr, string name) => instr.MatchCallvirt(typeof(T), name);
        public static bool MatchCallvirt(this Instruction instr, MethodBase method) => instr.OpCode.Code == Code.Callvirt && IsMethod(instr.Operand, method);
        public static bool MatchCallOrCallvirt(this Instruction instr, out MethodReference method) => MethodOp(instr, out method, Code.Call, Code.Callvirt);
        public static bool MatchCallOrCallvirt(this Instruction instr, Type type, string name) => IsCall(instr) && IsMethod(instr.Operand, type, name);
        public static bool MatchCallOrCallvirt<T>(this Instruction instr, string name) => instr.MatchCallOrCallvirt(typeof(T), name);
        public static bool MatchCallOrCallvirt(this Instruction instr, MethodBase method) => IsCall(instr) && IsMethod(instr.Operand, method);
        public static bool MatchNewobj(this Instruction instr, out MethodReference ctor) => MethodOp(instr, out ctor, Code.Newobj);
        public static bool MatchNewobj(this Instruction instr, Type type) => instr.OpCode.Code == Code.Newobj && IsMethod(instr.Operand, type, ".ctor");
        public static bool MatchNewobj<T>(this Instruction instr) => instr.MatchNewobj(typeof(T));
        public static bool MatchLdftn(this Instruction instr, out MethodReference method) => MethodOp(instr, out method, Code.Ldftn);

        static bool IsCall(Instruction instr) => instr.OpCode.Code == Code.Call || instr.OpCode.Code == Code.Callvirt;

        static bool MethodOp(Instruction instr, out MethodReference method, params Code[] codes)
        {
            bool ok = codes.Contains(instr.OpCode.Code);
            method = ok ? AsMethodReference(instr.Operand) : null;
            return ok;
        }

        // Types.
        public static bool MatchIsinst(this Instruction instr, Type type) => instr.OpCode.Code == Code.Isinst && IsType(instr.Operand, type);
        public static bool MatchIsinst<T>(this Instruction instr) => instr.MatchIsinst(typeof(T));
        public static bool MatchCastclass(this Instruction instr, Type type) => instr.OpCode.Code == Code.Castclass && IsType(instr.Operand, type);
        public static bool MatchCastclass<T>(this Instruction instr) => instr.MatchCastclass(typeof(T));
        public static bool MatchBox(this Instruction instr, Type type) => instr.OpCode.Code == Code.Box && IsType(instr.Operand, type);
        public static bool MatchBox<T>(this Instruction instr) => instr.MatchBox(typeof(T));

        // Comparing operands with reflection members.
        static bool IsField(object operand, Type type, string name) => operand switch
        {
            FieldReference f => f.Name == name && TypeIs(f.DeclaringType, type),
            FieldInfo f => f.Name == name && f.DeclaringType == type,
            _ => false,
        };

        static bool IsField(object operand, FieldInfo field) => field != null && operand switch
        {
            FieldReference f => f.Name == field.Name && TypeIs(f.DeclaringType, field.DeclaringType) && TypeIs(f.FieldType, field.FieldType),
            FieldInfo f => f == field,
            _ => false,
        };

        static bool IsMethod(object operand, Type type, string name) => operand switch
        {
            MethodReference m => m.Name == name && TypeIs(m.DeclaringType, type),
            MethodBase m => m.Name == name && m.DeclaringType == type,
            _ => false,
        };

        static bool IsMethod(object operand, MethodBase method) => method != null && operand switch
        {
            MethodReference m => m.Name == method.Name && TypeIs(m.DeclaringType, method.DeclaringType)
                && m.Parameters.Count == method.GetParameters().Length
                && m.Parameters.Select(p => p.ParameterType).Zip(method.GetParameters(), (p, q) => TypeIs(p, q.ParameterType) || p.ContainsGenericParameter).All(x => x),
            MethodBase m => m == method,
            _ => false,
        };

        static bool IsType(object operand, Type type) => operand switch
        {
            TypeReference t => TypeIs(t, type),
            Type t => t == type,
            _ => false,
        };

        /// <summary>Whether a Cecil type reference names the reflection type (a generic definition matches its instances).</summary>
        public static bool TypeIs(TypeReference reference, Type type)
        {
            if (reference == null || type == null) return false;
            if (reference.FullName == CecilName(type)) return true;
            return type.IsGenericTypeDefinition && reference is GenericInstanceType g && g.ElementType.FullName == CecilName(type);
        }

        /// <summary>A reflection type's name as Cecil writes it (nested types after '/', generic arguments in &lt;&gt;).</summary>
        public static string CecilName(Type type)
        {
            if (type.IsByRef) return CecilName(type.GetElementType()) + "&";
            if (type.IsPointer) return CecilName(type.GetElementType()) + "*";
            if (type.IsArray) return CecilName(type.GetElementType()) + (type.GetArrayRank() == 1 ? "[]" : "[" + string.Join(",", Enumerable.Repeat("0...", type.GetArrayRank())) + "]");
            if (type.IsGenericParameter) return type.Name;
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return CecilName(type.GetGenericTypeDefinition()) + "<" + string.Join(",", type.GetGenericArguments().Select(CecilName)) + ">";
            if (type.IsNested) return CecilName(type.DeclaringType) + "/" + type.Name;
            return type.FullName;
        }

        /// <summary>
        /// In MonoMod, emitted operands are always Cecil references, so the out-parameter matchers
        /// only cast them. This stub's ILCursor can leave reflection members as operands, so those
        /// are imported through StandIn.ILHooks.Module here instead.
        /// </summary>
        static FieldReference AsFieldReference(object operand) => operand switch
        {
            FieldReference f => f,
            FieldInfo f => StandIn.ILHooks.Module.ImportReference(f),
            _ => null,
        };

        static MethodReference AsMethodReference(object operand) => operand switch
        {
            MethodReference m => m,
            MethodBase m when m.DeclaringType != null => StandIn.ILHooks.Module.ImportReference(m),
            // An EmitDelegate invoker has no declaring type: named under ILDelegates.
            MethodInfo m => new MethodReference(m.Name, StandIn.ILHooks.Module.ImportReference(m.ReturnType), StandIn.ILHooks.Module.ImportReference(typeof(ILDelegates))),
            _ => null,
        };
    }
}
