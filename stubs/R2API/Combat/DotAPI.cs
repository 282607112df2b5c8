// Stand-in for R2API's DotAPI: RegisterDotDef adds a DoT type to the game's DotController and returns its index.
using RoR2;

namespace R2API
{
    public static class DotAPI
    {
        public static DotController.DotIndex RegisterDotDef(float interval, float damageCoefficient, DamageColorIndex colorIndex, BuffDef associatedBuff)
            => DotController.AddDotDef(new DotController.DotDef { interval = interval, damageCoefficient = damageCoefficient, damageColorIndex = colorIndex, associatedBuff = associatedBuff });
    }
}
