// The IL. events' side of the hook chains: a manipulator edits the IL of a stand-in method's body
// (orig_Foo), and from then on the edited body is the one its chain ends in.
// The body's IL is read with Mono.Cecil from the stand-in's own assembly file and copied into an
// ILContext (named like the hooked method, as MonoMod's is); after each manipulator the edited list is
// built into a DynamicMethod: original operands resolved by metadata token, locals from reflection,
// branches and exception blocks through ILGenerator. A later manipulator edits the already-edited list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using CecilCode = Mono.Cecil.Cil.Code;
using CecilOpCode = Mono.Cecil.Cil.OpCode;
using CecilOperandType = Mono.Cecil.Cil.OperandType;
using ExceptionHandler = Mono.Cecil.Cil.ExceptionHandler;
using MethodBody = Mono.Cecil.Cil.MethodBody;
using OpCode = System.Reflection.Emit.OpCode;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace StandIn
{
    public static class ILHooks
    {
        class Edit
        {
            public MethodInfo body;
            public Type origType;
            public ILContext context;
            public readonly List<ILContext.Manipulator> manipulators = new List<ILContext.Manipulator>();
        }

        static readonly Dictionary<MethodInfo, Edit> edits = new Dictionary<MethodInfo, Edit>();
        static readonly Dictionary<Assembly, ModuleDefinition> modules = new Dictionary<Assembly, ModuleDefinition>();
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        /// <summary>The stand-in's own module, read once from its assembly file.</summary>
        public static ModuleDefinition Module => ModuleOf(typeof(Hooks).Assembly);

        /// <summary>The Cecil module of an assembly's file (the stand-in's, or a test's own hookable types), read once.</summary>
        public static ModuleDefinition ModuleOf(Assembly assembly)
        {
            if (!modules.TryGetValue(assembly, out ModuleDefinition found))
                modules[assembly] = found = ModuleDefinition.ReadModule(assembly.Location, new ReaderParameters { ReadingMode = ReadingMode.Immediate, InMemory = true });
            return found;
        }

        public static void Add<TOrig>(ILContext.Manipulator manipulator) where TOrig : Delegate
        {
            if (manipulator == null) return;
            MethodInfo body = Hooks.BodyOf(typeof(TOrig));
            if (!edits.TryGetValue(body, out Edit edit)) edits[body] = edit = new Edit { body = body, origType = typeof(TOrig) };
            edit.context ??= NewContext(body);
            edit.manipulators.Add(manipulator);
            try
            {
                manipulator(edit.context);
            }
            catch
            {
                // A failing manipulator leaves the body as the others made it.
                edit.manipulators.Remove(manipulator);
                Rebuild(edit);
                throw;
            }
            // Here the edited body is reached only through the Hooks chain (Hooks.Chain of this
            // orig type), so a direct call or a reflection call to the body method still runs its
            // unedited IL. MonoMod's IL hooks instead patch the method itself, so every caller
            // sees the edit.
            Hooks.SetBody(body, Build(edit));
        }

        public static void Remove<TOrig>(ILContext.Manipulator manipulator) where TOrig : Delegate
        {
            if (manipulator == null) return;
            MethodInfo body = Hooks.BodyOf(typeof(TOrig));
            if (!edits.TryGetValue(body, out Edit edit) || !edit.manipulators.Remove(manipulator)) return;
            Rebuild(edit);
        }

        /// <summary>Runs the remaining manipulators again on a fresh copy (or restores the plain body).</summary>
        static void Rebuild(Edit edit)
        {
            if (edit.manipulators.Count == 0)
            {
                edit.context = null;
                Hooks.SetBody(edit.body, edit.body.IsStatic ? Delegate.CreateDelegate(edit.origType, edit.body) : Delegate.CreateDelegate(edit.origType, null, edit.body));
                return;
            }
            edit.context = NewContext(edit.body);
            foreach (ILContext.Manipulator m in edit.manipulators) m(edit.context);
            Hooks.SetBody(edit.body, Build(edit));
        }

        /// <summary>An ILContext over a copy of the body's IL, its method named like the hooked method.</summary>
        static ILContext NewContext(MethodInfo body)
        {
            var original = (MethodDefinition)ModuleOf(body.Module.Assembly).LookupToken(body.MetadataToken);
            var copy = new MethodDefinition(HookedName(body), original.Attributes, original.ReturnType)
            {
                DeclaringType = original.DeclaringType,
                HasThis = original.HasThis,
                ExplicitThis = original.ExplicitThis,
                CallingConvention = original.CallingConvention,
            };
            foreach (ParameterDefinition p in original.Parameters) copy.Parameters.Add(new ParameterDefinition(p.Name, p.Attributes, p.ParameterType));
            foreach (GenericParameter g in original.GenericParameters) copy.GenericParameters.Add(new GenericParameter(g.Name, copy));

            MethodBody from = original.Body, to = copy.Body;
            to.InitLocals = from.InitLocals;
            to.MaxStackSize = from.MaxStackSize;
            foreach (VariableDefinition v in from.Variables) to.Variables.Add(new VariableDefinition(v.VariableType));

            var map = new Dictionary<Instruction, Instruction>();
            foreach (Instruction instr in from.Instructions)
            {
                Instruction c = Instruction.Create(Mono.Cecil.Cil.OpCodes.Nop);
                c.OpCode = instr.OpCode;
                c.Offset = instr.Offset;
                map[instr] = c;
                to.Instructions.Add(c);
            }
            foreach (Instruction instr in from.Instructions)
            {
                map[instr].Operand = instr.Operand switch
                {
                    Instruction target => map[target],
                    Instruction[] targets => targets.Select(t => map[t]).ToArray(),
                    VariableDefinition v => to.Variables[v.Index],
                    ParameterDefinition p => p.Index < 0 ? to.ThisParameter : copy.Parameters[p.Index],
                    object other => other,
                    null => null,
                };
            }
            Instruction Map(Instruction i) => i == null ? null : map[i];
            foreach (ExceptionHandler eh in from.ExceptionHandlers)
            {
                to.ExceptionHandlers.Add(new ExceptionHandler(eh.HandlerType)
                {
                    CatchType = eh.CatchType,
                    TryStart = Map(eh.TryStart),
                    TryEnd = Map(eh.TryEnd),
                    HandlerStart = Map(eh.HandlerStart),
                    HandlerEnd = Map(eh.HandlerEnd),
                    FilterStart = Map(eh.FilterStart),
                });
            }
            return new ILContext(copy);
        }

        /// <summary>orig_Foo (or orig_Foo_Type_Type for an overload) is the body of the hooked method Foo.</summary>
        static string HookedName(MethodInfo body)
        {
            string name = body.Name.StartsWith("orig_") ? body.Name.Substring(5) : body.Name;
            string[] names = body.DeclaringType.GetMethods(All).Select(m => m.Name).ToArray();
            for (string n = name; ; n = n.Substring(0, n.LastIndexOf('_')))
            {
                if (names.Contains(n)) return n;
                if (n.LastIndexOf('_') <= 0) return name;
            }
        }

        /// <summary>The edited instruction list as a DynamicMethod of the orig delegate's signature, as that delegate.</summary>
        static Delegate Build(Edit edit)
        {
            ILContext ctx = edit.context;
            MethodInfo body = edit.body;
            MethodInfo invoke = edit.origType.GetMethod("Invoke");
            Type[] parameters = invoke.GetParameters().Select(p => p.ParameterType).ToArray();
            var method = new DynamicMethod(ctx.Method.Name + "<IL>", invoke.ReturnType, parameters, body.DeclaringType, true);
            ILGenerator il = method.GetILGenerator();
            var resolver = new Resolver(body, ctx);

            // Locals: the body's own from reflection, then any the manipulators added.
            IList<LocalVariableInfo> locals = body.GetMethodBody().LocalVariables.OrderBy(l => l.LocalIndex).ToList();
            var builders = new List<LocalBuilder>();
            for (int i = 0; i < ctx.Body.Variables.Count; i++)
            {
                VariableDefinition v = ctx.Body.Variables[i];
                builders.Add(i < locals.Count ? il.DeclareLocal(locals[i].LocalType, locals[i].IsPinned) : il.DeclareLocal(resolver.Type(v.VariableType), v.IsPinned));
            }

            // Labels: every label some branch uses, marked at its target.
            IList<Instruction> instrs = ctx.Instrs;
            var positions = new Dictionary<Instruction, int>();
            for (int i = 0; i < instrs.Count; i++) positions[instrs[i]] = i;
            var labels = new Dictionary<ILLabel, Label>();
            var marks = new Dictionary<Instruction, List<Label>>();
            Label LabelOf(ILLabel label)
            {
                if (labels.TryGetValue(label, out Label found)) return found;
                if (label.Target == null || !positions.ContainsKey(label.Target)) throw new InvalidOperationException("IL edit of " + ctx.Method.Name + ": a branch goes to a label that is not marked in the body");
                found = labels[label] = il.DefineLabel();
                if (!marks.TryGetValue(label.Target, out List<Label> list)) marks[label.Target] = list = new List<Label>();
                list.Add(found);
                return found;
            }
            foreach (Instruction instr in instrs)
            {
                if (instr.Operand is ILLabel l) LabelOf(l);
                else if (instr.Operand is ILLabel[] ls) foreach (ILLabel x in ls) LabelOf(x);
            }

            // Exception blocks: handlers grouped by their try range.
            int Pos(ILLabel label) => label?.Target == null ? instrs.Count : positions[label.Target];
            var blocks = ctx.handlers
                .GroupBy(h => (Pos(h.tryStart), Pos(h.tryEnd)))
                .Select(g => new { tryStart = g.Key.Item1, handlers = g.OrderBy(h => Pos(h.handlerStart)).ToList(), end = g.Max(h => Pos(h.handlerEnd)) })
                .ToList();

            for (int p = 0; p <= instrs.Count; p++)
            {
                foreach (var b in blocks.Where(b => b.end == p).OrderByDescending(b => Pos(b.handlers[0].handlerStart)))
                    il.EndExceptionBlock();
                foreach (var b in blocks)
                {
                    foreach (ILContext.Handler h in b.handlers)
                    {
                        if (h.filterStart != null && Pos(h.filterStart) == p) il.BeginExceptFilterBlock();
                        if (Pos(h.handlerStart) != p) continue;
                        switch (h.type)
                        {
                            case ExceptionHandlerType.Catch: il.BeginCatchBlock(resolver.Type(h.catchType)); break;
                            case ExceptionHandlerType.Filter: il.BeginCatchBlock(null); break;
                            case ExceptionHandlerType.Finally: il.BeginFinallyBlock(); break;
                            case ExceptionHandlerType.Fault: il.BeginFaultBlock(); break;
                        }
                    }
                }
                foreach (var b in blocks.Where(b => b.tryStart == p).OrderByDescending(b => b.end))
                    il.BeginExceptionBlock();
                if (p == instrs.Count) break;

                Instruction instr = instrs[p];
                if (marks.TryGetValue(instr, out List<Label> here)) foreach (Label label in here) il.MarkLabel(label);
                EmitOne(il, instr, builders, resolver, LabelOf);
            }

            return method.CreateDelegate(edit.origType);
        }

        static readonly Dictionary<short, OpCode> opcodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).GroupBy(o => o.Value).ToDictionary(g => g.Key, g => g.First());

        static void EmitOne(ILGenerator il, Instruction instr, List<LocalBuilder> locals, Resolver resolver, Func<ILLabel, Label> labelOf)
        {
            CecilOpCode cop = instr.OpCode;
            object operand = instr.Operand;
            switch (cop.Code)
            {
                // Arguments and locals: numbered by their operand, emitted in the shortest form.
                case CecilCode.Ldarg_S: case CecilCode.Ldarg: EmitArg(il, Number(instr), OpCodes.Ldarg_S, OpCodes.Ldarg, true); return;
                case CecilCode.Ldarga_S: case CecilCode.Ldarga: EmitArg(il, Number(instr), OpCodes.Ldarga_S, OpCodes.Ldarga, false); return;
                case CecilCode.Starg_S: case CecilCode.Starg: EmitArg(il, Number(instr), OpCodes.Starg_S, OpCodes.Starg, false); return;
                case CecilCode.Ldloc_S: case CecilCode.Ldloc: il.Emit(OpCodes.Ldloc, locals[Number(instr)]); return;
                case CecilCode.Ldloca_S: case CecilCode.Ldloca: il.Emit(OpCodes.Ldloca, locals[Number(instr)]); return;
                case CecilCode.Stloc_S: case CecilCode.Stloc: il.Emit(OpCodes.Stloc, locals[Number(instr)]); return;
                // Constants: the operand may have been set by hand (cursor.Next.Operand = ...).
                case CecilCode.Ldc_I4_S: case CecilCode.Ldc_I4:
                    int i4 = Convert.ToInt32(operand);
                    if (i4 >= sbyte.MinValue && i4 <= sbyte.MaxValue) il.Emit(OpCodes.Ldc_I4_S, (sbyte)i4); else il.Emit(OpCodes.Ldc_I4, i4);
                    return;
                case CecilCode.Ldc_I8: il.Emit(OpCodes.Ldc_I8, Convert.ToInt64(operand)); return;
                case CecilCode.Ldc_R4: il.Emit(OpCodes.Ldc_R4, Convert.ToSingle(operand)); return;
                case CecilCode.Ldc_R8: il.Emit(OpCodes.Ldc_R8, Convert.ToDouble(operand)); return;
            }

            OpCode op = opcodes[cop.Value];
            switch (cop.OperandType)
            {
                case CecilOperandType.InlineNone:
                    il.Emit(op);
                    return;
                case CecilOperandType.ShortInlineBrTarget:
                case CecilOperandType.InlineBrTarget:
                    // Always the long form: inserted code may put the target out of short reach.
                    il.Emit(LongBranch(op), labelOf((ILLabel)operand));
                    return;
                case CecilOperandType.InlineSwitch:
                    il.Emit(op, ((ILLabel[])operand).Select(labelOf).ToArray());
                    return;
                case CecilOperandType.ShortInlineI:
                    il.Emit(op, Convert.ToByte(operand));
                    return;
                case CecilOperandType.InlineI:
                    il.Emit(op, Convert.ToInt32(operand));
                    return;
                case CecilOperandType.InlineString:
                    il.Emit(op, (string)operand);
                    return;
                case CecilOperandType.InlineField:
                case CecilOperandType.InlineMethod:
                case CecilOperandType.InlineType:
                case CecilOperandType.InlineTok:
                    switch (resolver.Member(operand))
                    {
                        case Type t: il.Emit(op, t); return;
                        case FieldInfo f: il.Emit(op, f); return;
                        case ConstructorInfo c: il.Emit(op, c); return;
                        case MethodInfo m: il.Emit(op, m); return;
                    }
                    break;
            }
            // An operand kind that the switch above does not handle ends in NotSupportedException
            // here. One such kind is the call-site signature of calli (InlineSig), which MonoMod's
            // own IL hooks can emit.
            throw new NotSupportedException("IL edit: cannot emit " + instr);
        }

        static int Number(Instruction instr) => ILPatternMatchingExt.OperandNumber(instr.Operand) ?? throw new InvalidOperationException("IL edit: no number in " + instr);

        static void EmitArg(ILGenerator il, int n, OpCode shortForm, OpCode longForm, bool load)
        {
            if (load && n <= 3) il.Emit(n == 0 ? OpCodes.Ldarg_0 : n == 1 ? OpCodes.Ldarg_1 : n == 2 ? OpCodes.Ldarg_2 : OpCodes.Ldarg_3);
            else if (n <= byte.MaxValue) il.Emit(shortForm, (byte)n);
            else il.Emit(longForm, (short)n);
        }

        static OpCode LongBranch(OpCode op)
        {
            if (op.OperandType != System.Reflection.Emit.OperandType.ShortInlineBrTarget) return op;
            string name = op.Name.Substring(0, op.Name.Length - 2);
            return opcodes.Values.First(o => o.Name == name);
        }

        /// <summary>Turns an instruction's operand into the reflection member it names.</summary>
        class Resolver
        {
            readonly MethodInfo body;
            readonly ILContext ctx;
            readonly Type[] typeArgs, methodArgs;

            public Resolver(MethodInfo body, ILContext ctx)
            {
                this.body = body;
                this.ctx = ctx;
                typeArgs = body.DeclaringType.IsGenericType ? body.DeclaringType.GetGenericArguments() : null;
                methodArgs = body.IsGenericMethod ? body.GetGenericArguments() : null;
            }

            public MemberInfo Member(object operand)
            {
                switch (operand)
                {
                    case MemberInfo m: return m;
                    case MemberReference r:
                        if (ctx.imported.TryGetValue(r, out MemberInfo known)) return known;
                        // The body's own operands: by metadata token in the stand-in's module.
                        if (r.Module == ctx.Module && r.MetadataToken.RID != 0)
                            return body.Module.ResolveMember(r.MetadataToken.ToInt32(), typeArgs, methodArgs);
                        return r switch
                        {
                            TypeReference t => Type(t),
                            FieldReference f => Type(f.DeclaringType).GetField(f.Name, All) ?? throw new MissingFieldException(f.FullName),
                            MethodReference m => Method(m),
                            _ => throw new NotSupportedException("IL edit: operand " + r),
                        };
                }
                throw new NotSupportedException("IL edit: operand " + operand);
            }

            /// <summary>A type reference by name (for references that carry no token of the stand-in's).</summary>
            public Type Type(TypeReference t)
            {
                if (ctx.imported.TryGetValue(t, out MemberInfo known)) return (Type)known;
                if (t.Module == ctx.Module && t.MetadataToken.RID != 0) return body.Module.ResolveType(t.MetadataToken.ToInt32(), typeArgs, methodArgs);
                switch (t)
                {
                    case GenericInstanceType g: return Type(g.ElementType).MakeGenericType(g.GenericArguments.Select(Type).ToArray());
                    case ByReferenceType b: return Type(b.ElementType).MakeByRefType();
                    case PointerType p: return Type(p.ElementType).MakePointerType();
                    case ArrayType a: return a.IsVector ? Type(a.ElementType).MakeArrayType() : Type(a.ElementType).MakeArrayType(a.Rank);
                    case GenericParameter gp: return gp.Type == GenericParameterType.Method ? methodArgs[gp.Position] : typeArgs[gp.Position];
                }
                if (t.IsNested) return Type(t.DeclaringType).GetNestedType(t.Name, All);
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type found = a.GetType(t.FullName);
                    if (found != null) return found;
                }
                throw new TypeLoadException("IL edit: no type " + t.FullName);
            }

            MethodBase Method(MethodReference m)
            {
                if (m is GenericInstanceMethod gm) return ((MethodInfo)Method(gm.ElementMethod)).MakeGenericMethod(gm.GenericArguments.Select(Type).ToArray());
                Type owner = Type(m.DeclaringType);
                MethodBase[] candidates = (m.Name == ".ctor" || m.Name == ".cctor" ? owner.GetConstructors(All).Cast<MethodBase>() : owner.GetMethods(All))
                    .Where(c => c.Name == m.Name && c.GetParameters().Length == m.Parameters.Count).ToArray();
                return candidates.FirstOrDefault(c => c.GetParameters().Select(p => p.ParameterType).Zip(m.Parameters, (a, b) => ILPatternMatchingExt.TypeIs(b.ParameterType, a)).All(x => x))
                    ?? (candidates.Length == 1 ? candidates[0] : throw new MissingMethodException(m.FullName));
            }
        }
    }
}
