// The IL. events' side of the hook chains: a manipulator edits the IL of a stand-in method's body
// (orig_Foo), and from then on the edited body is the one its chain ends in.
using System;
using MonoMod.Cil;

namespace StandIn
{
    public static class ILHooks
    {
        public static void Add<TOrig>(ILContext.Manipulator manipulator) where TOrig : Delegate => throw new NotImplementedException();
        public static void Remove<TOrig>(ILContext.Manipulator manipulator) where TOrig : Delegate { }
    }
}
