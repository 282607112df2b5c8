// Stand-in for MonoMod.Cil: IL editing of the stand-in's own methods, over the real Mono.Cecil.
using System;
using Mono.Cecil;

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);
        public MethodDefinition Method { get; }
        public ILContext(MethodDefinition method) { Method = method; }
    }
}
