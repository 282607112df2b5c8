// The stand-in's replacement for MonoMod's hook events. A hookable stand-in method Foo keeps its own body
// in a method named orig_Foo (orig_Foo_Type_Type for overloads, as the On. delegate is named) and calls
//     Hooks.Chain<On.Ns.Type.orig_Foo>()(this, args)
// which runs the hooks newest first, each hook's orig calling the next older one and the last calling
// the body (or its IL-edited copy). On.* events add to and remove from that chain with Hooks.Add/Remove;
// IL.* events hand their manipulator to Hooks.AddIL; MonoMod.RuntimeDetour.Hook joins by MethodBase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace StandIn
{
    public static class Hooks
    {
        internal class ChainData
        {
            public MethodInfo body;
            public Type origType;
            public Delegate bodyDelegate;
            public readonly List<Delegate> hooks = new List<Delegate>();
            public Delegate composed;
        }

        static readonly Dictionary<Type, ChainData> byOrig = new Dictionary<Type, ChainData>();
        static readonly Dictionary<MethodInfo, ChainData> byBody = new Dictionary<MethodInfo, ChainData>();
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        /// <summary>The chain to call: the hooks, newest outermost, then the body.</summary>
        public static TOrig Chain<TOrig>() where TOrig : Delegate
        {
            ChainData data = Data(typeof(TOrig));
            return (TOrig)(data.composed ??= Compose(data));
        }

        public static void Add<TOrig>(Delegate hook) where TOrig : Delegate { if (hook == null) return; ChainData d = Data(typeof(TOrig)); d.hooks.Add(hook); d.composed = null; }
        public static void Remove<TOrig>(Delegate hook) where TOrig : Delegate { ChainData d = Data(typeof(TOrig)); d.hooks.Remove(hook); d.composed = null; }

        /// <summary>For MonoMod.RuntimeDetour.Hook: joins the chain of the stand-in method given.</summary>
        public static void Add(MethodBase method, Delegate hook) { ChainData d = Data(method); d.hooks.Add(hook); d.composed = null; }
        public static void Remove(MethodBase method, Delegate hook) { ChainData d = Data(method); d.hooks.Remove(hook); d.composed = null; }

        /// <summary>The body method that the chain of an On. orig delegate type ends in.</summary>
        public static MethodInfo BodyOf(Type origType) => Data(origType).body;

        /// <summary>Replaces the body that the chain ends in (used by the IL editing).</summary>
        public static void SetBody(MethodInfo body, Delegate newBody)
        {
            ChainData d = byBody.TryGetValue(body, out ChainData found) ? found : null;
            if (d == null) throw new InvalidOperationException("No hook chain for " + body);
            d.bodyDelegate = newBody;
            d.composed = null;
        }

        static ChainData Data(Type origType)
        {
            if (byOrig.TryGetValue(origType, out ChainData d)) return d;
            // On.Ns.Type.orig_Foo -> Ns.Type.orig_Foo
            Type onType = origType.DeclaringType;
            string gameTypeName = onType.FullName.Substring(3).Replace('+', '.');
            Type gameType = FindType(gameTypeName, onType.Assembly) ?? throw new InvalidOperationException("No stand-in type " + gameTypeName);
            MethodInfo body = gameType.GetMethods(All).FirstOrDefault(m => m.Name == origType.Name && Fits(m, origType))
                ?? throw new InvalidOperationException("No body " + origType.Name + " on " + gameTypeName);
            d = Register(body, origType);
            return d;
        }

        static ChainData Data(MethodBase method)
        {
            MethodInfo body = method.DeclaringType.GetMethods(All).FirstOrDefault(m => m.Name == "orig_" + method.Name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(method.GetParameters().Select(p => p.ParameterType)))
                ?? throw new InvalidOperationException("No hookable body for " + method);
            if (byBody.TryGetValue(body, out ChainData d)) return d;
            // The chain's delegate type is the matching On. orig delegate.
            Type onType = FindType("On." + method.DeclaringType.FullName.Replace('+', '.'), typeof(Hooks).Assembly);
            Type origType = onType?.GetNestedType(body.Name);
            return origType != null ? Data(origType) : Register(body, Expression.GetDelegateType(Signature(body).Append(body.ReturnType).ToArray()));
        }

        static ChainData Register(MethodInfo body, Type origType)
        {
            if (byBody.TryGetValue(body, out ChainData d)) { byOrig[origType] = d; return d; }
            d = new ChainData { body = body, origType = origType };
            d.bodyDelegate = body.IsStatic ? Delegate.CreateDelegate(origType, body) : Delegate.CreateDelegate(origType, null, body);
            byOrig[origType] = d;
            byBody[body] = d;
            return d;
        }

        static Type FindType(string fullName, Assembly assembly)
        {
            Type t = assembly.GetType(fullName);
            if (t != null) return t;
            // Nested types: Ns.Outer.Inner -> Ns.Outer+Inner
            int dot = fullName.LastIndexOf('.');
            while (dot > 0)
            {
                string candidate = fullName.Substring(0, dot) + "+" + fullName.Substring(dot + 1).Replace('.', '+');
                t = assembly.GetType(candidate);
                if (t != null) return t;
                dot = fullName.LastIndexOf('.', dot - 1);
            }
            return null;
        }

        static IEnumerable<Type> Signature(MethodInfo m)
            => (m.IsStatic ? Enumerable.Empty<Type>() : new[] { m.DeclaringType }).Concat(m.GetParameters().Select(p => p.ParameterType));

        static bool Fits(MethodInfo m, Type origType)
        {
            MethodInfo invoke = origType.GetMethod("Invoke");
            return Signature(m).SequenceEqual(invoke.GetParameters().Select(p => p.ParameterType)) && m.ReturnType == invoke.ReturnType;
        }

        /// <summary>Wraps the body in each hook, oldest innermost.</summary>
        static Delegate Compose(ChainData data)
        {
            Delegate current = data.bodyDelegate;
            foreach (Delegate hook in data.hooks) current = Wrap(data.origType, hook, current);
            return current;
        }

        static Delegate Wrap(Type origType, Delegate hook, Delegate next)
        {
            ParameterExpression[] ps = Params(origType);
            ParameterInfo[] hookParams = hook.Method.GetParameters();
            Type hookOrigType = hookParams[0].ParameterType;
            Expression origArg = hookOrigType == origType ? Expression.Constant(next, origType) : Adapt(hookOrigType, next, origType);
            var args = new List<Expression> { origArg };
            for (int i = 0; i < ps.Length; i++)
                args.Add(hookParams[i + 1].ParameterType == ps[i].Type || ps[i].IsByRef ? ps[i] : Expression.Convert(ps[i], hookParams[i + 1].ParameterType));
            Expression call = Expression.Invoke(Expression.Constant(hook), args);
            Type ret = origType.GetMethod("Invoke").ReturnType;
            if (call.Type != ret) call = ret == typeof(void) ? Expression.Block(typeof(void), call) : Expression.Convert(call, ret);
            return Expression.Lambda(origType, call, ps).Compile();
        }

        /// <summary>A delegate of the hook's own orig type that calls the next link.</summary>
        static Expression Adapt(Type hookOrigType, Delegate next, Type origType)
        {
            ParameterExpression[] ps = Params(hookOrigType);
            Type[] want = origType.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
            Expression call = Expression.Invoke(Expression.Constant(next, origType), ps.Select((p, i) => p.Type == want[i] || p.IsByRef ? (Expression)p : Expression.Convert(p, want[i])));
            Type ret = hookOrigType.GetMethod("Invoke").ReturnType;
            if (call.Type != ret) call = ret == typeof(void) ? Expression.Block(typeof(void), call) : Expression.Convert(call, ret);
            return Expression.Constant(Expression.Lambda(hookOrigType, call, ps).Compile(), hookOrigType);
        }

        static ParameterExpression[] Params(Type delegateType)
            => delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
    }
}
