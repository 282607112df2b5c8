/*
 * Sends an orb that draws three beetle-ward orb effects, with genericFloat 0.8, 1 and 1.2, and
 * gives its target barrier and healing on arrival. The barrier is a fraction of full health: a
 * config value of 0.2 on 500 full health adds 100 barrier. Each of barrier and healing is skipped
 * when its config value is zero or less.
 */
using RoR2;
using RoR2.Orbs;

namespace StormboundFalseSon.Changes
{
	public class StormboundGeodeBarrierOrb : Orb
	{
		public override void Begin()
		{
			this.duration = 0.8f;
			EffectData effectData = new EffectData
			{
				scale = 10f,
				origin = this.origin,
				genericFloat = 0.8f
			};
			effectData.SetHurtBoxReference(this.target);
			EffectManager.SpawnEffect(OrbStorageUtility.Get("Prefabs/Effects/OrbEffects/BeetleWardOrbEffect"), effectData, true);
			EffectData effectData2 = new EffectData
			{
				scale = 10f,
				origin = this.origin,
				genericFloat = 1f
			};
			effectData2.SetHurtBoxReference(this.target);
			EffectManager.SpawnEffect(OrbStorageUtility.Get("Prefabs/Effects/OrbEffects/BeetleWardOrbEffect"), effectData2, true);
			EffectData effectData3 = new EffectData
			{
				scale = 10f,
				origin = this.origin,
				genericFloat = 1.2f
			};
			effectData3.SetHurtBoxReference(this.target);
			EffectManager.SpawnEffect(OrbStorageUtility.Get("Prefabs/Effects/OrbEffects/BeetleWardOrbEffect"), effectData3, true);
		}

		public override void OnArrival()
		{
			// The target or its health component may be gone by the time the orb lands.
			if (this.target && this.target.healthComponent)
			{
				if (Configs.thunderGeodeBarrier > 0f)
				{
					this.target.healthComponent.AddBarrier(Configs.thunderGeodeBarrier * this.target.healthComponent.fullHealth);
				}
				if (Configs.thunderGeodeHeal > 0f)
				{
					this.target.healthComponent.HealFraction(Configs.thunderGeodeHeal, default(ProcChainMask));
				}
			}
		}
	}
}
