// Stand-in for MonoMod.Cil: IL editing of the stand-in's own methods, over the real Mono.Cecil.
// An ILContext holds a method body's instructions; branch targets are ILLabels (so edits keep them),
// and StandIn.ILHooks turns the edited list back into a running method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MethodBody = Mono.Cecil.Cil.MethodBody;

namespace MonoMod.Cil
{
    public enum MoveType
    {
        Before,
        AfterLabel,
        After,
    }

    public enum SearchTarget
    {
        None,
        Next,
        Prev,
    }

    /// <summary>A branch target; Target is the instruction it points at.</summary>
    public class ILLabel
    {
        public ILContext Context { get; }
        public Instruction Target;
        internal ILLabel(ILContext context, Instruction target = null) { Context = context; Target = target; }
        public override string ToString() => "ILLabel -> " + (Target?.ToString() ?? "(unmarked)");
    }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        /// <summary>An exception handler whose bounds are labels (a null target is the end of the body).</summary>
        internal class Handler
        {
            public ExceptionHandlerType type;
            public TypeReference catchType;
            public ILLabel tryStart, tryEnd, handlerStart, handlerEnd, filterStart;
        }

        public MethodDefinition Method { get; }
        public MethodBody Body => Method.Body;
        public Collection<Instruction> Instrs => Method.Body.Instructions;
        public ModuleDefinition Module => Method.Module;
        public IEnumerable<ILLabel> Labels => labels;

        internal readonly List<ILLabel> labels = new List<ILLabel>();
        internal readonly List<Handler> handlers = new List<Handler>();
        /// <summary>The reflection members behind references made with Import.</summary>
        internal readonly Dictionary<MemberReference, MemberInfo> imported = new Dictionary<MemberReference, MemberInfo>();

        public ILContext(MethodDefinition method)
        {
            Method = method;
            // Branch operands become labels, one per target.
            var byTarget = new Dictionary<Instruction, ILLabel>();
            ILLabel LabelAt(Instruction target)
            {
                if (target == null) return new ILLabel(this);
                if (!byTarget.TryGetValue(target, out ILLabel label)) { label = new ILLabel(this, target); byTarget[target] = label; labels.Add(label); }
                return label;
            }
            foreach (Instruction instr in Instrs)
            {
                if (instr.Operand is Instruction target) instr.Operand = LabelAt(target);
                else if (instr.Operand is Instruction[] targets) instr.Operand = targets.Select(LabelAt).ToArray();
            }
            // Handler bounds are kept as labels of their own, so they follow removals too.
            foreach (ExceptionHandler eh in Body.ExceptionHandlers)
            {
                handlers.Add(new Handler
                {
                    type = eh.HandlerType,
                    catchType = eh.CatchType,
                    tryStart = new ILLabel(this, eh.TryStart),
                    tryEnd = new ILLabel(this, eh.TryEnd),
                    handlerStart = new ILLabel(this, eh.HandlerStart),
                    handlerEnd = new ILLabel(this, eh.HandlerEnd),
                    filterStart = eh.FilterStart != null ? new ILLabel(this, eh.FilterStart) : null,
                });
            }
        }

        public void Invoke(Manipulator manip) => manip(this);

        public ILLabel DefineLabel() { var label = new ILLabel(this); labels.Add(label); return label; }
        public ILLabel DefineLabel(Instruction target) { ILLabel label = DefineLabel(); label.Target = target; return label; }

        public IEnumerable<ILLabel> GetIncomingLabels(Instruction instr) => instr == null ? Enumerable.Empty<ILLabel>() : labels.Where(l => l.Target == instr);

        public int IndexOf(Instruction instr) => Instrs.IndexOf(instr);

        public TypeReference Import(Type type) => Keep(Module.ImportReference(type), type);
        public FieldReference Import(FieldInfo field) => Keep(Module.ImportReference(field), field);
        public MethodReference Import(MethodBase method) => Keep(Module.ImportReference(method), method);

        T Keep<T>(T reference, MemberInfo member) where T : MemberReference { imported[reference] = member; return reference; }

        /// <summary>Moves every label and handler bound that points at <paramref name="from"/> to <paramref name="to"/>.</summary>
        internal void Retarget(Instruction from, Instruction to)
        {
            foreach (ILLabel label in labels)
                if (label.Target == from) label.Target = to;
            foreach (Handler h in handlers)
                foreach (ILLabel label in new[] { h.tryStart, h.tryEnd, h.handlerStart, h.handlerEnd, h.filterStart })
                    if (label != null && label.Target == from) label.Target = to;
        }

        public override string ToString() => Method.FullName + "\n" + string.Join("\n", Instrs.Select(i => i.OpCode.Name + " " + Describe(i.Operand)));

        static string Describe(object operand) => operand switch
        {
            null => "",
            ILLabel label => "-> " + (label.Target?.OpCode.Name ?? "?"),
            MemberInfo m => (m.DeclaringType?.Name ?? "") + "::" + m.Name,
            _ => operand.ToString(),
        };
    }
}
