// Stand-in for MonoMod.RuntimeDetour.Hook: a detour of a stand-in method by a delegate whose first
// parameter is the orig. It joins that method's hook chain (StandIn.Hooks) while applied.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook : IDisposable
    {
        public MethodBase Method { get; }
        public Delegate Target { get; }
        public bool IsApplied { get; private set; }

        public Hook(MethodBase from, Delegate to) : this(from, to, true) { }

        /// <summary>
        /// Any delegate is accepted: MonoMod throws when the hook's parameters don't fit the
        /// detoured method, but no signature check is made here.
        /// </summary>
        public Hook(MethodBase from, Delegate to, bool applyByDefault)
        {
            Method = from ?? throw new ArgumentNullException(nameof(from));
            Target = to ?? throw new ArgumentNullException(nameof(to));
            if (applyByDefault) Apply();
        }

        public Hook(MethodBase from, MethodInfo to) : this(from, to, null) { }

        public Hook(MethodBase from, MethodInfo to, object target) : this(from, AsDelegate(to, target)) { }

        static Delegate AsDelegate(MethodInfo method, object target)
        {
            Type type = Expression.GetDelegateType(method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray());
            return method.IsStatic ? Delegate.CreateDelegate(type, method) : Delegate.CreateDelegate(type, target, method);
        }

        public void Apply()
        {
            if (IsApplied) return;
            StandIn.Hooks.Add(Method, Target);
            IsApplied = true;
        }

        public void Undo()
        {
            if (!IsApplied) return;
            StandIn.Hooks.Remove(Method, Target);
            IsApplied = false;
        }

        public void Dispose() => Undo();
    }
}
