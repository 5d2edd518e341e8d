/*
 * Lets the mouse drive Saint's ascension. An On hook records the mouse buttons in a per-player
 * SniperVar each tick and then points the burst at the cursor. An IL hook rewrites the original
 * method so that its god timer, charge and sound steps read those same flags. The On hook writes
 * the flags before calling orig, so the IL delegates see the current tick's button state. Option
 * values are copied into a player's SniperVar once, on the first tick for that player.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using MoreSlugcats;
using RWCustom;

namespace MouseSaint
{
    class Hooks
    {
        internal static void Apply()
        {
            On.Player.ClassMechanicsSaint += Player_ClassMechanicsSaint;
            IL.Player.ClassMechanicsSaint += Player_ClassMechanicsSaint_IL;
        }

        #region Fields

        class SniperVar
        {
            public bool snipersound;
            public bool instantpop;
            public bool infgodtime;
            public bool isAiming;
            public bool toFire;
            public bool inited = false;
        }
        /// <summary>
        /// Keyed weakly on the Player, so the state is dropped along with the player object.
        /// GetOrCreateValue creates an all-false SniperVar on first lookup, including from the IL
        /// delegates.
        /// </summary>
        static readonly ConditionalWeakTable<Player, SniperVar> sniperVar = new ConditionalWeakTable<Player, SniperVar>();
        #endregion




        #region statemachine
        private static void Player_ClassMechanicsSaint(On.Player.orig_ClassMechanicsSaint orig, Player self)
        {
            if (self.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint || self.isNPC || self.dead)
            {
                orig.Invoke(self);
                return;
            }
            SniperVar vars = sniperVar.GetOrCreateValue(self);
            // Options are copied only once per player object, so changing a setting later has no
            // effect on a player that already exists.
            if (vars.inited == false)
            {
                vars.snipersound = OptionsMenu.config_SniperSound.Value;
                vars.instantpop = OptionsMenu.config_InstantPop.Value;
                vars.infgodtime = OptionsMenu.config_InfiniteGodTime.Value;
                vars.inited = true;
            }

            if (Input.GetMouseButton(0)) vars.toFire = true;
            else vars.toFire = false;

            // Letting go of the right button forces toFire to true, so the original charge
            // increase runs unchanged whenever the player is not aiming.
            if (Input.GetMouseButton(1))
            {
                vars.isAiming = true;
            }
            else
            {
                vars.isAiming = false;
                vars.toFire = true;
            }

            // Sets the throw input before orig runs, so the original mechanics see the throw
            // button as held for as long as the right button is down.
            if (vars.isAiming && self.monkAscension) self.input[0].thrw = true;

            orig.Invoke(self);

            if (vars.isAiming)
            {
                // Turns the cursor's screen position into an offset from the first body chunk. For
                // example, mouse (400,300) plus camera (1000,500) gives (1400,800); subtracting a
                // chunk at (1350,780) gives (50,20), and the 60 shift makes it (50,-40).
                Vector2 target = Futile.mousePosition;
                target += self.room.game.cameras[0].pos;
                target.x -= self.bodyChunks[0].pos.x;
                target.y -= self.bodyChunks[0].pos.y;
                target.y -= 60;
                self.burstX = target.x;
                self.burstY = target.y;

                // When aiming without the left button, the charge is reset to 0 after orig, so it
                // cannot build up.
                if (!vars.toFire)
                    self.killFac = 0;
            }
        }

        /// <summary>
        /// All four patches share one cursor that only moves forward, so each search starts after
        /// the previous match. A failed match logs its index (0 to 3), and the later patches are
        /// still attempted.
        /// </summary>
        private static void Player_ClassMechanicsSaint_IL(ILContext il)
        {
            ILCursor c = new ILCursor(il);

            //skip the godTimer decrement when infinite god time is on
            if (c.TryGotoNext(i => i.MatchLdarg(0),
                    i => i.MatchLdarg(0),
                    i => i.MatchLdfld<Player>("godTimer"),
                    i => i.MatchLdcR4(1),
                    i => i.MatchSub(),
                    i => i.MatchStfld<Player>("godTimer")
                ))
            {
                // Marks the instruction just after the six matched ones, then moves back so the
                // check is inserted ahead of the decrement.
                c.Index += 6;
                var label = c.MarkLabel();
                c.Index -= 6;

                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<Player, bool>>(delegate (Player player) { return sniperVar.GetOrCreateValue(player).infgodtime; });
                // When infgodtime is true, execution jumps past the godTimer -= 1 sequence, so the
                // timer never drops.
                c.Emit(OpCodes.Brtrue, label); 
            }
            else
                MouseSaintPlugin.Logger.LogError("Couldn't ILHook IL.Player.ClassMechanicsSaint! 0");

            //replace the 400 constant with float.MaxValue
            if (c.TryGotoNext(i => i.MatchLdcR4(400),
                    i => i.MatchStloc(7),
                    i => i.MatchLdcR4(1),
                    i => i.MatchStloc(8),
                    i => i.MatchLdcR4(2),
                    i => i.MatchStloc(9)
                ))
            {
                // The removed 400 is replaced in place, so float.MaxValue is what gets stored into
                // local 7.
                c.Remove();
                c.Emit(OpCodes.Ldc_R4, float.MaxValue);
            }
            else
                MouseSaintPlugin.Logger.LogError("Couldn't ILHook IL.Player.ClassMechanicsSaint! 1");

            //this jumps over killFac +=0.025f so the game doesnt raise killFac while not firing
            if (c.TryGotoNext(i => i.MatchLdarg(0),
                    i => i.MatchLdarg(0),
                    i => i.MatchLdfld<Player>("killFac"),
                    i => i.MatchLdcR4(0.025f),
                    i => i.MatchAdd(),
                    i => i.MatchStfld<Player>("killFac")
                ))
            {
                c.Index += 6;
                var label = c.MarkLabel();
                c.Index -= 6;

                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<Player, bool>>(delegate (Player player) { return sniperVar.GetOrCreateValue(player).toFire; });
                // A false toFire jumps past both the delegate below and the += 0.025 step. When it
                // is true, both run in order: with instantpop on while aiming, killFac is set to 1
                // and then becomes 1.025 in the same step.
                c.Emit(OpCodes.Brfalse, label);

                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Action<Player>>(delegate (Player player)
                {
                    if (sniperVar.GetOrCreateValue(player).instantpop && sniperVar.GetOrCreateValue(player).isAiming)
                        player.killFac = 1f;
                });
            }
            else
                MouseSaintPlugin.Logger.LogError("Couldn't ILHook IL.Player.ClassMechanicsSaint! 2");

            //replace sound that signals chargeup completion
            if (c.TryGotoNext(i => i.MatchLdarg(0),
                    i => i.MatchLdfld<UpdatableAndDeletable>("room"),
                    i => i.MatchLdsfld<SoundID>("SS_AI_Give_The_Mark_Boom"),
                    i => i.MatchLdarg(0),
                    i => i.MatchCall<Creature>("get_mainBodyChunk"), //mainBodyChunk
                    i => i.MatchLdcI4(0),                            //loop: false
                    i => i.MatchLdcR4(1),
                    i => i.MatchLdcR4(0.5f)
                ))
            {
                // Places the label 14 instructions past the start of the match, so the branch
                // skips the original boom sound call that begins there.
                c.Index += 14;
                var label = c.MarkLabel();
                c.Index -= 14;

                c.Emit(OpCodes.Ldarg_0);
                // Runs before the original sound code. With snipersound on, it plays the custom
                // sound and then jumps over the original; with it off, nothing is emitted here and
                // the vanilla sound plays.
                c.EmitDelegate<Action<Player>>(delegate(Player player)
                {
                    if (sniperVar.GetOrCreateValue(player).snipersound)
                        player.room.PlaySound(Enums.Sounds.snipersound, 1, 1, 1);
                });

                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<Player, bool>>(delegate (Player player) { return sniperVar.GetOrCreateValue(player).snipersound; });
                c.Emit(OpCodes.Brtrue, label);
            }
            else
                MouseSaintPlugin.Logger.LogError("Couldn't ILHook IL.Player.ClassMechanicsSaint! 3");
        }
        #endregion
    }
}
