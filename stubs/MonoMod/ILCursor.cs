// Stand-in for MonoMod.Cil.ILCursor: a position in an ILContext's instruction list that searches,
// emits, marks labels and removes. EmitDelegate keeps the delegate and emits a call to a small
// invoker method that fetches it back and calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using OpCode = Mono.Cecil.Cil.OpCode;
using OpCodes = Mono.Cecil.Cil.OpCodes;
using OperandType = Mono.Cecil.Cil.OperandType;

namespace MonoMod.Cil
{
    public class ILCursor
    {
        public ILContext Context { get; }
        int index;
        SearchTarget searchTarget;
        /// <summary>Labels that the next emitted instruction takes over (MoveType.AfterLabel, MarkLabel).</summary>
        List<ILLabel> afterLabels;

        public ILCursor(ILContext context) { Context = context; }
        public ILCursor(ILCursor c) { Context = c.Context; index = c.index; searchTarget = c.searchTarget; afterLabels = c.afterLabels?.ToList(); }

        public MethodDefinition Method => Context.Method;
        public Mono.Cecil.Cil.MethodBody Body => Context.Body;
        public ModuleDefinition Module => Context.Module;
        public Collection<Instruction> Instrs => Context.Instrs;
        public SearchTarget SearchTarget { get => searchTarget; set => searchTarget = value; }

        public int Index { get => index; set => Goto(value); }
        public Instruction Next { get => index < Instrs.Count ? Instrs[index] : null; set => Goto(value); }
        public Instruction Prev { get => index > 0 ? Instrs[index - 1] : null; set => Goto(value, MoveType.After); }
        public Instruction Previous { get => Prev; set => Prev = value; }
        public IEnumerable<ILLabel> IncomingLabels => Context.GetIncomingLabels(Next);

        public ILCursor Goto(int index, MoveType moveType = MoveType.Before, bool setTarget = false)
        {
            if (index < 0) index += Instrs.Count;
            if (index < 0 || index > Instrs.Count) throw new IndexOutOfRangeException("Cursor index " + index + " outside 0.." + Instrs.Count);
            if (moveType == MoveType.After && index < Instrs.Count) index++;
            this.index = index;
            searchTarget = setTarget ? (moveType == MoveType.After ? SearchTarget.Prev : SearchTarget.Next) : SearchTarget.None;
            if (moveType == MoveType.AfterLabel) MoveAfterLabels(); else MoveBeforeLabels();
            return this;
        }

        public ILCursor Goto(Instruction instr, MoveType moveType = MoveType.Before, bool setTarget = false)
            => instr == null ? Goto(Instrs.Count, moveType == MoveType.After ? MoveType.Before : moveType, setTarget) : Goto(Context.IndexOf(instr), moveType, setTarget);

        /// <summary>Instructions emitted next take over the labels that point at Next.</summary>
        public ILCursor MoveAfterLabels() { afterLabels = IncomingLabels.ToList(); return this; }
        public ILCursor MoveBeforeLabels() { afterLabels = null; return this; }

        public bool TryGotoNext(params Func<Instruction, bool>[] predicates) => TryGotoNext(MoveType.Before, predicates);

        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            Collection<Instruction> instrs = Instrs;
            int i = index;
            if (searchTarget == SearchTarget.Next) i++;
            for (; i + predicates.Length <= instrs.Count; i++)
            {
                if (Matches(i, predicates))
                {
                    Goto(moveType == MoveType.After ? i + predicates.Length - 1 : i, moveType, true);
                    return true;
                }
            }
            return false;
        }

        public bool TryGotoPrev(params Func<Instruction, bool>[] predicates) => TryGotoPrev(MoveType.Before, predicates);

        public bool TryGotoPrev(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            Collection<Instruction> instrs = Instrs;
            int i = index - 1;
            if (searchTarget == SearchTarget.Prev) i--;
            for (i = Math.Min(i, instrs.Count - predicates.Length); i >= 0; i--)
            {
                if (Matches(i, predicates))
                {
                    Goto(moveType == MoveType.After ? i + predicates.Length - 1 : i, moveType, true);
                    return true;
                }
            }
            return false;
        }

        public ILCursor GotoNext(params Func<Instruction, bool>[] predicates) => GotoNext(MoveType.Before, predicates);
        public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
            => TryGotoNext(moveType, predicates) ? this : throw new KeyNotFoundException("No match after index " + index + " in " + Method.Name);
        public ILCursor GotoPrev(params Func<Instruction, bool>[] predicates) => GotoPrev(MoveType.Before, predicates);
        public ILCursor GotoPrev(MoveType moveType, params Func<Instruction, bool>[] predicates)
            => TryGotoPrev(moveType, predicates) ? this : throw new KeyNotFoundException("No match before index " + index + " in " + Method.Name);

        bool Matches(int at, Func<Instruction, bool>[] predicates)
        {
            for (int j = 0; j < predicates.Length; j++)
                if (predicates[j] != null && !predicates[j](Instrs[at + j])) return false;
            return true;
        }

        public ILLabel DefineLabel() => Context.DefineLabel();

        /// <summary>Points the label at Next; instructions emitted next come under it.</summary>
        public ILCursor MarkLabel(ILLabel label)
        {
            if (label == null) label = Context.DefineLabel();
            if (!Context.labels.Contains(label)) Context.labels.Add(label);
            if (Next == null)
            {
                // Nothing follows: the label needs an instruction to point at.
                Instrs.Add(Instruction.Create(OpCodes.Nop));
            }
            label.Target = Next;
            (afterLabels ??= new List<ILLabel>()).Add(label);
            return this;
        }

        public ILLabel MarkLabel() { ILLabel label = DefineLabel(); MarkLabel(label); return label; }
        public ILCursor MarkLabel(Instruction instr) { Context.DefineLabel(instr); return this; }

        public ILCursor Remove() => RemoveRange(1);

        /// <summary>Removes count instructions at the cursor; labels on them move to what follows.</summary>
        public ILCursor RemoveRange(int count)
        {
            if (count < 0 || index + count > Instrs.Count) throw new ArgumentOutOfRangeException(nameof(count));
            for (int n = 0; n < count; n++)
            {
                Instruction removed = Instrs[index];
                Instruction following = index + 1 < Instrs.Count ? Instrs[index + 1] : null;
                Context.Retarget(removed, following);
                Instrs.RemoveAt(index);
            }
            return this;
        }

        ILCursor Insert(Instruction instr)
        {
            Instrs.Insert(index, instr);
            if (afterLabels != null)
            {
                foreach (ILLabel label in afterLabels) label.Target = instr;
                afterLabels = null;
            }
            index++;
            searchTarget = SearchTarget.None;
            return this;
        }

        /// <summary>
        /// Cecil's Instruction.Create overloads throw ArgumentException when the operand does not
        /// fit the opcode's operand type (an int given to a branch opcode, for example). This stub
        /// builds a nop and then overwrites its opcode and operand, so it never makes that check.
        /// </summary>
        static Instruction Make(OpCode opcode, object operand)
        {
            Instruction instr = Instruction.Create(OpCodes.Nop);
            instr.OpCode = opcode;
            instr.Operand = operand;
            return instr;
        }

        public ILCursor Emit(OpCode opcode) => Insert(Make(opcode, null));
        public ILCursor Emit(OpCode opcode, int operand) => Insert(Make(opcode, IntOperand(opcode, operand)));
        public ILCursor Emit(OpCode opcode, long operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, sbyte operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, byte operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, float operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, double operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, string operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, ILLabel operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, ILLabel[] operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, Instruction operand) => Insert(Make(opcode, LabelFor(operand)));
        public ILCursor Emit(OpCode opcode, Instruction[] operand) => Insert(Make(opcode, operand.Select(LabelFor).ToArray()));
        public ILCursor Emit(OpCode opcode, VariableDefinition operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, ParameterDefinition operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, FieldReference operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, MethodReference operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, TypeReference operand) => Insert(Make(opcode, operand));
        /// <summary>
        /// MonoMod imports reflection fields, methods and types into the module as Cecil references
        /// before emitting them. This stub keeps the reflection member itself as the operand. The
        /// matchers in ILPatternMatchingExt therefore compare both kinds of operand.
        /// </summary>
        public ILCursor Emit(OpCode opcode, FieldInfo operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, MethodBase operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, Type operand) => Insert(Make(opcode, operand));
        public ILCursor Emit(OpCode opcode, object operand) => Insert(Make(opcode, operand is int n ? IntOperand(opcode, n) : operand is Instruction i ? LabelFor(i) : operand));

        /// <summary>Emits a field or method of T found by name.</summary>
        public ILCursor Emit<T>(OpCode opcode, string memberName)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            MemberInfo member = (MemberInfo)typeof(T).GetField(memberName, all) ?? typeof(T).GetMethod(memberName, all)
                ?? throw new MissingMemberException(typeof(T).FullName, memberName);
            return Insert(Make(opcode, member));
        }

        /// <summary>Emits a call that hands the values on the stack to the delegate and leaves its result.</summary>
        public int EmitDelegate<T>(T cb) where T : Delegate
        {
            if (cb == null) throw new ArgumentNullException(nameof(cb));
            int id = ILDelegates.Keep(cb);
            Emit(OpCodes.Call, (MethodBase)ILDelegates.Invoker(typeof(T), id));
            return id;
        }

        ILLabel LabelFor(Instruction target)
        {
            ILLabel label = Context.GetIncomingLabels(target).FirstOrDefault();
            return label ?? Context.DefineLabel(target);
        }

        /// <summary>Local and argument numbers become the body's variables where they exist, as Cecil's ILProcessor does.</summary>
        object IntOperand(OpCode opcode, int value)
        {
            // Cecil's ILProcessor.Create(OpCode, int) also turns argument numbers into parameters.
            // It throws on a local number outside Body.Variables, and it refuses a plain int for
            // ldc.i4.s. This stub behaves differently in three ways. Argument numbers stay plain
            // ints. A local number out of range also stays an int. A ShortInlineI operand is
            // narrowed: to sbyte for ldc.i4.s, otherwise to byte.
            switch (opcode.OperandType)
            {
                case OperandType.InlineVar:
                case OperandType.ShortInlineVar:
                    return value >= 0 && value < Body.Variables.Count ? Body.Variables[value] : value;
                case OperandType.ShortInlineI:
                    return opcode.Code == Code.Ldc_I4_S ? (object)(sbyte)value : (byte)value;
                default:
                    return value;
            }
        }
    }

    /// <summary>The delegates handed to EmitDelegate, and the invokers that call them.</summary>
    public static class ILDelegates
    {
        static readonly List<Delegate> kept = new List<Delegate>();

        public static int Keep(Delegate cb) { lock (kept) { kept.Add(cb); return kept.Count - 1; } }

        public static Delegate Fetch(int id) { lock (kept) return kept[id]; }

        /// <summary>A static method with the delegate's parameters that calls the kept delegate number id.</summary>
        public static MethodInfo Invoker(Type delegateType, int id)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            Type[] parameters = invoke.GetParameters().Select(p => p.ParameterType).ToArray();
            var method = new DynamicMethod("ILDelegate" + id + "<" + delegateType.Name + ">", invoke.ReturnType, parameters, typeof(ILDelegates), true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Ldc_I4, id);
            il.Emit(System.Reflection.Emit.OpCodes.Call, typeof(ILDelegates).GetMethod(nameof(Fetch)));
            il.Emit(System.Reflection.Emit.OpCodes.Castclass, delegateType);
            for (int i = 0; i < parameters.Length; i++) il.Emit(System.Reflection.Emit.OpCodes.Ldarg, (short)i);
            il.Emit(System.Reflection.Emit.OpCodes.Callvirt, invoke);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            return method;
        }
    }
}
